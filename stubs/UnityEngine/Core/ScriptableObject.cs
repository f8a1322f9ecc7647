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

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.FillDefaults(instance);
            Messages.Send(instance, "Awake");
            Messages.Send(instance, "OnEnable");
            return instance;
        }
    }
}
