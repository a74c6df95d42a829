/*
 * A lazily created singleton, kept across scenes, that holds named SoundLayers of SoundClips and
 * the list of AudibleSounds now playing. Each Update asks every listed sound whether it has ended,
 * and sounds remove themselves from that list when they stop.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SelbeRio.Sound
{
    /// <summary>
    /// Keeps the added sounds in layers and plays them through AudioSources on its own object, kept across scenes.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        private const string DEFAULT_LAYER = "DEFAULT";

        private static SoundManager instance;

        public static SoundManager getInstance()
        {
            if (instance == null)
            {
                GameObject holder = new GameObject("SoundManager");
                DontDestroyOnLoad(holder);
                instance = holder.AddComponent<SoundManager>();
            }
            return instance;
        }

        private readonly Dictionary<string, SoundLayer> layers = new Dictionary<string, SoundLayer>();
        internal readonly List<AudibleSound> sounds = new List<AudibleSound>();

        public SoundLayer getLayerByName(string layerName)
        {
            SoundLayer layer;
            // An unknown name creates and registers an empty layer, so this never returns null.
            if (!layers.TryGetValue(layerName, out layer))
            {
                layer = new SoundLayer(layerName);
                layers.Add(layerName, layer);
            }
            return layer;
        }

        public SoundClip addSound(AudioClip clip, string layerName = DEFAULT_LAYER)
        {
            SoundClip sound = new SoundClip(this, clip);
            getLayerByName(layerName).sounds.Add(sound);
            return sound;
        }

        /// <summary>
        /// The given layer is filled directly and is not added to the name table here.
        /// </summary>
        public void addSounds(AudioClip[] clips, SoundLayer layer)
        {
            foreach (AudioClip clip in clips)
            {
                layer.sounds.Add(new SoundClip(this, clip));
            }
        }

        public void StopAll()
        {
            // Iterates over a copy because Stop removes each sound from the list.
            foreach (AudibleSound sound in sounds.ToArray())
            {
                sound.Stop();
            }
        }

        void Update()
        {
            // Uses a copy here too, since CheckEnd may remove entries during the loop.
            foreach (AudibleSound sound in sounds.ToArray())
            {
                sound.CheckEnd();
            }
        }
    }
}
