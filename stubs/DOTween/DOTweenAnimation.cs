// Stand-in for DOTween's DOTweenAnimation component: one inspector-configured tween of its transform.
using UnityEngine;

namespace DG.Tweening
{
    public enum DOTweenAnimationType { Move, LocalMove, Scale }

    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public Vector3 endValueV3;
        public float duration = 1;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public bool isFrom;

        Tween tween;

        /// <summary>Plays the tween once; with isFrom it runs from endValueV3 to the current value.</summary>
        public void DOPlay()
        {
            if (tween != null) return;
            bool scale = animationType == DOTweenAnimationType.Scale, local = animationType == DOTweenAnimationType.LocalMove;
            Vector3 current = scale ? transform.localScale : local ? transform.localPosition : transform.position;
            TweenerCore<Vector3> t = scale
                ? ShortcutExtensions.Scale(transform, isFrom ? current : endValueV3, duration)
                : ShortcutExtensions.Move(transform, isFrom ? current : endValueV3, duration, local);
            if (isFrom) t.SetFrom(endValueV3);
            tween = t.SetEase(easeType).SetDelay(delay);
        }
    }
}
