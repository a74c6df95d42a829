/*
 * Serializable wrappers for unit mouse events and unit arrays, plus InterfaceUnit, which tweens
 * its local Y to pos_Y on Show and back to defaultY on Hide.
 */
using DG.Tweening;
using SelbeRio.Common;
using SelbeRio.Events;
using SelbeRio.Interface.Navigation;
using UnityEngine;

[System.Serializable]
public class InterfaceUnitMouseEvent : GenericMouseEvent<InterfaceUnit> {

}
[System.Serializable]
public class InterfaceUnitMultidimensionalArray : MultiDimensionalArray<InterfaceUnit> {
    public InterfaceUnitMultidimensionalArray(int size) : base(size) {

    }
}


public class InterfaceUnit : MonoBehaviour {

    public bool IsReady;
    public float pos_Y;
    public float defaultY;

    public void Show() {
        // Any running tween is killed first, so a Hide during a Show doesn't fight it.
        this.transform.DOKill();
        transform.DOLocalMoveY(pos_Y, 0.5f).SetEase(Ease.OutExpo);
    }
    public void Hide() {
        this.transform.DOKill();
        transform.DOLocalMoveY(defaultY, 0.5f).SetEase(Ease.OutBack);
    }

}
