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

        public void CancelInvoke(string methodName)
        {
            Scheduler.CancelInvokes(this, methodName);
        }
    }
}
