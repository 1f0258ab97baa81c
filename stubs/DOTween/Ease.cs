// Stand-in for DOTween's easing (DG.Tweening.Ease and the curves behind it).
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
        InBounce, OutBounce, InOutBounce
    }

    internal static class EaseCurves
    {
        const double Back = 1.70158;

        // t in [0,1] -> eased progress (0 at 0, 1 at 1; Back/Elastic overshoot in between).
        internal static float Evaluate(Ease ease, float time)
        {
            double t = Math.Clamp(time, 0f, 1f);
            switch (ease)
            {
                case Ease.Linear: return (float)t;
                case Ease.InSine: return (float)(1 - Math.Cos(t * Math.PI / 2));
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * t) - 1) / 2);
                case Ease.InQuad: return (float)InPow(t, 2);
                case Ease.OutQuad: return (float)OutPow(t, 2);
                case Ease.InOutQuad: return (float)InOutPow(t, 2);
                case Ease.InCubic: return (float)InPow(t, 3);
                case Ease.OutCubic: return (float)OutPow(t, 3);
                case Ease.InOutCubic: return (float)InOutPow(t, 3);
                case Ease.InQuart: return (float)InPow(t, 4);
                case Ease.OutQuart: return (float)OutPow(t, 4);
                case Ease.InOutQuart: return (float)InOutPow(t, 4);
                case Ease.InQuint: return (float)InPow(t, 5);
                case Ease.OutQuint: return (float)OutPow(t, 5);
                case Ease.InOutQuint: return (float)InOutPow(t, 5);
                case Ease.InExpo: return t <= 0 ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t >= 1 ? 1f : (float)(1 - Math.Pow(2, -10 * t));
                case Ease.InOutExpo:
                    if (t <= 0) return 0f;
                    if (t >= 1) return 1f;
                    return t < 0.5 ? (float)(Math.Pow(2, 20 * t - 10) / 2) : (float)((2 - Math.Pow(2, -20 * t + 10)) / 2);
                case Ease.InCirc: return (float)(1 - Math.Sqrt(1 - t * t));
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return t < 0.5 ? (float)((1 - Math.Sqrt(1 - 4 * t * t)) / 2) : (float)((Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1) / 2);
                case Ease.InElastic: return (float)(1 - OutElastic(1 - t));
                case Ease.OutElastic: return (float)OutElastic(t);
                case Ease.InOutElastic:
                    return t < 0.5 ? (float)((1 - OutElastic(1 - 2 * t)) / 2) : (float)((1 + OutElastic(2 * t - 1)) / 2);
                case Ease.InBack: return (float)InBack(t);
                case Ease.OutBack: return (float)(1 - InBack(1 - t));
                case Ease.InOutBack:
                    return t < 0.5 ? (float)(InBack(2 * t) / 2) : (float)((2 - InBack(2 - 2 * t)) / 2);
                case Ease.InBounce: return (float)(1 - OutBounce(1 - t));
                case Ease.OutBounce: return (float)OutBounce(t);
                case Ease.InOutBounce:
                    return t < 0.5 ? (float)((1 - OutBounce(1 - 2 * t)) / 2) : (float)((1 + OutBounce(2 * t - 1)) / 2);
                default: return (float)OutPow(t, 2);
            }
        }

        static double InPow(double t, int p) => Math.Pow(t, p);
        static double OutPow(double t, int p) => 1 - Math.Pow(1 - t, p);
        static double InOutPow(double t, int p) => t < 0.5 ? Math.Pow(2 * t, p) / 2 : 1 - Math.Pow(2 - 2 * t, p) / 2;

        static double InBack(double t) => t * t * ((Back + 1) * t - Back);

        // A decaying sine that settles on 1: about three wobbles, the first overshooting.
        static double OutElastic(double t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            return Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1;
        }

        // Falls to 1 and bounces back up three times, each bounce a quarter of the last.
        static double OutBounce(double t)
        {
            const double k = 7.5625, w = 2.75;
            if (t < 1 / w) return k * t * t;
            if (t < 2 / w) { t -= 1.5 / w; return k * t * t + 0.75; }
            if (t < 2.5 / w) { t -= 2.25 / w; return k * t * t + 0.9375; }
            t -= 2.625 / w;
            return k * t * t + 0.984375;
        }
    }
}
