// Stand-in for DOTween's tween objects (DG.Tweening.Tween, Tweener, Sequence).
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal bool unscaledUpdate;
        internal Ease ease = Ease.Unset;
        internal TweenCallback onComplete;
        internal Sequence parent;

        internal bool isActive = true;
        internal bool isCompleteFlag;
        internal bool failed;          // target destroyed or getter/setter threw: killed without callbacks
        internal float rootTime;       // time run since the first update, delay included (root tweens only)

        internal abstract float Duration { get; }

        // Moves to a position of the tween's own timeline (0..Duration, delay excluded); fires OnComplete
        // when it reaches the end. internalCallbacks: whether a Sequence's inserted callbacks run.
        internal abstract void Goto(float position, bool internalCallbacks);

        internal virtual void Deactivate() { isActive = false; }

        // One frame of a root tween, from the hidden runner.
        internal void Advance(float dt)
        {
            rootTime += dt;
            if (rootTime < delay) return;
            float position = rootTime - delay;
            float d = Duration;
            Goto(position < d ? position : d, true);
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                // As DOTween's safe mode: an error inside a tween callback is logged, the tweens go on.
                UnityEngine.Debug.LogWarning("DOTween: an error inside a tween callback was taken care of > " + e);
            }
        }

        internal bool TargetDestroyed()
        {
            return target is UnityEngine.Object o && o == null;
        }
    }

    public abstract class Tweener : Tween
    {
        internal float duration;
        bool started;

        internal override float Duration => duration;

        protected abstract void Startup();
        protected abstract void Apply(float easedProgress, bool atEnd);

        internal override void Goto(float position, bool internalCallbacks)
        {
            if (!isActive || failed) return;
            if (TargetDestroyed()) { failed = true; return; }
            bool atEnd = position >= duration;
            try
            {
                if (!started)
                {
                    started = true;
                    Startup();
                }
                float eased = atEnd ? 1f : EaseCurves.Evaluate(ease == Ease.Unset ? DOTween.defaultEaseType : ease, position / duration);
                Apply(eased, atEnd);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("DOTween: a tween's target or getter/setter failed, the tween is killed > " + e.Message);
                failed = true;
                return;
            }
            if (atEnd && !isCompleteFlag)
            {
                isCompleteFlag = true;
                Invoke(onComplete);
            }
        }
    }

    // A tweener whose start is read and whose value is written by closures.
    internal sealed class CoreTweener : Tweener
    {
        readonly Action startup;
        readonly Action<float, bool> apply;

        internal CoreTweener(float duration, Action startup, Action<float, bool> apply)
        {
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
        }

        protected override void Startup() { startup?.Invoke(); }
        protected override void Apply(float easedProgress, bool atEnd) { apply(easedProgress, atEnd); }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            internal float start;
            internal Tween tween;
            internal TweenCallback callback;
            internal bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float duration;
        float lastAddedPosition;
        float lastPosition = -1f;

        internal override float Duration => duration;

        internal void AddTween(float position, Tween t)
        {
            if (t == null || t == this || !t.isActive || t.parent != null) return;
            DOTween.Unregister(t);
            t.parent = this;
            float start = position + t.delay;
            t.delay = 0f;
            AddItem(new Item { start = start, tween = t });
            lastAddedPosition = position;
            float end = start + t.Duration;
            if (end > duration) duration = end;
        }

        internal void AddCallback(float position, TweenCallback callback)
        {
            AddItem(new Item { start = position, callback = callback });
            lastAddedPosition = position;
            if (position > duration) duration = position;
        }

        internal void AddInterval(float interval)
        {
            lastAddedPosition = duration;
            duration += interval;
        }

        internal float AppendPosition => duration;
        internal float JoinPosition => lastAddedPosition;

        // Kept ordered by start time, insertion order among equals.
        void AddItem(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].start > item.start) i--;
            items.Insert(i, item);
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (Item item in items)
            {
                if (item.tween != null) item.tween.Deactivate();
            }
        }

        internal override void Goto(float position, bool internalCallbacks)
        {
            if (!isActive || failed) return;
            bool atEnd = position >= duration;
            float eased = atEnd ? duration
                : duration * EaseCurves.Evaluate(ease == Ease.Unset ? Ease.Linear : ease, position / duration);
            if (eased < 0f) eased = 0f;
            if (eased > duration) eased = duration;

            // Visit every start and end passed on the way, in time order, so that callbacks and nested
            // completions happen in timeline order even when a frame (or Complete) jumps far.
            if (eased > lastPosition)
            {
                var stops = new List<float>();
                foreach (Item item in items)
                {
                    AddStop(stops, item.start, eased);
                    if (item.tween != null) AddStop(stops, item.start + item.tween.Duration, eased);
                }
                stops.Sort();
                foreach (float stop in stops)
                {
                    Pass(stop, internalCallbacks);
                    if (!isActive || failed) return;
                }
            }
            Pass(eased, internalCallbacks);
            if (!isActive || failed) return;
            if (eased > lastPosition) lastPosition = eased;

            if (atEnd && !isCompleteFlag)
            {
                isCompleteFlag = true;
                Invoke(onComplete);
            }
        }

        void AddStop(List<float> stops, float time, float upTo)
        {
            if (time > lastPosition && time < upTo && !stops.Contains(time)) stops.Add(time);
        }

        void Pass(float position, bool internalCallbacks)
        {
            for (int i = 0; i < items.Count; i++)
            {
                Item item = items[i];
                if (item.start > position) break;
                if (item.tween == null)
                {
                    if (item.fired) continue;
                    item.fired = true;
                    if (internalCallbacks) Invoke(item.callback);
                }
                else
                {
                    Tween t = item.tween;
                    if (t.isCompleteFlag || !t.isActive) continue;
                    float local = position - item.start;
                    t.Goto(local < t.Duration ? local : t.Duration, internalCallbacks);
                    // A nested tween whose target is gone drops out; the rest of the Sequence goes on.
                    if (t.failed) t.Deactivate();
                }
                if (!isActive || failed) return;
            }
        }
    }
}
