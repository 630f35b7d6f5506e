// Replacement of DOTween's Ease enum and easing curves (the standard in/out/in-out families), written from their shapes.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
    }

    /// <summary>Maps linear progress 0..1 to eased progress. Each family is written as its "in" curve; "out" mirrors it
    /// and "in-out" runs the "in" half then the mirrored half.</summary>
    internal static class EaseCurves
    {
        /// <summary>DOTween's default ease for tweens that were given none.</summary>
        internal const Ease Default = Ease.OutQuad;

        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Unset) ease = Default;
            if (ease == Ease.Linear) return t;
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            int index = (int)ease - (int)Ease.InSine;
            Func<float, float> inCurve = InCurve((Ease)((int)Ease.InSine + index / 3 * 3));
            switch (index % 3)
            {
                case 0: return inCurve(t);
                case 1: return 1f - inCurve(1f - t);
                default: return t < 0.5f ? inCurve(2f * t) * 0.5f : 1f - inCurve(2f - 2f * t) * 0.5f;
            }
        }

        private static Func<float, float> InCurve(Ease family)
        {
            switch (family)
            {
                case Ease.InSine: return t => 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.InQuad: return t => t * t;
                case Ease.InCubic: return t => t * t * t;
                case Ease.InQuart: return t => t * t * t * t;
                case Ease.InQuint: return t => t * t * t * t * t;
                case Ease.InExpo: return t => (float)Math.Pow(2, 10 * (t - 1));
                case Ease.InCirc: return t => 1f - (float)Math.Sqrt(1 - t * t);
                case Ease.InElastic: return t => -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3));
                case Ease.InBack: return t => t * t * (2.70158f * t - 1.70158f);
                case Ease.InBounce: return t => 1f - OutBounce(1f - t);
                default: return t => t;
            }
        }

        /// <summary>A ball dropped onto the end value: one fall and three shrinking bounces.</summary>
        private static float OutBounce(float t)
        {
            const float k = 7.5625f;
            if (t < 1f / 2.75f) return k * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return k * t * t + 0.984375f;
        }
    }
}
