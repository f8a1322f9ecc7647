// Stand-in for the Unity engine: what a coroutine may yield (Coroutine, WaitForSeconds, WaitUntil, custom waits ...).
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine; the engine steps it once a frame (see Scheduler).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;

        internal Scheduler.Wait m_Wait;
        internal int m_WaitFrame;
        internal double m_WaitTime;
        internal object m_WaitObject;
        // The coroutine that yielded this one and resumes when it ends.
        internal Coroutine m_Waiter;

        internal Coroutine()
        {
        }
    }

    /// <summary>Waits the given time in scaled time (Time.time).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>Keeps the coroutine waiting as long as keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    /// <summary>Waits in unscaled time (Time.realtimeSinceStartup).</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_WaitUntil;

        public WaitForSecondsRealtime(float time)
        {
            m_WaitUntil = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < m_WaitUntil; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }
}
