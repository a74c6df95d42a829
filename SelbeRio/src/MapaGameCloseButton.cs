/*
 * Close button that, when clicked while no scene is loading, returns once to the scene named by
 * Clasa3_DataHolder.lastSceneName.
 */
using SelbeRio.Events;
using SelbeRio.Interface.Data;
using SelbeRio.Interface.Navigation;
using UnityEngine;

public class MapaGameCloseButton : MonoBehaviour {

    private bool canExit = true;

    void Start() {
        gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += handleCloseGame;
    }

    private void handleCloseGame(GameObject target, MouseEventType type) {
        if (type == MouseEventType.CLICK) {
            if (Navigator.getInstance().isLoading == false) {
                if (canExit) {
                    // Cleared before loading so that further clicks can't start a second load.
                    canExit = false;
                    Navigator.getInstance().LoadLevel(Clasa3_DataHolder.lastSceneName);
                }
            }
        }
    }
}
