// Stand-in for the Unity engine's Physics, LayerMask, colliders and Rigidbody: velocity/gravity motion and trigger events over world boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water";
            var game = new[] { "Froggy", "FroggyItemCollider", "FastFroggy", "Ragdoll", "Platform", "EZGuiImmune", "DontCollide" };
            for (int i = 0; i < game.Length; i++) names[8 + i] = game[i];
        }

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public static class Physics
    {
        static readonly bool[,] ignored = new bool[32, 32];
        static readonly Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { ignored[layer1, layer2] = ignored[layer2, layer1] = ignore; }

        internal static void ResetState()
        {
            Array.Clear(ignored, 0, ignored.Length);
            touching.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        internal static void Simulate(float dt)
        {
            var cols = new List<Collider>();
            foreach (var c in Engine.comps.ToArray())
            {
                var rb = c as Rigidbody;
                if (rb != null && !rb.destroyed && !rb.isKinematic && rb.go.activeInHierarchy) rb.Move(dt);
                var col = c as Collider;
                if (col != null && col.Live) cols.Add(col);
            }
            var now = new Dictionary<long, Collider[]>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    // Only pairs with at least one trigger are handled, so two solid colliders
                    // pass through each other with no OnCollisionEnter, Stay or Exit messages,
                    // unlike Unity, which keeps them apart and sends those messages.
                    if (!a.isTrigger && !b.isTrigger || a.go == b.go || ignored[a.go.layer & 31, b.go.layer & 31]) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null || ra == rb || !Overlap(a, b)) continue;
                    long key = a.id < b.id ? (long)a.id << 32 | (uint)b.id : (long)b.id << 32 | (uint)a.id;
                    now[key] = new[] { a, b };
                }
            foreach (var kv in now) Notify(kv.Value, touching.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var kv in touching) if (!now.ContainsKey(kv.Key)) Notify(kv.Value, "OnTriggerExit");
            touching.Clear();
            foreach (var kv in now) touching[kv.Key] = kv.Value;
        }

        /// <summary>
        /// Every shape is tested as an axis-aligned world box that ignores rotation, and a sphere
        /// as the cube around it, so pairs can overlap here where Unity's exact shapes would not
        /// touch.
        /// </summary>
        static bool Overlap(Collider a, Collider b)
        {
            Vector3 ca, ha, cb, hb;
            a.WorldBox(out ca, out ha);
            b.WorldBox(out cb, out hb);
            return Math.Abs(ca.x - cb.x) < ha.x + hb.x && Math.Abs(ca.y - cb.y) < ha.y + hb.y && Math.Abs(ca.z - cb.z) < ha.z + hb.z;
        }

        static void Notify(Collider[] pair, string message)
        {
            for (int k = 0; k < 2; k++)
            {
                Collider self = pair[k], other = pair[1 - k];
                if (self.destroyed || !self.go.activeInHierarchy) continue;
                Deliver(self.go, message, other);
                var rb = self.attachedRigidbody;
                if (rb != null && rb.go != self.go) Deliver(rb.go, message, other);
            }
        }

        static void Deliver(GameObject go, string message, Collider other)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Engine.Message((MonoBehaviour)c, message, other, true);
        }
    }

    public class Collider : Component
    {
        static int nextId;
        [NonSerialized] internal readonly int id = ++nextId;
        bool on = true;

        public bool enabled { get { return on; } set { on = value; } }
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody>(); if (rb != null) return rb; }
                return null;
            }
        }

        internal bool Live { get { return on && !destroyed && go.activeInHierarchy; } }

        internal virtual void WorldBox(out Vector3 center, out Vector3 half)
        {
            center = transform.position;
            half = Abs(transform.lossyScale) * 0.5f;
        }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        internal virtual void Fit(Vector3 center, Vector3 size) { }
        internal void Fit(Vector3[] vertices)
        {
            Vector3 min = vertices[0], max = vertices[0];
            foreach (var v in vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            Fit((min + max) * 0.5f, max - min);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override void Fit(Vector3 c, Vector3 s) { center = c; size = s; }

        internal override void WorldBox(out Vector3 c, out Vector3 half)
        {
            c = transform.TransformPoint(center);
            half = Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override void Fit(Vector3 c, Vector3 s) { center = c; radius = Math.Max(s.x, Math.Max(s.y, s.z)) * 0.5f; }

        internal override void WorldBox(out Vector3 c, out Vector3 half)
        {
            c = transform.TransformPoint(center);
            var s = Abs(transform.lossyScale);
            float r = Math.Abs(radius) * Math.Max(s.x, Math.Max(s.y, s.z));
            half = new Vector3(r, r, r);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>
        /// Velocity changes at once by force over mass, as with Unity's ForceMode.Impulse; Unity's
        /// default ForceMode.Force also scales the change by the fixed time step.
        /// </summary>
        public void AddForce(Vector3 force) { if (mass > 0f) velocity += force * (1f / mass); }
        /// <summary>
        /// The position is ignored, so no spin results, unlike Unity, which also applies the torque
        /// of a force acting off the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }

        /// <summary>
        /// Only position moves here; Unity also turns the body by its angular velocity, while
        /// rotation never changes in this stub.
        /// </summary>
        internal void Move(float dt)
        {
            var v = velocity;
            if (useGravity) v += Physics.gravity * dt;
            if (drag > 0f) v *= Math.Max(0f, 1f - drag * dt);
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            velocity = v;
            transform.position += v * dt;
        }
    }
}
