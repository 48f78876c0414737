// Stand-in for UnityEngine.Physics, RaycastHit and LayerMask: queries test the enabled colliders on active objects by their shapes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        private Collider m_Collider;
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Collider collider
        {
            get { return m_Collider; }
        }

        /// <summary>
        /// Always the collider's own transform; Unity gives the transform of the hit collider's
        /// Rigidbody when it has one.
        /// </summary>
        public Transform transform
        {
            get { return m_Collider != null ? m_Collider.transform : null; }
        }

        public Vector3 point
        {
            get { return m_Point; }
            set { m_Point = value; }
        }

        public Vector3 normal
        {
            get { return m_Normal; }
            set { m_Normal = value; }
        }

        public float distance
        {
            get { return m_Distance; }
            set { m_Distance = value; }
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers; the game's own names take free user layers (8-31) as they are first asked for.
        private static readonly string[] s_Names = CreateNames();

        private int m_Mask;

        private static string[] CreateNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }


        /// <summary>
        /// Unity returns -1 for any name not set up in the project, but here an unknown name claims
        /// the first unnamed layer from 8 up. The first new name asked for gets 8 and the next gets
        /// 9, while the unnamed layers 3, 6 and 7 are never handed out. -1 comes back only for
        /// null, for empty, or when layers 8-31 are all named.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (s_Names)
            {
                for (int i = 0; i < 32; i++)
                {
                    if (s_Names[i] == layerName)
                    {
                        return i;
                    }
                }
                for (int i = 8; i < 32; i++)
                {
                    if (s_Names[i] == null)
                    {
                        s_Names[i] = layerName;
                        return i;
                    }
                }
            }
            return -1;
        }

    }

    public static partial class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        // Unity's default: raycasts also hit trigger colliders.
        private static bool queriesHitTriggers = true;

        // Enabled colliders on active objects whose layer is in the mask.
        private static List<Collider> Candidates(int layerMask, bool withTriggers)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled || (c.isTrigger && !withTriggers))
                {
                    continue;
                }
                GameObject go = c.gameObject;
                if (go == null || !go.activeInHierarchy)
                {
                    continue;
                }
                if ((layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                result.Add(c);
            }
            return result;
        }

        private static bool Cast(Collider ignore, Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
            int layerMask, bool withTriggers)
        {
            hitInfo = new RaycastHit();
            if (direction == Vector3.zero)
            {
                return false;
            }
            Vector3 dir = direction.normalized;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Candidates(layerMask, withTriggers))
            {
                if (c == ignore)
                {
                    continue;
                }
                float d;
                Vector3 n;
                if (c.IntersectRay(origin, dir, best, out d, out n) && (!found || d < best))
                {
                    found = true;
                    best = d;
                    hitInfo = new RaycastHit(c, origin + dir * d, n, d);
                }
            }
            return found;
        }

        // Ground probe for CharacterController.Move: solid colliders only, the controller itself left out.
        internal static bool RaycastIgnoring(Collider self, Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(self, origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers, false);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction)
        {
            RaycastHit hit;
            return Cast(null, origin, direction, out hit, float.PositiveInfinity, DefaultRaycastLayers, queriesHitTriggers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            RaycastHit hit;
            return Cast(null, origin, direction, out hit, maxDistance, DefaultRaycastLayers, queriesHitTriggers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Cast(null, origin, direction, out hit, maxDistance, layerMask, queriesHitTriggers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Cast(null, origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers, queriesHitTriggers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(null, origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers, queriesHitTriggers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(null, origin, direction, out hitInfo, maxDistance, layerMask, queriesHitTriggers);
        }

        public static bool Raycast(Ray ray)
        {
            return Raycast(ray.origin, ray.direction);
        }

        public static bool Raycast(Ray ray, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, maxDistance);
        }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, AllLayers);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, queriesHitTriggers))
            {
                if (c.DistanceTo(position) <= radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        // ---- shape helpers shared by the colliders ----

        // The world box around a local box carried by a transform.
        internal static Bounds TransformBounds(Transform t, Bounds local)
        {
            Vector3 c = local.center;
            Vector3 e = local.extents;
            Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3(
                    c.x + ((i & 1) != 0 ? e.x : -e.x),
                    c.y + ((i & 2) != 0 ? e.y : -e.y),
                    c.z + ((i & 4) != 0 ? e.z : -e.z));
                Vector3 w = t.TransformPoint(corner);
                min = new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
                max = new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        // Slab test of a ray against an axis-aligned box; a ray starting inside misses.
        internal static bool RayBox(Bounds box, Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 min = box.center - box.extents;
            Vector3 max = box.center + box.extents;
            float tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            int enterAxis = -1;
            float enterSign = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                float d = axis == 0 ? direction.x : axis == 1 ? direction.y : direction.z;
                float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                if (Mathf.Abs(d) < 1e-12f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    enterAxis = axis;
                    enterSign = sign;
                }
                if (t2 < tExit)
                {
                    tExit = t2;
                }
                if (tEnter > tExit)
                {
                    return false;
                }
            }
            if (enterAxis < 0 || tEnter < 0f || tEnter > maxDistance)
            {
                return false;
            }
            distance = tEnter;
            normal = enterAxis == 0 ? new Vector3(enterSign, 0f, 0f)
                : enterAxis == 1 ? new Vector3(0f, enterSign, 0f)
                : new Vector3(0f, 0f, enterSign);
            return true;
        }

        // Ray against a sphere; a ray starting inside misses.
        internal static bool RaySphere(Vector3 center, float radius, Vector3 origin, Vector3 direction, float maxDistance,
            out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 oc = origin - center;
            float c = Vector3.Dot(oc, oc) - radius * radius;
            if (c <= 0f)
            {
                return false;
            }
            float b = Vector3.Dot(oc, direction);
            float a = Vector3.Dot(direction, direction);
            float disc = b * b - a * c;
            if (disc < 0f || b > 0f)
            {
                return false;
            }
            float t = (-b - Mathf.Sqrt(disc)) / a;
            if (t < 0f || t > maxDistance)
            {
                return false;
            }
            distance = t;
            normal = (origin + direction * t - center).normalized;
            return true;
        }

        internal static float DistanceToBox(Bounds box, Vector3 point)
        {
            Vector3 min = box.center - box.extents;
            Vector3 max = box.center + box.extents;
            Vector3 clamped = new Vector3(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y),
                Mathf.Clamp(point.z, min.z, max.z));
            return Vector3.Distance(clamped, point);
        }

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 point)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            if (len2 < 1e-12f)
            {
                return a;
            }
            float t = Mathf.Clamp01(Vector3.Dot(point - a, ab) / len2);
            return a + ab * t;
        }
    }

    // Trigger messages. Once a frame (after the FixedUpdate phase) every pair of enabled colliders on active objects where
    // at least one is a trigger and their world bounds overlap is touching. A pair gets OnTriggerEnter(other) sent to
    // both objects when it starts touching and OnTriggerExit(other) when it stops, as Unity does. Unity's need for a
    // Rigidbody on one side is kept simple: one side must belong to a moving body, i.e. have a CharacterController on
    // its object or a parent (the game's characters and what they carry); two colliders of the same body never touch.
    // A pair whose collider is disabled or destroyed is dropped without an exit, as in Unity.
    public static partial class Physics
    {
        private static Dictionary<long, KeyValuePair<Collider, Collider>> s_Touching = new Dictionary<long, KeyValuePair<Collider, Collider>>();

        // Called by StandInDriver once a frame, after the FixedUpdate phase.
        internal static void UpdateTriggers()
        {
            // Only enter and exit are tracked, so no OnTriggerStay is ever sent, though Unity
            // sends it to a touching pair every physics step.
            List<Collider> all = Candidates(AllLayers, true);
            Dictionary<long, KeyValuePair<Collider, Collider>> now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i];
                    Collider b = all[j];
                    if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject)
                    {
                        continue;
                    }
                    CharacterController bodyA = a.GetComponentInParent<CharacterController>();
                    CharacterController bodyB = b.GetComponentInParent<CharacterController>();
                    if ((bodyA == null && bodyB == null) || (bodyA != null && bodyA == bodyB))
                    {
                        continue;
                    }
                    // Only the world boxes are compared, so a rotated box or a sphere already
                    // touches at the corners of its box, where Unity tests the real shapes.
                    if (!Overlap(a.bounds, b.bounds))
                    {
                        continue;
                    }
                    now[PairKey(a, b)] = new KeyValuePair<Collider, Collider>(a, b);
                }
            }
            Dictionary<long, KeyValuePair<Collider, Collider>> before = s_Touching;
            s_Touching = now;
            foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> p in now)
            {
                if (!before.ContainsKey(p.Key))
                {
                    SendPair(p.Value, "OnTriggerEnter");
                }
            }
            foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> p in before)
            {
                Collider a = p.Value.Key;
                Collider b = p.Value.Value;
                if (!now.ContainsKey(p.Key) && Alive(a) && Alive(b))
                {
                    SendPair(p.Value, "OnTriggerExit");
                }
            }
        }

        private static bool Alive(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        private static void SendPair(KeyValuePair<Collider, Collider> pair, string message)
        {
            if (Alive(pair.Key) && Alive(pair.Value))
            {
                Messages.Send(pair.Key.gameObject, message, pair.Value, true);
            }
            if (Alive(pair.Key) && Alive(pair.Value))
            {
                Messages.Send(pair.Value.gameObject, message, pair.Key, true);
            }
        }

        private static long PairKey(Collider a, Collider b)
        {
            int x = a.GetInstanceID();
            int y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        private static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y
                && aMin.z <= bMax.z && aMax.z >= bMin.z;
        }
    }
}
