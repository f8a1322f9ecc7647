// Stand-in for the Unity engine: Instantiate, a copy of the object tree with its components' fields copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_Copied = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component originalComponent = original as Component;
            GameObject source = originalComponent != null ? originalComponent.gameObject : original as GameObject;
            if (source == null)
            {
                Object asset = original.CloneAsset();
                ScriptableObject scriptable = asset as ScriptableObject;
                if (scriptable != null)
                {
                    ScriptableObject.s_Live.Add(scriptable);
                }
                return asset;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            World.DeferDepth++;
            try
            {
                copy = CloneTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component)
                    {
                        CopyComponent((Component)pair.Key, (Component)pair.Value, map);
                    }
                }
            }
            finally
            {
                World.DeferDepth--;
            }
            copy.name = source.name + "(Clone)";

            Transform from = source.transform;
            Transform to = copy.transform;
            if (parent != null)
            {
                to.SetParent(parent, false);
            }
            if (position.HasValue)
            {
                to.position = position.Value;
                to.rotation = rotation.Value;
            }
            else if (parent == null || worldPositionStays)
            {
                to.position = from.position;
                to.rotation = from.rotation;
            }
            World.RefreshTree(copy);
            return map[original];
        }

        // New GameObjects with new components of the same types, in the same tree; map: original -> copy.
        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.isStatic = source.isStatic;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = copy;
            foreach (Component component in source.m_Components)
            {
                if (component.m_Destroyed)
                {
                    continue;
                }
                if (component is Transform)
                {
                    if (!component.GetType().IsInstanceOfType(copy.transform))
                    {
                        copy.ReplaceTransform(component.GetType());
                    }
                    map[component] = copy.transform;
                }
                else
                {
                    map[component] = copy.CreateComponent(component.GetType());
                }
            }
            foreach (Transform child in source.transform.m_Children)
            {
                Transform childCopy = CloneTree(child.m_GameObject, map).transform;
                childCopy.m_Parent = copy.transform;
                copy.transform.m_Children.Add(childCopy);
            }
            return copy;
        }

        private static void CopyComponent(Component source, Component copy, Dictionary<Object, Object> map)
        {
            Transform sourceTransform = source as Transform;
            if (sourceTransform != null)
            {
                Transform copyTransform = (Transform)copy;
                copyTransform.m_LocalPosition = sourceTransform.m_LocalPosition;
                copyTransform.m_LocalRotation = sourceTransform.m_LocalRotation;
                copyTransform.m_LocalScale = sourceTransform.m_LocalScale;
            }
            Behaviour sourceBehaviour = source as Behaviour;
            if (sourceBehaviour != null)
            {
                ((Behaviour)copy).m_Enabled = sourceBehaviour.m_Enabled;
            }
            foreach (FieldInfo field in CopiedFields(source.GetType()))
            {
                field.SetValue(copy, CloneValue(field.GetValue(source), map, 0));
            }
        }

        // The game's scripts: the fields Unity serializes. The engine stand-ins: all their state but
        // [NonSerialized], readonly and delegate fields (which the new component sets up itself).
        private static FieldInfo[] CopiedFields(Type type)
        {
            FieldInfo[] fields;
            if (!s_Copied.TryGetValue(type, out fields))
            {
                fields = SerializedFields.OwnFields(type).Where(f => SerializedFields.IsEngineType(f.DeclaringType)
                        ? !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        : SerializedFields.IsSerialized(f))
                    .ToArray();
                s_Copied[type] = fields;
            }
            return fields;
        }

        /// <summary>
        /// A copy of a field's value: references into the copied tree point at the copies; arrays, lists,
        /// dictionaries and [Serializable] classes are copied; anything else is shared.
        /// </summary>
        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                // Unity's serializer has no null for serialized arrays, lists or [Serializable]
                // class fields, so a Unity clone gets an empty array or list or a new instance
                // there; here such a field stays null in the copy.
                return null;
            }
            Object reference = value as Object;
            if ((object)reference != null)
            {
                Object copy;
                return map.TryGetValue(reference, out copy) ? copy : reference;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null && array.Rank == 1)
            {
                Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CloneValue(array.GetValue(i), map, depth), i);
                }
                return arrayCopy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList listCopy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    listCopy.Add(CloneValue(item, map, depth));
                }
                return listCopy;
            }
            // Unity's serializer skips Dictionary fields, so Unity's Instantiate does not carry a
            // script's dictionary to the clone; here a dictionary that reaches this point is
            // copied entry by entry.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary dictionaryCopy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    dictionaryCopy[CloneValue(entry.Key, map, depth)] = CloneValue(entry.Value, map, depth);
                }
                return dictionaryCopy;
            }
            if (SerializedFields.IsSerializableClass(type) && depth < SerializedFields.MaxDepth)
            {
                object objectCopy = SerializedFields.CreateInstance(type);
                foreach (FieldInfo field in SerializedFields.Serialized(type))
                {
                    field.SetValue(objectCopy, CloneValue(field.GetValue(value), map, depth + 1));
                }
                return objectCopy;
            }
            return value;
        }
    }
}
