// Stand-in for the Unity engine: which fields Unity serializes, and the "never null" rule for serializable values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        // Unity stops serializing nested classes at this depth.
        internal const int MaxDepth = 7;

        private static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, Type> s_Concrete = new Dictionary<Type, Type>();

        internal static bool IsEngineType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly;
        }

        // The engine's own base classes hold the engine's bookkeeping, never serialized data.
        private static bool IsEngineBase(Type type)
        {
            return type == typeof(object) || type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour)
                || type == typeof(MonoBehaviour) || type == typeof(Transform) || type == typeof(ScriptableObject) || type == typeof(GameObject);
        }

        /// <summary>Instance fields declared by the type and its bases, down to the engine's base classes.</summary>
        internal static IEnumerable<FieldInfo> OwnFields(Type type)
        {
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(Declared))
                {
                    if (!field.IsStatic && !field.IsLiteral)
                    {
                        yield return field;
                    }
                }
            }
        }

        /// <summary>The fields Unity serializes: public or [SerializeField], not [NonSerialized] nor readonly, of a serializable type.</summary>
        internal static FieldInfo[] Serialized(Type type)
        {
            FieldInfo[] fields;
            if (!s_Serialized.TryGetValue(type, out fields))
            {
                fields = OwnFields(type).Where(IsSerialized).ToArray();
                s_Serialized[type] = fields;
            }
            return fields;
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            return !field.IsInitOnly && !field.IsNotSerialized
                && (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                && IsSerializableType(field.FieldType);
        }

        internal static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsValueType)
            {
                return true;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializableType(element);
            }
            return IsSerializableClass(type);
        }

        /// <summary>The element type of T[] or List&lt;T&gt;, else null.</summary>
        internal static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        /// <summary>A [Serializable] class of the game or the engine (not a UnityEngine.Object, delegate or system type).</summary>
        internal static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type.IsSerializable
                && !typeof(Delegate).IsAssignableFrom(type) && !typeof(Object).IsAssignableFrom(type)
                && type.Assembly != typeof(object).Assembly && !(type.Namespace ?? string.Empty).StartsWith("System");
        }

        // ---- Never null ----

        /// <summary>Serializable values (strings, arrays, lists, [Serializable] classes) are never null, as after Unity's deserialization.</summary>
        internal static void FillDefaults(object target)
        {
            FillDefaults(target, 0);
        }

        private static void FillDefaults(object target, int depth)
        {
            foreach (FieldInfo field in Serialized(target.GetType()))
            {
                object value = field.GetValue(target);
                if (value == null)
                {
                    value = NewEmpty(field.FieldType, depth);
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                }
                else if (depth < MaxDepth && IsSerializableClass(value.GetType()))
                {
                    FillDefaults(value, depth + 1);
                }
            }
        }

        private static object NewEmpty(Type type, int depth)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (ElementType(type) != null)
            {
                return Activator.CreateInstance(type);
            }
            if (IsSerializableClass(type) && depth < MaxDepth)
            {
                object instance = CreateInstance(type);
                FillDefaults(instance, depth + 1);
                return instance;
            }
            return null;
        }

        /// <summary>A new instance through its parameterless constructor, or a bare one when it has none.</summary>
        internal static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        // ---- Blank assets ----

        /// <summary>The type itself, or for an abstract type its concrete subtype with the shortest name.</summary>
        internal static Type ConcreteType(Type type)
        {
            if (!type.IsAbstract && !type.IsInterface)
            {
                return type;
            }
            Type concrete;
            if (!s_Concrete.TryGetValue(type, out concrete))
            {
                concrete = TypesOf(type.Assembly)
                    .Where(t => type.IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters)
                    .OrderBy(t => t.Name.Length).ThenBy(t => t.FullName, StringComparer.Ordinal)
                    .FirstOrDefault();
                s_Concrete[type] = concrete;
            }
            return concrete;
        }

        /// <summary>An empty asset of the type (Sprite, AudioClip, Texture, Material, a ScriptableObject ...).</summary>
        internal static Object CreateBlankAsset(Type type, string name)
        {
            Type concrete = ConcreteType(type);
            if (concrete == null)
            {
                return null;
            }
            Object asset = typeof(ScriptableObject).IsAssignableFrom(concrete)
                ? ScriptableObject.CreateInstance(concrete)
                : (Object)CreateInstance(concrete);
            asset.name = name;
            return asset;
        }

        internal static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
