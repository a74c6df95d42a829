/*
 * Sets up the map chapter screen. It activates the object for the current chapter index, registers
 * the screen's sounds on the VOICE layer, and makes the back button load the Interface scene.
 */
using SelbeRio.Events;
using SelbeRio.Interface.InterfacePlayList;
using SelbeRio.Interface.Navigation;
using SelbeRio.Sound;
using UnityEngine;

public class MapaCapitolInterface : MonoBehaviour {

    public GameObject backButton;
    public GameObject[] capitols;

    public AudioClip[] capitolInterfaceSounds;

    void Start() {


        GameObject target;
        // Only the editor falls back to the first chapter when none was chosen.
        if (ActionList.currentChapterIndex == -1 && Application.isEditor) {
            target = capitols[0];
        } else {
            // Outside the editor, an index of -1 falls outside the array, so a chapter must be
            // chosen first.
            target = capitols[ActionList.currentChapterIndex];
        }
        target.SetActive(true);

        SoundManager.getInstance().addSounds(capitolInterfaceSounds, SoundManager.getInstance().getLayerByName("VOICE"));

        backButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += handleGoBack;
    }

    private void handleGoBack(GameObject target, MouseEventType type) {
        if (type == MouseEventType.CLICK) {
            Navigator.getInstance().LoadLevel("Interface");
        }
    }
}
