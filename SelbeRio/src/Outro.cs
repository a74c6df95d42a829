/*
 * Result screen that shows the child and plays the clip chosen by the static GameResult. On a left
 * or right click, unless a scene is loading, it leaves the screen. The digital version returns to
 * Clasa3_DataHolder.lastSceneName; otherwise it dispatches a navigation start event that targets
 * the chapter.
 */
using SelbeRio.Events;
using SelbeRio.Interface.Data;
using SelbeRio.Interface.Events;
using SelbeRio.Interface.Navigation;
using SelbeRio.Visual;
using UnityEngine;

public class Outro : MonoBehaviour {

    public GameObject nextButton;

    public bool isDigitalVersion = false;
    public static int GameResult;

    public ObjectSequence resultScreen;

    public AudioClip[] clips;

    public void Start() {
        // GameResult must be a valid index into both the sequence's children and clips.
        resultScreen.setCurrentChildIndex(GameResult);
        SelbeRio.Sound.SoundManager.getInstance().addSound(clips[GameResult]).Play();
    }

    void Update() {
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
            if (Navigator.getInstance().isLoading == false) {
                if (isDigitalVersion) {
                    string targetLevel = Clasa3_DataHolder.lastSceneName;
                    Navigator.getInstance().LoadLevel(targetLevel);
                } else {
                    NavigationEventParams eventParams = new NavigationEventParams(NavigationEventParams.EventType.START, NavigationEventParams.NavigationTargetType.CAPITOL, "");
                    NavigationEventSystem.getInstance().dispatchNavivigationStartEvent(eventParams);
                }
            }
        }
    }
}
