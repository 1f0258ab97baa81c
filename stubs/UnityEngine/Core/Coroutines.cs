// Stand-in for the Unity engine's coroutines (UnityEngine.Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Child }

        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal bool _done;
        internal Wait _wait;
        internal int _resumeFrame;
        internal double _resumeTime;
        internal Coroutine _child;
        internal List<Coroutine> _waiters;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal static List<Coroutine> _all = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { _owner = owner, _routine = routine };
            (owner._coroutines ??= new List<Coroutine>()).Add(co);
            _all.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            if (co._done) return;
            // Here a coroutine started on an inactive object is stopped with no log, but Start
            // still returns it. Unity instead logs an error and does not start the coroutine.
            if (co._owner == null || !co._owner.gameObject.activeInHierarchy) { Stop(co); return; }
            bool more;
            try
            {
                more = co._routine.MoveNext();
            }
            catch (Exception e)
            {
                Engine.ReportException(e);
                Finish(co);
                return;
            }
            if (co._done) return; // stopped from inside
            if (!more) { Finish(co); return; }
            object y = co._routine.Current;
            switch (y)
            {
                case WaitForSeconds w:
                    co._wait = Coroutine.Wait.Seconds;
                    co._resumeTime = Time._time + w._seconds;
                    break;
                case WaitForEndOfFrame _:
                    co._wait = Coroutine.Wait.EndOfFrame;
                    co._resumeFrame = Engine.InEndOfFrame ? Time._frameCount + 1 : Time._frameCount;
                    break;
                case Coroutine other when !other._done:
                    co._wait = Coroutine.Wait.Child;
                    co._child = other;
                    (other._waiters ??= new List<Coroutine>()).Add(co);
                    break;
                case IEnumerator nested:
                    var child = new Coroutine { _owner = co._owner, _routine = nested };
                    co._owner._coroutines.Add(child);
                    _all.Add(child);
                    co._wait = Coroutine.Wait.Child;
                    co._child = child;
                    child._waiters = new List<Coroutine> { co };
                    Advance(child);
                    break;
                default:
                    // null, numbers and anything else: the next frame.
                    co._wait = Coroutine.Wait.NextFrame;
                    co._resumeFrame = Time._frameCount + 1;
                    break;
            }
        }

        private static void Finish(Coroutine co)
        {
            co._done = true;
            co._owner?._coroutines?.Remove(co);
            if (co._waiters == null) return;
            foreach (Coroutine w in co._waiters.ToArray())
                if (!w._done && w._wait == Coroutine.Wait.Child && w._child == co)
                {
                    w._child = null;
                    Advance(w);
                }
        }

        public static void Stop(Coroutine co)
        {
            if (co._done) return;
            co._done = true;
            co._owner?._coroutines?.Remove(co);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            if (owner._coroutines == null) return;
            foreach (Coroutine co in owner._coroutines.ToArray()) co._done = true;
            owner._coroutines.Clear();
        }

        // After Update: everything waiting for a frame or for time that has come.
        public static void RunFrame()
        {
            if (_all.Count == 0) return;
            Coroutine[] snapshot = _all.ToArray();
            int frame = Time._frameCount;
            foreach (Coroutine co in snapshot)
            {
                if (co._done) continue;
                bool due = co._wait switch
                {
                    Coroutine.Wait.NextFrame => frame >= co._resumeFrame,
                    Coroutine.Wait.Seconds => Time._time >= co._resumeTime - 1e-6,
                    _ => false,
                };
                if (due) Advance(co);
            }
        }

        public static void RunEndOfFrame()
        {
            if (_all.Count == 0) return;
            Coroutine[] snapshot = _all.ToArray();
            int frame = Time._frameCount;
            foreach (Coroutine co in snapshot)
                if (!co._done && co._wait == Coroutine.Wait.EndOfFrame && frame >= co._resumeFrame) Advance(co);
        }

        public static void Compact() => _all.RemoveAll(c => c._done);

        public static void Clear() => _all.Clear();
    }
}
