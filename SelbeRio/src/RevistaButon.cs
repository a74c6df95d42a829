using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using SelbeRio.Interface.Navigation;
using SelbeRio.Events;
using SelbeRio.Interface;
using MathUtil;
using SelbeRio.Visual;

/// <summary>
/// Menu button that loads the level named after its GameObject on click. On hover it shows its
/// first child and, with hasInfo, animates the child ScalingBar.
/// </summary>
public class RevistaButon : MonoBehaviour
{

    public bool hasInfo;


    /*
    This variable used to prevent double SceneLoading effect 
    while destorying the current scene.
    */
    static bool canClick;


    /*In order to add CLICK and other mouse events to a specific gameObject (in this case the buttons part of the Menu,
    you have too have void Start() - that initializes the MouseEventSystem, and a void FunctionCalledOnMouseEvent(..)
    that does what you want to happen on CLICK, in this case load the level named after the gameObject.
    */
    private SelbeRio.Events.MouseEventSystem mouseEventSystem;

    void Start() //Initializes the canClick variable and the MouseEventSystem
    {
        // The flag is static, so each button starting in a newly loaded scene re-enables clicking
        // for all of them.
        canClick = true;
        // Mouse events are wired only when a SpriteRenderer is present; without one this button
        // never reacts to clicks or hover.
        if(TryGetComponent<SpriteRenderer>(out _))
        {
            mouseEventSystem = gameObject.GetOrAddComponent<MouseEventSystem>();
            MouseEventProccessor.Instance.captureMouseMouveEvents = true;
            mouseEventSystem.MouseEvent += DoClick;
        }
        MouseEventProccessor.Instance.captureMouseMouveEvents = true;

    }

    private void ShowBuyBox(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            GameObject.FindObjectOfType<MainInterface>().showBuyBox(target, type);
        }

    }

    private void DoClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick)
        {
            if (Navigator.getInstance().isLoading)
            {
                return;
            }

            // Cleared before the load starts, so further clicks on any button are ignored until a
            // new scene's buttons reset it.
            canClick = false;
            Navigator.getInstance().LoadLevel(gameObject.name);
        }

        if (type == MouseEventType.ENTER)
        {
            if (hasInfo)
            {
                ScalingBar infoMask = target.transform.GetComponentInChildren<ScalingBar>();
                DOTween.To(() => infoMask.precentage, x => infoMask.precentage = x, 100, 0.5f);
            }
            // Requires at least one child; child 0 is the hover panel.
            target.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (type == MouseEventType.EXIT)
        {
            if (hasInfo)
            {
                ScalingBar infoMask = target.transform.GetComponentInChildren<ScalingBar>();
                DOTween.To(() => infoMask.precentage, x => infoMask.precentage = x, 0, 0.5f);
            }
            target.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

}
