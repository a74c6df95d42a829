/*
 * An inspector-serializable UnityEvent that carries a payload of type T together with the
 * MouseEventType.
 */
using UnityEngine.Events;

namespace SelbeRio.Events
{
    [System.Serializable]
    public class GenericMouseEvent<T> : UnityEvent<T, MouseEventType>
    {
    }
}
