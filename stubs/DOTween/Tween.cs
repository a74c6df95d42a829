// Stand-in for DOTween's core: tweens advanced each frame by a hidden MonoBehaviour.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool active = true;
        bool started;

        internal abstract void Apply(float eased);
        internal abstract void Begin();

        /// <summary>
        /// Unlike DOTween, there are no loops, pausing or per-tween time scale here. Each tween
        /// plays once on Time.deltaTime from the Runner and is then dropped.
        /// </summary>
        internal void Advance(float dt)
        {
            if (target is UnityEngine.Object o && o == null) { active = false; return; }
            elapsed += dt;
            if (elapsed < delay) return;
            if (!started) { started = true; Begin(); }
            float t = duration <= 0 ? 1 : (elapsed - delay) / duration;
            if (t > 0.9999f) t = 1;
            Apply(EaseManager.Evaluate(ease, t));
            if (t < 1) return;
            active = false;
            onComplete?.Invoke();
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        T start, end;
        bool isFrom;

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target; this.getter = getter; this.setter = setter; this.end = end;
            this.duration = duration; this.lerp = lerp;
            DOTween.Add(this);
        }

        internal override void Begin() { if (!isFrom) start = getter(); }
        internal override void Apply(float eased) { setter(lerp(start, end, eased)); }

        internal void SetFrom(T from) { isFrom = true; start = from; setter(from); }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static Runner runner;

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static int Kill(object target)
        {
            int killed = 0;
            foreach (Tween t in tweens)
                if (t.active && t.target == target) { t.active = false; killed++; }
            return killed;
        }

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            tweens.Add(t);
        }

        class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (Tween t in tweens.ToArray())
                    if (t.active) t.Advance(Time.deltaTime);
                tweens.RemoveAll(t => !t.active);
            }

            void OnDestroy() { tweens.Clear(); }
        }
    }
}
