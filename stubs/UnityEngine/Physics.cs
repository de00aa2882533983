// Stand-in for the Unity engine's 3D physics (not Unity's code): after each FixedUpdate pass the
// rigidbodies move by their velocity, overlapping sphere and box colliders send the trigger
// messages, then the collision messages, as Unity routes them, and dynamic bodies are pushed out of
// static and kinematic solid colliders. The layer pairs the host marks as ignored stand for the
// project's physics settings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's 3D physics for sphere and box colliders. Each Step moves non-kinematic
    /// rigidbodies by velocity and drag, then measures the colliders in world space and pairs those
    /// that overlap. It pushes dynamic bodies out of static or kinematic solids. It then compares
    /// the pairs with the previous step's pairs to send Enter, Stay and Exit messages through Host.
    /// </summary>
    public static class Physics
    {
        const float contactOffset = 0.01f;
        static readonly HashSet<int> ignoredLayers = new HashSet<int>();
        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

        class Shape
        {
            public Collider collider;
            public Rigidbody body;
            public bool sphere;
            public Vector3 center;
            public Quaternion rotation;
            public Vector3 half;
            public float radius;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (ignore) ignoredLayers.Add(LayerPair(layer1, layer2));
            else ignoredLayers.Remove(LayerPair(layer1, layer2));
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignoredLayers.Contains(LayerPair(layer1, layer2)); }

        static int LayerPair(int a, int b) { return Math.Min(a, b) * 32 + Math.Max(a, b); }

        /// <summary>One fixed step: moves the bodies, then finds the contacts and sends their messages.</summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            List<Shape> shapes = new List<Shape>();
            foreach (GameObject go in Host.Live())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Rigidbody body && !body.destroyed && !body.isKinematic) Move(body, dt);
                    if (c is Collider collider && Participates(collider)) shapes.Add(new Shape { collider = collider });
                }
            }
            foreach (Shape s in shapes) Measure(s);

            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < shapes.Count; i++)
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    if (a.body == null && b.body == null || a.body == b.body) continue;
                    if (ignoredLayers.Contains(LayerPair(a.collider.gameObject.layer, b.collider.gameObject.layer))) continue;
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (!trigger && !Dynamic(a.body) && !Dynamic(b.body)) continue;
                    if (!Overlap(a, b)) continue;
                    // Two dynamic solid bodies only get collision messages here, whereas Unity
                    // also separates them and exchanges their momentum.
                    if (!trigger && !(Dynamic(a.body) && Dynamic(b.body))) PushOut(Dynamic(a.body) ? a : b, Dynamic(a.body) ? b : a);
                    now[(a.collider, b.collider)] = trigger;
                }

            var before = touching;
            touching = now;
            foreach (var pair in now.OrderBy(p => !p.Value).ToList())
            {
                if (!Participates(pair.Key.Item1) || !Participates(pair.Key.Item2))
                {
                    now.Remove(pair.Key);
                    continue;
                }
                bool was;
                string phase = before.TryGetValue(pair.Key, out was) && was == pair.Value ? "Stay" : "Enter";
                Send(pair.Key.Item1, pair.Key.Item2, pair.Value, phase);
            }
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key) && Participates(pair.Key.Item1) && Participates(pair.Key.Item2))
                    Send(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit");
        }

        static bool Participates(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

        static bool Dynamic(Rigidbody body) { return body != null && !body.isKinematic; }

        static void Move(Rigidbody body, float dt)
        {
            // No gravity, mass, forces or angular velocity is applied here, unlike Unity, which
            // pulls bodies that use gravity by Physics.gravity.
            Vector3 v = Free(body, body.velocity * Math.Max(0f, 1f - body.drag * dt));
            body.velocity = v;
            body.transform.position += v * dt;
        }

        /// <summary>The vector without its parts along the body's frozen position axes.</summary>
        static Vector3 Free(Rigidbody body, Vector3 v)
        {
            RigidbodyConstraints frozen = body.constraints;
            if ((frozen & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((frozen & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((frozen & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            return v;
        }

        static void Measure(Shape s)
        {
            Transform t = s.collider.transform;
            Vector3 scale = t.lossyScale;
            scale = new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z));
            s.body = s.collider.attachedRigidbody;
            s.rotation = t.rotation;
            // Colliders other than spheres and boxes keep zero size here and so never overlap,
            // whereas Unity also collides capsule and mesh colliders.
            if (s.collider is SphereCollider sphere)
            {
                s.sphere = true;
                s.center = t.TransformPoint(sphere.center);
                s.radius = sphere.radius * Math.Max(scale.x, Math.Max(scale.y, scale.z));
            }
            else if (s.collider is BoxCollider box)
            {
                s.center = t.TransformPoint(box.center);
                s.half = Vector3.Scale(box.size, scale) * 0.5f;
            }
        }

        static bool Overlap(Shape a, Shape b)
        {
            if (Empty(a) || Empty(b)) return false;
            if (a.sphere && b.sphere) return (a.center - b.center).magnitude < a.radius + b.radius + contactOffset;
            if (a.sphere || b.sphere)
            {
                Shape s = a.sphere ? a : b, box = a.sphere ? b : a;
                return Outside(s.center, box).magnitude < s.radius + contactOffset;
            }
            return BoxesOverlap(a, b);
        }

        static bool Empty(Shape s) { return s.sphere ? s.radius <= 0 : s.half.x <= 0 || s.half.y <= 0 || s.half.z <= 0; }

        /// <summary>The offset from a box's nearest point to the point, in the box's frame.</summary>
        static Vector3 Outside(Vector3 point, Shape box)
        {
            Vector3 local = Quaternion.Inverse(box.rotation) * (point - box.center);
            return local - new Vector3(Clamp(local.x, box.half.x), Clamp(local.y, box.half.y), Clamp(local.z, box.half.z));
        }

        static float Clamp(float v, float h) { return Math.Max(-h, Math.Min(h, v)); }

        /// <summary>Separating axes of two oriented boxes.</summary>
        static bool BoxesOverlap(Shape a, Shape b)
        {
            Vector3[] axesA = { a.rotation * Vector3.right, a.rotation * Vector3.up, a.rotation * Vector3.forward };
            Vector3[] axesB = { b.rotation * Vector3.right, b.rotation * Vector3.up, b.rotation * Vector3.forward };
            List<Vector3> axes = new List<Vector3>(axesA);
            axes.AddRange(axesB);
            foreach (Vector3 u in axesA)
                foreach (Vector3 w in axesB) axes.Add(Vector3.Cross(u, w));
            Vector3 d = b.center - a.center;
            foreach (Vector3 axis in axes)
            {
                if (axis.sqrMagnitude < 1e-6f) continue;
                Vector3 n = axis.normalized;
                if (Math.Abs(Vector3.Dot(d, n)) > Extent(axesA, a.half, n) + Extent(axesB, b.half, n) + contactOffset) return false;
            }
            return true;
        }

        static float Extent(Vector3[] axes, Vector3 half, Vector3 n)
        {
            return Math.Abs(Vector3.Dot(axes[0], n)) * half.x + Math.Abs(Vector3.Dot(axes[1], n)) * half.y + Math.Abs(Vector3.Dot(axes[2], n)) * half.z;
        }

        /// <summary>Moves a dynamic body out of a static or kinematic solid collider and stops its
        /// motion into it, along its free axes; the body's collider counts as its bounding sphere.</summary>
        static void PushOut(Shape moving, Shape solid)
        {
            float radius = moving.sphere ? moving.radius : moving.half.magnitude;
            Vector3 push;
            if (solid.sphere)
            {
                Vector3 d = moving.center - solid.center;
                float gap = radius + solid.radius - d.magnitude;
                push = (d.sqrMagnitude > 0 ? d.normalized : Vector3.right) * gap;
            }
            else
            {
                Vector3 local = Quaternion.Inverse(solid.rotation) * (moving.center - solid.center);
                Vector3 outside = Outside(moving.center, solid);
                if (outside.sqrMagnitude > 0) push = outside.normalized * (radius - outside.magnitude);
                else
                {
                    float[] depth = { solid.half.x - Math.Abs(local.x), solid.half.y - Math.Abs(local.y), solid.half.z - Math.Abs(local.z) };
                    int k = depth[0] <= depth[1] && depth[0] <= depth[2] ? 0 : depth[1] <= depth[2] ? 1 : 2;
                    float sign = (k == 0 ? local.x : k == 1 ? local.y : local.z) < 0 ? -1f : 1f;
                    push = new Vector3(k == 0 ? sign : 0, k == 1 ? sign : 0, k == 2 ? sign : 0) * (depth[k] + radius);
                }
                push = solid.rotation * push;
            }
            push = Free(moving.body, push);
            if (push.sqrMagnitude <= 0) return;
            moving.body.transform.position += push;
            moving.center += push;
            Vector3 normal = push.normalized;
            float into = Vector3.Dot(moving.body.velocity, normal);
            if (into < 0) moving.body.velocity -= normal * into;
        }

        /// <summary>Trigger messages go to each collider's object and its rigidbody's object;
        /// collision messages to each side's rigidbody object (or the collider's, without one), with
        /// the other side's rigidbody object as Collision.gameObject.</summary>
        static void Send(Collider a, Collider b, bool trigger, string phase)
        {
            if (trigger)
            {
                SendTrigger(a, b, "OnTrigger" + phase);
                if (Participates(a) && Participates(b)) SendTrigger(b, a, "OnTrigger" + phase);
            }
            else
            {
                // Collision carries only gameObject and collider here, and the contacts, impulse
                // and relative velocity that Unity reports are not computed.
                Host.SendMessage(Owner(a), "OnCollision" + phase, new Collision { gameObject = Owner(b), collider = b });
                if (Participates(a) && Participates(b))
                    Host.SendMessage(Owner(b), "OnCollision" + phase, new Collision { gameObject = Owner(a), collider = a });
            }
        }

        static void SendTrigger(Collider to, Collider other, string message)
        {
            Host.SendMessage(to.gameObject, message, other);
            Rigidbody body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject && Participates(other)) Host.SendMessage(body.gameObject, message, other);
        }

        static GameObject Owner(Collider c)
        {
            Rigidbody body = c.attachedRigidbody;
            return body != null ? body.gameObject : c.gameObject;
        }
    }
}
