// Stand-in for the Unity engine: messages found by reflection by name (private or public, inherited), as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly Dictionary<(Type, string), MethodInfo[]> s_Candidates = new Dictionary<(Type, string), MethodInfo[]>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_NoArgument = new Dictionary<(Type, string), MethodInfo>();

        // The methods of that name with at most one parameter, most derived first.
        private static MethodInfo[] Candidates(Type type, string name)
        {
            (Type, string) key = (type, name);
            MethodInfo[] found;
            if (!s_Candidates.TryGetValue(key, out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo method in t.GetMethods(Declared))
                    {
                        if (method.Name == name && !method.IsAbstract && !method.IsGenericMethodDefinition && method.GetParameters().Length <= 1)
                        {
                            list.Add(method);
                        }
                    }
                }
                found = list.ToArray();
                s_Candidates[key] = found;
            }
            return found;
        }

        /// <summary>The method a message calls: one taking the value when one is given, else one taking nothing.</summary>
        internal static MethodInfo FindForCall(Type type, string name, object value, bool hasValue)
        {
            MethodInfo[] candidates = Candidates(type, name);
            if (hasValue)
            {
                foreach (MethodInfo method in candidates)
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length == 1 && Accepts(parameters[0].ParameterType, value))
                    {
                        return method;
                    }
                }
            }
            foreach (MethodInfo method in candidates)
            {
                if (method.GetParameters().Length == 0)
                {
                    return method;
                }
            }
            return null;
        }

        private static bool Accepts(Type parameterType, object value)
        {
            if (value == null)
            {
                return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
            }
            return parameterType.IsInstanceOfType(value);
        }

        private static MethodInfo FindNoArgument(Type type, string name)
        {
            (Type, string) key = (type, name);
            MethodInfo method;
            if (!s_NoArgument.TryGetValue(key, out method))
            {
                method = FindForCall(type, name, null, false);
                s_NoArgument[key] = method;
            }
            return method;
        }

        /// <summary>Sends an engine message (Awake, Update ...) if the object has it; false if it has not.</summary>
        internal static bool Send(Object target, string name)
        {
            MethodInfo method = FindNoArgument(target.GetType(), name);
            if (method == null)
            {
                return false;
            }
            Call(target, method, null);
            return true;
        }

        internal static bool CallByName(MonoBehaviour target, string name)
        {
            return Send(target, name);
        }

        /// <summary>Calls the method; an exception is logged and does not stop the caller; a returned IEnumerator runs as a coroutine.</summary>
        internal static void Call(Object target, MethodInfo method, object value)
        {
            object[] args = null;
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == 1)
            {
                Type parameterType = parameters[0].ParameterType;
                args = new[] { value ?? (parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null) };
            }
            try
            {
                object result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                IEnumerator routine = result as IEnumerator;
                MonoBehaviour behaviour = target as MonoBehaviour;
                if (routine != null && behaviour != null)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>SendMessage: the MonoBehaviours of an active object that have the method.</summary>
        internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (Component component in go.m_Components.ToArray())
                {
                    if (component is MonoBehaviour && !component.m_Destroyed)
                    {
                        MethodInfo method = FindForCall(component.GetType(), name, value, hasValue);
                        if (method != null)
                        {
                            received = true;
                            Call(component, method, value);
                        }
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        /// <summary>Sends a message to every behaviour of every active object in the scene.</summary>
        internal static void SendToAll(string name, object value, bool hasValue)
        {
            foreach (GameObject go in World.Objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in go.m_Components.ToArray())
                {
                    if (component is MonoBehaviour && !component.m_Destroyed)
                    {
                        MethodInfo method = FindForCall(component.GetType(), name, value, hasValue);
                        if (method != null)
                        {
                            Call(component, method, value);
                        }
                    }
                }
            }
        }
    }
}
