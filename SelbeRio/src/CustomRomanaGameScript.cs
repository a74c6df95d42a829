/*
 * Base game script whose die ends the game only once: it stops all sounds, stores the result state
 * for OutroRomana and loads the Outro scene.
 */
using SelbeRio.Sound;
using UnityEngine;

public class CustomRomanaGameScript :  MonoBehaviour  {

    protected bool gameIsDead = false;

    public virtual void die(int state) {
        if (gameIsDead) {
            Debug.LogWarning("Cannot call die more than 1 time!!!");
            return;
        }
        gameIsDead = true;
        SelbeRio.Sound.SoundManager.getInstance().StopAll();
        OutroRomana.GameResult = state;
        SelbeRio.Interface.Navigation.Navigator.getInstance().LoadLevel("Outro");
    }
}
