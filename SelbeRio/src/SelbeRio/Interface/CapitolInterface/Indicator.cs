using UnityEngine;

namespace SelbeRio.Interface.CapitolInterface
{
    /// <summary>
    /// Marks the selected element; the chapter screen moves it onto the element.
    /// </summary>
    public class Indicator : MonoBehaviour
    {
        public Element element;

        public void UpdateIndicator(Element selected)
        {
            element = selected;
        }
    }
}
