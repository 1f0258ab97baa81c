// Stand-in for DOTween's easing (DG.Tweening.Ease and the curves behind it).
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        OutSine,
        OutQuad,
        OutElastic,
        OutBack,
        OutBounce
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
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.OutQuad: return (float)OutPow(t, 2);
                case Ease.OutElastic: return (float)OutElastic(t);
                case Ease.OutBack: return (float)(1 - InBack(1 - t));
                case Ease.OutBounce: return (float)OutBounce(t);
                default: return (float)OutPow(t, 2);
            }
        }

        static double OutPow(double t, int p) => 1 - Math.Pow(1 - t, p);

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
