/*
 * Turns a SimpleJSON node tree into an instance of a requested type by reflection. Deserialize
 * starts Read with the type's readable name as the root path. Read picks a branch by the target
 * type and recurses through ReadItems, ReadDictionary and ReadObject, each of which extends the
 * path with ".key" or "[index]" so that errors and warnings name the place in the JSON. ReadKey
 * and ReadEnum turn text into keys and enum values, and TryGetChild decides whether a member's key
 * is present. The class has no fields, so nothing is kept between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using SimpleJSON;
using UnityEngine;

namespace CaltaTix.Legion.Network
{
    /// <summary>
    /// Reads a SimpleJSON tree into the game's data types.
    /// Classes and structs: a JSON object; each field or property marked [JsonFieldName] (any
    /// visibility, private setters and base classes included) is set from its key. An absent key
    /// leaves the member as the constructor made it; when the member is not IsOptional the absence
    /// is logged as a warning. A JSON null sets null (0, false for values).
    /// Lists and arrays: a JSON array, or the values of a JSON object in order.
    /// Dictionaries: a JSON object, keys converted to the key type (int keys parsed); a JSON array
    /// gives its indexes as keys (how a server sends an object whose keys are 0..n-1).
    /// Enums: a name (exact case) or a number; an unknown name throws.
    /// Numbers and bools: read as SimpleJSON's AsInt, AsFloat, AsBool... do (text that is not a
    /// number gives 0). Types with an implicit conversion from a primitive or a string (the
    /// Obscured types) are read as that primitive and converted.
    /// A missing or null node gives null for reference types and the default for value types.
    /// A JSON value where an object is needed throws FormatException naming the path.
    /// </summary>
    public static class SimpleJSONExtention
    {
        public static T Deserialize<T>(this JSONNode node)
        {
            // The root path is the type's readable name, so a message reads like
            // "List<Notification>[2].id".
            return (T)Read(node, typeof(T), NameOf(typeof(T)));
        }

        private static string NameOf(Type type)
        {
            // Plain types keep their Name; for example, Dictionary<int,string> becomes
            // "Dictionary<Int32,String>" by cutting the "`2" arity suffix and recursing into the
            // arguments.
            if (!type.IsGenericType)
                return type.Name;
            var name = type.Name.Substring(0, type.Name.IndexOf('`'));
            var arguments = type.GetGenericArguments();
            var names = new string[arguments.Length];
            for (int i = 0; i < arguments.Length; i++)
                names[i] = NameOf(arguments[i]);
            return name + "<" + string.Join(",", names) + ">";
        }

        private static object Read(JSONNode node, Type type, string path)
        {
            // Activator.CreateInstance on a value type gives its zero value (0, false), so a null
            // node never throws here.
            if (node == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;

            var underlying = Nullable.GetUnderlyingType(type);
            // A nullable type is read as its underlying type, so an existing node gives a value (0
            // for text that is not a number) rather than null.
            if (underlying != null)
                return Read(node, underlying, path);

            // A JSONNode member gets the subtree itself, unread, so it can be deserialized later
            // as another type.
            if (typeof(JSONNode).IsAssignableFrom(type))
                return node;
            if (type == typeof(string))
                return node.Value;
            if (type == typeof(int))
                return node.AsInt;
            if (type == typeof(long))
                return node.AsLong;
            if (type == typeof(float))
                return node.AsFloat;
            if (type == typeof(double))
                return node.AsDouble;
            if (type == typeof(bool))
                return node.AsBool;
            if (type.IsEnum)
                return ReadEnum(node.Value, type, path);
            // Other primitives and decimal pass through double; Convert rounds to even, so 2.5
            // becomes 2 in a short, and 300 overflows a byte and throws OverflowException.
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(node.AsDouble, type, CultureInfo.InvariantCulture);

            // This is checked before arrays, generics and objects, so a struct with such a
            // conversion is never read field by field.
            var conversion = FindImplicitConversion(type);
            if (conversion != null)
            {
                // The node is read as the conversion's parameter type, for example node.AsInt for
                // a conversion from int, and then passed to the operator.
                var raw = Read(node, conversion.GetParameters()[0].ParameterType, path);
                return conversion.Invoke(null, new object[] { raw });
            }

            if (type.IsArray)
            {
                var elementType = type.GetElementType();
                // The items are read first because the array's length is only known after that.
                var items = ReadItems(node, elementType, path);
                var array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(items[i], i);
                return array;
            }

            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                var arguments = type.GetGenericArguments();
                // Only exactly List<> and Dictionary<,> are handled here; any other generic type
                // falls through and is read as an object.
                if (definition == typeof(List<>))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var item in ReadItems(node, arguments[0], path))
                        list.Add(item);
                    return list;
                }
                if (definition == typeof(Dictionary<,>))
                    return ReadDictionary(node, type, arguments[0], arguments[1], path);
            }

            // Anything left must be a JSON object; a value or an array ends in the
            // FormatException.
            var obj = node as JSONClass;
            if (obj == null)
                throw new FormatException(path + ": a JSON object was expected for " + type.Name + ", but the JSON has " + Describe(node) + ".");
            return ReadObject(obj, type, path);
        }

        private static List<object> ReadItems(JSONNode node, Type elementType, string path)
        {
            var items = new List<object>();
            var array = node as JSONArray;
            if (array != null)
            {
                int index = 0;
                // foreach gives no position, so the index is counted by hand for the path.
                foreach (var child in array)
                {
                    items.Add(Read(child, elementType, path + "[" + index + "]"));
                    index++;
                }
                return items;
            }
            var obj = node as JSONClass;
            if (obj != null)
            {
                // The object's values are taken in the order SimpleJSON yields them, and the keys
                // are dropped apart from the path.
                foreach (var pair in obj)
                    items.Add(Read(pair.Value, elementType, path + "." + pair.Key));
                return items;
            }
            throw new FormatException(path + ": a JSON array was expected, but the JSON has " + Describe(node) + ".");
        }

        private static object ReadDictionary(JSONNode node, Type type, Type keyType, Type valueType, string path)
        {
            var dictionary = (IDictionary)Activator.CreateInstance(type);
            var obj = node as JSONClass;
            if (obj != null)
            {
                foreach (var pair in obj)
                {
                    var key = ReadKey(pair.Key, keyType, path);
                    // Assignment by indexer means that keys converting to the same value, such as
                    // "1" and "01" for int, keep the last value instead of throwing.
                    dictionary[key] = Read(pair.Value, valueType, path + "." + pair.Key);
                }
                return dictionary;
            }
            var array = node as JSONArray;
            if (array != null)
            {
                int index = 0;
                foreach (var child in array)
                {
                    // Indexes go through ReadKey as text, like object keys, so ["a","b"] into
                    // Dictionary<int,string> gives {0:"a", 1:"b"}.
                    var text = index.ToString(CultureInfo.InvariantCulture);
                    dictionary[ReadKey(text, keyType, path)] = Read(child, valueType, path + "[" + index + "]");
                    index++;
                }
                return dictionary;
            }
            throw new FormatException(path + ": a JSON object was expected for " + type.Name + ", but the JSON has " + Describe(node) + ".");
        }

        private static object ReadKey(string key, Type keyType, string path)
        {
            if (keyType == typeof(string))
                return key;
            if (keyType.IsEnum)
                return ReadEnum(key, keyType, path);
            try
            {
                // This handles any other convertible key type; a key such as "abc" for int fails
                // here and is rethrown as a FormatException with the path.
                return Convert.ChangeType(key, keyType, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new FormatException(path + ": the key \"" + key + "\" is not a " + keyType.Name + ".", e);
            }
        }

        private static object ReadEnum(string text, Type type, string path)
        {
            // Empty text gives the enum's zero value rather than failing.
            if (string.IsNullOrEmpty(text))
                return Activator.CreateInstance(type);
            long number;
            // Numeric text is taken as is, even for a number that no member has; "7" gives the
            // value 7 of the enum.
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                return Enum.ToObject(type, number);
            try
            {
                return Enum.Parse(type, text);
            }
            catch (ArgumentException e)
            {
                throw new FormatException(path + ": \"" + text + "\" is not a name of " + type.Name + ".", e);
            }
        }

        private static object ReadObject(JSONClass obj, Type type, string path)
        {
            object instance;
            try
            {
                // Passing true allows non-public parameterless constructors.
                instance = Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException e)
            {
                throw new InvalidOperationException(path + ": " + type.FullName + " needs a constructor without parameters to be deserialized.", e);
            }

            // GetFields with NonPublic does not return a base class's private fields, so each
            // class in the chain is scanned with DeclaredOnly, starting with the most derived.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // A property declared again in a derived class shows up at several levels; the name
            // set makes only the first one found, the most derived, be set. Fields are not tracked
            // by name.
            var doneProperties = new HashSet<string>();
            for (var declaring = type; declaring != null && declaring != typeof(object); declaring = declaring.BaseType)
            {
                foreach (var field in declaring.GetFields(flags))
                {
                    var attribute = (JsonFieldNameAttribute)Attribute.GetCustomAttribute(field, typeof(JsonFieldNameAttribute));
                    if (attribute == null)
                        continue;
                    JSONNode child;
                    if (TryGetChild(obj, attribute, field.Name, type, path, out child))
                        field.SetValue(instance, Read(child, field.FieldType, path + "." + KeyOf(attribute, field.Name)));
                }
                foreach (var property in declaring.GetProperties(flags))
                {
                    var attribute = (JsonFieldNameAttribute)Attribute.GetCustomAttribute(property, typeof(JsonFieldNameAttribute));
                    // Indexers are skipped because they cannot be set from one key.
                    if (attribute == null || property.GetIndexParameters().Length > 0 || !doneProperties.Add(property.Name))
                        continue;
                    // Passing true returns non-public setters too, which covers { get; private
                    // set; } properties.
                    var setter = property.GetSetMethod(true);
                    // This throws as soon as the member is met, whether or not the JSON has its
                    // key.
                    if (setter == null)
                        throw new InvalidOperationException(type.FullName + "." + property.Name + " is marked JsonFieldName but has no setter.");
                    JSONNode child;
                    if (TryGetChild(obj, attribute, property.Name, type, path, out child))
                        setter.Invoke(instance, new[] { Read(child, property.PropertyType, path + "." + KeyOf(attribute, property.Name)) });
                }
            }
            return instance;
        }

        private static string KeyOf(JsonFieldNameAttribute attribute, string memberName)
        {
            // An attribute without Name uses the member's own name as the key.
            return string.IsNullOrEmpty(attribute.Name) ? memberName : attribute.Name;
        }

        /// <summary>
        /// False when the key is absent; a required member's absence is logged.
        /// </summary>
        private static bool TryGetChild(JSONClass obj, JsonFieldNameAttribute attribute, string memberName, Type type, string path, out JSONNode child)
        {
            var key = KeyOf(attribute, memberName);
            child = obj[key];
            // SimpleJSON's indexer on a JSONClass returns a JSONLazyCreator placeholder, not null,
            // for a missing key; that placeholder is how absence is detected.
            if (!(child is JSONLazyCreator))
                return true;
            if (!attribute.IsOptional)
                Debug.LogWarning("JSON deserialization: " + path + " has no \"" + key + "\" for " + type.Name + "." + memberName + ".");
            return false;
        }

        private static MethodInfo FindImplicitConversion(Type type)
        {
            foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                // Only conversions into the type are considered, not conversions out of it.
                if (method.Name != "op_Implicit" || method.ReturnType != type)
                    continue;
                var parameters = method.GetParameters();
                // When a type has several matching conversions, the first one GetMethods returns
                // is used.
                if (parameters.Length == 1 && (parameters[0].ParameterType.IsPrimitive || parameters[0].ParameterType == typeof(string)))
                    return method;
            }
            return null;
        }

        private static string Describe(JSONNode node)
        {
            if (node is JSONArray)
                return "an array";
            if (node is JSONClass)
                return "an object";
            // Any other node is described by its text value, for example a number or a string.
            return "the value \"" + node.Value + "\"";
        }
    }
}
