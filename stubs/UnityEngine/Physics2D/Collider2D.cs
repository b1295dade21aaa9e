// Stand-in for Unity: UnityEngine.Collider2D (base of the 2D colliders; world-space shape from the transform).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private Vector2 m_Offset;

        public bool isTrigger
        {
            get => m_IsTrigger;
            set => m_IsTrigger = value;
        }

        public Vector2 offset
        {
            get => m_Offset;
            set => m_Offset = value;
        }

        /// <summary>The Rigidbody2D on this object or the nearest parent that has one.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D[] bodies = t.gameObject.GetComponents<Rigidbody2D>();
                    if (bodies.Length > 0)
                    {
                        return bodies[0];
                    }
                }
                return null;
            }
        }

        /// <summary>World-space bounding box; empty while the collider is disabled or inactive.</summary>
        public Bounds bounds
        {
            get
            {
                if (!IsLive)
                {
                    return default;
                }
                Shape2D s = WorldShape();
                if (s.IsEmpty)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Vector2 c = (s.Min + s.Max) * 0.5f;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), s.Max - s.Min);
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return IsLive && WorldShape().Contains(point);
        }

        /// <summary>Enabled, on an object active in a scene, and not on a body taken out of the simulation.</summary>
        internal bool IsLive
        {
            get
            {
                if (this == null || !enabled || !gameObject.activeInHierarchy || gameObject.IsPrefab)
                {
                    return false;
                }
                Rigidbody2D body = attachedRigidbody;
                return body == null || body.simulated;
            }
        }

        /// <summary>Whether Destroy marked this collider, its object or a parent for the end of the frame.</summary>
        internal bool MarkedForDestroy
        {
            get
            {
                if (_markedForDestroy)
                {
                    return true;
                }
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (t.gameObject._markedForDestroy)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        internal Shape2D WorldShape()
        {
            var s = new Shape2D();
            AddShape(s);
            return s;
        }

        internal abstract void AddShape(Shape2D s);

        /// <summary>Local point (collider space, offset included by the caller) to world: position + rotation * (lossyScale * p).</summary>
        internal Vector2 ToWorld(Vector2 local)
        {
            Transform t = transform;
            Vector3 sc = t.lossyScale;
            Vector3 w = t.position + t.rotation * new Vector3(local.x * sc.x, local.y * sc.y, 0f);
            return new Vector2(w.x, w.y);
        }

        /// <summary>A local axis (1,0) or (0,1) turned into a world unit direction.</summary>
        internal Vector2 WorldAxis(Vector3 localAxis)
        {
            Vector2 d = transform.rotation * localAxis;
            return d.sqrMagnitude > 0f ? d.normalized : (Vector2)localAxis;
        }

        internal float ScaleX => Math.Abs(transform.lossyScale.x);
        internal float ScaleY => Math.Abs(transform.lossyScale.y);

        /// <summary>Disabling, deactivating or destroying a collider ends its trigger contacts at once (Unity's callbacksOnDisable).</summary>
        private void OnDisable()
        {
            Physics2D.EndContacts(this);
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius
        {
            get => m_Radius;
            set => m_Radius = value;
        }

        internal override void AddShape(Shape2D s)
        {
            s.AddCircle(ToWorld(offset), m_Radius * Math.Max(ScaleX, ScaleY));
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        internal override void AddShape(Shape2D s)
        {
            Vector2 h = m_Size * 0.5f, o = offset;
            s.AddPolygon(new[] { ToWorld(o + new Vector2(-h.x, -h.y)), ToWorld(o + new Vector2(h.x, -h.y)), ToWorld(o + new Vector2(h.x, h.y)), ToWorld(o + new Vector2(-h.x, h.y)) });
        }
    }

    public enum CapsuleDirection2D
    {
        Vertical = 0,
        Horizontal = 1
    }

    public sealed class CapsuleCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = new Vector2(0.5f, 1f);
        [SerializeField] private CapsuleDirection2D m_Direction = CapsuleDirection2D.Vertical;

        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        public CapsuleDirection2D direction
        {
            get => m_Direction;
            set => m_Direction = value;
        }

        internal override void AddShape(Shape2D s)
        {
            float w = m_Size.x * ScaleX, h = m_Size.y * ScaleY;
            if (m_Direction == CapsuleDirection2D.Horizontal)
            {
                s.AddCapsule(ToWorld(offset), WorldAxis(Vector3.right), w, h);
            }
            else
            {
                s.AddCapsule(ToWorld(offset), WorldAxis(Vector3.up), h, w);
            }
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        [SerializeField] private List<Vector2[]> m_Paths = new List<Vector2[]> { DefaultPath() };

        /// <summary>A new polygon collider with no sprite to follow is a pentagon.</summary>
        private static Vector2[] DefaultPath()
        {
            var p = new Vector2[5];
            for (int i = 0; i < 5; i++)
            {
                double a = Math.PI / 2 + i * 2 * Math.PI / 5;
                p[i] = new Vector2((float)(Math.Cos(a) * 0.5), (float)(Math.Sin(a) * 0.5));
            }
            return p;
        }

        public int pathCount
        {
            get => m_Paths.Count;
            set
            {
                var paths = new List<Vector2[]>(m_Paths);
                while (paths.Count > value) paths.RemoveAt(paths.Count - 1);
                while (paths.Count < value) paths.Add(new Vector2[0]);
                m_Paths = paths;
            }
        }

        /// <summary>Path 0.</summary>
        public Vector2[] points
        {
            get => m_Paths.Count > 0 ? (Vector2[])m_Paths[0].Clone() : new Vector2[0];
            set => SetPath(0, value);
        }

        public Vector2[] GetPath(int index)
        {
            return (Vector2[])m_Paths[index].Clone();
        }

        public void SetPath(int index, Vector2[] points)
        {
            if (index >= m_Paths.Count)
            {
                pathCount = index + 1;
            }
            // A new list each time, so a copy made by Instantiate never shares edits.
            var paths = new List<Vector2[]>(m_Paths);
            paths[index] = (Vector2[])points.Clone();
            m_Paths = paths;
        }

        internal override void AddShape(Shape2D s)
        {
            Vector2 o = offset;
            foreach (Vector2[] path in m_Paths)
            {
                var w = new Vector2[path.Length];
                for (int i = 0; i < path.Length; i++)
                {
                    w[i] = ToWorld(path[i] + o);
                }
                s.AddPolygon(w);
            }
        }
    }
}
