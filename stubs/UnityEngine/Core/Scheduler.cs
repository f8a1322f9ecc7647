// Stand-in for the Unity engine: the coroutine and Invoke scheduler the engine loop steps once a frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Every running coroutine and pending Invoke sits in one of two static lists that the engine
    /// loop steps. Start runs a routine up to its first yield at once. Each yield is stored as a
    /// kind of wait plus the frame, time or object it waits on, and the Run methods resume whatever
    /// is due. Invoke times use the scaled, stepped Time.s_Time rather than a real clock.
    /// </summary>
    internal static class Scheduler
    {
        internal enum Wait
        {
            Running,
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Coroutine,
            Poll
        }

        private sealed class PendingInvoke
        {
            internal MonoBehaviour Owner;
            internal string MethodName;
            internal double Time;
            internal bool Repeating;
            internal float RepeatRate;
            internal bool Cancelled;
        }

        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();

        // ---- Coroutines ----

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine coroutine = new Coroutine();
            coroutine.m_Owner = owner;
            coroutine.m_Routine = routine;
            coroutine.m_MethodName = methodName;
            s_Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        // Runs the routine until it waits or ends; an exception is logged and ends it (as Unity).
        private static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                c.m_Wait = Wait.Running;
                bool moved;
                try
                {
                    moved = c.m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c, false);
                    return;
                }
                if (c.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    Finish(c, true);
                    return;
                }
                if (!SetWait(c, c.m_Routine.Current))
                {
                    return;
                }
            }
        }

        // Records what the coroutine waits for; true when it may go on at once (a nested routine that ended).
        private static bool SetWait(Coroutine c, object yielded)
        {
            c.m_WaitFrame = Time.frameCount;
            c.m_WaitObject = null;
            if (yielded is WaitForSeconds)
            {
                c.m_Wait = Wait.Seconds;
                c.m_WaitTime = Time.s_Time + ((WaitForSeconds)yielded).m_Seconds;
                return false;
            }
            if (yielded is WaitForEndOfFrame)
            {
                c.m_Wait = Wait.EndOfFrame;
                return false;
            }
            if (yielded is WaitForFixedUpdate)
            {
                c.m_Wait = Wait.FixedUpdate;
                return false;
            }
            Coroutine nested = yielded as Coroutine;
            if (nested == null && yielded is IEnumerator && !(yielded is CustomYieldInstruction))
            {
                nested = Start(c.m_Owner, (IEnumerator)yielded, null);
            }
            if (nested != null)
            {
                if (nested.m_Done)
                {
                    return true;
                }
                nested.m_Waiter = c;
                c.m_Wait = Wait.Coroutine;
                c.m_WaitObject = nested;
                return false;
            }
            if (yielded is CustomYieldInstruction || yielded is AsyncOperation)
            {
                c.m_Wait = Wait.Poll;
                c.m_WaitObject = yielded;
                return false;
            }
            c.m_Wait = Wait.NextFrame;
            return false;
        }

        private static void Finish(Coroutine c, bool resumeWaiterNow)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
            Coroutine waiter = c.m_Waiter;
            c.m_Waiter = null;
            if (waiter == null || waiter.m_Done)
            {
                return;
            }
            if (resumeWaiterNow)
            {
                Step(waiter);
            }
            else
            {
                waiter.m_Wait = Wait.NextFrame;
                waiter.m_WaitFrame = Time.frameCount;
            }
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Owner == (object)owner && !c.m_Done && match(c))
                {
                    Finish(c, false);
                }
            }
        }

        internal static void RunFixedUpdateWaits()
        {
            ResumeAll(Wait.FixedUpdate);
        }

        internal static void RunEndOfFrameWaits()
        {
            ResumeAll(Wait.EndOfFrame);
        }

        private static void ResumeAll(Wait wait)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (!c.m_Done && c.m_Wait == wait)
                {
                    Step(c);
                }
            }
        }

        /// <summary>After Update: yield null, WaitForSeconds, custom waits, AsyncOperation, WWW.</summary>
        internal static void RunUpdateWaits()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done || Time.frameCount <= c.m_WaitFrame)
                {
                    continue;
                }
                switch (c.m_Wait)
                {
                    case Wait.NextFrame:
                        Step(c);
                        break;
                    case Wait.Seconds:
                        if (Time.s_Time + Time.Epsilon >= c.m_WaitTime)
                        {
                            Step(c);
                        }
                        break;
                    case Wait.Poll:
                        if (!StillWaiting(c))
                        {
                            Step(c);
                        }
                        break;
                }
            }
        }

        private static bool StillWaiting(Coroutine c)
        {
            AsyncOperation operation = c.m_WaitObject as AsyncOperation;
            if (operation != null)
            {
                return !operation.isDone;
            }
            try
            {
                return ((IEnumerator)c.m_WaitObject).MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(c, false);
                return true;
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float repeatRate)
        {
            PendingInvoke invoke = new PendingInvoke();
            invoke.Owner = owner;
            invoke.MethodName = methodName;
            invoke.Time = Time.s_Time + delay;
            invoke.Repeating = repeatRate >= 0f;
            invoke.RepeatRate = repeatRate;
            s_Invokes.Add(invoke);
        }

        /// <summary>Calls the invokes that are due (scaled time); a repeating one is due again repeatRate later.</summary>
        internal static void RunInvokes()
        {
            foreach (PendingInvoke invoke in s_Invokes.ToArray())
            {
                if (invoke.Cancelled || invoke.Owner.m_Destroyed)
                {
                    s_Invokes.Remove(invoke);
                    continue;
                }
                if (Time.s_Time + Time.Epsilon < invoke.Time)
                {
                    continue;
                }
                if (invoke.Repeating)
                {
                    invoke.Time += invoke.RepeatRate > 0f ? invoke.RepeatRate : Time.deltaTime;
                }
                else
                {
                    s_Invokes.Remove(invoke);
                }
                if (!Messages.CallByName(invoke.Owner, invoke.MethodName))
                {
                    Debug.LogError("Trying to Invoke method: " + invoke.Owner.GetType().Name + "." + invoke.MethodName + " couldn't be called.");
                }
            }
        }

        internal static void CancelInvokes(MonoBehaviour owner, string methodName)
        {
            foreach (PendingInvoke invoke in s_Invokes.ToArray())
            {
                if (invoke.Owner == (object)owner && (methodName == null || invoke.MethodName == methodName))
                {
                    invoke.Cancelled = true;
                    s_Invokes.Remove(invoke);
                }
            }
        }

        /// <summary>A destroyed behaviour's coroutines and invokes end.</summary>
        internal static void RemoveOwner(MonoBehaviour owner)
        {
            Stop(owner, c => true);
            CancelInvokes(owner, null);
        }

        internal static void Clear()
        {
            foreach (Coroutine c in s_Coroutines)
            {
                c.m_Done = true;
            }
            s_Coroutines.Clear();
            s_Invokes.Clear();
        }
    }
}
