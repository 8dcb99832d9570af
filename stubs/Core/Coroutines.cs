// Stand-in for Unity's coroutines (Unity engine): Coroutine, yield instructions and the scheduler that resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // A yielded IEnumerator whose MoveNext answers "keep waiting"; checked once a frame.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    // Unscaled (host) time, so it also runs while Time.timeScale is 0.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Seconds;
        double m_Until = -1;
        public WaitForSecondsRealtime(float time) { m_Seconds = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0) m_Until = Time.s_Unscaled + m_Seconds;
                if (Time.s_Unscaled + 1e-6 < m_Until) return true;
                m_Until = -1;
                return false;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, Fixed, EndOfFrame, Other }

        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static int s_Phase;

        internal MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        bool m_Done;
        Wait m_Wait;
        double m_Until;
        int m_Frame, m_YieldPhase;
        List<Coroutine> m_Waiters;

        Coroutine() { }

        // Runs the routine up to its first yield now, as Unity does.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            co.Advance();
            return co;
        }

        void Advance()
        {
            while (!m_Done)
            {
                if (!m_Owner || !m_Owner.gameObject.activeInHierarchy) { Stop(); return; }
                IEnumerator top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (m_Done) return;
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                m_Frame = Time.frameCount;
                m_YieldPhase = s_Phase;
                switch (y)
                {
                    case null: m_Wait = Wait.Frame; return;
                    case WaitForSeconds w: m_Wait = Wait.Seconds; m_Until = Time.s_Time + w.m_Seconds; return;
                    case WaitForFixedUpdate _: m_Wait = Wait.Fixed; return;
                    case WaitForEndOfFrame _: m_Wait = Wait.EndOfFrame; return;
                    case Coroutine c:
                        if (c.m_Done) continue;
                        m_Wait = Wait.Other;
                        (c.m_Waiters ??= new List<Coroutine>()).Add(this);
                        return;
                    case IEnumerator nested: m_Stack.Push(nested); continue;
                    default: m_Wait = Wait.Frame; return;
                }
            }
        }

        // Ends this coroutine; coroutines waiting on it go on right away.
        internal void Stop()
        {
            if (m_Done) return;
            m_Done = true;
            s_Running.Remove(this);
            Release();
        }

        void Release()
        {
            if (m_Waiters == null) return;
            foreach (Coroutine w in m_Waiters.ToArray())
                if (!w.m_Done) w.Advance();
            m_Waiters = null;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            List<Coroutine> mine = s_Running.FindAll(c => c.m_Owner == owner);
            foreach (Coroutine c in mine) { c.m_Done = true; s_Running.Remove(c); }
            foreach (Coroutine c in mine) c.Release();
        }

        // Update phase: null, WaitForSeconds and custom waits; fixed and end-of-frame phases for their yields.
        internal static void Resume(Wait phase)
        {
            s_Phase++;
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done || c.m_YieldPhase == s_Phase) continue;
                bool ready;
                switch (phase)
                {
                    case Wait.Frame:
                        ready = c.m_Frame < Time.frameCount &&
                                (c.m_Wait == Wait.Frame || c.m_Wait == Wait.Seconds && Time.s_Time + 1e-6 >= c.m_Until);
                        break;
                    default: ready = c.m_Wait == phase; break;
                }
                if (ready) c.Advance();
                else if (!c.m_Owner || !c.m_Owner.gameObject.activeInHierarchy) c.Stop();
            }
        }

        internal static void Clear() => s_Running.Clear();
    }
}
