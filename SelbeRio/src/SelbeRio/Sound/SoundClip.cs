/*
 * Wraps an AudioClip registered with a SoundManager; each Play adds a fresh AudioSource to the
 * manager's object, so playbacks of one clip can overlap.
 */
using UnityEngine;

namespace SelbeRio.Sound
{
    public class SoundClip
    {
        private readonly SoundManager manager;
        private readonly AudioClip clip;

        internal SoundClip(SoundManager manager, AudioClip clip)
        {
            this.manager = manager;
            this.clip = clip;
        }

        /// <summary>
        /// Length in seconds.
        /// </summary>
        public float Length
        {
            get { return clip.length; }
        }

        /// <summary>
        /// Starts a new playback of the clip.
        /// </summary>
        public AudibleSound Play()
        {
            // The AudibleSound owns this AudioSource and destroys it when the sound is stopped or
            // finished.
            AudibleSound sound = new AudibleSound(manager, manager.gameObject.AddComponent<AudioSource>(), clip);
            sound.Play();
            return sound;
        }
    }
}
