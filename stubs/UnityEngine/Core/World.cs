// Stand-in for the Unity engine: the scene's objects and their lifecycle (Awake, OnEnable, Start, OnDisable, OnDestroy).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class World
    {
        private sealed class PendingDestroy
        {
            internal Object Target;
            internal double Time;
        }

        /// <summary>The scene's GameObjects (active or not) in creation order; prefabs are not here.</summary>
        internal static readonly List<GameObject> Objects = new List<GameObject>();

        // While a scene is being built, Awake and OnEnable wait until its references are filled.
        internal static int DeferDepth;
        // While a prefab is being built, new GameObjects stay out of the scene.
        internal static int PrefabDepth;

        private static readonly List<Component> s_PendingStarts = new List<Component>();
        private static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
        }

        // ---- Activation ----

        /// <summary>Brings the object's components in line with its active and enabled flags.</summary>
        internal static void Reconcile(GameObject go)
        {
            if (!go.m_InScene || (DeferDepth > 0 && !go.m_Destroying))
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                // A component whose Awake is running (and adds components, say) gets OnEnable after it.
                if (c.m_Destroyed || c.m_InAwake)
                {
                    continue;
                }
                if (!c.m_Awoken && go.activeInHierarchy && !c.m_Destroying)
                {
                    c.m_Awoken = true;
                    c.m_InAwake = true;
                    try
                    {
                        Messages.Send(c, "Awake");
                    }
                    finally
                    {
                        c.m_InAwake = false;
                    }
                }
                bool shouldRun = c.m_Awoken && go.activeInHierarchy && c.IsEnabledForMessages && !c.m_Destroyed;
                if (shouldRun && !c.m_EnableSent)
                {
                    c.m_EnableSent = true;
                    Messages.Send(c, "OnEnable");
                    if (!c.m_Started && !c.m_StartQueued)
                    {
                        c.m_StartQueued = true;
                        s_PendingStarts.Add(c);
                    }
                }
                else if (!shouldRun && c.m_EnableSent)
                {
                    c.m_EnableSent = false;
                    Messages.Send(c, "OnDisable");
                }
            }
            if (!go.activeInHierarchy)
            {
                // Deactivating a GameObject stops its behaviours' coroutines (disabling a behaviour does not).
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour behaviour = c as MonoBehaviour;
                    if (behaviour != null)
                    {
                        Scheduler.Stop(behaviour, x => true);
                    }
                }
            }
        }

        /// <summary>Reconciles the object and its subtree, parents first.</summary>
        internal static void RefreshTree(GameObject go)
        {
            Reconcile(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                RefreshTree(child.m_GameObject);
            }
        }

        internal static void ReconcileAll()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.m_Destroyed)
                {
                    Reconcile(go);
                }
            }
        }

        /// <summary>Start, once, before the component's first Update.</summary>
        internal static void RunStarts()
        {
            for (int pass = 0; pass < 100 && s_PendingStarts.Count > 0; pass++)
            {
                Component[] batch = s_PendingStarts.ToArray();
                s_PendingStarts.Clear();
                foreach (Component c in batch)
                {
                    c.m_StartQueued = false;
                    if (c.m_Destroyed || c.m_Started || !c.m_EnableSent)
                    {
                        continue;
                    }
                    c.m_Started = true;
                    Messages.Send(c, "Start");
                }
            }
        }

        /// <summary>Update, LateUpdate or FixedUpdate on every started, enabled component of an active object.</summary>
        internal static void RunPhase(string message)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c.m_Started && c.m_EnableSent && !c.m_Destroyed)
                    {
                        Messages.Send(c, message);
                    }
                }
            }
        }

        // ---- Destruction ----

        internal static void ScheduleDestroy(Object target, float delay)
        {
            PendingDestroy pending = new PendingDestroy();
            pending.Target = target;
            pending.Time = Time.s_Time + delay;
            s_Destroys.Add(pending);
        }

        /// <summary>Destroys what Destroy asked for and is due (end of frame).</summary>
        internal static void ProcessDestroys()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (PendingDestroy pending in s_Destroys.ToArray())
                {
                    if (Time.s_Time + Time.Epsilon >= pending.Time)
                    {
                        s_Destroys.Remove(pending);
                        DestroyNow(pending.Target);
                        any = true;
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target == null)
            {
                return;
            }
            GameObject go = target as GameObject;
            Component component = target as Component;
            if (go != null)
            {
                DestroyGameObject(go);
            }
            else if (component is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (component != null)
            {
                DestroyComponent(component);
            }
            else
            {
                if (target is ScriptableObject)
                {
                    Messages.Send(target, "OnDisable");
                    Messages.Send(target, "OnDestroy");
                    ScriptableObject.s_Live.Remove((ScriptableObject)target);
                }
                target.m_Destroyed = true;
            }
        }

        // OnDisable over the subtree, then OnDestroy, then the objects leave the scene.
        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroying)
            {
                return;
            }
            List<GameObject> subtree = new List<GameObject>();
            AddSubtree(go, subtree);
            foreach (GameObject g in subtree)
            {
                g.m_Destroying = true;
            }
            RefreshTree(go);
            foreach (GameObject g in subtree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_Awoken && !c.m_Destroyed)
                    {
                        c.m_Awoken = false;
                        Messages.Send(c, "OnDestroy");
                    }
                }
            }
            Transform parent = go.transform.m_Parent;
            if (parent != null)
            {
                parent.m_Children.Remove(go.transform);
            }
            foreach (GameObject g in subtree)
            {
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    MonoBehaviour behaviour = c as MonoBehaviour;
                    if (behaviour != null)
                    {
                        Scheduler.RemoveOwner(behaviour);
                    }
                }
                g.m_Destroyed = true;
                Objects.Remove(g);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_Destroying)
            {
                return;
            }
            c.m_Destroying = true;
            if (c.m_GameObject != null)
            {
                Reconcile(c.m_GameObject);
            }
            if (c.m_Awoken)
            {
                Messages.Send(c, "OnDestroy");
            }
            MonoBehaviour behaviour = c as MonoBehaviour;
            if (behaviour != null)
            {
                Scheduler.RemoveOwner(behaviour);
            }
            if (c.m_GameObject != null)
            {
                c.m_GameObject.m_Components.Remove(c);
            }
            c.m_Destroyed = true;
        }

        private static void AddSubtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.m_Children)
            {
                AddSubtree(child.m_GameObject, list);
            }
        }

        /// <summary>Destroys every root object (with its subtree), except those kept by DontDestroyOnLoad if asked.</summary>
        internal static void DestroyRoots(bool keepDontDestroyOnLoad)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.m_Destroyed && go.transform.m_Parent == null && !(keepDontDestroyOnLoad && go.m_DontDestroyOnLoad))
                {
                    DestroyNow(go);
                }
            }
        }

        // ---- Lookups ----

        /// <summary>Objects of the type on active scene objects (components, GameObjects) and live ScriptableObjects.</summary>
        internal static Object[] FindObjects(Type type, bool firstOnly)
        {
            List<Object> results = new List<Object>();
            foreach (GameObject go in Objects)
            {
                if (firstOnly && results.Count > 0)
                {
                    break;
                }
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    results.Add(go);
                }
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        results.Add(c);
                    }
                }
            }
            foreach (ScriptableObject asset in ScriptableObject.s_Live)
            {
                if (type.IsInstanceOfType(asset))
                {
                    results.Add(asset);
                }
            }
            Object[] array = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, results.Count) : new Object[results.Count];
            results.CopyTo(array);
            return array;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in Objects)
                {
                    if (go.name == name && go.activeInHierarchy)
                    {
                        return go;
                    }
                }
                return null;
            }
            bool rooted = name.StartsWith("/");
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? string.Empty : path.Substring(slash + 1);
            foreach (GameObject go in Objects)
            {
                if (go.name != first || !go.activeInHierarchy || (rooted && go.transform.m_Parent != null))
                {
                    continue;
                }
                Transform found = rest.Length == 0 ? go.transform : go.transform.Find(rest);
                if (found != null && found.m_GameObject.activeInHierarchy)
                {
                    return found.m_GameObject;
                }
            }
            return null;
        }

        internal static void Clear()
        {
            Objects.Clear();
            s_PendingStarts.Clear();
            s_Destroys.Clear();
            DeferDepth = 0;
            PrefabDepth = 0;
        }
    }
}
