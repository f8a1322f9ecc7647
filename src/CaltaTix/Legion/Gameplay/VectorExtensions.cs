using UnityEngine;

namespace CaltaTix.Legion.Gameplay
{
    public static class VectorExtensions
    {
        public const float MaxGroundDistance = 50f;

        /// <summary>
        /// The point of the ground (colliders on the Default layer) straight below the position,
        /// searched from 0.1 above it; the position itself when there is no ground within
        /// MaxGroundDistance.
        /// </summary>
        public static Vector3 GetGroundedPoint(this Vector3 position)
        {
            RaycastHit hit;
            int layerMask = 1 << LayerMask.NameToLayer("Default");
            if (Physics.Raycast(position + Vector3.up * 0.1f, Vector3.down, out hit, MaxGroundDistance, layerMask))
            {
                return hit.point;
            }
            return position;
        }
    }
}
