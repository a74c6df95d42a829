using System.Collections.Generic;
using UnityEngine;

namespace SelbeRio.Interface.VirtualRevista.Areas.Metadata
{
    /// <summary>
    /// A page's clickable areas: where each lies and the name of the sprite it shows.
    /// </summary>
    public class VirtualRevistAreas
    {
        public class Area
        {
            public Rect rect;
            public string metadata;
        }

        public List<Area> areas = new List<Area>();
    }
}
