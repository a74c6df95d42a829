/*
 * Wraps PlayerPrefs so settings persist between runs; the singleton holds no state of its own.
 */
using UnityEngine;

namespace SelbeRio.Interface.Data
{
    /// <summary>
    /// Settings kept in PlayerPrefs.
    /// </summary>
    public class SaveDataManager
    {
        private static SaveDataManager instance;

        public static SaveDataManager getInstance()
        {
            if (instance == null)
            {
                instance = new SaveDataManager();
            }
            return instance;
        }

        public float MovieVolume
        {
            // Returns 1 until a value has been stored.
            get { return PlayerPrefs.GetFloat("MovieVolume", 1f); }
            set { PlayerPrefs.SetFloat("MovieVolume", value); }
        }
    }
}
