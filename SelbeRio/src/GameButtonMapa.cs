/*
 * Turns a map button into a video launcher. On Start it hooks a mouse event and takes the game
 * number from the digits at the end of the object's name. On a click, unless a scene is loading,
 * it sets up that chapter's game video and opens the VideoPlayer scene.
 */
using System;
using SelbeRio.Events;
using SelbeRio.Interface;
using SelbeRio.Interface.Events;
using UnityEngine;
using SelbeRio.Interface.InterfacePlayList;

public class GameButtonMapa : MonoBehaviour {

    private int gameID;

    void Start() {

        this.gameObject.AddComponent<MouseEventSystem>().MouseEvent += doGameClick;


        // Scans the name from its last character backwards and puts each digit in front, so
        // "Game12" yields "12".
        bool numberfilter = false;
        int index = gameObject.name.Length - 1;

        string sNumber = "";

        while (!numberfilter) {

            int i;
            if (Int32.TryParse(gameObject.name[index].ToString(), out i)) {
                sNumber = i.ToString() + sNumber;
            } else {
                numberfilter = true;
            }

            index--;
        }

        // The name must end in at least one digit and have a non-digit before those digits.
        gameID = Int32.Parse(sNumber);
    }

    void doGameClick(GameObject target, MouseEventType type) {
        if (type == MouseEventType.CLICK) {
            if (SelbeRio.Interface.Navigation.Navigator.getInstance().isLoading == false) {
                // Chapter numbers here count from 1, so chapter index 0 and game 3 give c1i3.mp4
                // and cap1game3.
                SelbeRio.Interface.MovieConfig.Create(
                    "c" + (ActionList.currentChapterIndex + 1).ToString() + "i" + gameID.ToString() + ".mp4",
                                        "cap" + (ActionList.currentChapterIndex + 1).ToString() + "game" + gameID.ToString(),
                                        "Interface_Capitol",
                                        true,
                                        true,
                                        false,
                                        false,
                                        false,
                                        MovieConfig.MovieType.NORMAL,
                                        false
                                    );
                SelbeRio.Interface.Navigation.Navigator.getInstance().LoadLevel("VideoPlayer");
            }
        }
    }
}
