/*
 * Writes to the Unity console with a bracketed category prefix, so Log("done", "UPDATE") prints
 * "[UPDATE] done".
 */
using UnityEngine;

namespace SelbeRio.Common.Logging
{
    public static class EDULogger
    {
        public static void Log(string message, string category)
        {
            Debug.Log("[" + category + "] " + message);
        }
    }
}
