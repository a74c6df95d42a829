/*
 * Back button that, when clicked while nothing is loading, resets the shared Clasa3 data and loads
 * the Interface scene, once only.
 */
using SelbeRio.Events;
using SelbeRio.Interface.Navigation;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RevistaBackButton : MonoBehaviour {

    private bool canClick = true;

    // Use this for initialization
    void Start() {

        gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += doClick;


    }

    private void doClick(GameObject target, MouseEventType type) {
        if (type == MouseEventType.CLICK && canClick) {
            if (Navigator.getInstance().isLoading == false) {
                Clasa3_DataHolder.ResetData();
                // Blocks further clicks so the load starts only once.
                canClick = false;
                Navigator.getInstance().LoadLevel("Interface");
            }
        }
    }
}
