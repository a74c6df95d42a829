/*
 * Slides an interface element up from world Y -9 into its placed height after a random 0.1 to 0.5
 * second delay, then sets IsReady.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class CapInterfaceElementAnim : InterfaceUnit {
    public Transform elementTransform;
    public float animDuration;
    public Ease animEase;
    float targetY;

    public void Awake() {
        if (elementTransform == null) {
            elementTransform = this.transform;
        }
        // The placed height is read before the tween moves the element.
        targetY = elementTransform.position.y;
        elementTransform.DOMoveY(targetY, animDuration).SetEase(animEase).From(-9).SetDelay(UnityEngine.Random.Range(0.1f, 0.5f)).OnComplete(() => {
            this.IsReady = true;
        });
    }

}
