// Stand-in for Photon PUN: PhotonHandler, which runs the queued server answers each frame and sends PUN's messages by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Lives on a hidden "PhotonMono" object kept across scenes. Each Update hands the answers that
/// PhotonNetwork queued to the game while PhotonNetwork.isMessageQueueRunning is true.
/// </summary>
internal sealed class PhotonHandler : UnityEngine.MonoBehaviour
{
    private const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    private static readonly Dictionary<Type, List<MethodInfo>> rpcMethods = new Dictionary<Type, List<MethodInfo>>();

    private void Update()
    {
        PhotonNetwork.DispatchIncoming();
    }

    /// <summary>
    /// Sends a message to every MonoBehaviour of every active GameObject that has one, as PUN does
    /// with GameObject.SendMessage: one parameter is passed as itself, several as one object[]; a
    /// method without parameters is called too. An exception in a receiver is logged and the other
    /// receivers still get the message.
    /// </summary>
    public static void SendMonoMessage(string methodName, params object[] parameters)
    {
        bool hasArgument = parameters != null && parameters.Length > 0;
        object argument = null;
        if (hasArgument)
        {
            argument = parameters.Length == 1 ? parameters[0] : parameters;
        }
        HashSet<GameObject> done = new HashSet<GameObject>();
        foreach (UnityEngine.MonoBehaviour found in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
        {
            if (found == null || !done.Add(found.gameObject))
            {
                continue;
            }
            SendToGameObject(found.gameObject, methodName, hasArgument, argument);
        }
    }

    /// <summary>
    /// GameObject.SendMessage(methodName, argument, DontRequireReceiver) on the object's own components.
    /// </summary>
    public static void SendToGameObject(GameObject target, string methodName, bool hasArgument, object argument)
    {
        foreach (UnityEngine.MonoBehaviour behaviour in target.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (behaviour == null)
            {
                continue;
            }
            MethodInfo method = FindMessageMethod(behaviour.GetType(), methodName, hasArgument, argument);
            if (method == null)
            {
                continue;
            }
            try
            {
                method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new object[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException != null ? e.InnerException.ToString() : e.ToString());
            }
        }
    }

    /// <summary>
    /// The [PunRPC] methods of a type and its base types, private ones included; an override
    /// stands for the method it overrides.
    /// </summary>
    public static List<MethodInfo> GetRpcMethods(Type type)
    {
        List<MethodInfo> list;
        if (rpcMethods.TryGetValue(type, out list))
        {
            return list;
        }
        list = new List<MethodInfo>();
        HashSet<MethodInfo> seen = new HashSet<MethodInfo>();
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo method in t.GetMethods(Methods))
            {
                if (seen.Add(method.GetBaseDefinition()) && Attribute.IsDefined(method, typeof(PunRPC), true))
                {
                    list.Add(method);
                }
            }
        }
        rpcMethods[type] = list;
        return list;
    }

    // As GameObject.SendMessage: a method taking the argument when one is given, else one taking nothing.
    private static MethodInfo FindMessageMethod(Type type, string methodName, bool hasArgument, object argument)
    {
        MethodInfo withoutParameters = null;
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo method in t.GetMethods(Methods))
            {
                if (method.Name != methodName || method.IsAbstract || method.IsGenericMethodDefinition)
                {
                    continue;
                }
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 0 && withoutParameters == null)
                {
                    withoutParameters = method;
                }
                else if (hasArgument && parameters.Length == 1 && Accepts(parameters[0].ParameterType, argument))
                {
                    return method;
                }
            }
        }
        return withoutParameters;
    }

    public static bool Accepts(Type parameterType, object argument)
    {
        if (argument == null)
        {
            return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
        }
        Type argumentType = argument.GetType();
        return parameterType.IsAssignableFrom(argumentType)
            || (parameterType.IsEnum && Enum.GetUnderlyingType(parameterType).IsAssignableFrom(argumentType));
    }
}
