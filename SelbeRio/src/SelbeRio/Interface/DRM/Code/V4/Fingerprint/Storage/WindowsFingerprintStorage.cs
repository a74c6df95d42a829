/*
 * Init must run before any ID is stored, and Reset deletes the saved value so the next stored
 * answer replaces nothing.
 */
using SelbeRio.Interface.DRM.Code.IDProviders;
using UnityEngine;

namespace SelbeRio.Interface.DRM.Code.V4.Fingerprint.Storage
{
    /// <summary>
    /// The fingerprint stored in PlayerPrefs, taken from the provider in use.
    /// </summary>
    public static class WindowsFingerprintStorage
    {
        private const string KEY = "STORED_FINGERPRINT";
        private static IDProviderBase provider;

        public static void Reset()
        {
            PlayerPrefs.DeleteKey(KEY);
        }

        public static void Init()
        {
            // Detaches from the previous provider so that a repeated Init never leaves two
            // handlers.
            if (provider != null)
            {
                provider.listeners -= Store;
            }
            provider = IDProviderFactory.Provider;
            // The handler is subscribed before RequestID, so an answer delivered during that call
            // is still caught.
            provider.listeners += Store;
            provider.RequestID();
        }

        private static void Store(string id)
        {
            // Unsubscribes on the first answer, and an INVALID_ID answer keeps any earlier stored
            // value.
            provider.listeners -= Store;
            if (id != IDProviderBase.INVALID_ID)
            {
                PlayerPrefs.SetString(KEY, id);
            }
        }
    }
}
