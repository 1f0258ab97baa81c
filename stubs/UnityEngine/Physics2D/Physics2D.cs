// Stand-in for the Unity engine's 2D physics (UnityEngine.Physics2D): axis-aligned boxes, gravity, push-out, trigger and collision messages, queries.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        // Two shapes closer than this count as touching, so a body resting on the ground keeps its contact.
        private const float ContactSlop = 0.01f;

        private static Vector2 _gravity = new Vector2(0f, -9.81f);
        private static bool _queriesHitTriggers = true;
        private static Dictionary<Pair, Contact> _contacts = new Dictionary<Pair, Contact>(new PairComparer());

        static Physics2D()
        {
            Engine.Resetting += () =>
            {
                _gravity = new Vector2(0f, -9.81f);
                _queriesHitTriggers = true;
                _contacts.Clear();
            };
        }

        // ---------------------------------------------------------------- queries

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            Vector2 half = new Vector2(Mathf.Abs(size.x) * 0.5f, Mathf.Abs(size.y) * 0.5f);
            if (angle != 0f)
            {
                // The rotated box is widened to its axis-aligned cover.
                float rad = angle * Mathf.Deg2Rad;
                float c = Mathf.Abs(Mathf.Cos(rad)), s = Mathf.Abs(Mathf.Sin(rad));
                half = new Vector2(half.x * c + half.y * s, half.x * s + half.y * c);
            }
            Vector2 min = point - half, max = point + half;
            // Each collider is tested only by its world axis-aligned bounds, and a rotated query
            // box by its axis-aligned cover, so this can report overlaps that Unity would not,
            // since Unity tests the exact shapes.
            foreach (Collider2D col in LiveColliders())
            {
                if (!Queryable(col, layerMask)) continue;
                Bounds b = col.bounds;
                if (b.min.x <= max.x && b.max.x >= min.x && b.min.y <= max.y && b.max.y >= min.y) return col;
            }
            return null;
        }

        // The nearest collider crossed by the segment; one that holds the start is hit at the start.
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = end - start;
            float length = dir.magnitude;
            RaycastHit2D best = default;
            float bestT = float.MaxValue;
            foreach (Collider2D col in LiveColliders())
            {
                if (!Queryable(col, layerMask)) continue;
                // The segment is tested against each collider's axis-aligned bounds rather than
                // its outline, so a rotated box or a polygon can be hit earlier, or hit where
                // Unity, which casts against the true shape, would miss it.
                if (SegmentHitsBox(start, dir, col.bounds, out float t, out Vector2 normal) && t < bestT)
                {
                    bestT = t;
                    Vector2 point = start + dir * t;
                    best = new RaycastHit2D(col, point, normal, length * t, t);
                }
            }
            return best;
        }

        private static bool Queryable(Collider2D col, int layerMask)
        {
            if (col.isTrigger && !_queriesHitTriggers) return false;
            return (layerMask & (1 << col.gameObject.layer)) != 0;
        }

        // Slab test of start + dir * t, t in [0, 1], against the box.
        private static bool SegmentHitsBox(Vector2 start, Vector2 dir, Bounds box, out float tHit, out Vector2 normal)
        {
            float tMin = 0f, tMax = 1f;
            normal = Vector2.zero;
            tHit = 0f;
            for (int axis = 0; axis < 2; axis++)
            {
                float s = axis == 0 ? start.x : start.y;
                float d = axis == 0 ? dir.x : dir.y;
                float lo = axis == 0 ? box.min.x : box.min.y;
                float hi = axis == 0 ? box.max.x : box.max.y;
                if (Mathf.Abs(d) < 1e-9f)
                {
                    if (s < lo || s > hi) return false;
                    continue;
                }
                float t1 = (lo - s) / d, t2 = (hi - s) / d;
                Vector2 n = axis == 0 ? new Vector2(-Mathf.Sign(d), 0f) : new Vector2(0f, -Mathf.Sign(d));
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tMin) { tMin = t1; normal = n; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (normal == Vector2.zero)
            {
                // Started inside: Unity reports the opposite of the direction.
                normal = dir.sqrMagnitude > 0f ? -dir.normalized : Vector2.zero;
            }
            tHit = tMin;
            return true;
        }

        // ---------------------------------------------------------------- simulation

        internal static void Step(float dt)
        {
            // Bodies only translate in this stub: rotation, friction and bounciness are not
            // simulated, although Unity's 2D solver applies all three.
            List<Collider2D> colliders = LiveColliders();

            // Integrate every body and remember how far it moved.
            var moved = new Dictionary<Rigidbody2D, Vector2>(new RefComparer<Rigidbody2D>());
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body == null || !body.gameObject.activeInHierarchy) continue;
                moved[body] = body.Integrate(dt, _gravity);
            }

            // Bodies joined by a joint do not collide with each other, as with Unity's default enableCollision off.
            var joined = new HashSet<BodyPair>(new BodyPairComparer());
            var jointed = new HashSet<Rigidbody2D>(new RefComparer<Rigidbody2D>());
            SolveJoints(dt, moved, joined, jointed);

            // Push dynamic bodies out of solid colliders of other objects.
            foreach (KeyValuePair<Rigidbody2D, Vector2> entry in moved)
            {
                Rigidbody2D body = entry.Key;
                if (body == null || !body.simulated || body.PositionFrozen) continue;
                PushOut(body, entry.Value, colliders, joined, jointed);
            }

            UpdateContacts(colliders, joined);
        }

        // Position-based: each joint pulls its body and the connected one back to the distance they
        // started at (a joint with no connected body holds its body at its starting point); the
        // velocity then follows the correction.
        private static void SolveJoints(float dt, Dictionary<Rigidbody2D, Vector2> moved, HashSet<BodyPair> joined, HashSet<Rigidbody2D> jointed)
        {
            var joints = new List<Joint2D>();
            foreach (Joint2D joint in Object.FindObjectsOfType<Joint2D>())
            {
                if (joint == null || !joint.enabled || !joint.gameObject.activeInHierarchy) continue;
                Rigidbody2D body = joint.Body;
                if (body == null || !body.simulated) continue;
                joint.Configure(body);
                joints.Add(joint);
                if (joint.connectedBody != null) joined.Add(new BodyPair(body, joint.connectedBody));
            }
            if (joints.Count == 0 || dt <= 0f) return;

            var before = new Dictionary<Rigidbody2D, Vector2>(new RefComparer<Rigidbody2D>());
            foreach (Joint2D joint in joints)
            {
                Rigidbody2D a = joint.Body, b = joint.connectedBody;
                if (!before.ContainsKey(a)) before[a] = a.position;
                if (b != null && !before.ContainsKey(b)) before[b] = b.position;
                jointed.Add(a);
                if (b != null) jointed.Add(b);
            }

            // Unity's hinge lets the bodies turn about a shared anchor, whereas here ten rounds of
            // position correction only hold the distance between the body centres.
            for (int iteration = 0; iteration < 10; iteration++)
            {
                foreach (Joint2D joint in joints)
                {
                    Rigidbody2D a = joint.Body, b = joint.connectedBody;
                    bool bLive = b != null && b.simulated && b.gameObject.activeInHierarchy;
                    if (b != null && !bLive) continue;
                    float wa = Movable(a) ? 1f : 0f;
                    float wb = bLive && Movable(b) ? 1f : 0f;
                    if (wa + wb == 0f) continue;
                    Vector2 pa = a.position;
                    Vector2 pb = b != null ? b.position : joint.WorldAnchor;
                    Vector2 d = pb - pa;
                    float len = d.magnitude;
                    if (len < 1e-6f) continue;
                    Vector2 correction = d / len * ((len - joint.RestLength) / (wa + wb));
                    if (wa > 0f) a.position = pa + correction;
                    if (wb > 0f) b.position = pb - correction;
                }
            }

            foreach (KeyValuePair<Rigidbody2D, Vector2> entry in before)
            {
                Rigidbody2D body = entry.Key;
                Vector2 shift = body.position - entry.Value;
                if (shift == Vector2.zero || !Movable(body)) continue;
                body.velocity += shift / dt;
                if (moved.TryGetValue(body, out Vector2 delta)) moved[body] = delta + shift;
            }
        }

        private static bool Movable(Rigidbody2D body) => body.simulated && !body.PositionFrozen;

        // A body held by joints (a bridge plank) is not pushed by free bodies: they are pushed off it instead.
        private static void PushOut(Rigidbody2D body, Vector2 delta, List<Collider2D> colliders, HashSet<BodyPair> joined, HashSet<Rigidbody2D> jointed)
        {
            var own = new List<Collider2D>();
            var others = new List<Collider2D>();
            Transform bodyTransform = body.transform;
            foreach (Collider2D col in colliders)
            {
                if (col.isTrigger) continue;
                if (IsSelfOrChild(col.transform, bodyTransform))
                {
                    if (col.attachedRigidbody == body) own.Add(col);
                }
                else
                {
                    Rigidbody2D otherBody = col.attachedRigidbody;
                    if (otherBody == body) continue;
                    if (otherBody != null && joined.Contains(new BodyPair(body, otherBody))) continue;
                    if (otherBody != null && otherBody.simulated && jointed.Contains(body) && !jointed.Contains(otherBody)) continue;
                    others.Add(col);
                }
            }
            if (own.Count == 0 || others.Count == 0) return;

            for (int pass = 0; pass < 4; pass++)
            {
                bool pushed = false;
                foreach (Collider2D mine in own)
                {
                    foreach (Collider2D other in others)
                    {
                        Bounds a = mine.bounds;
                        Bounds b = other.bounds;
                        float overlapX = Mathf.Min(a.max.x - b.min.x, b.max.x - a.min.x);
                        float overlapY = Mathf.Min(a.max.y - b.min.y, b.max.y - a.min.y);
                        if (overlapX <= 1e-5f || overlapY <= 1e-5f) continue;

                        // Where the shape was before this step decides the side it came from; when
                        // that says nothing, the shallower overlap wins.
                        float prevMinX = a.min.x - delta.x, prevMaxX = a.max.x - delta.x;
                        float prevMinY = a.min.y - delta.y, prevMaxY = a.max.y - delta.y;
                        bool wasAbove = prevMinY >= b.max.y - ContactSlop;
                        bool wasBelow = prevMaxY <= b.min.y + ContactSlop;
                        bool wasLeft = prevMaxX <= b.min.x + ContactSlop;
                        bool wasRight = prevMinX >= b.max.x - ContactSlop;

                        bool alongY;
                        float dirSign;
                        if (wasAbove || wasBelow)
                        {
                            alongY = true;
                            dirSign = wasAbove ? 1f : -1f;
                        }
                        else if (wasLeft || wasRight)
                        {
                            alongY = false;
                            dirSign = wasRight ? 1f : -1f;
                        }
                        else
                        {
                            alongY = overlapY < overlapX;
                            dirSign = alongY
                                ? (a.center.y >= b.center.y ? 1f : -1f)
                                : (a.center.x >= b.center.x ? 1f : -1f);
                        }

                        Vector2 v = body.velocity;
                        Vector2 pos = body.position;
                        if (alongY)
                        {
                            pos.y += dirSign > 0f ? b.max.y - a.min.y : -(a.max.y - b.min.y);
                            if (v.y * dirSign < 0f) v.y = 0f;
                        }
                        else
                        {
                            pos.x += dirSign > 0f ? b.max.x - a.min.x : -(a.max.x - b.min.x);
                            if (v.x * dirSign < 0f) v.x = 0f;
                        }
                        // Only this body is moved, and any velocity into the surface is set to
                        // zero, whereas Unity shares the correction between two dynamic bodies by
                        // mass and applies the material's bounciness.
                        body.position = pos;
                        body.velocity = v;
                        pushed = true;
                    }
                }
                if (!pushed) break;
            }
        }

        private static void UpdateContacts(List<Collider2D> colliders, HashSet<BodyPair> joined)
        {
            int n = colliders.Count;
            var bounds = new Bounds[n];
            var bodies = new Rigidbody2D[n];
            for (int i = 0; i < n; i++)
            {
                bounds[i] = colliders[i].bounds;
                bodies[i] = colliders[i].attachedRigidbody;
            }

            var current = new Dictionary<Pair, Contact>(new PairComparer());
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if (ra == null && rb == null) continue;
                    if (ra != null && ReferenceEquals(ra, rb)) continue;
                    if (ra != null && rb != null && joined.Contains(new BodyPair(ra, rb))) continue;
                    Collider2D a = colliders[i], b = colliders[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (trigger)
                    {
                        if (!Overlaps(bounds[i], bounds[j], 0f)) continue;
                    }
                    else
                    {
                        // Solid contacts need a moving body on one side.
                        if (!(ra != null && ra.simulated) && !(rb != null && rb.simulated)) continue;
                        if (!Overlaps(bounds[i], bounds[j], ContactSlop)) continue;
                    }
                    current[new Pair(a, b)] = new Contact(trigger, ra, rb);
                }
            }

            Dictionary<Pair, Contact> previous = _contacts;
            _contacts = current;

            foreach (KeyValuePair<Pair, Contact> entry in current)
            {
                bool stay = previous.TryGetValue(entry.Key, out Contact old) && old.Trigger == entry.Value.Trigger;
                if (entry.Value.Trigger)
                {
                    SendPair(entry.Key, entry.Value, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                }
                else
                {
                    SendPair(entry.Key, entry.Value, stay ? "OnCollisionStay2D" : "OnCollisionEnter2D");
                }
            }

            foreach (KeyValuePair<Pair, Contact> entry in previous)
            {
                if (current.TryGetValue(entry.Key, out Contact now) && now.Trigger == entry.Value.Trigger) continue;
                SendPair(entry.Key, entry.Value, entry.Value.Trigger ? "OnTriggerExit2D" : "OnCollisionExit2D");
            }
        }

        private static bool Overlaps(Bounds a, Bounds b, float slop)
        {
            return a.min.x <= b.max.x + slop && b.min.x <= a.max.x + slop
                && a.min.y <= b.max.y + slop && b.min.y <= a.max.y + slop;
        }

        // The message goes to each collider's object and, when the body sits elsewhere, to the body's object.
        private static void SendPair(Pair pair, Contact contact, string message)
        {
            bool trigger = contact.Trigger;
            object toA = trigger ? pair.B : (object)new Collision2D(pair.B, pair.A, contact.BodyB, contact.BodyA, Velocity(contact.BodyB) - Velocity(contact.BodyA));
            object toB = trigger ? pair.A : (object)new Collision2D(pair.A, pair.B, contact.BodyA, contact.BodyB, Velocity(contact.BodyA) - Velocity(contact.BodyB));
            SendTo(pair.A, contact.BodyA, message, toA);
            SendTo(pair.B, contact.BodyB, message, toB);
        }

        private static Vector2 Velocity(Rigidbody2D body) => body != null ? body.velocity : Vector2.zero;

        private static void SendTo(Collider2D col, Rigidbody2D body, string message, object arg)
        {
            if (col == null) return;
            GameObject target = col.gameObject;
            Send(target, message, arg);
            if (body != null && !ReferenceEquals(body.gameObject, target)) Send(body.gameObject, message, arg);
        }

        private static void Send(GameObject target, string message, object arg)
        {
            if (target == null || !target.activeInHierarchy) return;
            try
            {
                target.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
            catch (Exception e)
            {
                // As in Unity, a failing handler is logged and the step goes on.
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Debug.LogError(inner.ToString());
            }
        }

        // ---------------------------------------------------------------- helpers

        // Enabled colliders on active objects whose body (if any) is simulated.
        private static List<Collider2D> LiveColliders()
        {
            var list = new List<Collider2D>();
            foreach (Collider2D col in Object.FindObjectsOfType<Collider2D>())
            {
                if (col == null || !col.enabled || !col.gameObject.activeInHierarchy) continue;
                Rigidbody2D body = col.attachedRigidbody;
                if (body != null && !body.simulated) continue;
                list.Add(col);
            }
            return list;
        }

        private static bool IsSelfOrChild(Transform t, Transform root)
        {
            while (t != null)
            {
                if (ReferenceEquals(t, root)) return true;
                t = t.parent;
            }
            return false;
        }

        private readonly struct Pair
        {
            public readonly Collider2D A;
            public readonly Collider2D B;
            public Pair(Collider2D a, Collider2D b) { A = a; B = b; }
        }

        private readonly struct BodyPair
        {
            public readonly Rigidbody2D A;
            public readonly Rigidbody2D B;
            public BodyPair(Rigidbody2D a, Rigidbody2D b) { A = a; B = b; }
        }

        private readonly struct Contact
        {
            public readonly bool Trigger;
            public readonly Rigidbody2D BodyA;
            public readonly Rigidbody2D BodyB;
            public Contact(bool trigger, Rigidbody2D bodyA, Rigidbody2D bodyB) { Trigger = trigger; BodyA = bodyA; BodyB = bodyB; }
        }

        // A pair is the same whichever way round; colliders compare by reference.
        private sealed class PairComparer : IEqualityComparer<Pair>
        {
            public bool Equals(Pair x, Pair y) =>
                (ReferenceEquals(x.A, y.A) && ReferenceEquals(x.B, y.B)) || (ReferenceEquals(x.A, y.B) && ReferenceEquals(x.B, y.A));

            public int GetHashCode(Pair p) => RuntimeHelpers.GetHashCode(p.A) ^ RuntimeHelpers.GetHashCode(p.B);
        }

        private sealed class BodyPairComparer : IEqualityComparer<BodyPair>
        {
            public bool Equals(BodyPair x, BodyPair y) =>
                (ReferenceEquals(x.A, y.A) && ReferenceEquals(x.B, y.B)) || (ReferenceEquals(x.A, y.B) && ReferenceEquals(x.B, y.A));

            public int GetHashCode(BodyPair p) => RuntimeHelpers.GetHashCode(p.A) ^ RuntimeHelpers.GetHashCode(p.B);
        }

        private sealed class RefComparer<T> : IEqualityComparer<T> where T : class
        {
            public bool Equals(T x, T y) => ReferenceEquals(x, y);
            public int GetHashCode(T obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
