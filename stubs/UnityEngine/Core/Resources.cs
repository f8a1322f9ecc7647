// Stand-in for the Unity engine: Resources, giving registered prefabs or blank assets of the asked type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Resources
    {
        private static readonly Dictionary<string, Func<GameObject>> s_Builders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Stand-in hook (not Unity API): the Player or a test tells how to build the prefab at a Resources
        /// path. The builder runs once, on first load; the GameObjects it creates stay out of the scene
        /// (they are not found and never wake up) and Instantiate copies them into the scene.
        /// </summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            path = Normalize(path);
            s_Builders[path] = build;
            s_Prefabs.Remove(path);
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>The registered prefab at the path, else a blank asset of the type (a bare prefab for GameObject).</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            Type type = systemTypeInstance ?? typeof(Object);
            bool isComponent = typeof(Component).IsAssignableFrom(type);
            // Unity's Resources.Load gives null for a path that holds no asset. Here an
            // unregistered path still yields a bare prefab or a blank asset of the asked type.
            if (type == typeof(Object) || type == typeof(GameObject) || isComponent)
            {
                GameObject prefab = LoadPrefab(path, isComponent ? type : null);
                return isComponent ? (Object)prefab.GetComponent(type) : prefab;
            }
            string key = path + "|" + type.FullName;
            Object asset;
            if (!s_Assets.TryGetValue(key, out asset) || asset == null)
            {
                asset = SerializedFields.CreateBlankAsset(type, LastPart(path));
                s_Assets[key] = asset;
            }
            return asset;
        }

        private static GameObject LoadPrefab(string path, Type componentType)
        {
            GameObject prefab;
            if (!s_Prefabs.TryGetValue(path, out prefab) || prefab == null)
            {
                Func<GameObject> build;
                prefab = s_Builders.TryGetValue(path, out build) ? BuildPrefab(build) : null;
                if (prefab == null)
                {
                    prefab = NewPrefabObject(LastPart(path));
                }
                s_Prefabs[path] = prefab;
            }
            // Asking for a component that a blank prefab lacks adds that component to it. So this
            // call gives a component where Unity would give null.
            if (componentType != null && prefab.GetComponent(componentType) == null && !s_Builders.ContainsKey(path))
            {
                Type concrete = SerializedFields.ConcreteType(componentType);
                if (concrete != null)
                {
                    prefab.AddComponent(concrete);
                }
            }
            return prefab;
        }

        private static GameObject BuildPrefab(Func<GameObject> build)
        {
            GameObject prefab;
            World.PrefabDepth++;
            try
            {
                prefab = build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                prefab = null;
            }
            finally
            {
                World.PrefabDepth--;
            }
            if (prefab == null)
            {
                return null;
            }
            TakeOutOfScene(prefab);
            SceneReferences.Fill(new[] { prefab }, false);
            return prefab;
        }

        private static void TakeOutOfScene(GameObject go)
        {
            if (go.m_InScene)
            {
                go.m_InScene = false;
                World.Objects.Remove(go);
            }
            foreach (Transform child in go.transform.m_Children)
            {
                TakeOutOfScene(child.gameObject);
            }
        }

        private static GameObject NewPrefabObject(string name)
        {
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

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        /// <summary>Loads at once; the request is done (a coroutine yielding it goes on next frame).</summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request.m_Asset = Load(path, type);
            request.m_Progress = 1f;
            request.m_IsDone = true;
            return request;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return (T[])LoadAll(path, typeof(T));
        }

        /// <summary>The registered prefabs under the folder that are (or carry) the type, and the blank assets of the type given under it.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string folder = Normalize(path);
            string prefix = folder.Length == 0 ? string.Empty : folder + "/";
            List<Object> found = new List<Object>();
            bool prefabType = systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject)
                || typeof(Component).IsAssignableFrom(systemTypeInstance);
            foreach (string registered in new List<string>(s_Builders.Keys))
            {
                if (prefabType && registered.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    Object asset = Load(registered, systemTypeInstance);
                    if (asset != null && systemTypeInstance.IsInstanceOfType(asset))
                    {
                        found.Add(asset);
                    }
                }
            }
            foreach (KeyValuePair<string, Object> asset in s_Assets)
            {
                if (asset.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && systemTypeInstance.IsInstanceOfType(asset.Value))
                {
                    found.Add(asset.Value);
                }
            }
            Object[] result = (Object[])Array.CreateInstance(systemTypeInstance, found.Count);
            found.CopyTo(result);
            return result;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // No asset is unloaded here: the operation only reports that it is done. Unity frees
            // the assets that nothing references.
            AsyncOperation operation = new AsyncOperation();
            operation.m_Progress = 1f;
            operation.m_IsDone = true;
            return operation;
        }

        private static string Normalize(string path)
        {
            return (path ?? string.Empty).Replace('\\', '/').Trim('/');
        }

        private static string LastPart(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash < 0 ? path : path.Substring(slash + 1);
        }

        internal static void Clear()
        {
            s_Builders.Clear();
            s_Prefabs.Clear();
            s_Assets.Clear();
        }
    }
}
