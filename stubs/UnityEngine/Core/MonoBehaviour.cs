// Stand-in for the Unity engine: MonoBehaviour (coroutines, Invoke, print).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public MonoBehaviour()
        {
        }

        public bool useGUILayout { get; set; } = true;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        // ---- Coroutines ----

        /// <summary>Runs the routine to its first yield now, then steps it once a frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new System.NullReferenceException("routine is null");
            }
            if (!CanStartCoroutine())
            {
                return null;
            }
            return Scheduler.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Messages.FindForCall(GetType(), methodName, value, value != null);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!CanStartCoroutine())
            {
                return null;
            }
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            IEnumerator routine = (IEnumerator)method.Invoke(this, args);
            return Scheduler.Start(this, routine, methodName);
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine)
        {
            return StartCoroutine(routine);
        }

        private bool CanStartCoroutine()
        {
            if (m_GameObject != null && !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return false;
            }
            return true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Scheduler.Stop(this, c => c.m_Routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Scheduler.Stop(this, c => c == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Scheduler.Stop(this, c => c.m_MethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Scheduler.Stop(this, c => true);
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            Scheduler.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Scheduler.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Scheduler.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Scheduler.CancelInvokes(this, methodName);
        }

        public bool IsInvoking()
        {
            return Scheduler.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return Scheduler.IsInvoking(this, methodName);
        }
    }
}
