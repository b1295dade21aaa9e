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
                    if (t.gameObject.TryGetComponent(out Rigidbody2D body))
                    {
                        return body;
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
        internal bool IsLive => this != null && enabled && gameObject.activeInHierarchy && !gameObject.IsPrefab && Simulated;

        /// <summary>False only when the attached body has simulated off.</summary>
        internal bool Simulated
        {
            get
            {
                if (Rigidbody2D.s_unsimulatedCount == 0)
                {
                    return true;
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
            Transform t = transform;
            AddShape(s, new Pose2D(t.position, t.rotation, t.lossyScale));
            return s;
        }

        internal abstract void AddShape(Shape2D s, Pose2D pose);

        /// <summary>The transform's world position, rotation and lossy scale, read once per shape.</summary>
        internal readonly struct Pose2D
        {
            private readonly Vector3 _position;
            private readonly Quaternion _rotation;
            private readonly Vector3 _scale;

            internal Pose2D(Vector3 position, Quaternion rotation, Vector3 scale)
            {
                _position = position;
                _rotation = rotation;
                _scale = scale;
            }

            internal float ScaleX => Math.Abs(_scale.x);
            internal float ScaleY => Math.Abs(_scale.y);

            /// <summary>Collider-space point (offset included) to world: position + rotation * (scale * p).</summary>
            internal Vector2 Point(Vector2 local)
            {
                Vector3 w = _position + _rotation * new Vector3(local.x * _scale.x, local.y * _scale.y, 0f);
                return new Vector2(w.x, w.y);
            }

            /// <summary>A local axis, (1,0) or (0,1), as a world unit direction.</summary>
            internal Vector2 Axis(Vector3 localAxis)
            {
                Vector2 d = _rotation * localAxis;
                return d.sqrMagnitude > 0f ? d.normalized : (Vector2)localAxis;
            }
        }

        /// <summary>Enabled and active in the hierarchy (the engine calls this as for any behaviour): the collider joins the world.</summary>
        private void OnEnable()
        {
            Physics2D.AddEnabled(this);
        }

        /// <summary>Disabling, deactivating or destroying a collider takes it out and ends its trigger contacts at once (Unity's callbacksOnDisable).</summary>
        private void OnDisable()
        {
            Physics2D.RemoveEnabled(this);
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

        internal override void AddShape(Shape2D s, Pose2D pose)
        {
            s.AddCircle(pose.Point(offset), m_Radius * Math.Max(pose.ScaleX, pose.ScaleY));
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

        internal override void AddShape(Shape2D s, Pose2D pose)
        {
            Vector2 h = m_Size * 0.5f, o = offset;
            s.AddPolygon(new[] { pose.Point(o + new Vector2(-h.x, -h.y)), pose.Point(o + new Vector2(h.x, -h.y)), pose.Point(o + new Vector2(h.x, h.y)), pose.Point(o + new Vector2(-h.x, h.y)) });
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

        internal override void AddShape(Shape2D s, Pose2D pose)
        {
            float w = m_Size.x * pose.ScaleX, h = m_Size.y * pose.ScaleY;
            if (m_Direction == CapsuleDirection2D.Horizontal)
            {
                s.AddCapsule(pose.Point(offset), pose.Axis(Vector3.right), w, h);
            }
            else
            {
                s.AddCapsule(pose.Point(offset), pose.Axis(Vector3.up), h, w);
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

        internal override void AddShape(Shape2D s, Pose2D pose)
        {
            Vector2 o = offset;
            foreach (Vector2[] path in m_Paths)
            {
                var w = new Vector2[path.Length];
                for (int i = 0; i < path.Length; i++)
                {
                    w[i] = pose.Point(path[i] + o);
                }
                s.AddPolygon(w);
            }
        }
    }
}
