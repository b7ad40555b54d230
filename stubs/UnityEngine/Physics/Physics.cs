// Stand-in for UnityEngine.Physics: ray, sphere-sweep and overlap queries on the colliders of the
// scene (enabled colliders of active objects, filtered by the layer mask on GameObject.layer), and
// each frame the trigger messages OnTriggerEnter / OnTriggerStay / OnTriggerExit of overlapping
// colliders where at least one is a trigger (no Rigidbody is needed).

using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        /// <summary>Whether the queries report trigger colliders too.</summary>
        public static bool queriesHitTriggers = true;

        // Pairs of colliders that touched at the last step, by their two instance ids.
        static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();

#pragma warning disable CA2255 // the stand-in registers its step with the engine's loop when the assembly loads
        [ModuleInitializer]
        internal static void Register()
        {
            Engine.physicsStep = Step;
        }
#pragma warning restore CA2255

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            if (direction.sqrMagnitude <= 0f || maxDistance < 0f)
            {
                return false;
            }
            Vector3 d = direction.normalized;
            foreach (Collider c in SceneColliders(layerMask, queriesHitTriggers))
            {
                PhysicsShape shape = c.WorldShape();
                float t;
                Vector3 normal;
                if (shape != null && shape.Cast(origin, d, 0f, maxDistance, out t, out normal) == PhysicsShape.Hit && (!found || t < hitInfo.distance))
                {
                    hitInfo = MakeHit(c, origin + d * t, normal, t);
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>Every collider the ray enters within maxDistance (not those around its origin).</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, 0f, direction, maxDistance, layerMask);
        }

        /// <summary>
        /// Every collider a sphere touches on its way from origin along direction. Those it touches
        /// at the start have distance 0, point zero and the normal against the direction.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, radius, direction, maxDistance, layerMask);
        }

        /// <summary>Every collider that overlaps or touches the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in SceneColliders(layerMask, queriesHitTriggers))
            {
                PhysicsShape shape = c.WorldShape();
                if (shape != null && shape.Distance(position) <= radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        static RaycastHit[] Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude <= 0f || maxDistance < 0f)
            {
                return hits.ToArray();
            }
            Vector3 d = direction.normalized;
            foreach (Collider c in SceneColliders(layerMask, queriesHitTriggers))
            {
                PhysicsShape shape = c.WorldShape();
                if (shape == null)
                {
                    continue;
                }
                float t;
                Vector3 normal;
                int result = shape.Cast(origin, d, radius, maxDistance, out t, out normal);
                if (result == PhysicsShape.Hit)
                {
                    hits.Add(MakeHit(c, origin + d * t - normal * radius, normal, t));
                }
                else if (result == PhysicsShape.Inside && radius > 0f)
                {
                    hits.Add(MakeHit(c, Vector3.zero, -d, 0f));
                }
            }
            return hits.ToArray();
        }

        static RaycastHit MakeHit(Collider c, Vector3 point, Vector3 normal, float distance)
        {
            RaycastHit hit = new RaycastHit();
            hit.collider = c;
            hit.point = point;
            hit.normal = normal;
            hit.distance = distance;
            return hit;
        }

        static bool Live(Collider c)
        {
            return c != null && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy;
        }

        /// <summary>The enabled colliders of the active objects whose layer is in the mask.</summary>
        static List<Collider> SceneColliders(int layerMask, bool withTriggers)
        {
            List<Collider> result = new List<Collider>();
            foreach (GameObject go in Engine.AllObjects)
            {
                if (go == null || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Component component in go.components)
                {
                    Collider c = component as Collider;
                    if (c != null && c.enabled && (withTriggers || !c.isTrigger))
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// One physics step: finds the overlapping pairs where at least one collider is a trigger and
        /// sends OnTriggerEnter on the first step of their overlap, OnTriggerStay on the next ones and
        /// OnTriggerExit when they part, to both objects with the other collider. Colliders of one
        /// object, or of an object and its children, are one body and do not trigger each other.
        /// </summary>
        static void Step()
        {
            List<Collider> colliders = SceneColliders(AllLayers, true);
            PhysicsShape[] shapes = new PhysicsShape[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                shapes[i] = colliders[i].WorldShape();
            }
            Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
            List<long> order = new List<long>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((!a.isTrigger && !b.isTrigger) || shapes[i] == null || shapes[j] == null)
                    {
                        continue;
                    }
                    if (a.transform.IsChildOf(b.transform) || b.transform.IsChildOf(a.transform))
                    {
                        continue;
                    }
                    if (!PhysicsShape.Overlap(shapes[i], shapes[j]))
                    {
                        continue;
                    }
                    long key = Key(a, b);
                    if (!now.ContainsKey(key))
                    {
                        now[key] = new Collider[] { a, b };
                        order.Add(key);
                    }
                }
            }
            Dictionary<long, Collider[]> before = touching;
            touching = now;
            foreach (long key in order)
            {
                Send(now[key][0], now[key][1], before.ContainsKey(key) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach (KeyValuePair<long, Collider[]> pair in before)
            {
                // A collider destroyed, disabled or deactivated leaves without a message.
                if (!now.ContainsKey(pair.Key) && Live(pair.Value[0]) && Live(pair.Value[1]))
                {
                    Send(pair.Value[0], pair.Value[1], "OnTriggerExit");
                }
            }
        }

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y)
            {
                int tmp = x;
                x = y;
                y = tmp;
            }
            return ((long)x << 32) | (uint)y;
        }

        static void Send(Collider a, Collider b, string message)
        {
            if (a != null && a.gameObject != null)
            {
                Engine.SendMessageTo(a.gameObject, message, b);
            }
            if (b != null && b.gameObject != null)
            {
                Engine.SendMessageTo(b.gameObject, message, a);
            }
        }
    }
}
