// Stand-in for the Unity engine: UnityEngine.Object (names, ids, Destroy, Instantiate, Find, Unity's null).
using System;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceID;

        private int m_InstanceID;
        private string m_Name;

        // Set once the engine has destroyed the object: from then on it compares equal to null.
        internal bool m_Destroyed;

        public Object()
        {
            m_InstanceID = ++s_NextInstanceID;
        }

        public string name
        {
            // In this stub, reading the name of a destroyed object still gives its last name.
            // Unity throws instead.
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_Name ?? string.Empty;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value;
        }

        public int GetInstanceID()
        {
            // Objects made without a constructor (blank assets) get their id here.
            if (m_InstanceID == 0)
            {
                m_InstanceID = ++s_NextInstanceID;
            }
            return m_InstanceID;
        }

        public override int GetHashCode()
        {
            return GetInstanceID();
        }

        public override bool Equals(object other)
        {
            Object otherObject = other as Object;
            if (otherObject == null && other != null && !(other is Object))
            {
                return false;
            }
            return CompareBaseObjects(this, otherObject);
        }

        public override string ToString()
        {
            return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        private static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null || lhs.m_Destroyed;
            bool rhsNull = (object)rhs == null || rhs.m_Destroyed;
            if (lhsNull || rhsNull)
            {
                return lhsNull && rhsNull;
            }
            return ReferenceEquals(lhs, rhs);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareBaseObjects(exists, null);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        internal Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceID = ++s_NextInstanceID;
            copy.m_Name = GetName() + "(Clone)";
            return copy;
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys the object at the end of the frame (or t seconds later).</summary>
        public static void Destroy(Object obj, float t)
        {
            if (obj == null)
            {
                return;
            }
            World.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            World.DestroyNow(obj);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component component = target as Component;
            if (component != null)
            {
                go = component.gameObject;
            }
            if (go != null)
            {
                go.transform.root.gameObject.m_DontDestroyOnLoad = true;
            }
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, true, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        }

        // ---- Find ----

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = World.FindObjects(type, true);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] found = World.FindObjects(typeof(T), false);
            T[] result = new T[found.Length];
            Array.Copy(found, result, found.Length);
            return result;
        }
    }
}
