using System;
using System.Globalization;
using SelbeRio.Interface.VirtualRevista.Areas.Metadata;
using UnityEngine;

namespace SelbeRio.Interface.VirtualRevista.Areas
{
    /// <summary>
    /// Reads a page's areas from the Resources file "&lt;areasFolder&gt;/&lt;page&gt;", one "x y width height metadata"
    /// a line (lower left corner and size in this object's space), and builds them as its children.
    /// </summary>
    public class DefaultAreaManager : MonoBehaviour
    {
        public string areasFolder = "Areas";
        /// <summary>
        /// Optional highlight shown over a hovered area, scaled to its size.
        /// </summary>
        public GameObject overlayPrefab;

        private ClickablePageArea[] pageAreas = new ClickablePageArea[0];

        /// <summary>
        /// Null for a page without an areas file; the previous page's areas are removed then.
        /// </summary>
        public VirtualRevistAreas LoadPageMetadata(int page)
        {
            TextAsset file = Resources.Load<TextAsset>(areasFolder + "/" + page);
            if (file == null)
            {
                CreatePageAreas(new VirtualRevistAreas());
                return null;
            }
            VirtualRevistAreas data = new VirtualRevistAreas();
            foreach (string line in file.text.Split('\n'))
            {
                string[] parts = line.Split((char[])null, 5, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 5)
                {
                    data.areas.Add(new VirtualRevistAreas.Area
                    {
                        rect = new Rect(Number(parts[0]), Number(parts[1]), Number(parts[2]), Number(parts[3])),
                        metadata = parts[4].Trim(),
                    });
                }
            }
            return data;
        }

        /// <summary>
        /// Replaces the previous page's areas.
        /// </summary>
        public ClickablePageArea[] CreatePageAreas(VirtualRevistAreas data)
        {
            foreach (ClickablePageArea old in pageAreas)
            {
                Destroy(old.gameObject);
            }
            pageAreas = new ClickablePageArea[data.areas.Count];
            for (int i = 0; i < pageAreas.Length; i++)
            {
                VirtualRevistAreas.Area area = data.areas[i];
                GameObject holder = new GameObject(area.metadata);
                holder.transform.SetParent(transform, false);
                holder.transform.localPosition = area.rect.center;
                holder.AddComponent<BoxCollider2D>().size = area.rect.size;
                pageAreas[i] = holder.AddComponent<ClickablePageArea>();
                pageAreas[i].metadata = area.metadata;
                if (overlayPrefab != null)
                {
                    pageAreas[i].overlay = Instantiate(overlayPrefab, holder.transform);
                    pageAreas[i].overlay.transform.localScale = new Vector3(area.rect.width, area.rect.height, 1);
                    pageAreas[i].ShowOverlay(false);
                }
            }
            return pageAreas;
        }

        private static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
