/*
 * On Start, enables the custom map close button; the default close button is referenced but not
 * used here.
 */
using SelbeRio.Interface;
using SelbeRio.Interface.Events;
using SelbeRio.Interface.Navigation;
using UnityEngine;

public class CloseButtonManager : MonoBehaviour {

	public GameCloseButton defaultCloseButton;

	public MapaGameCloseButton customCloseButton;

	void Start () {

        customCloseButton.enabled = true;

	}
	
}
