// Stand-in for DOTween's control methods on a tween (DG.Tweening.TweenExtensions).
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        // complete: jump to the end first (OnComplete fires); otherwise OnComplete never fires.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!Controllable(t)) return;
            if (complete) Complete(t, false);
            else DOTween.Remove(t);
        }

        // Jumps to the end values and fires OnComplete (nested tweens' too); withCallbacks: also a
        // Sequence's inserted callbacks not yet reached.
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (!Controllable(t)) return;
            if (!t.isCompleteFlag) t.Goto(t.Duration, withCallbacks);
            DOTween.Remove(t);
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.isActive && !t.isCompleteFlag;
        }

        public static bool IsComplete(this Tween t)
        {
            return t != null && t.isActive && t.isCompleteFlag;
        }

        // Killed tweens, and tweens inside a Sequence, can't be controlled on their own.
        static bool Controllable(Tween t) => t != null && t.isActive && t.parent == null;
    }
}
