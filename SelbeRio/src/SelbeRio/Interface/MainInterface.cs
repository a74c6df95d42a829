using SelbeRio.Events;
using SelbeRio.Interface.UI;
using UnityEngine;

namespace SelbeRio.Interface
{
    /// <summary>
    /// The main menu scene's script.
    /// </summary>
    public class MainInterface : MonoBehaviour
    {
        /// <summary>
        /// True only for a licensed copy; until then the demo limits apply.
        /// </summary>
        public static bool ownsGame = false;

        public BuyBox buyBox;

        void Start()
        {
            // The loading screen leaves mouse capture off when it brings this scene in.
            MouseEventProccessor.Instance.captureEvents = true;
            InterfaceCloseButton closeButton = FindObjectOfType<InterfaceCloseButton>();
            gameObject.AddComponent<StandaloneUpdater>().CheckForUpdates(closeButton != null ? closeButton.gameObject : null);
        }

        public void showBuyBox(GameObject target, MouseEventType type)
        {
            buyBox.gameObject.SetActive(true);
            buyBox.Activate();
        }
    }
}
