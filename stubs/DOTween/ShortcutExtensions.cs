// Stand-in for DOTween's shortcut methods on engine objects (DG.Tweening.ShortcutExtensions).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.Value(target, duration, () => target.position, v => target.position = Snap(v, snapping), endValue, Lerp.Vec3);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => DOTween.Value(target, duration, () => target.position.x,
                v => { Vector3 p = target.position; p.x = Snap(v, snapping); target.position = p; }, endValue, Lerp.Float);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => DOTween.Value(target, duration, () => target.position.y,
                v => { Vector3 p = target.position; p.y = Snap(v, snapping); target.position = p; }, endValue, Lerp.Float);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.Value(target, duration, () => target.localScale, v => target.localScale = v, endValue, Lerp.Vec3);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        // Turns the shortest way on each axis to the end angles.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            // DOTween's DORotate also takes a RotateMode argument, Fast by default; this stub has
            // none and always turns each Euler axis the short way round.
            Vector3 start = default(Vector3);
            Vector3 turn = default(Vector3);
            var t = new CoreTweener(duration,
                () =>
                {
                    start = target.rotation.eulerAngles;
                    turn = new Vector3(ShortAngle(endValue.x - start.x), ShortAngle(endValue.y - start.y), ShortAngle(endValue.z - start.z));
                },
                (e, atEnd) =>
                {
                    target.rotation = atEnd ? Quaternion.Euler(endValue)
                        : Quaternion.Euler(new Vector3(start.x + turn.x * e, start.y + turn.y * e, start.z + turn.z * e));
                });
            t.target = target;
            DOTween.Register(t);
            return t;
        }

        // Scales out toward start + punch and swings back and forth around the start, dying away;
        // elasticity 0..1 is how far the swings go past the start.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = default(Vector3);
            int swings = Math.Max(1, (int)Math.Round(vibrato * duration));
            float back = Math.Clamp(elasticity, 0f, 1f);
            var t = new CoreTweener(duration,
                () => start = target.localScale,
                (e, atEnd) =>
                {
                    if (atEnd) { target.localScale = start; return; }
                    float s = (float)Math.Sin(e * Math.PI * swings);
                    if (s < 0f) s *= back;
                    s *= 1f - e;
                    target.localScale = new Vector3(start.x + punch.x * s, start.y + punch.y * s, start.z + punch.z * s);
                });
            t.target = target;
            DOTween.Register(t);
            return t;
        }

        // Moves to endValue while hopping numJumps times jumpPower high; the Sequence targets the transform.
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = Math.Max(1, numJumps);
            Vector3 start = default(Vector3);
            var move = new CoreTweener(duration,
                () => start = target.position,
                (e, atEnd) =>
                {
                    if (atEnd) { target.position = Snap(endValue, snapping); return; }
                    Vector3 p = Lerp.Vec3(start, endValue, e);
                    double phase = e * jumps;
                    double f = phase - Math.Floor(phase);
                    p.y += (float)(jumpPower * 4 * f * (1 - f));
                    target.position = Snap(p, snapping);
                });
            move.ease = Ease.Linear;
            move.target = target;
            DOTween.Register(move);
            Sequence s = DOTween.Sequence();
            s.target = target;
            s.Append(move);
            return s;
        }

        // ---- SpriteRenderer ----

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => DOTween.Value(target, duration, () => target.color.a,
                v => { Color c = target.color; c.a = v; target.color = c; }, endValue, Lerp.Float);

        // ---- Camera ----

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
            => DOTween.Value(target, duration, () => target.orthographicSize, v => target.orthographicSize = v, endValue, Lerp.Float);

        // Shakes the camera's local position in its plane, strength units at most, vibrato moves a
        // second, each turning back within randomness degrees; fadeOut shrinks the moves to nothing.
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            int moves = Math.Max(2, (int)Math.Round(vibrato * duration));
            // Waypoints around the start: the start itself, moves - 1 random offsets, the start again.
            var points = new Vector3[moves + 1];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 1; i < moves; i++)
            {
                if (i > 1) angle = angle - 180f + UnityEngine.Random.Range(-randomness, randomness);
                float size = fadeOut ? strength * (1f - (i - 1) / (float)(moves - 1)) : strength;
                double rad = angle * Math.PI / 180.0;
                points[i] = new Vector3((float)(Math.Cos(rad) * size), (float)(Math.Sin(rad) * size), 0f);
            }

            Vector3 start = default(Vector3);
            var t = new CoreTweener(duration,
                () => start = target.transform.localPosition,
                (e, atEnd) =>
                {
                    if (atEnd) { target.transform.localPosition = start; return; }
                    float k = e * moves;
                    int i = Math.Clamp((int)Math.Floor(k), 0, moves - 1);
                    Vector3 o = Lerp.Vec3(points[i], points[i + 1], k - i);
                    target.transform.localPosition = new Vector3(start.x + o.x, start.y + o.y, start.z + o.z);
                });
            t.ease = Ease.Linear;
            t.target = target;
            DOTween.Register(t);
            return t;
        }

        // ---- any Component: by target ----

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target, withCallbacks);

        // ---- helpers ----

        internal static float ShortAngle(float degrees)
        {
            float d = degrees % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        internal static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;

        internal static Vector3 Snap(Vector3 v, bool snapping)
            => snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;

        internal static Vector2 Snap(Vector2 v, bool snapping)
            => snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v;
    }
}
