// Stand-in for Unity's physics module (Ray, RaycastHit, Physics, LayerMask, colliders, Rigidbody, Collision) (headless): no simulation; rays and overlaps test the enabled box and sphere colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin => m_Origin;
        public Vector3 direction => m_Direction;

        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    public struct LayerMask
    {
        private static readonly string[] s_BuiltinLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        // Unity's built-in layers; a project's own layer names are not known here, so they give -1 as an undefined name does.
        public static int NameToLayer(string layerName) => Array.IndexOf(s_BuiltinLayers, layerName);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
            => Cast(ray, out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
            => Cast(new Ray(origin, direction), out hitInfo, Mathf.Infinity, DefaultRaycastLayers);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
            => Cast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
            => Cast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            foreach (var collider in Collider.Live(layerMask))
            {
                if (collider.DistanceTo(position) <= radius)
                    found.Add(collider);
            }
            return found.ToArray();
        }

        private static bool Cast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool any = false;
            float best = maxDistance;
            if (ray.direction.sqrMagnitude == 0f)
                return false;
            foreach (var collider in Collider.Live(layerMask))
            {
                if (collider.IntersectRay(ray, out float distance) && distance <= best)
                {
                    best = distance;
                    any = true;
                    hitInfo = new RaycastHit { m_Collider = collider, point = ray.GetPoint(distance), distance = distance };
                }
            }
            return any;
        }
    }

    // A collider with no shape of its own is hit by nothing.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal static List<Collider> Live(int layerMask)
        {
            var live = new List<Collider>();
            foreach (var c in FindObjectsOfType<Collider>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy && ((1 << c.gameObject.layer) & layerMask) != 0)
                    live.Add(c);
            }
            return live;
        }

        internal virtual bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            return false;
        }

        internal virtual float DistanceTo(Vector3 point) => float.PositiveInfinity;
    }

    // As in Unity, a ray starting inside the sphere does not hit it.
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        private float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        internal override bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius();
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float q = oc.sqrMagnitude - r * r;
            float disc = b * b - q;
            if (disc < 0f)
                return false;
            float t = -b - Mathf.Sqrt(disc);
            if (q <= 0f || t < 0f)
                return false;
            distance = t;
            return true;
        }

        internal override float DistanceTo(Vector3 point)
            => Mathf.Max(0f, Vector3.Distance(point, transform.TransformPoint(center)) - WorldRadius());
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // Slab test in the box's local space; the ray's local step matches one world unit, so t is a world distance.
        // As in Unity, a ray starting inside the box does not hit it.
        internal override bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - size * 0.5f;
            Vector3 max = center + size * 0.5f;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                        return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i];
                float t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tNear) tNear = t1;
                if (t2 < tFar) tFar = t2;
                if (tNear > tFar || tFar < 0f)
                    return false;
            }
            if (tNear < 0f)
                return false;
            distance = tNear;
            return true;
        }

        internal override float DistanceTo(Vector3 point)
        {
            Vector3 p = transform.InverseTransformPoint(point);
            Vector3 min = center - size * 0.5f;
            Vector3 max = center + size * 0.5f;
            var closest = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
            return Vector3.Distance(point, transform.TransformPoint(closest));
        }
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public class Collision
    {
        private readonly Collider m_Collider;

        internal Collision(Collider collider)
        {
            m_Collider = collider;
        }

        public Collider collider => m_Collider;
        public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;
    }
}
