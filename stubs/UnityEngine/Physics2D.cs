// Stand-in for Unity's 2D physics, plain: once per fixed step (Physics2D.Simulate, called by the frame driver) each
// Rigidbody2D integrates gravity, forces, drag and velocity; solid colliders stop dynamic bodies by pushing bounding boxes
// apart along one axis; overlapping triggers send OnTriggerEnter2D/Stay2D/Exit2D to the objects of both colliders (and of
// their bodies). Joints act lightly: a slider keeps its body on its line, driven by its motor; a spring pulls its body to
// its anchor. Casts test bounding boxes (circles and edges as such).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    public sealed class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
        /// <summary>
        /// Friction is stored but nothing in this stub reads it, so touching bodies slide without
        /// resistance, unlike Unity, which applies the material's friction at contacts.
        /// </summary>
        public float friction { get; set; } = 0.4f;
    }

    public sealed class Rigidbody2D : Component
    {
        [NonSerialized] Vector2 force;
        [NonSerialized] internal Vector2 stepMove;
        float massValue = 1f;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get { return massValue; } set { massValue = Mathf.Max(value, 0.0001f); } }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1f;
        public Vector2 centerOfMass { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }
        public bool simulated { get; set; } = true;
        public RigidbodyConstraints2D constraints { get; set; }
        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
            set { constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        }
        [Obsolete] public bool fixedAngle { get { return freezeRotation; } set { freezeRotation = value; } }
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        public void AddForce(Vector2 f) { AddForce(f, ForceMode2D.Force); }
        public void AddForce(Vector2 f, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += f / massValue;
            else force += f;
        }

        internal bool IsDynamic { get { return bodyType == RigidbodyType2D.Dynamic; } }

        internal void Integrate(float dt)
        {
            Vector2 v = velocity;
            float av = angularVelocity;
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                v += (Physics2D.gravity * gravityScale + force / massValue) * dt;
                v *= 1f / (1f + dt * drag);
                av *= 1f / (1f + dt * angularDrag);
            }
            force = Vector2.zero;
            stepMove = Vector2.zero;
            if (bodyType == RigidbodyType2D.Static) return;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
            if (freezeRotation) av = 0f;
            velocity = v;
            angularVelocity = av;
            if (v.x != 0f || v.y != 0f)
            {
                stepMove = v * dt;
                Vector3 p = transform.position;
                transform.position = new Vector3(p.x + stepMove.x, p.y + stepMove.y, p.z);
            }
            if (av != 0f) transform.rotation = Quaternion.Euler(0f, 0f, rotation + av * dt);
        }

        internal void Move(Vector2 delta)
        {
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + delta.x, p.y + delta.y, p.z);
            stepMove += delta;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public Rigidbody2D attachedRigidbody { get { return gameObject != null ? gameObject.GetComponentInParent<Rigidbody2D>() : null; } }

        // The world box around the collider, in the plane.
        internal virtual Rect WorldRect() { Vector2 p = transform.TransformPoint(offset); return new Rect(p, Vector2.zero); }
        internal static Rect Around(IEnumerable<Vector2> points)
        {
            float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
            foreach (Vector2 p in points)
            {
                xMin = Math.Min(xMin, p.x); yMin = Math.Min(yMin, p.y);
                xMax = Math.Max(xMax, p.x); yMax = Math.Max(yMax, p.y);
            }
            return xMin > xMax ? new Rect() : new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }
        internal float Scale { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        // Where a ray (unit direction) first meets the collider; a ray starting inside meets it at distance 0.
        internal virtual bool Cast(Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            Rect r = WorldRect();
            distance = 0f;
            normal = -dir;
            if (r.xMin <= origin.x && origin.x <= r.xMax && r.yMin <= origin.y && origin.y <= r.yMax) return true;
            float tMin = 0f, tMax = maxDistance;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = origin[axis], d = dir[axis], lo = axis == 0 ? r.xMin : r.yMin, hi = axis == 0 ? r.xMax : r.yMax;
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                Vector2 n = axis == 0 ? Vector2.left : Vector2.down;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; n = -n; }
                if (t1 > tMin) { tMin = t1; normal = n; }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        /// <summary>
        /// A rotated box gives the axis-aligned rect around its corners, so casts and push-out here
        /// work on that larger box, while Unity tests the rotated box shape itself.
        /// </summary>
        internal override Rect WorldRect()
        {
            Vector2 h = size * 0.5f;
            return Around(new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(-h.x, h.y), new Vector2(h.x, h.y) }
                .Select(c => (Vector2)transform.TransformPoint(offset + c)));
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Rect WorldRect()
        {
            Vector2 c = transform.TransformPoint(offset);
            float r = radius * Scale;
            return new Rect(c.x - r, c.y - r, 2f * r, 2f * r);
        }
        internal override bool Cast(Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            Vector2 c = transform.TransformPoint(offset);
            float r = radius * Scale;
            Vector2 m = origin - c;
            distance = 0f;
            normal = -dir;
            if (m.sqrMagnitude <= r * r) return true;
            float b = Vector2.Dot(m, dir), q = m.sqrMagnitude - r * r, disc = b * b - q;
            if (b > 0f || disc < 0f) return false;
            distance = -b - (float)Math.Sqrt(disc);
            if (distance > maxDistance) return false;
            normal = (origin + dir * distance - c).normalized;
            return true;
        }
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        Vector2[] pointsValue = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        Vector2[] WorldPoints() { return pointsValue.Select(p => (Vector2)transform.TransformPoint(offset + p)).ToArray(); }
        internal override Rect WorldRect() { return Around(WorldPoints()); }
        internal override bool Cast(Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            Vector2[] w = WorldPoints();
            bool hit = false;
            distance = maxDistance;
            normal = -dir;
            for (int i = 0; i + 1 < w.Length; i++)
            {
                Vector2 e = w[i + 1] - w[i];
                float denom = dir.x * e.y - dir.y * e.x;
                if (Math.Abs(denom) < 1e-8f) continue;
                Vector2 a = w[i] - origin;
                float t = (a.x * e.y - a.y * e.x) / denom, u = (a.x * dir.y - a.y * dir.x) / denom;
                if (t < 0f || t > distance || u < 0f || u > 1f) continue;
                hit = true;
                distance = t;
                Vector2 n = new Vector2(-e.y, e.x).normalized;
                normal = Vector2.Dot(n, dir) > 0f ? -n : n;
            }
            if (!hit) distance = 0f;
            return hit;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
    }

    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }
        public float maxMotorTorque { get; set; }
    }

    public class Joint2D : Behaviour
    {
        [NonSerialized] internal Rigidbody2D configuredFor;
        public Rigidbody2D connectedBody { get; set; }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
    }

    // Keeps its connected body on a line through where the body was when joined, at angle degrees; with useMotor the body
    // runs along the line at motor.motorSpeed.
    public sealed class SliderJoint2D : AnchoredJoint2D
    {
        [NonSerialized] Vector2 lineOffset;
        public float angle { get; set; }
        public bool autoConfigureAngle { get; set; } = true;
        public bool useMotor { get; set; }
        public JointMotor2D motor { get; set; }

        internal void Constrain()
        {
            Rigidbody2D body = connectedBody;
            // Only connectedBody is moved here, and a null one makes the joint do nothing; in
            // Unity the joint constrains the body on its own object, and a null connectedBody ties
            // it to a fixed point in the world.
            if (body == null || !body.simulated || body.bodyType == RigidbodyType2D.Static) { configuredFor = null; return; }
            Vector2 anchorWorld = transform.TransformPoint(anchor);
            if (configuredFor != body)
            {
                configuredFor = body;
                lineOffset = body.position - anchorWorld;
                if (autoConfigureAngle && lineOffset.sqrMagnitude > 0f) angle = Mathf.Atan2(lineOffset.y, lineOffset.x) * Mathf.Rad2Deg - transform.eulerAngles.z;
            }
            float rad = (angle + transform.eulerAngles.z) * Mathf.Deg2Rad;
            var axis = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
            Vector2 origin = anchorWorld + lineOffset;
            Vector2 onLine = origin + axis * Vector2.Dot(body.position - origin, axis);
            body.Move(onLine - body.position);
            // maxMotorTorque is never read: the velocity along the line is set straight to
            // motorSpeed, whereas Unity's motor can push only up to that maximum force.
            body.velocity = useMotor ? axis * motor.motorSpeed : axis * Vector2.Dot(body.velocity, axis);
        }
    }

    // Pulls its connected body towards its anchor like a damped spring of the given frequency (Hz).
    public sealed class SpringJoint2D : AnchoredJoint2D
    {
        public float distance { get; set; } = 1f;
        public bool autoConfigureDistance { get; set; } = true;
        public float frequency { get; set; } = 1f;
        public float dampingRatio { get; set; }

        internal void Pull()
        {
            Rigidbody2D body = connectedBody;
            // As with the slider, only connectedBody is pulled and a null one does nothing, unlike
            // Unity, where the joint's own body is pulled and a null connectedBody means a fixed
            // point in the world.
            if (body == null || !body.simulated || !body.IsDynamic) { configuredFor = null; return; }
            Vector2 d = (Vector2)transform.TransformPoint(anchor) - (body.position + connectedAnchor);
            float length = d.magnitude;
            if (configuredFor != body)
            {
                configuredFor = body;
                if (autoConfigureDistance) distance = length;
            }
            if (length < 1e-5f || frequency <= 0f) return;
            Vector2 n = d / length;
            float w = 2f * Mathf.PI * frequency;
            float stretch = length - distance;
            body.AddForce(n * (body.mass * w * w * stretch - 2f * body.mass * dampingRatio * w * Vector2.Dot(body.velocity, n)));
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        // Colliders this close count as touching (Unity's default contact offset).
        const float ContactOffset = 0.01f;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;

        static Dictionary<long, Collider2D[]> touching = new Dictionary<long, Collider2D[]>();

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Fill(Cast(origin, direction, distance, layerMask, minDepth, maxDepth), results);
        }
        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Fill(Cast(start, end - start, (end - start).magnitude, layerMask, minDepth, maxDepth), results);
        }

        static int Fill(List<RaycastHit2D> hits, RaycastHit2D[] results)
        {
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float maxDistance, int layerMask, float minDepth, float maxDepth)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero) return hits;
            foreach (Collider2D c in ActiveColliders())
            {
                float z = c.transform.position.z;
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers) || z < minDepth || z > maxDepth) continue;
                if (!c.Cast(origin, dir, maxDistance, out float d, out Vector2 normal)) continue;
                hits.Add(new RaycastHit2D
                {
                    collider = c, point = origin + dir * d, normal = normal, distance = d,
                    fraction = float.IsInfinity(maxDistance) || maxDistance <= 0f ? 0f : d / maxDistance
                });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        static List<Collider2D> ActiveColliders()
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => { Rigidbody2D b = c.attachedRigidbody; return b == null || b.simulated; }).ToList();
        }

        // One fixed step: springs, bodies, sliders, solid push-out, then the trigger messages.
        public static bool Simulate(float step)
        {
            if (step <= 0f) return false;
            var joints = Object.FindObjectsOfType<Joint2D>();
            foreach (SpringJoint2D spring in joints.OfType<SpringJoint2D>()) spring.Pull();
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
                if (body.simulated) body.Integrate(step);
            foreach (SliderJoint2D slider in joints.OfType<SliderJoint2D>()) slider.Constrain();
            List<Collider2D> colliders = ActiveColliders();
            var bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            PushOut(colliders, bodies);
            UpdateTriggers(colliders, bodies);
            return true;
        }

        // Moves dynamic bodies out of the solid colliders they entered, along the axis they came in by (else the
        // shallower one), and takes away the velocity that points into the collider.
        static void PushOut(List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> bodies)
        {
            // Solid contacts send no OnCollisionEnter2D, OnCollisionStay2D or OnCollisionExit2D
            // messages here, and there is no bounce or friction, unlike Unity, which reports solid
            // contacts to scripts and applies both.
            var solids = colliders.Where(c => !c.isTrigger).ToList();
            var moving = solids.Where(c => bodies[c] != null && bodies[c].IsDynamic).ToList();
            var still = solids.Where(c => bodies[c] == null || !bodies[c].IsDynamic).ToDictionary(c => c, c => c.WorldRect());
            for (int pass = 0; pass < 2; pass++)
                foreach (Collider2D a in moving)
                {
                    Rigidbody2D body = bodies[a];
                    foreach (Collider2D c in solids)
                    {
                        Rigidbody2D other = bodies[c];
                        if (other == body) continue;
                        Rect ra = a.WorldRect(), rc = still.TryGetValue(c, out Rect r) ? r : c.WorldRect();
                        float ox = Math.Min(ra.xMax, rc.xMax) - Math.Max(ra.xMin, rc.xMin);
                        float oy = Math.Min(ra.yMax, rc.yMax) - Math.Max(ra.yMin, rc.yMin);
                        if (ox <= 0f || oy <= 0f) continue;
                        Vector2 moved = body.stepMove - (other != null ? other.stepMove : Vector2.zero);
                        bool wasApartX = ra.xMax - moved.x <= rc.xMin + ContactOffset || ra.xMin - moved.x >= rc.xMax - ContactOffset;
                        bool wasApartY = ra.yMax - moved.y <= rc.yMin + ContactOffset || ra.yMin - moved.y >= rc.yMax - ContactOffset;
                        bool alongX = wasApartX != wasApartY ? wasApartX : ox < oy;
                        Vector2 push = alongX ? new Vector2(ra.center.x < rc.center.x ? -ox : ox, 0f) : new Vector2(0f, ra.center.y < rc.center.y ? -oy : oy);
                        bool share = other != null && other.IsDynamic;
                        body.Move(share ? push * 0.5f : push);
                        if (share) other.Move(push * -0.5f);
                        Vector2 n = push.normalized;
                        float into = Vector2.Dot(body.velocity, n);
                        if (into < 0f) body.velocity -= n * into;
                        if (share && Vector2.Dot(other.velocity, n) > 0f) other.velocity -= n * Vector2.Dot(other.velocity, n);
                    }
                }
        }

        // Pairs where one is a trigger and at least one has a body; messages go out once the step is done. A pair whose
        // collider is disabled or destroyed ends without a message (as in Unity 5).
        static void UpdateTriggers(List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> bodies)
        {
            var now = new Dictionary<long, Collider2D[]>();
            var rects = colliders.ToDictionary(c => c, c => c.WorldRect());
            foreach (Collider2D a in colliders)
            {
                if (bodies[a] == null) continue;
                Rect ra = rects[a];
                foreach (Collider2D c in colliders)
                {
                    if (a == c || !(a.isTrigger || c.isTrigger) || bodies[c] == bodies[a]) continue;
                    long key = Key(a, c);
                    if (now.ContainsKey(key)) continue;
                    Rect rc = rects[c];
                    if (ra.xMin - ContactOffset > rc.xMax || rc.xMin - ContactOffset > ra.xMax || ra.yMin - ContactOffset > rc.yMax || rc.yMin - ContactOffset > ra.yMax) continue;
                    now[key] = new[] { a, c };
                }
            }
            var events = new List<KeyValuePair<string, Collider2D[]>>();
            var alive = new HashSet<Collider2D>(colliders);
            foreach (var pair in touching)
                if (!now.ContainsKey(pair.Key) && alive.Contains(pair.Value[0]) && alive.Contains(pair.Value[1]))
                    events.Add(new KeyValuePair<string, Collider2D[]>("OnTriggerExit2D", pair.Value));
            foreach (var pair in now)
                events.Add(new KeyValuePair<string, Collider2D[]>(touching.ContainsKey(pair.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D", pair.Value));
            touching = now;
            foreach (var e in events)
            {
                Notify(e.Key, e.Value[0], e.Value[1]);
                Notify(e.Key, e.Value[1], e.Value[0]);
            }
        }

        static long Key(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        static void Notify(string message, Collider2D self, Collider2D other)
        {
            if (self == null || other == null || !self.gameObject.activeInHierarchy) return;
            self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject && body.gameObject.activeInHierarchy)
                body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
