/*
 * Makes a page region report mouse enter, exit and click through its own events. It uses a
 * MouseEventSystem that it adds to itself and shows the overlay while the mouse is over it.
 */
using System;
using SelbeRio.Events;
using UnityEngine;

namespace SelbeRio.Interface.VirtualRevista.Areas
{
    /// <summary>
    /// A part of a page that reports the mouse over, leaving and clicking it (needs a BoxCollider2D).
    /// </summary>
    public class ClickablePageArea : MonoBehaviour
    {
        public string metadata;
        public GameObject overlay;

        public event Action<string> OnAreaClick;
        public event Action<string> OnAreaOver;
        public event Action OnAreaExit;

        /// <summary>
        /// False ignores the mouse.
        /// </summary>
        public bool CaptureEvents { get; set; } = true;

        void Awake()
        {
            // Turns on move events for the whole processor, because ENTER and EXIT depend on them.
            MouseEventProccessor.Instance.captureMouseMouveEvents = true;
            gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += HandleMouse;
        }

        public void ShowOverlay(bool show)
        {
            if (overlay != null)
            {
                overlay.SetActive(show);
            }
        }

        private void HandleMouse(GameObject target, MouseEventType type)
        {
            // While disabled, the overlay is not toggled, so an overlay shown at that moment stays
            // shown.
            if (!CaptureEvents)
            {
                return;
            }
            // DOUBLE_CLICK is not handled here, but the CLICK that comes before it still arrives.
            if (type == MouseEventType.CLICK)
            {
                OnAreaClick?.Invoke(metadata);
            }
            else if (type == MouseEventType.ENTER)
            {
                ShowOverlay(true);
                OnAreaOver?.Invoke(metadata);
            }
            else if (type == MouseEventType.EXIT)
            {
                ShowOverlay(false);
                OnAreaExit?.Invoke();
            }
        }
    }
}
