/*
 * Turns raw mouse input into ENTER, EXIT, CLICK and DOUBLE_CLICK calls on MouseEventSystem
 * components. Each Update picks one target under the cursor and compares it with the previous
 * frame's target to produce enter and exit. It pairs button presses with releases to produce
 * clicks. The hovered, pressed and last-clicked fields carry this state between frames, and every
 * dispatch goes through Send so MouseEventFilter can veto it.
 */
using System;
using UnityEngine;

namespace SelbeRio.Events
{
    /// <summary>
    /// Finds the MouseEventSystem under the mouse each frame and sends it its events.
    /// </summary>
    public class MouseEventProccessor : MonoBehaviour
    {
        private const float DOUBLE_CLICK_TIME = 0.3f;

        private static MouseEventProccessor instance;

        public static MouseEventProccessor Instance
        {
            get
            {
                // Created on first use, on its own object that is kept across scene loads.
                if (instance == null)
                {
                    GameObject holder = new GameObject("MouseEventProccessor");
                    DontDestroyOnLoad(holder);
                    instance = holder.AddComponent<MouseEventProccessor>();
                }
                return instance;
            }
        }

        public bool captureEvents = true;
        public bool captureMouseMouveEvents;
        /// <summary>
        /// When set, only targets it accepts receive events.
        /// </summary>
        public Func<Behaviour, bool> MouseEventFilter;

        private MouseEventSystem hovered;
        private MouseEventSystem pressed;
        private MouseEventSystem lastClicked;
        private float lastClickTime;

        void Update()
        {
            if (!captureEvents)
            {
                return;
            }

            MouseEventSystem target = FindTarget();

            if (captureMouseMouveEvents && target != hovered)
            {
                if (hovered != null)
                {
                    Send(hovered, MouseEventType.EXIT);
                }
                if (target != null)
                {
                    Send(target, MouseEventType.ENTER);
                }
            }
            // Updated even while move events are off, so turning them on later compares against
            // the current target.
            hovered = target;

            if (Input.GetMouseButtonDown(0))
            {
                pressed = target;
            }

            if (Input.GetMouseButtonUp(0))
            {
                // A press that is released over a different target, or over nothing, sends no
                // click.
                if (target != null && target == pressed)
                {
                    // For example, releases at 1.00 s and 1.25 s on the same target give CLICK,
                    // then CLICK and DOUBLE_CLICK, while a gap of 0.31 s gives two plain clicks.
                    bool isDouble = target.hasDoubleClick && target == lastClicked && Time.time - lastClickTime <= DOUBLE_CLICK_TIME;
                    Send(target, MouseEventType.CLICK);
                    if (isDouble)
                    {
                        Send(target, MouseEventType.DOUBLE_CLICK);
                    }
                    // A third quick click starts a new pair.
                    lastClicked = isDouble ? null : target;
                    lastClickTime = Time.time;
                }
                pressed = null;
            }
        }

        /// <summary>
        /// The active MouseEventSystem under the mouse; the nearest to the camera when several overlap.
        /// </summary>
        private MouseEventSystem FindTarget()
        {
            Camera cam = Camera.main;
            if (cam == null)
            {
                return null;
            }

            // The mouse z is 0 here, but OverlapPointAll uses only x and y.
            Vector3 point = cam.ScreenToWorldPoint(Input.mousePosition);
            MouseEventSystem found = null;
            foreach (Collider2D hit in Physics2D.OverlapPointAll(point))
            {
                MouseEventSystem system = hit.GetComponent<MouseEventSystem>();
                // Only a MouseEventSystem on the collider's own object counts, and when two have
                // equal z the first one found stays.
                if (system != null && system.isActiveAndEnabled && (found == null || system.transform.position.z < found.transform.position.z))
                {
                    found = system;
                }
            }
            return found;
        }

        private void Send(MouseEventSystem target, MouseEventType type)
        {
            if (MouseEventFilter == null || MouseEventFilter(target))
            {
                target.Dispatch(type);
            }
        }
    }
}
