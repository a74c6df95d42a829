/*
 * Ends a game once: it stops all sounds, records the result and loads the Outro scene.
 */
using SelbeRio.Sound;
using UnityEngine;

/// <summary>
/// Same one-shot end-of-game logic as CustomRomanaGameScript, writing Outro.GameResult.
/// </summary>
public class CustomGameScript : MonoBehaviour {

    protected bool gameIsDead = false;

    public virtual void die(int state) {
        if (gameIsDead) {
            Debug.LogWarning("Cannot call die more than 1 time!!!");
            return;
        }
        gameIsDead = true;
        SelbeRio.Sound.SoundManager.getInstance().StopAll();
        // Set before LoadLevel, because Outro reads it as an index into its result screens and
        // clips.
        Outro.GameResult = state;
        SelbeRio.Interface.Navigation.Navigator.getInstance().LoadLevel("Outro");
    }
}
