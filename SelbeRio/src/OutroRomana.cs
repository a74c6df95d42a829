/*
 * Romana result screen that shows the child and plays the clip chosen by GameResult, which die
 * sets. Any click then loads Interface_Capitol once no load is running.
 */
using SelbeRio.Sound;
using SelbeRio.Visual;
using UnityEngine;
using SelbeRio.Interface.Navigation;

public class OutroRomana : MonoBehaviour {
    public static int GameResult;

    public ObjectSequence resultScreen;

    public AudioClip[] clips;

    private void Start() {
        resultScreen.setCurrentChildIndex(GameResult);
        SelbeRio.Sound.SoundManager.getInstance().addSound(clips[GameResult]).Play();
    }

    void Update() {
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
            if (Navigator.getInstance().isLoading == false) {
                Navigator.getInstance().LoadLevel("Interface_Capitol");
            }
        }
    }
}
