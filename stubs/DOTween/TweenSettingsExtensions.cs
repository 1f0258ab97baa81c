// Stand-in for DOTween's settings and Sequence-building methods (DG.Tweening.TweenSettingsExtensions).
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null) t.target = target;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.isActive && t.parent == null) t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.isActive) t.ease = ease;
            return t;
        }

        // isIndependentUpdate: TRUE runs the tween on unscaled time, so it moves while Time.timeScale is 0.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.isActive) t.unscaledUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.isActive) t.onComplete = action;
            return t;
        }

        // Options of a string tween (others ignore them).
        public static Tweener SetOptions(this Tweener t, bool richTextEnabled, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // scrambleMode and scrambleChars are ignored here, and only the rich text flag is set;
            // in DOTween, a scramble mode other than None shows random characters in place of the
            // ones not yet revealed.
            if (t is StringTweener s)
            {
                s.richText = richTextEnabled;
            }
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (Open(s)) s.AddTween(s.AppendPosition, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (Open(s)) s.AddTween(s.JoinPosition, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (Open(s)) s.AddTween(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (Open(s)) s.AddInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (Open(s)) s.AddCallback(s.AppendPosition, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (Open(s)) s.AddCallback(atPosition, callback);
            return s;
        }

        /// <summary>
        /// Only a killed Sequence is refused here; DOTween also refuses to add to a Sequence once
        /// it has started.
        /// </summary>
        static bool Open(Sequence s) => s != null && s.isActive;
    }
}
