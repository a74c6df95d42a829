// Stand-in for DOTween's shortcut and settings extension methods.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        /// <summary>Starts a single-axis tween (DOMoveY and alike) at fromValue, set at once.</summary>
        public static Tweener From(this Tweener t, float fromValue)
        {
            ((TweenerCore<float>)t).SetFrom(fromValue);
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new WaitWhileActive(t); }

        class WaitWhileActive : CustomYieldInstruction
        {
            readonly Tween t;
            public WaitWhileActive(Tween t) { this.t = t; }
            public override bool keepWaiting { get { return t.active; } }
        }
    }

    public static class ShortcutExtensions
    {
        static float LerpFloat(float a, float b, float t) { return a + (b - a) * t; }
        static Vector3 LerpVector3(Vector3 a, Vector3 b, float t) { return new Vector3(LerpFloat(a.x, b.x, t), LerpFloat(a.y, b.y, t), LerpFloat(a.z, b.z, t)); }
        static Color LerpColor(Color a, Color b, float t) { return new Color(LerpFloat(a.r, b.r, t), LerpFloat(a.g, b.g, t), LerpFloat(a.b, b.b, t), LerpFloat(a.a, b.a, t)); }

        internal static TweenerCore<Vector3> Move(Transform tr, Vector3 end, float duration, bool local)
        {
            return local
                ? new TweenerCore<Vector3>(tr, () => tr.localPosition, v => tr.localPosition = v, end, duration, LerpVector3)
                : new TweenerCore<Vector3>(tr, () => tr.position, v => tr.position = v, end, duration, LerpVector3);
        }

        internal static TweenerCore<Vector3> Scale(Transform tr, Vector3 end, float duration)
        {
            return new TweenerCore<Vector3>(tr, () => tr.localScale, v => tr.localScale = v, end, duration, LerpVector3);
        }

        /// <summary>
        /// DOTween's move shortcuts take an optional snapping flag. These stubs have none and
        /// always interpolate smoothly.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Move(target, endValue, duration, false);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.position.y,
                y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration, LerpFloat);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.localPosition.y,
                y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, LerpFloat);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Scale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return new TweenerCore<Color>(target, () => target.color, c => target.color = c, endValue, duration, LerpColor);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.anchoredPosition.y,
                y => { Vector2 p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration, LerpFloat);
        }

        /// <summary>
        /// DOTween's DOKill also takes an optional complete flag that first sends the tweens to
        /// their end. This stub has no such argument and only stops them.
        /// </summary>
        public static int DOKill(this Component target) { return DOTween.Kill(target); }
    }
}
