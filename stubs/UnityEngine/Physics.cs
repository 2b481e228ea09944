// Stand-in for UnityEngine physics: rays against box colliders (world-space boxes), layers, rigidbodies and trigger enters.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        private Vector3 _direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            _direction = direction.normalized;
        }

        public Vector3 direction
        {
            get => _direction;
            set => _direction = value.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + _direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct Bounds
    {
        public Vector3 min;
        public Vector3 max;

        public Bounds(Vector3 center, Vector3 size)
        {
            min = center - size / 2f;
            max = center + size / 2f;
        }

        public Vector3 center => (min + max) / 2f;
        public Vector3 size => max - min;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;

        // The box in the collider's local space.
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);

        // World-space axis-aligned box around the transformed local box.
        public Bounds bounds
        {
            get
            {
                var box = LocalBox;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? box.min.x : box.max.x, (i & 2) == 0 ? box.min.y : box.max.y, (i & 4) == 0 ? box.min.z : box.max.z);
                    var p = transform.TransformPoint(corner);
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds { min = min, max = max };
            }
        }

        /// <summary>
        /// The test is against the world-space box from bounds rather than the rotated box Unity
        /// tests, so a unit cube turned 45° about y is hit anywhere within about 1.41 units across;
        /// and since tMin starts at 0, a ray that starts inside a box hits it at distance 0, where
        /// Unity reports no hit.
        /// </summary>
        internal bool Raycast(Ray ray, float maxDistance, out float distance)
        {
            var b = bounds;
            double tMin = 0, tMax = maxDistance;
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                double o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
                double d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
                double lo = axis == 0 ? b.min.x : axis == 1 ? b.min.y : b.min.z;
                double hi = axis == 0 ? b.max.x : axis == 1 ? b.max.y : b.max.z;
                if (Math.Abs(d) < 1e-12)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                double t1 = (lo - o) / d, t2 = (hi - o) / d;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax)
                {
                    return false;
                }
            }
            distance = (float)tMin;
            return true;
        }
    }

    // Never moved by the stand-in (src's tweens move the objects): its presence lets a trigger
    // overlap send its enter messages.
    public class Rigidbody : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public struct LayerMask
    {
        // Unity's built-in layers plus the project's own (src checks layer 6 for cards).
        private static readonly Dictionary<string, int> _layers = new Dictionary<string, int>
        {
            ["Default"] = 0,
            ["TransparentFX"] = 1,
            ["Ignore Raycast"] = 2,
            ["Water"] = 4,
            ["UI"] = 5,
            ["Cards"] = 6
        };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => _layers.TryGetValue(layerName, out int i) ? i : -1;

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        // Each frame: OnTriggerEnter(Collider other) on both objects of a pair that starts to
        // overlap, where one collider is a trigger and one object has a Rigidbody.
        internal static void SendTriggerEnters()
        {
            // Only enters are sent, with no OnTriggerStay or OnTriggerExit as in Unity, and no
            // layer collision matrix; the Rigidbody must be on the collider's own GameObject,
            // whereas Unity also counts one on a parent.
            var colliders = Engine.Colliders.Where(c => c.enabled).ToList();
            var touching = new HashSet<(Collider, Collider)>();
            foreach (var a in colliders.Where(c => c.GetComponent<Rigidbody>() != null))
            {
                foreach (var b in colliders)
                {
                    var pair = a._id < b._id ? (a, b) : (b, a);
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !Overlap(a.bounds, b.bounds) ||
                        !touching.Add(pair) || _touching.Contains(pair))
                    {
                        continue;
                    }
                    TriggerEnter(a, b);
                    TriggerEnter(b, a);
                }
            }
            _touching = touching;
        }

        private static bool Overlap(Bounds a, Bounds b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;

        private static void TriggerEnter(Collider self, Collider other)
        {
            foreach (var behaviour in self.GetComponents<MonoBehaviour>().Where(b => b.isActiveAndEnabled))
            {
                Engine.Send(behaviour, Engine.Find(behaviour.GetType(), "OnTriggerEnter", typeof(Collider)), other);
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);

        // The nearest hit among active, enabled colliders on the mask's layers.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = float.MaxValue;
            foreach (var c in Engine.Colliders)
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (c.Raycast(ray, maxDistance, out float d) && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
                }
            }
            return hitInfo.collider != null;
        }
    }
}
