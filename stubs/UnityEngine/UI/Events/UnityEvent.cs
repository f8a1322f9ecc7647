// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent, UnityEvent<...>, UnityAction delegates).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>
    /// Holds the listeners added by code. Persistent listeners (the ones a scene wires in the
    /// inspector) do not exist here: the Player calls those methods itself.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners added at run time are not serialized, so a copy made by Instantiate has none.
        [NonSerialized]
        private List<Delegate> m_Calls;

        private List<Delegate> Calls
        {
            get
            {
                if (m_Calls == null)
                {
                    m_Calls = new List<Delegate>();
                }
                return m_Calls;
            }
        }

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                Calls.Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            // Removes every registration of the same target and method, as Unity does.
            Calls.RemoveAll(c => c.Equals(call));
        }

        // A copy, so listeners may add or remove listeners while the event runs.
        protected Delegate[] GetCalls()
        {
            return Calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            Calls.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction<T0, T1>)call)(arg0, arg1);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction<T0, T1, T2>)call)(arg0, arg1, arg2);
            }
        }
    }
}
