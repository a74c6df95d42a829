/*
 * A static helper that ends the player through Application.Quit, which the Unity editor ignores.
 */
using UnityEngine;

namespace SelbeRio.Interface
{
    public class InterfaceCloseButton : MonoBehaviour
    {
        public static void CloseApp()
        {
            Application.Quit();
        }
    }
}
