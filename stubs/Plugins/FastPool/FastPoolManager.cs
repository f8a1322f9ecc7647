// Stand-in for FastPool: the manager keeping one pool per prefab, created on first use.
using System.Collections.Generic;
using UnityEngine;

public class FastPoolManager : MonoBehaviour
{
    private static FastPoolManager _instance;

    private readonly Dictionary<GameObject, FastPool> _pools = new Dictionary<GameObject, FastPool>();

    public static FastPoolManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("FastPoolManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<FastPoolManager>();
            }
            return _instance;
        }
    }

    public static FastPool GetPool(GameObject prefab, bool createIfNotExists = true)
    {
        if (prefab == null)
        {
            return null;
        }
        FastPoolManager manager = Instance;
        FastPool pool;
        if (!manager._pools.TryGetValue(prefab, out pool) && createIfNotExists)
        {
            pool = new FastPool(prefab, manager.transform);
            manager._pools.Add(prefab, pool);
        }
        return pool;
    }
}
