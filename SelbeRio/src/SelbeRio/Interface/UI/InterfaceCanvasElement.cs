/*
 * Base for UI elements that hide themselves and then raise ElementClosed, so listeners see the
 * object already inactive.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SelbeRio.Interface.UI
{
    public class InterfaceCanvasElement : MonoBehaviour
    {
        public event UnityAction<InterfaceCanvasElement> ElementClosed;

        public void Close()
        {
            gameObject.SetActive(false);
            ElementClosed?.Invoke(this);
        }
    }
}
