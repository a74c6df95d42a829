/*
 * Activates the child whose position matches the stored index and deactivates the others; Awake
 * applies the serialized index once.
 */
using UnityEngine;

namespace SelbeRio.Visual
{
    /// <summary>
    /// Shows only the child at CurrentChildIndex.
    /// </summary>
    public class ObjectSequence : MonoBehaviour
    {
        [SerializeField]
        private int currentChildIndex;

        public int CurrentChildIndex
        {
            get { return currentChildIndex; }
        }

        void Awake()
        {
            setCurrentChildIndex(currentChildIndex);
        }

        public void setCurrentChildIndex(int index)
        {
            currentChildIndex = index;
            for (int i = 0; i < transform.childCount; i++)
            {
                // An index outside 0 to childCount - 1, such as -1, leaves every child inactive.
                transform.GetChild(i).gameObject.SetActive(i == index);
            }
        }
    }
}
