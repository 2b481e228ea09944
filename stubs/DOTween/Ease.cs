// Stand-in for DOTween: the Ease, LoopType, RotateMode and related enums, and the ease curves.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce,
        OutElastic
    }

    /// <summary>
    /// Only two of DOTween's loop types are here; LoopType.Incremental, which DOTween also offers,
    /// is missing from this stub.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public enum AxisConstraint
    {
        None = 0,
        X = 2,
        Y = 4,
        Z = 8
    }

    public enum ShakeRandomnessMode
    {
        Full,
        Harmonic
    }

    // The standard ease formulas on t in [0, 1]; Back and Elastic overshoot.
    internal static class EaseCurves
    {
        private const float BackC1 = 1.70158f;
        private const float BackC2 = BackC1 * 1.525f;
        private const float BackC3 = BackC1 + 1f;

        /// <summary>
        /// The Back overshoot is fixed at 1.70158 and OutElastic's amplitude and period are fixed,
        /// whereas DOTween lets SetEase set them per tween. Unset and every ease not listed here
        /// fall through to OutQuad.
        /// </summary>
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - MathF.Cos(t * MathF.PI / 2f);
                case Ease.OutSine:
                    return MathF.Sin(t * MathF.PI / 2f);
                case Ease.InOutSine:
                    return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.InQuad:
                    return t * t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
                case Ease.InBack:
                    return BackC3 * t * t * t - BackC1 * t * t;
                case Ease.OutBack:
                    return 1f + BackC3 * (t - 1f) * (t - 1f) * (t - 1f) + BackC1 * (t - 1f) * (t - 1f);
                case Ease.InOutBack:
                    return t < 0.5f
                        ? (2f * t) * (2f * t) * ((BackC2 + 1f) * 2f * t - BackC2) / 2f
                        : ((2f * t - 2f) * (2f * t - 2f) * ((BackC2 + 1f) * (2f * t - 2f) + BackC2) + 2f) / 2f;
                case Ease.InBounce:
                    return 1f - OutBounce(1f - t);
                case Ease.OutBounce:
                    return OutBounce(t);
                case Ease.InOutBounce:
                    return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                case Ease.OutElastic:
                    return t <= 0f ? 0f : t >= 1f ? 1f : MathF.Pow(2f, -10f * t) * MathF.Sin((10f * t - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
                default:
                    // OutQuad, which is also DOTween's default ease.
                    return 1f - (1f - t) * (1f - t);
            }
        }

        private static float OutBounce(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (t < 1f / d)
            {
                return n * t * t;
            }
            if (t < 2f / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }
            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
