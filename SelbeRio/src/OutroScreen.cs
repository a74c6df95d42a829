/*
 * Result screen that shows the child for GameResult and plays a random clip: from the bad clips
 * when the result is 0, otherwise from the good ones. Any click then loads the Caiet scene for the
 * last book.
 */
using SelbeRio.Events;
using SelbeRio.GameUtil;
using SelbeRio.Interface.Data;
using SelbeRio.Interface.Navigation;
using SelbeRio.Visual;
using UnityEngine;

public class OutroScreen : MonoBehaviour
{

    public static int GameResult;

    public ObjectSequence resultScreen;

    public AudioClip[] goodClips, badClips;

    private Randomizer goodClipRnd;

    private Randomizer badClipRnd;
    
    void Start() {
        goodClipRnd = new Randomizer(goodClips, false);
        badClipRnd = new Randomizer(badClips, false);
        resultScreen.setCurrentChildIndex(GameResult);
        SelbeRio.Sound.SoundManager.getInstance()
            .addSound(GameResult == 0 ? badClips[badClipRnd.getRandom(false)] : 
                goodClips[goodClipRnd.getRandom(false)]).Play();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
        {
            if (Navigator.getInstance().isLoading == false)
            {
                // For example, a lastBookIndex of 2 loads Caiet2.
                Navigator.getInstance().LoadLevel("Caiet" + Clasa3_DataHolder.lastBookIndex.ToString());
            }
        }
    }
}
