/*
 * Plays one song with its image in a small player with play, pause and stop buttons, a seek bar
 * and a volume slider. The static isNegativ and songName pick the Resources files under Cantece,
 * in the Negative or Pozitive folders. If the audio is missing, the player waits for any scene
 * load to finish and returns to the previous scene. The sound handle is created on the first Play
 * and cleared by Stop and by completion. Update and the buttons use it to decide the button state.
 * When the song finishes, the player also returns to the previous scene.
 */
using System.Collections;
using System.Collections.Generic;
using SelbeRio.Data;
using SelbeRio.Events;
using SelbeRio.Interface.Data;
using SelbeRio.Interface.Navigation;
using SelbeRio.Sound;
using UnityEngine;
using UnityEngine.UI;

public class MapaAudioPlayer : MonoBehaviour {

    public static bool isNegativ = false;
    public static string songName = "caiet1cantec2";

    public SpriteRenderer songImage;

    public Button playButton;

    public Button stopButton;

    public Button pauseButton;

    public Slider seekBar;

    public Slider volume;

    public GameObject backBtn;

    public AudioClip rAudio;

    private bool seeking = false;

    private SelbeRio.Sound.SoundManager sManager;

    private SoundClip mainClip;

    private AudibleSound sound = null;

    void Start() {

        sManager = SelbeRio.Sound.SoundManager.getInstance();

        string dir = isNegativ == true ? "Negative" : "Pozitive";

        string path = "Cantece/Images/" + dir + "/" + songName;

        Debug.Log("Loading:" + path);

        songImage.sprite = Resources.Load<Sprite>(path);

        Debug.Log("Loaded image!");

        // The audio uses the same folder and name as the image, so both must exist under matching
        // paths.
        rAudio = Resources.Load<AudioClip>("Cantece/Sounds/" + dir + "/" + songName);

        if (rAudio == null) {
            StartCoroutine(goBackCoroutine());
            return;
        }

        // Registers the clip on the VOICE layer; the seek bar's range is set to the clip's length.
        mainClip = sManager.addSound(rAudio, "VOICE");

        seekBar.maxValue = mainClip.Length;

        volume.onValueChanged.AddListener(doVolumeChange);
        playButton.onClick.AddListener(Play);
        pauseButton.onClick.AddListener(Pause);
        stopButton.onClick.AddListener(Stop);

        Play();
    }

    private IEnumerator goBackCoroutine() {
        // Waits for any running load to finish first, because goBack ignores clicks while a scene
        // is loading.
        while (Navigator.getInstance().isLoading == true) {
            yield return null;
        }
        goBack(null, MouseEventType.CLICK);
    }

    public void Play() {
        // The first Play creates the sound, restores the saved volume and subscribes to
        // completion; later calls resume the existing sound.
        if (sound == null) {
            sound = mainClip.Play();
            volume.maxValue = 1;
            // The saved volume is the same MovieVolume setting that doVolumeChange writes back.
            volume.value = SaveDataManager.getInstance().MovieVolume;
            sound.ActualVolume = volume.value;
            sound.SoundComplete += sound_SoundComplete;
        } else {
            sound.Play();
        }

        playButton.gameObject.SetActive(false);
        pauseButton.gameObject.SetActive(true);
    }

    public void Pause() {
        if (sound == null) {
            this.resetButtons();
            return;
        }
        playButton.gameObject.SetActive(true);
        pauseButton.gameObject.SetActive(false);
        sound.Pause(false);
    }

    public void Stop() {
        if (sound == null) {
            this.resetButtons();
            return;
        }

        sound.Stop();
        // Clearing the handle makes the next Play create a new sound.
        sound = null;
        playButton.gameObject.SetActive(true);
        pauseButton.gameObject.SetActive(false);

    }

    private void resetButtons() {
        playButton.gameObject.SetActive(true);
        pauseButton.gameObject.SetActive(false);
    }

    private void doVolumeChange(float vol) {
        if (sound != null) {
            sound.ActualVolume = vol;
        }
        SaveDataManager.getInstance().MovieVolume = vol;
    }

    void OnDestroy() {

        if (rAudio != null) {
            Resources.UnloadAsset(rAudio);
        }
    }

    private void goBack(GameObject target, MouseEventType type) {
        if (type == MouseEventType.CLICK) {
            if (Navigator.getInstance().isLoading == false) {
                Stop();

                Navigator.getInstance().LoadLevel(Navigator.getInstance().previouseScene);
            }
        }
    }

    private void sound_SoundComplete(AudibleSound target) {
        sound = null;
        playButton.gameObject.SetActive(true);
        pauseButton.gameObject.SetActive(false);
        goBack(null, MouseEventType.CLICK);
    }

    void Update() {

        // With no sound, the bar stays at 0 and the Play button is shown.
        if (sound == null) {
            seeking = false;
            seekBar.value = 0;
            resetButtons();
            return;
        }

        // While the bar is being dragged, the playback position doesn't overwrite it.
        if (!seeking) {
            seekBar.value = sound.Position;
        }

        // A drag starts only when the press lands while the seek bar is the selected object.
        if (Input.GetMouseButtonDown(0) && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == seekBar.gameObject) {
            Debug.Log("should start seeking!");
            seeking = true;
        }

        if (Input.GetMouseButtonUp(0) && seeking) {
            Debug.Log("should stop seeking!");
            seeking = false;
            // Seeks when the button is released and resumes only if the player was playing, which
            // the active Pause button shows.
            sound.Position = seekBar.value;
            if (pauseButton.gameObject.activeSelf) {
                sound.Play();
            }
        }

    }

}
