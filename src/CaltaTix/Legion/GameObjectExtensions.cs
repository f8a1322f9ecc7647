namespace CaltaTix.Legion
{
    using UnityEngine;

    public static class GameObjectExtensions
    {
        /// <summary>
        /// The object's own active flag, the one SetActive sets (its parents are not looked at).
        /// </summary>
        public static bool GetActive(this GameObject gameObject)
        {
            return gameObject.activeSelf;
        }
    }
}
