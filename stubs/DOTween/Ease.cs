// Stand-in for DOTween's Ease enum and ease curves.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        /// <summary>
        /// This enum holds only a subset of DOTween's eases. From InExpo on, the numbers differ
        /// from DOTween's, so an ease stored as a number may pick another curve.
        /// </summary>
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic,
        InExpo, OutExpo, InBack, OutBack
    }

    static class EaseManager
    {
        const float S = 1.70158f, HalfPi = MathF.PI / 2;

        // t in 0..1; Unset behaves as DOTween's default, OutQuad.
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - MathF.Cos(t * HalfPi);
                case Ease.OutSine: return MathF.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(MathF.PI * t) - 1);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return (t - 1) * (t - 1) * (t - 1) + 1;
                case Ease.InExpo: return t == 0 ? 0 : MathF.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t == 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
                case Ease.InBack: return t * t * ((S + 1) * t - S);
                case Ease.OutBack: t -= 1; return t * t * ((S + 1) * t + S) + 1;
                default: return -t * (t - 2);
            }
        }
    }
}
