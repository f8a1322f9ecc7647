// Stand-in for the Unity engine: JsonUtility, writing and reading the fields Unity serializes
// (public or [SerializeField], not [NonSerialized]) of [Serializable] classes, structs, lists,
// arrays, enums (as numbers) and primitives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return obj == null ? string.Empty : Write(obj).ToJsonString();
        }

        /// <summary>
        /// A top-level JSON array read into an array or List type gives that collection here, while
        /// Unity's FromJson throws an ArgumentException because the JSON must represent an object
        /// type.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
                return default(T);
            return (T)Read(JsonNode.Parse(json), typeof(T));
        }

        /// <summary>
        /// Readonly fields are serialized here, and field types need no [Serializable]; Unity skips
        /// readonly fields and serializes only fields whose custom types are [Serializable].
        /// </summary>
        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
                        yield return field;
        }

        /// <summary>
        /// A null string or null class field is written as JSON null here, while Unity's serializer
        /// has no nulls for these: it writes an empty string or a default instance.
        /// </summary>
        private static JsonNode Write(object value)
        {
            if (value == null)
                return null;
            Type type = value.GetType();
            if (type == typeof(string))
                return JsonValue.Create((string)value);
            if (type == typeof(bool))
                return JsonValue.Create((bool)value);
            if (type.IsEnum)
                return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (type.IsPrimitive)
                return JsonValue.Create(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            if (value is IList list)
            {
                var array = new JsonArray();
                foreach (object item in list)
                    array.Add(Write(item));
                return array;
            }
            var obj = new JsonObject();
            foreach (FieldInfo field in Fields(type))
                obj[field.Name] = Write(field.GetValue(value));
            return obj;
        }

        private static object Read(JsonNode node, Type type)
        {
            if (node == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string))
                return node.GetValue<string>();
            if (type == typeof(bool))
                return node.GetValue<bool>();
            if (type.IsEnum)
                return Enum.ToObject(type, node.GetValue<long>());
            if (type.IsPrimitive)
                return Convert.ChangeType(node.GetValue<double>(), type, CultureInfo.InvariantCulture);
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                foreach (JsonNode item in node.AsArray())
                    items.Add(Read(item, itemType));
                if (!type.IsArray)
                    return items;
                Array array = Array.CreateInstance(itemType, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            // As Unity, a class without a parameterless constructor is made without running one.
            object result = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            JsonObject obj = node.AsObject();
            foreach (FieldInfo field in Fields(type))
                if (obj.ContainsKey(field.Name))
                    field.SetValue(result, Read(obj[field.Name], field.FieldType));
            return result;
        }
    }
}
