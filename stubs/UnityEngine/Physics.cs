// Stand-in for the Unity engine's physics queries: Ray, RaycastHit, Bounds, Collider/BoxCollider, LayerMask
// (the layer names the game uses) and Physics.Raycast/RaycastNonAlloc against the enabled colliders' bounds.
// There is no simulation: a Rigidbody only keeps the velocity that forces give it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 normal { get; internal set; }
        /// <summary>
        /// In this stub this is always the collider's transform. Unity gives the attached
        /// Rigidbody's transform when there is one.
        /// </summary>
        public Transform transform => collider?.transform;
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size => extents * 2f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Contains(Vector3 p) =>
            p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;

        // The slab test: the distance along the ray to where it enters the box.
        public bool IntersectRay(Ray ray, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = min[i], hi = max[i];
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = Math.Max(near, 0f);
            return near <= far && far >= 0f;
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        // The world box that holds the turned and scaled box.
        public override Bounds bounds
        {
            get
            {
                var half = Vector3.Scale(m_Size, transform.lossyScale) * 0.5f;
                var r = transform.rotation;
                Vector3 ax = r * Vector3.right * half.x, ay = r * Vector3.up * half.y, az = r * Vector3.forward * half.z;
                var extents = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(transform.TransformPoint(m_Center), extents * 2f);
            }
        }
    }

    public enum ForceMode { Impulse = 1 }

    public class Rigidbody : Component
    {
        /// <summary>
        /// This velocity is read-only from outside, unlike Unity's Rigidbody.velocity, which can be
        /// set.
        /// </summary>
        public Vector3 velocity { get; private set; }

        /// <summary>
        /// Mode and mass are ignored here: the impulse goes straight into velocity, and the upward
        /// term is added as a vector. Unity divides an impulse by mass and lowers the explosion's
        /// apparent centre by upwardsModifier.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            var away = transform.position - explosionPosition;
            if (away.magnitude > explosionRadius) return;
            var impulse = away.normalized * explosionForce * (1f - away.magnitude / explosionRadius) + Vector3.up * upwardsModifier;
            velocity += impulse;
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the user layers the game's code names.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "Command1", "Command2", "Ground", "Obstacle" };

        [SerializeField] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        // Hits of enabled colliders on active objects in the mask, nearest first; a ray that starts inside
        // a collider does not hit it, as in Unity.
        static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask) =>
            Engine.components.OfType<Collider>().Where(c => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy && (layerMask & 1 << c.gameObject.layer) != 0)
                .Select(c => (c, b: c.bounds)).Where(x => !x.b.Contains(ray.origin))
                .Select(x => x.b.IntersectRay(ray, out var d) && d <= maxDistance
                    ? new RaycastHit { collider = x.c, distance = d, point = ray.GetPoint(d), normal = Normal(x.b, ray.GetPoint(d)) } : (RaycastHit?)null)
                .Where(h => h != null).Select(h => h.Value).OrderBy(h => h.distance);

        // The normal of the box face that holds the point.
        static Vector3 Normal(Bounds b, Vector3 p)
        {
            int axis = 0;
            float best = -1f;
            for (int i = 0; i < 3; i++)
            {
                float f = b.extents[i] == 0 ? 1f : Math.Abs((p[i] - b.center[i]) / b.extents[i]);
                if (f > best) { best = f; axis = i; }
            }
            var n = Vector3.zero;
            n[axis] = p[axis] < b.center[axis] ? -1f : 1f;
            return n;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity);
        /// <summary>
        /// Hits are tested against each collider's axis-aligned world bounds. So a turned box is
        /// hit where its enclosing box is. Unity tests the collider's own shape.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = Hits(ray, maxDistance, layerMask).FirstOrDefault();
            return hitInfo.collider != null;
        }

        /// <summary>
        /// Results are written nearest first here. Unity leaves the order of the results undefined.
        /// </summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            int n = 0;
            foreach (var hit in Hits(ray, maxDistance, layerMask).Take(results.Length)) results[n++] = hit;
            return n;
        }
    }
}
