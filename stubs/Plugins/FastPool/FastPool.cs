// Stand-in for FastPool: a pool of copies of one prefab; destroyed objects are deactivated and reused.
using System.Collections.Generic;
using UnityEngine;

public class FastPool
{
    private readonly GameObject _prefab;
    private readonly Transform _cacheParent;
    private readonly Stack<GameObject> _cache = new Stack<GameObject>();

    public FastPool(GameObject prefab, Transform cacheParent)
    {
        _prefab = prefab;
        _cacheParent = cacheParent;
    }

    public GameObject FastInstantiate(Vector3 position, Quaternion rotation, Transform parent = null)
    {
        while (_cache.Count > 0)
        {
            GameObject cached = _cache.Pop();
            if (cached != null)
            {
                cached.transform.SetParent(parent);
                cached.transform.position = position;
                cached.transform.rotation = rotation;
                cached.SetActive(true);
                return cached;
            }
        }
        GameObject created = Object.Instantiate(_prefab, position, rotation);
        created.transform.SetParent(parent);
        created.SetActive(true);
        return created;
    }

    public void FastDestroy(GameObject obj)
    {
        if (obj == null || _cache.Contains(obj))
        {
            return;
        }
        obj.SetActive(false);
        obj.transform.SetParent(_cacheParent);
        _cache.Push(obj);
    }
}
