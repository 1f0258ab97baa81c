// Stand-in for DOTween's entry point (DG.Tweening.DOTween) and the hidden object that runs the tweens.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    /// <summary>
    /// Only None exists in this stub, while DOTween also has scramble modes (All, Uppercase,
    /// Lowercase, Numerals, Custom) that fill the characters not yet revealed with random ones.
    /// </summary>
    public enum ScrambleMode { None }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenRunner runner;

        // ---- creation ----

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Register(s);
            return s;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Value(null, duration, () => getter(), v => setter(v), endValue, Lerp.Float);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Value(null, duration, () => getter(), v => setter(v), endValue, Lerp.Int);

        public static Tweener To(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration)
        {
            var t = new StringTweener(duration, () => getter(), v => setter(v), endValue);
            Register(t);
            return t;
        }

        // ---- control by target ----

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in Find(targetOrId))
            {
                t.Kill(complete);
                n++;
            }
            return n;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int n = 0;
            foreach (Tween t in Find(targetOrId))
            {
                t.Complete(withCallbacks);
                n++;
            }
            return n;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            // alsoCheckIfIsPlaying is ignored here, so any active tween on the target counts; in
            // DOTween, passing true also requires the tween to be playing.
            return Find(targetOrId).Count > 0;
        }

        // ---- internals ----

        // Root tweens only: a tween inside a Sequence is driven and controlled by the Sequence.
        static List<Tween> Find(object target)
        {
            var found = new List<Tween>();
            if (target == null) return found;
            CheckRunner();
            foreach (Tween t in tweens)
            {
                // Only the tween's target is matched here; DOTween's targetOrId calls also match
                // tweens by the id given with SetId.
                if (t.isActive && t.target != null && (ReferenceEquals(t.target, target) || t.target.Equals(target)))
                {
                    found.Add(t);
                }
            }
            return found;
        }

        internal static Tweener Value<T>(object target, float duration, Func<T> get, Action<T> set, T end, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            var t = new CoreTweener(duration, () => start = get(), (e, atEnd) => set(atEnd ? end : lerp(start, end, e)));
            t.target = target;
            Register(t);
            return t;
        }

        internal static void Register(Tween t)
        {
            CheckRunner();
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenRunner>();
            }
            tweens.Add(t);
        }

        internal static void Unregister(Tween t)
        {
            tweens.Remove(t);
        }

        // The runner is gone (Engine.Reset destroyed it): the tweens of that world go with it.
        static void CheckRunner()
        {
            if (runner == null && tweens.Count > 0)
            {
                foreach (Tween t in tweens) t.Deactivate();
                tweens.Clear();
            }
        }

        internal static void Tick()
        {
            // Tweens made during this pass (in callbacks) start on the next one.
            Tween[] now = tweens.ToArray();
            foreach (Tween t in now)
            {
                if (!t.isActive || t.parent != null) continue;
                if (t.TargetDestroyed())
                {
                    Remove(t);
                    continue;
                }
                t.Advance(t.unscaledUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                if (t.failed || t.isCompleteFlag) Remove(t);
            }
        }

        internal static void Remove(Tween t)
        {
            t.Deactivate();
            tweens.Remove(t);
        }
    }

    internal sealed class DOTweenRunner : MonoBehaviour
    {
        void Update()
        {
            DOTween.Tick();
        }
    }

    internal static class Lerp
    {
        internal static float Float(float a, float b, float t) => a + (b - a) * t;
        internal static int Int(int a, int b, float t) => (int)Math.Round(a + (b - a) * (double)t);
        internal static Vector2 Vec2(Vector2 a, Vector2 b, float t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        internal static Vector3 Vec3(Vector3 a, Vector3 b, float t)
            => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }
}
