// Stand-in for the Unity engine: ScriptableObject (CreateInstance runs Awake and OnEnable).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        // Live instances, for FindObjectsOfType.
        internal static readonly List<ScriptableObject> s_Live = new List<ScriptableObject>();

        public ScriptableObject()
        {
            s_Live.Add(this);
        }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Type type in SerializedFields.TypesOf(assembly))
                {
                    if (type.Name == className && typeof(ScriptableObject).IsAssignableFrom(type))
                    {
                        return CreateInstance(type);
                    }
                }
            }
            Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
            return null;
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.FillDefaults(instance);
            Messages.Send(instance, "Awake");
            Messages.Send(instance, "OnEnable");
            return instance;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public void SetDirty()
        {
        }
    }
}
