// Stand-in for the Unity engine: Physics queries against the axis-aligned boxes of active, enabled colliders; no forces, no gravity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        private static readonly bool[,] s_IgnoredLayers = new bool[32, 32];

        static Physics()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
            queriesHitTriggers = true;
        }

        public static Vector3 gravity { get; set; }
        public static bool queriesHitTriggers { get; set; }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                Debug.LogError("layer numbers must be between 0 and 31");
                return;
            }
            s_IgnoredLayers[layer1, layer2] = ignore;
            s_IgnoredLayers[layer2, layer1] = ignore;
        }

        // Raycast

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(new Ray(origin, direction), 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        // Linecast

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Linecast(start, end, out hit, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 delta = end - start;
            return Cast(new Ray(start, delta), 0f, delta.magnitude, layerMask, queryTriggerInteraction, out hitInfo);
        }

        // SphereCast: a ray against the boxes grown by the radius.

        // Overlap

        // The colliders a query sees: enabled, on an active object, in the layer mask.
        private static List<Collider> Colliders(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            bool hitTriggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
                || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            List<Collider> result = new List<Collider>();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (collider == null || !collider.enabled || !collider.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (collider.isTrigger && !hitTriggers)
                {
                    continue;
                }
                result.Add(collider);
            }
            return result;
        }

        private static bool Cast(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider collider in Colliders(layerMask, queryTriggerInteraction))
            {
                RaycastHit hit;
                if (CastAgainst(collider, ray, radius, maxDistance, out hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        private static RaycastHit[] CastAll(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider collider in Colliders(layerMask, queryTriggerInteraction))
            {
                RaycastHit hit;
                if (CastAgainst(collider, ray, radius, maxDistance, out hit))
                {
                    hits.Add(hit);
                }
            }
            // Hits come back sorted nearest first here; Unity's RaycastAll gives no set order, so
            // callers that rely on this order can behave differently there.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Slab test of the ray against the collider's box grown by radius. As in Unity, a cast that
        // starts inside a collider does not hit it.
        internal static bool CastAgainst(Collider collider, Ray ray, float radius, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            // Every collider is tested as its axis-aligned bounds box, whatever its shape, unlike
            // Unity, which tests spheres, capsules and meshes against their real surface; a ray
            // passing near a sphere's box corner hits here but misses in Unity.
            Bounds box = collider.bounds;
            Vector3 grow = new Vector3(radius, radius, radius);
            Vector3 lo = box.min - grow;
            Vector3 hi = box.max + grow;
            Vector3 origin = ray.origin;
            Vector3 dir = ray.direction;
            if (dir.sqrMagnitude == 0f)
            {
                return false;
            }
            float tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            int enterAxis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1E-12f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / dir[i];
                float t2 = (hi[i] - origin[i]) / dir[i];
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    enterAxis = i;
                }
                tExit = Math.Min(tExit, t2);
            }
            if (enterAxis < 0 || tEnter > tExit || tEnter < 0f || tEnter > maxDistance)
            {
                return false;
            }
            Vector3 normal = Vector3.zero;
            normal[enterAxis] = dir[enterAxis] > 0f ? -1f : 1f;
            Vector3 point = origin + dir * tEnter - normal * radius;
            hitInfo = new RaycastHit(collider, point, normal, tEnter);
            return true;
        }
    }
}
