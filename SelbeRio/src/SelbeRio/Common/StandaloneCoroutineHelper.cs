using System.Collections;
using UnityEngine;

namespace SelbeRio.Common
{
    /// <summary>
    /// Runs a coroutine for code that has no MonoBehaviour, on a hidden object kept across scenes.
    /// </summary>
    public static class StandaloneCoroutineHelper
    {
        public enum DestroyMode
        {
            /// <summary>The object is destroyed at the end of the frame the routine ends in.</summary>
            DELAYED,
        }

        private class Runner : MonoBehaviour
        {
        }

        public static void StartCoroutine(IEnumerator routine, string name, DestroyMode destroyMode)
        {
            GameObject holder = new GameObject(name);
            holder.hideFlags = HideFlags.HideAndDontSave;
            Object.DontDestroyOnLoad(holder);
            holder.AddComponent<Runner>().StartCoroutine(Run(routine, holder));
        }

        private static IEnumerator Run(IEnumerator routine, GameObject holder)
        {
            yield return routine;
            Object.Destroy(holder);
        }
    }
}
