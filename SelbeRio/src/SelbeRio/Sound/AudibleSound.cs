/*
 * Controls one AudioSource playing one clip. Play registers the sound in the manager's list, and
 * SoundManager polls that list each frame through CheckEnd. Stop removes the sound and destroys
 * the AudioSource, so an instance cannot play again after it ends. The paused flag keeps a paused
 * sound from being taken as finished.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SelbeRio.Sound
{
    /// <summary>
    /// One playback of a SoundClip; it frees its AudioSource when stopped or at its end.
    /// </summary>
    public class AudibleSound
    {
        public event Action<AudibleSound> SoundComplete;

        private readonly SoundManager manager;
        private readonly AudioSource source;
        private bool paused;

        internal AudibleSound(SoundManager manager, AudioSource source, AudioClip clip)
        {
            this.manager = manager;
            this.source = source;
            source.clip = clip;
        }

        /// <summary>
        /// Position in seconds.
        /// </summary>
        public float Position
        {
            get { return source.time; }
            set { source.time = value; }
        }

        public float ActualVolume
        {
            get { return source.volume; }
            set { source.volume = value; }
        }

        /// <summary>
        /// Starts, or resumes after a pause; does nothing while playing.
        /// </summary>
        public void Play()
        {
            // A destroyed source compares equal to null in Unity, so a stopped sound ignores Play.
            if (source == null || source.isPlaying)
            {
                return;
            }
            if (paused)
            {
                // Resuming keeps the position and the existing list entry.
                source.UnPause();
            }
            else
            {
                source.Play();
                // Guards against a second list entry if the sound is started again while still
                // listed.
                if (!manager.sounds.Contains(this))
                {
                    manager.sounds.Add(this);
                }
            }
            paused = false;
        }

        /// <summary>
        /// Pauses; with toggle a paused sound resumes instead.
        /// </summary>
        public void Pause(bool toggle)
        {
            // Pause(true) on a paused sound resumes it, while Pause(false) keeps it paused.
            if (paused && toggle)
            {
                Play();
                return;
            }
            if (source != null)
            {
                source.Pause();
            }
            paused = true;
        }

        public void Stop()
        {
            paused = false;
            manager.sounds.Remove(this);
            if (source != null)
            {
                source.Stop();
                Object.Destroy(source);
            }
        }

        internal void CheckEnd()
        {
            // When the source has been destroyed, the sound is dropped from the list without
            // raising SoundComplete.
            if (source == null)
            {
                manager.sounds.Remove(this);
            }
            else if (!paused && !source.isPlaying)
            {
                // Stop runs first, so handlers see the sound already out of the list.
                Stop();
                if (SoundComplete != null)
                {
                    SoundComplete(this);
                }
            }
        }
    }
}
