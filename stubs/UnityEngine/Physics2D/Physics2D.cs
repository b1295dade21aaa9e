// Stand-in for Unity: UnityEngine.Physics2D (shape queries and trigger contacts over the live colliders).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private sealed class Contact
        {
            internal Collider2D A;
            internal Collider2D B;
        }

        /// <summary>Trigger contacts from the last step, keyed by the pair's ids (smaller first).</summary>
        private static readonly Dictionary<(long, long), Contact> s_contacts = new Dictionary<(long, long), Contact>();
        private static readonly ConditionalWeakTable<Collider2D, object> s_ids = new ConditionalWeakTable<Collider2D, object>();
        private static long s_nextId;
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            var s = new Shape2D();
            s.AddCircle(point, radius);
            return Overlap(s, layerMask, minDepth, maxDepth);
        }

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            var s = new Shape2D();
            s.AddBox(point, size, angle);
            return Overlap(s, layerMask, minDepth, maxDepth);
        }

        public static Collider2D[] OverlapCapsuleAll(Vector2 point, Vector2 size, CapsuleDirection2D direction, float angle, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            var s = new Shape2D();
            if (direction == CapsuleDirection2D.Horizontal)
            {
                s.AddCapsule(point, Shape2D.Dir(angle), size.x, size.y);
            }
            else
            {
                s.AddCapsule(point, Shape2D.Dir(angle + 90f), size.y, size.x);
            }
            return Overlap(s, layerMask, minDepth, maxDepth);
        }

        /// <summary>Every collider the ray meets, nearest first; a zero direction finds the colliders at origin.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Candidates(layerMask, minDepth, maxDepth))
            {
                if (c.WorldShape().Raycast(origin, dir, distance, out float t, out Vector2 normal))
                {
                    hits.Add(new RaycastHit2D
                    {
                        collider = c,
                        point = origin + dir * t,
                        normal = normal,
                        distance = t,
                        fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance
                    });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        private static Collider2D[] Overlap(Shape2D shape, int layerMask, float minDepth, float maxDepth)
        {
            var found = new List<Collider2D>();
            foreach (Collider2D c in Candidates(layerMask, minDepth, maxDepth))
            {
                if (shape.Overlaps(c.WorldShape()))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        private static List<Collider2D> Candidates(int layerMask, float minDepth, float maxDepth)
        {
            bool depth = !float.IsNegativeInfinity(minDepth) || !float.IsPositiveInfinity(maxDepth);
            var list = new List<Collider2D>();
            // Trigger colliders always count for overlaps and raycasts. That matches Unity's
            // default of Physics2D.queriesHitTriggers = true, but this stub has no setting to
            // leave triggers out.
            foreach (Collider2D c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                float z = depth ? c.transform.position.z : 0f;
                if (!depth || (z >= minDepth && z <= maxDepth))
                {
                    list.Add(c);
                }
            }
            return list;
        }

        /// <summary>Enabled colliders on active scene objects, in the order they were enabled.</summary>
        private static readonly List<Collider2D> s_enabled = new List<Collider2D>();

        internal static void AddEnabled(Collider2D c)
        {
            if (IndexOf(c) < 0)
            {
                s_enabled.Add(c);
            }
        }

        internal static void RemoveEnabled(Collider2D c)
        {
            int i = IndexOf(c);
            if (i >= 0)
            {
                s_enabled.RemoveAt(i);
            }
        }

        private static int IndexOf(Collider2D c)
        {
            for (int i = 0; i < s_enabled.Count; i++)
            {
                if (ReferenceEquals(s_enabled[i], c))
                {
                    return i;
                }
            }
            return -1;
        }

        private static List<Collider2D> LiveColliders()
        {
            var list = new List<Collider2D>(s_enabled.Count);
            foreach (Collider2D c in s_enabled)
            {
                if (!c._destroyed && c.enabled && c.Simulated)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        private static long Id(Collider2D c)
        {
            return (long)s_ids.GetValue(c, _ => ++s_nextId);
        }

        private static (long, long) Key(Collider2D a, Collider2D b)
        {
            long x = Id(a), y = Id(b);
            return x < y ? (x, y) : (y, x);
        }

        /// <summary>
        /// Called by the frame driver once per frame after LateUpdate: finds the overlapping pairs of live colliders
        /// with at least one trigger and sends OnTriggerEnter2D / OnTriggerStay2D / OnTriggerExit2D to both sides.
        /// The game's prefabs carried the Rigidbody2D that Unity asks for on one side; the scripts add almost none,
        /// so no body is required here. Colliders of one object or one body never touch each other.
        /// </summary>
        internal static void SimulateTriggers()
        {
            // Objects that Destroy marked are torn down after this step, which ends their contacts then; they start none.
            List<Collider2D> live = LiveColliders();
            // Unity sends trigger callbacks from its fixed-timestep physics step, which can run
            // zero or several times in one frame. This stub makes one pass per frame, so
            // OnTriggerStay2D arrives once per frame.
            live.RemoveAll(c => c.MarkedForDestroy);
            var shapes = new Shape2D[live.Count];
            var bodies = new Rigidbody2D[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                shapes[i] = live[i].WorldShape();
                bodies[i] = live[i].attachedRigidbody;
            }
            // Sweep along x: only pairs whose boxes share an x range are tested further.
            var order = new int[live.Count];
            for (int i = 0; i < order.Length; i++)
            {
                order[i] = i;
            }
            Array.Sort(order, (p, q) => shapes[p].Min.x.CompareTo(shapes[q].Min.x));
            var now = new Dictionary<(long, long), Contact>();
            for (int oi = 0; oi < order.Length; oi++)
            {
                int i = order[oi];
                if (shapes[i].IsEmpty)
                {
                    continue;
                }
                for (int oj = oi + 1; oj < order.Length && shapes[order[oj]].Min.x <= shapes[i].Max.x; oj++)
                {
                    int j = order[oj];
                    Collider2D a = live[i], b = live[j];
                    // Pairs where neither collider is a trigger get no message here. Unity sends
                    // OnCollisionEnter2D, OnCollisionStay2D and OnCollisionExit2D for such pairs
                    // when a dynamic body takes part, but this stub sends no collision messages.
                    if ((!a.isTrigger && !b.isTrigger) || ReferenceEquals(a.gameObject, b.gameObject) || (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])))
                    {
                        continue;
                    }
                    if (shapes[i].Overlaps(shapes[j]))
                    {
                        now[Key(a, b)] = new Contact { A = a, B = b };
                    }
                }
            }
            var entered = new List<(long, long)>();
            var stayed = new List<(long, long)>();
            var exited = new List<Contact>();
            foreach (var kv in now)
            {
                (s_contacts.ContainsKey(kv.Key) ? stayed : entered).Add(kv.Key);
            }
            foreach (var kv in s_contacts)
            {
                if (!now.ContainsKey(kv.Key))
                {
                    exited.Add(kv.Value);
                }
            }
            s_contacts.Clear();
            foreach (var kv in now)
            {
                s_contacts[kv.Key] = kv.Value;
            }
            foreach (Contact c in exited)
            {
                SendPair(c, "OnTriggerExit2D");
            }
            foreach (var key in entered)
            {
                if (s_contacts.TryGetValue(key, out Contact c))
                {
                    SendPair(c, "OnTriggerEnter2D");
                }
            }
            foreach (var key in stayed)
            {
                if (s_contacts.TryGetValue(key, out Contact c))
                {
                    SendPair(c, "OnTriggerStay2D");
                }
            }
        }

        /// <summary>Ends every contact of a collider now (it was disabled, deactivated or destroyed), sending OnTriggerExit2D.</summary>
        internal static void EndContacts(Collider2D collider)
        {
            var ended = new List<Contact>();
            foreach (var kv in s_contacts)
            {
                if (ReferenceEquals(kv.Value.A, collider) || ReferenceEquals(kv.Value.B, collider))
                {
                    ended.Add(kv.Value);
                }
            }
            foreach (Contact c in ended)
            {
                s_contacts.Remove(Key(c.A, c.B));
            }
            foreach (Contact c in ended)
            {
                SendPair(c, "OnTriggerExit2D");
            }
        }

        private static void SendPair(Contact c, string message)
        {
            Send(c.A, c.B, message);
            Send(c.B, c.A, message);
        }

        /// <summary>Calls the message on every MonoBehaviour of the collider's object and of its attached body's object.</summary>
        private static void Send(Collider2D self, Collider2D other, string message)
        {
            if (self == null)
            {
                return;
            }
            GameObject go = self.gameObject;
            SendTo(go, message, other);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != go)
            {
                SendTo(body.gameObject, message, other);
            }
        }

        private static void SendTo(GameObject go, string message, Collider2D other)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb == null)
                {
                    continue;
                }
                MethodInfo m = FindMessage(mb.GetType(), message);
                if (m != null)
                {
                    Lifecycle.Invoke(m, mb, m.GetParameters().Length == 1 ? new object[] { other } : null);
                }
            }
        }

        /// <summary>The most derived method of that name with no parameter or one Collider2D parameter, at any access level.</summary>
        private static MethodInfo FindMessage(Type type, string name)
        {
            if (s_messages.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name == name && !m.IsGenericMethodDefinition && (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(typeof(Collider2D)))))
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_messages[(type, name)] = found;
            return found;
        }
    }
}
