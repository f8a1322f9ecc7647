// Stand-in for the Unity engine: the object references a scene or prefab file would set, filled in for built objects.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SceneReferences
    {
        /// <summary>
        /// For every game script in the trees, each serialized UnityEngine.Object field left null gets the
        /// scene's one object of that type where there is exactly one (inScene), else a blank placeholder:
        /// a new GameObject carrying that component, or an empty asset. Placeholders are filled in turn.
        /// </summary>
        internal static void Fill(IEnumerable<GameObject> roots, bool inScene)
        {
            Pass pass = new Pass();
            pass.InScene = inScene;
            foreach (GameObject root in roots)
            {
                AddSubtree(root, pass);
            }
            for (int i = 0; i < pass.Pending.Count; i++)
            {
                GameObject go = pass.Pending[i];
                bool ofPlaceholder = pass.Placeholders.Contains(go);
                foreach (Component component in go.m_Components.ToArray())
                {
                    if (!component.m_Destroyed)
                    {
                        FillObject(component, ofPlaceholder, pass, 0);
                    }
                }
            }
        }

        private sealed class Pass
        {
            internal bool InScene;
            internal readonly List<GameObject> Pending = new List<GameObject>();
            internal readonly HashSet<GameObject> Seen = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
            internal readonly HashSet<GameObject> Placeholders = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
            // A placeholder's own references reuse the pass's placeholder of that type, so that filling ends.
            internal readonly Dictionary<Type, Object> ByType = new Dictionary<Type, Object>();
        }

        private static void AddSubtree(GameObject go, Pass pass)
        {
            if (go == null || !pass.Seen.Add(go))
            {
                return;
            }
            pass.Pending.Add(go);
            foreach (Transform child in go.transform.m_Children)
            {
                AddSubtree(child.m_GameObject, pass);
            }
        }

        private static void FillObject(object target, bool ofPlaceholder, Pass pass, int depth)
        {
            foreach (FieldInfo field in SerializedFields.Serialized(target.GetType()))
            {
                // The engine stand-ins keep their own defaults; only the game's fields are a scene's to set.
                if (SerializedFields.IsEngineType(field.DeclaringType))
                {
                    continue;
                }
                object value = field.GetValue(target);
                if (typeof(Object).IsAssignableFrom(field.FieldType))
                {
                    if (value == null)
                    {
                        Object filled;
                        if (!ofPlaceholder || !pass.ByType.TryGetValue(field.FieldType, out filled))
                        {
                            filled = Resolve(field.FieldType, field.Name, pass);
                        }
                        if ((object)filled != null)
                        {
                            field.SetValue(target, filled);
                        }
                    }
                }
                else if (value != null && depth < SerializedFields.MaxDepth && SerializedFields.IsSerializableClass(value.GetType()))
                {
                    FillObject(value, ofPlaceholder, pass, depth + 1);
                }
            }
        }

        private static Object Resolve(Type type, string name, Pass pass)
        {
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && type != typeof(Object))
            {
                return SerializedFields.CreateBlankAsset(type, name);
            }
            if (pass.InScene && type != typeof(GameObject) && type != typeof(Object))
            {
                Component single = FindSingle(type);
                if (single != null)
                {
                    return single;
                }
            }
            Type concrete = type == typeof(Object) ? typeof(GameObject) : SerializedFields.ConcreteType(type);
            if (concrete == null)
            {
                return null;
            }
            GameObject holder = NewGameObject(name, pass.InScene);
            pass.Placeholders.Add(holder);
            AddSubtree(holder, pass);
            Object placeholder = concrete == typeof(GameObject) ? (Object)holder : holder.AddComponent(concrete);
            if (!pass.ByType.ContainsKey(type))
            {
                pass.ByType[type] = placeholder;
            }
            return placeholder;
        }

        private static GameObject NewGameObject(string name, bool inScene)
        {
            if (inScene)
            {
                return new GameObject(name);
            }
            World.PrefabDepth++;
            try
            {
                return new GameObject(name);
            }
            finally
            {
                World.PrefabDepth--;
            }
        }

        // The scene's one component of the type (active or not), or null if there are none or several.
        private static Component FindSingle(Type type)
        {
            Component found = null;
            foreach (GameObject go in World.Objects)
            {
                foreach (Component component in go.m_Components)
                {
                    if (!component.m_Destroyed && type.IsInstanceOfType(component))
                    {
                        if (found != null)
                        {
                            return null;
                        }
                        found = component;
                    }
                }
            }
            return found;
        }
    }
}
