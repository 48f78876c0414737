// Stand-in for UnityEngine's colliders (Collider, BoxCollider, SphereCollider, MeshCollider, CharacterController): shapes placed by their transform, tested by Physics.
using System;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public partial class Collider : Component
    {
        private bool m_Enabled = true;

        public bool isTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // The world-space box around the shape.
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float distance;
            Vector3 normal;
            if (!m_Enabled || !IntersectRay(ray.origin, ray.direction.normalized, maxDistance, out distance, out normal))
            {
                return false;
            }
            hitInfo = new RaycastHit(this, ray.origin + ray.direction.normalized * distance, normal, distance);
            return true;
        }

        // Distance along a unit direction to where the ray enters the shape; a ray starting inside misses, as in Unity.
        internal virtual bool IntersectRay(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            return Physics.RayBox(bounds, origin, direction, maxDistance, out distance, out normal);
        }

        // Distance from a point to the shape's surface (0 inside).
        internal virtual float DistanceTo(Vector3 point)
        {
            return Physics.DistanceToBox(bounds, point);
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get { return Physics.TransformBounds(transform, new Bounds(center, size)); }
        }

        // The box is tested in its own space, where it is axis-aligned; the ray parameter stays a world distance.
        internal override bool IntersectRay(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            Vector3 localOrigin = transform.InverseTransformPoint(origin);
            Vector3 localDir = transform.InverseTransformPoint(origin + direction) - localOrigin;
            Vector3 localNormal;
            if (!Physics.RayBox(new Bounds(center, size), localOrigin, localDir, maxDistance, out distance, out localNormal))
            {
                normal = Vector3.zero;
                return false;
            }
            normal = transform.TransformDirection(localNormal).normalized;
            return true;
        }

        internal override float DistanceTo(Vector3 point)
        {
            Vector3 local = transform.InverseTransformPoint(point);
            Vector3 half = size * 0.5f;
            Vector3 clamped = new Vector3(
                Mathf.Clamp(local.x, center.x - half.x, center.x + half.x),
                Mathf.Clamp(local.y, center.y - half.y, center.y + half.y),
                Mathf.Clamp(local.z, center.z - half.z, center.z + half.z));
            return Vector3.Distance(transform.TransformPoint(clamped), point);
        }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal Vector3 WorldCenter
        {
            get { return transform.TransformPoint(center); }
        }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override Bounds bounds
        {
            get
            {
                float r = WorldRadius;
                return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f);
            }
        }

        internal override bool IntersectRay(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            return Physics.RaySphere(WorldCenter, WorldRadius, origin, direction, maxDistance, out distance, out normal);
        }

        internal override float DistanceTo(Vector3 point)
        {
            return Mathf.Max(0f, Vector3.Distance(point, WorldCenter) - WorldRadius);
        }
    }

    // The CharacterController's shape: a segment swept by a radius.
    internal static class CapsuleShape
    {
        internal static void World(Transform t, Vector3 center, float radius, float height, int direction,
            out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = t.lossyScale;
            float axisScale;
            float sideScale;
            Vector3 axis;
            if (direction == 0)
            {
                axis = Vector3.right;
                axisScale = Mathf.Abs(s.x);
                sideScale = Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z));
            }
            else if (direction == 2)
            {
                axis = Vector3.forward;
                axisScale = Mathf.Abs(s.z);
                sideScale = Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
            else
            {
                axis = Vector3.up;
                axisScale = Mathf.Abs(s.y);
                sideScale = Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            }
            r = radius * sideScale;
            float half = Mathf.Max(0f, height * axisScale * 0.5f - r);
            Vector3 c = t.TransformPoint(center);
            Vector3 worldAxis = t.TransformDirection(axis).normalized;
            a = c - worldAxis * half;
            b = c + worldAxis * half;
        }

        internal static Bounds Bounds(Vector3 a, Vector3 b, float r)
        {
            Vector3 min = new Vector3(Mathf.Min(a.x, b.x) - r, Mathf.Min(a.y, b.y) - r, Mathf.Min(a.z, b.z) - r);
            Vector3 max = new Vector3(Mathf.Max(a.x, b.x) + r, Mathf.Max(a.y, b.y) + r, Mathf.Max(a.z, b.z) + r);
            return new UnityEngine.Bounds((min + max) * 0.5f, max - min);
        }

        internal static float DistanceTo(Vector3 a, Vector3 b, float r, Vector3 point)
        {
            return Mathf.Max(0f, Vector3.Distance(point, Physics.ClosestOnSegment(a, b, point)) - r);
        }

        internal static bool IntersectRay(Vector3 a, Vector3 b, float r, Vector3 origin, Vector3 direction, float maxDistance,
            out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (DistanceTo(a, b, r, origin) <= 0f)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            Vector3 bestNormal = Vector3.zero;
            float d;
            Vector3 n;
            if (Physics.RaySphere(a, r, origin, direction, maxDistance, out d, out n) && d < best)
            {
                best = d;
                bestNormal = n;
            }
            if (Physics.RaySphere(b, r, origin, direction, maxDistance, out d, out n) && d < best)
            {
                best = d;
                bestNormal = n;
            }
            // The cylinder between the caps.
            Vector3 axis = b - a;
            float len = axis.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = axis / len;
                Vector3 oc = origin - a;
                Vector3 dPerp = direction - u * Vector3.Dot(direction, u);
                Vector3 oPerp = oc - u * Vector3.Dot(oc, u);
                float qa = Vector3.Dot(dPerp, dPerp);
                float qb = 2f * Vector3.Dot(dPerp, oPerp);
                float qc = Vector3.Dot(oPerp, oPerp) - r * r;
                float disc = qb * qb - 4f * qa * qc;
                if (qa > 1e-12f && disc >= 0f)
                {
                    float t = (-qb - Mathf.Sqrt(disc)) / (2f * qa);
                    if (t >= 0f && t <= maxDistance && t < best)
                    {
                        Vector3 p = origin + direction * t;
                        float along = Vector3.Dot(p - a, u);
                        if (along >= 0f && along <= len)
                        {
                            best = t;
                            bestNormal = (p - (a + u * along)).normalized;
                        }
                    }
                }
            }
            if (float.IsPositiveInfinity(best))
            {
                return false;
            }
            distance = best;
            normal = bestNormal;
            return true;
        }
    }

    // Without triangles, a mesh collider is its mesh's box.
    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        public override Bounds bounds
        {
            get
            {
                Mesh mesh = sharedMesh;
                if (mesh == null)
                {
                    MeshFilter filter = GetComponent<MeshFilter>();
                    mesh = filter != null ? filter.sharedMesh : null;
                }
                return mesh != null ? Physics.TransformBounds(transform, mesh.bounds) : base.bounds;
            }
        }
    }

    public partial class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public float skinWidth = 0.08f;

        private bool m_IsGrounded;
        private Vector3 m_Velocity;

        public bool isGrounded
        {
            get { return m_IsGrounded; }
        }

        public Vector3 velocity
        {
            get { return m_Velocity; }
        }

        private void Shape(out Vector3 a, out Vector3 b, out float r)
        {
            CapsuleShape.World(transform, center, radius, height, 1, out a, out b, out r);
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 a, b;
                float r;
                Shape(out a, out b, out r);
                return CapsuleShape.Bounds(a, b, r);
            }
        }

        internal override bool IntersectRay(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            Vector3 a, b;
            float r;
            Shape(out a, out b, out r);
            return CapsuleShape.IntersectRay(a, b, r, origin, dir, maxDistance, out distance, out normal);
        }

        internal override float DistanceTo(Vector3 point)
        {
            Vector3 a, b;
            float r;
            Shape(out a, out b, out r);
            return CapsuleShape.DistanceTo(a, b, r, point);
        }

        // Moves the transform by motion. A level or downward move stops on the first solid collider under the capsule's
        // bottom, which also makes the controller grounded; sideways and upward moves are not blocked.
        public CollisionFlags Move(Vector3 motion)
        {
            // Only CollisionFlags.Below is ever set here, whereas Unity also reports Sides and
            // Above when a wall or a ceiling blocks the capsule.
            Vector3 start = transform.position;
            CollisionFlags flags = CollisionFlags.None;
            Vector3 applied = motion;
            if (motion.y <= 0f)
            {
                Vector3 a, b;
                float r;
                Shape(out a, out b, out r);
                Vector3 bottom = a - Vector3.up * r;
                Vector3 probe = bottom + new Vector3(motion.x, 0f, motion.z) + Vector3.up * skinWidth;
                float reach = -motion.y + skinWidth;
                RaycastHit hit;
                if (Physics.RaycastIgnoring(this, probe, Vector3.down, out hit, reach + skinWidth))
                {
                    float drop = Mathf.Max(0f, hit.distance - skinWidth);
                    if (drop < -motion.y)
                    {
                        applied.y = -drop;
                    }
                    flags |= CollisionFlags.Below;
                }
            }
            transform.position = start + applied;
            m_IsGrounded = (flags & CollisionFlags.Below) != 0;
            float dt = Time.deltaTime;
            m_Velocity = dt > 0f ? applied / dt : Vector3.zero;
            return flags;
        }

        // Moves at speed (units per second) along the ground for one frame; y of speed is ignored, as in Unity.
        // No gravity is added here: the game pulls its characters down through Move itself.
        public bool SimpleMove(Vector3 speed)
        {
            Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime);
            return m_IsGrounded;
        }
    }
}
