using System;
using UnityEngine;

namespace SelbeRio.Events
{
    /// <summary>
    /// Receives the mouse events MouseEventProccessor finds for this object's BoxCollider2D.
    /// </summary>
    public class MouseEventSystem : MonoBehaviour
    {
        public bool hasDoubleClick;

        public event Action<GameObject, MouseEventType> MouseEvent;

        void Awake()
        {
            // The first receiver starts the processor, so every scene with mouse targets has one.
            _ = MouseEventProccessor.Instance;
        }

        internal void Dispatch(MouseEventType type)
        {
            if (MouseEvent != null)
            {
                MouseEvent(gameObject, type);
            }
        }
    }
}
