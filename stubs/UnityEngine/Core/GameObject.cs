// Stand-in for the Unity engine: GameObject (components, tag, layer, active flags, lookups, messages).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        // False for prefabs (Resources, prefab builders): they are not found and never wake up.
        internal bool m_InScene;
        internal bool m_DontDestroyOnLoad;
        internal bool m_Destroying;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_InScene = World.PrefabDepth == 0;
            if (m_InScene)
            {
                World.Register(this);
            }
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored as the tag here, and CompareTag just compares strings, while
            // Unity throws a UnityException when the tag is not defined in the project.
            set { m_Tag = value ?? "Untagged"; }
        }

        /// <summary>
        /// Any int is stored as the layer here, while Unity accepts only layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_InScene || m_Destroying || !m_ActiveSelf)
                {
                    return false;
                }
                Transform parent = m_Transform.m_Parent;
                return parent == null || parent.m_GameObject.activeInHierarchy;
            }
        }

        /// <summary>Runs OnEnable/OnDisable (and a first Awake) on the subtree's components, as Unity.</summary>
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            World.RefreshTree(this);
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        // ---- Components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds the component; Awake and OnEnable run at once when the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType != typeof(Transform) && !componentType.IsInstanceOfType(m_Transform))
                {
                    ReplaceTransform(componentType);
                }
                return componentType.IsInstanceOfType(m_Transform) ? m_Transform : null;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            Component component = CreateComponent(componentType);
            SerializedFields.FillDefaults(component);
            World.Reconcile(this);
            return component;
        }

        internal Component CreateComponent(Type componentType)
        {
            Component component;
            try
            {
                component = (Component)Activator.CreateInstance(componentType, true);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            component.m_GameObject = this;
            m_Components.Add(component);
            return component;
        }

        /// <summary>A RectTransform takes the place of the plain Transform (as adding a UI component does).</summary>
        internal void ReplaceTransform(Type transformType)
        {
            Transform old = m_Transform;
            Transform replacement = (Transform)Activator.CreateInstance(transformType, true);
            replacement.m_GameObject = this;
            replacement.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = replacement;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = replacement;
                replacement.m_Children.Add(child);
            }
            old.m_Children.Clear();
            m_Components[0] = replacement;
            m_Transform = replacement;
            replacement.m_LocalRotation = old.m_LocalRotation;
            replacement.m_LocalScale = old.m_LocalScale;
            // A new RectTransform starts at anchoredPosition zero, as in Unity (not at the anchors' opposite).
            RectTransform rect = replacement as RectTransform;
            if (rect != null)
            {
                rect.anchoredPosition3D = old.localPosition;
            }
            else
            {
                replacement.localPosition = old.localPosition;
            }
            old.m_Destroyed = true;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in m_Components)
            {
                if (!component.m_Destroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_Components)
            {
                if (!component.m_Destroyed && component is T)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> results = new List<T>();
            GetComponents(results);
            return results.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            Collect(this, typeof(T), false, false, true, results);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return FirstOf<T>(typeof(T), true, false, includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> results = new List<T>();
            GetComponentsInChildren(includeInactive, results);
            return results.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(this, typeof(T), true, false, includeInactive, results);
        }

        public T GetComponentInParent<T>()
        {
            return FirstOf<T>(typeof(T), false, true, false);
        }

        private T FirstOf<T>(Type type, bool children, bool parents, bool includeInactive)
        {
            List<T> results = new List<T>();
            Collect(this, type, children, parents, includeInactive, results);
            return results.Count > 0 ? results[0] : default(T);
        }

        // Depth first over the subtree (children) or up the parents; inactive objects only when asked.
        private static void Collect<T>(GameObject go, Type type, bool children, bool parents, bool includeInactive, List<T> results)
        {
            if (includeInactive || go.activeInHierarchy)
            {
                foreach (Component component in go.m_Components)
                {
                    if (!component.m_Destroyed && type.IsInstanceOfType(component))
                    {
                        results.Add((T)(object)component);
                    }
                }
            }
            if (children)
            {
                foreach (Transform child in go.m_Transform.m_Children.ToArray())
                {
                    Collect(child.m_GameObject, type, true, false, includeInactive, results);
                }
            }
            if (parents && go.m_Transform.m_Parent != null)
            {
                Collect(go.m_Transform.m_Parent.m_GameObject, type, false, true, includeInactive, results);
            }
        }

        // ---- Scene lookups ----

        /// <summary>An active GameObject by name, or by path ("a/b", "/root/child").</summary>
        public static GameObject Find(string name)
        {
            return World.FindGameObject(name);
        }

        // ---- Messages ----

        public void SendMessage(string methodName)
        {
            Messages.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Messages.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Messages.SendMessage(this, methodName, null, false, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Messages.SendMessage(this, methodName, value, true, options);
        }
    }
}
