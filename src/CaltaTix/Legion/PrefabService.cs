namespace CaltaTix.Legion
{
    using UnityEngine;

    /// <summary>
    /// Loads the prefabs that scenes spawn at run time from Resources, by path (e.g. "GameMode",
    /// "BombMode/Bomb_ground").
    /// </summary>
    public static class PrefabService
    {
        public static GameObject LoadPrefab(string path)
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                Debug.LogError("No prefab in Resources: " + path);
            }
            return prefab;
        }
    }
}
