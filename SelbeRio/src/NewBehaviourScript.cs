/*
 * Edit-mode component that holds a button list and a flag and has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class NewBehaviourScript : MonoBehaviour {

    public Button[] allButtons;

    public bool proccess;
}
