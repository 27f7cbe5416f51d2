// Stand-in for the Unity engine: colliders (world AABBs), rigidbodies, contact messages, raycasts and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Impulse = 1 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.zero);

        // The world axis-aligned box around the local box, with the transform's scale and rotation.
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 p = t.position, s = t.lossyScale, c = LocalBox.center, e = LocalBox.extents;
                Quaternion r = t.rotation;
                var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = -min;
                for (int i = 0; i < 8; i++)
                {
                    var local = c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    Vector3 w = p + r * Vector3.Scale(s, local);
                    min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                    max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        // The Rigidbody this collider moves with: on its object or a parent.
        internal Rigidbody Body
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.go.GetComponent<Rigidbody>();
                    if (rb) return rb;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        public int direction { get; set; } = 1;

        /// <summary>
        /// Contacts and raycasts use this box, so a capsule is also hit at the box's corners,
        /// unlike Unity, which tests the rounded capsule shape.
        /// </summary>
        internal override Bounds LocalBox
        {
            get
            {
                float d = radius * 2, h = Math.Max(height, d);
                return new Bounds(Vector3.zero, new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d));
            }
        }
    }

    public class Rigidbody : Component
    {
        bool kinematic;
        Vector3 accel;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1;
        public bool useGravity { get; set; } = true;

        public bool isKinematic
        {
            get => kinematic;
            set { kinematic = value; if (value) velocity = angularVelocity = Vector3.zero; }
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (kinematic) return;
            velocity += force / mass;
        }

        // Inertia is taken as the mass.
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (kinematic) return;
            angularVelocity += torque / mass;
        }

        internal void Step(float dt)
        {
            if (!kinematic)
            {
                // Gravity is fixed here, unlike Unity, where it comes from Physics.gravity and can
                // be changed.
                if (useGravity) velocity += new Vector3(0, -9.81f, 0) * dt;
                var cf = go.GetComponent<ConstantForce>();
                if (cf && cf.enabled) accel += cf.force / mass;
                velocity += accel * dt;
                transform.position += velocity * dt;
                float w = angularVelocity.magnitude;
                if (w > 1e-6f) transform.rotation = Quaternion.Normalize(Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation);
            }
            accel = Vector3.zero;
        }
    }

    [RequireComponent(typeof(Rigidbody))]
    public class ConstantForce : Behaviour
    {
        public Vector3 force { get; set; }
    }

    public class CharacterJoint : Component
    {
        public bool enableProjection { get; set; }
    }

    public class Collision
    {
        internal Collision(Collider other) { collider = other; }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Rigidbody rigidbody => collider ? collider.Body : null;
        public Transform transform => rigidbody ? rigidbody.transform : collider ? collider.transform : null;
    }

    public struct LayerMask
    {
        static readonly string[] Builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        internal static readonly string[] names = new string[32];
        int mask;

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);

        internal static void ResetNames()
        {
            Array.Clear(names);
            Builtin.CopyTo(names, 0);
        }

        static LayerMask() => ResetNames();
    }

    public static class Physics
    {
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (var c in World.comps)
                if (c is Collider col && !col.destroyed && col.enabled && col.go.InScene && col.go.activeInHierarchy) list.Add(col);
            return list;
        }

        // The nearest enabled collider of an active object on a layer in the mask (rays starting inside a box miss it).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            bool found = false;
            foreach (var c in LiveColliders())
            {
                if (((1 << c.go.layer) & layerMask) == 0 || !Slab(ray, c.bounds, out float t) || t > best) continue;
                best = t;
                found = true;
                hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(t) };
            }
            return found;
        }

        static bool Slab(Ray ray, Bounds b, out float t)
        {
            double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
            Vector3 lo = b.min, hi = b.max;
            for (int k = 0; k < 3; k++)
            {
                double o = At(ray.origin, k), d = At(ray.direction, k), l = At(lo, k), h = At(hi, k);
                if (Math.Abs(d) < 1e-9) { if (o < l || o > h) { t = 0; return false; } continue; }
                double t1 = (l - o) / d, t2 = (h - o) / d;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            t = (float)tmin;
            return tmin <= tmax && tmin >= 0;
        }

        static float At(Vector3 v, int k) => k == 0 ? v.x : k == 1 ? v.y : v.z;

        // One fixed step: move the bodies, then send the messages of the overlaps that have just begun.
        internal static void Step(float dt)
        {
            foreach (var c in World.comps.ToArray())
                if (c is Rigidbody rb && !rb.destroyed && rb.go.InScene && rb.go.activeInHierarchy) rb.Step(dt);

            var cols = LiveColliders();
            var boxes = cols.ConvertAll(c => c.bounds);
            var bodies = cols.ConvertAll(c => c.Body);
            var now = new HashSet<(int, int)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Rigidbody a = bodies[i], b = bodies[j];
                    if ((a is null && b is null) || ReferenceEquals(a, b) || !boxes[i].Intersects(boxes[j])) continue;
                    Collider ci = cols[i], cj = cols[j];
                    int x = ci.GetInstanceID(), y = cj.GetInstanceID();
                    var key = x < y ? (x, y) : (y, x);
                    if (!now.Add(key) || touching.Contains(key)) continue;
                    if (ci.isTrigger || cj.isTrigger)
                    {
                        Send(ci, "OnTriggerEnter", cj);
                        Send(cj, "OnTriggerEnter", ci);
                    }
                    else if ((a && !a.isKinematic) || (b && !b.isKinematic))
                    {
                        Send(ci, "OnCollisionEnter", new Collision(cj));
                        Send(cj, "OnCollisionEnter", new Collision(ci));
                    }
                }
            touching = now;
        }

        // Sent to every script of the collider's object, enabled or not, as Unity does.
        static void Send(Collider to, string message, object arg)
        {
            if (to.destroyed || !to.go.activeInHierarchy) return;
            foreach (var c in to.go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) World.Call(mb, message, arg, true);
        }

        internal static void Clear() => touching.Clear();
    }
}
