/*
 * Helpers for child lists and activity state: SetListElementCount makes a container hold a given
 * number of children by cloning a template or destroying the last child, and the other members
 * switch activity only when it changes or destroy every child of a transform.
 */
using UnityEngine;

namespace CaltaTix.Legion
{
    public static class GameObjectUtils
    {
        /// <summary>
        /// Example: count 3 with 5 children gives a difference of -2, so the last two children are
        /// destroyed; with 1 child the difference is +2, so two clones are added. A count of 0 is
        /// treated as 1, and the template is deactivated at the end.
        /// </summary>
        public static void SetListElementCount(int count, Transform container, GameObject elementTemplate)
        {
            bool requiredAdditionalElement = false;
            if (count == 0)
            {
                count = 1;
                requiredAdditionalElement = true;
            }
            else
            {
                elementTemplate.SetActive(true);
            }


            var difference = count - container.childCount;
            for (; difference < 0; ++difference)
            {
                DestroyElement(container);
            }

            for (; difference > 0; --difference)
            {
                CreateElement(container, elementTemplate);
            }

            if (requiredAdditionalElement)
            {
                elementTemplate.SetActive(false);
            }
        }

        private static void DestroyElement(Transform container)
        {
            var lastIndex = container.childCount - 1;
            var elementToRemove = container.GetChild(lastIndex);
            // Object.Destroy takes effect later in the frame, so detaching first makes childCount
            // drop at once and the next call removes a different child.
            elementToRemove.SetParent(null);
            Object.Destroy(elementToRemove.gameObject);
        }

        private static void CreateElement(Transform container, GameObject elementTemplate)
        {
            // Clones are parented with worldPositionStays false, so their local values stay
            // relative to the container, and they are activated even when the template is
            // inactive.
            var element = Object.Instantiate(elementTemplate) as GameObject;
            element.transform.SetParent(container, false);
            element.SetActive(true);
        }



        /// <summary>
        /// Calls SetActive only when GetActive reports a state different from the one requested.
        /// </summary>
        public static void SetActiveFast(this GameObject gameObject, bool active)
        {
            if (gameObject.GetActive() != active)
            {
                gameObject.SetActive(active);
            }
        }

        public static void DestroyAllChildren(this Transform transform)
        {
            // Object.Destroy is deferred, so the child list being enumerated does not change
            // during the loop.
            foreach (Transform child in transform)
            {
                Object.Destroy(child.gameObject);
            }
        }

        public static void DestroyAllChildren(this GameObject gameObject)
        {
            gameObject.transform.DestroyAllChildren();
        }
    }
}
