/*
 * Rejects every raycast location, so UI raycasts never hit this object's graphics and clicks pass
 * through to whatever lies beneath.
 */
using UnityEngine;

namespace CaltaTix.Legion.UI
{
    public class IgnoreClicks : MonoBehaviour, ICanvasRaycastFilter
    {
        public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return false;
        }
    }
}
