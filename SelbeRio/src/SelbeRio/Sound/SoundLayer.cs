using System.Collections.Generic;

namespace SelbeRio.Sound
{
    /// <summary>
    /// A named group of the sounds added to the SoundManager.
    /// </summary>
    public class SoundLayer
    {
        public readonly string name;
        public readonly List<SoundClip> sounds = new List<SoundClip>();

        public SoundLayer(string name)
        {
            this.name = name;
        }
    }
}
