// Stand-in for the Unity engine: Component and Behaviour (a component's place on its GameObject, enabled).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        // Lifecycle state kept by the engine loop.
        internal bool m_Awoken;
        internal bool m_InAwake;
        internal bool m_EnableSent;
        internal bool m_Started;
        internal bool m_StartQueued;
        internal bool m_Destroying;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject != null ? m_GameObject.transform : null; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        /// <summary>Whether the engine treats the component as switched on (Behaviour.enabled).</summary>
        internal virtual bool IsEnabledForMessages
        {
            get { return !m_Destroying; }
        }

        internal override string GetName()
        {
            return m_GameObject != null ? m_GameObject.name : base.GetName();
        }

        internal override void SetName(string value)
        {
            if (m_GameObject != null)
            {
                m_GameObject.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public bool CompareTag(string tag)
        {
            return m_GameObject.CompareTag(tag);
        }

        /// <summary>
        /// Unity also offers GetComponent by Type and by name; this stub has only the generic form.
        /// </summary>
        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        /// <summary>
        /// Unity's Component also has SendMessageUpwards and BroadcastMessage, which this stub
        /// lacks.
        /// </summary>
        public void SendMessage(string methodName)
        {
            m_GameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            m_GameObject.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            m_GameObject.SendMessage(methodName, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            m_GameObject.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        /// <summary>Switching it runs OnEnable/OnDisable when the GameObject is active, as Unity.</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (m_GameObject != null)
                {
                    World.Reconcile(m_GameObject);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; }
        }

        internal override bool IsEnabledForMessages
        {
            get { return m_Enabled && !m_Destroying; }
        }
    }
}
