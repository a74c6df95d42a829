/*
 * A component with no members that adds no behaviour to its object.
 */
using UnityEngine;

namespace SelbeRio.Interface
{
    public class GameCloseButton : MonoBehaviour
    {
    }
}
