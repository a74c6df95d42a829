using UnityEngine;

namespace SelbeRio.Interface.CapitolInterface
{
    /// <summary>
    /// A lesson or game on the chapter screen, named as its action, e.g. "cap1doc1" or "cap1game2".
    /// </summary>
    public class Element : MonoBehaviour
    {
        public CapElementType type;

        public bool isSameElementMetadata(string metadata)
        {
            return name == metadata;
        }
    }
}
