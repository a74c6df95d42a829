/*
 * Shows the intro image for the current game and moves on when the next button is clicked or any
 * left mouse button is pressed, but not while a scene is loading. Without digitalVersion it loads
 * the scene named by CapitolInterface_Data.fullName; with it, the scene named by the game name.
 */
using SelbeRio.Events;
using SelbeRio.Interface.Navigation;
using UnityEngine;

public class Intro : MonoBehaviour {

    public SpriteRenderer image;

    public GameObject nextButton;

    public bool digitalVersion =false;

    public void Start() {

        image.sprite = Resources.Load<Sprite>("Intros/" + Clasa3_DataHolder.gameName);

        nextButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += DoNext;

    }

    public void Update() {
        if (Navigator.getInstance().isLoading == false && Input.GetMouseButtonDown(0)) {
            DoNext(null, MouseEventType.CLICK);
        }
    }

    private void DoNext(GameObject target, MouseEventType type) {
        if (type == MouseEventType.CLICK) {
            if (Navigator.getInstance().isLoading == false) {
                if (digitalVersion == false) {
                    Navigator.getInstance().LoadLevel(CapitolInterface_Data.fullName);
                } else {
                    Navigator.getInstance().LoadLevel(Clasa3_DataHolder.gameName);
                }
            }
        }
    }

}
