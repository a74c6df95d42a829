/*
 * Static image name, full name and chapter index, kept between scenes.
 */
using UnityEngine;

public class CapitolInterface_Data : MonoBehaviour {

    public static string imageName;
    public static string fullName;
    public static int chapterIndex;
}
