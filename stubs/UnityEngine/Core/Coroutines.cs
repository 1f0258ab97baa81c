// Stand-in for the Unity engine's coroutines (UnityEngine.Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Child }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_ResumeFrame;
        internal double m_ResumeTime;
        internal Coroutine m_Child;
        internal List<Coroutine> m_Waiters;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal static List<Coroutine> s_All = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            (owner.m_Coroutines ??= new List<Coroutine>()).Add(co);
            s_All.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            if (co.m_Done) return;
            if (co.m_Owner == null || !co.m_Owner.gameObject.activeInHierarchy) { Stop(co); return; }
            bool more;
            try
            {
                more = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Engine.ReportException(e);
                Finish(co);
                return;
            }
            if (co.m_Done) return; // stopped from inside
            if (!more) { Finish(co); return; }
            object y = co.m_Routine.Current;
            switch (y)
            {
                case WaitForSeconds w:
                    co.m_Wait = Coroutine.Wait.Seconds;
                    co.m_ResumeTime = Time.s_Time + w.m_Seconds;
                    break;
                case WaitForEndOfFrame _:
                    co.m_Wait = Coroutine.Wait.EndOfFrame;
                    co.m_ResumeFrame = Engine.InEndOfFrame ? Time.s_FrameCount + 1 : Time.s_FrameCount;
                    break;
                case Coroutine other when !other.m_Done:
                    co.m_Wait = Coroutine.Wait.Child;
                    co.m_Child = other;
                    (other.m_Waiters ??= new List<Coroutine>()).Add(co);
                    break;
                case IEnumerator nested:
                    var child = new Coroutine { m_Owner = co.m_Owner, m_Routine = nested };
                    co.m_Owner.m_Coroutines.Add(child);
                    s_All.Add(child);
                    co.m_Wait = Coroutine.Wait.Child;
                    co.m_Child = child;
                    child.m_Waiters = new List<Coroutine> { co };
                    Advance(child);
                    break;
                default:
                    // null, numbers and anything else: the next frame.
                    co.m_Wait = Coroutine.Wait.NextFrame;
                    co.m_ResumeFrame = Time.s_FrameCount + 1;
                    break;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Owner?.m_Coroutines?.Remove(co);
            if (co.m_Waiters == null) return;
            foreach (Coroutine w in co.m_Waiters.ToArray())
                if (!w.m_Done && w.m_Wait == Coroutine.Wait.Child && w.m_Child == co)
                {
                    w.m_Child = null;
                    Advance(w);
                }
        }

        public static void Stop(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Owner?.m_Coroutines?.Remove(co);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            if (owner.m_Coroutines == null) return;
            foreach (Coroutine co in owner.m_Coroutines.ToArray()) co.m_Done = true;
            owner.m_Coroutines.Clear();
        }

        // After Update: everything waiting for a frame or for time that has come.
        public static void RunFrame()
        {
            if (s_All.Count == 0) return;
            Coroutine[] snapshot = s_All.ToArray();
            int frame = Time.s_FrameCount;
            foreach (Coroutine co in snapshot)
            {
                if (co.m_Done) continue;
                bool due = co.m_Wait switch
                {
                    Coroutine.Wait.NextFrame => frame >= co.m_ResumeFrame,
                    Coroutine.Wait.Seconds => Time.s_Time >= co.m_ResumeTime - 1e-6,
                    _ => false,
                };
                if (due) Advance(co);
            }
        }

        public static void RunEndOfFrame()
        {
            if (s_All.Count == 0) return;
            Coroutine[] snapshot = s_All.ToArray();
            int frame = Time.s_FrameCount;
            foreach (Coroutine co in snapshot)
                if (!co.m_Done && co.m_Wait == Coroutine.Wait.EndOfFrame && frame >= co.m_ResumeFrame) Advance(co);
        }

        public static void Compact() => s_All.RemoveAll(c => c.m_Done);

        public static void Clear() => s_All.Clear();
    }
}
