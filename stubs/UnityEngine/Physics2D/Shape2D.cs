// Stand-in for Unity: the 2D physics geometry (world-space circles and polygons) behind colliders and queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A world-space shape made of circles and (possibly concave) polygons; it covers their union.</summary>
    internal sealed class Shape2D
    {
        internal readonly List<Vector2> CircleCenters = new List<Vector2>();
        internal readonly List<float> CircleRadii = new List<float>();
        internal readonly List<Vector2[]> Polygons = new List<Vector2[]>();
        internal Vector2 Min = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
        internal Vector2 Max = new Vector2(float.NegativeInfinity, float.NegativeInfinity);

        internal bool IsEmpty => CircleCenters.Count == 0 && Polygons.Count == 0;

        internal void AddCircle(Vector2 c, float r)
        {
            CircleCenters.Add(c);
            CircleRadii.Add(r);
            Grow(new Vector2(c.x - r, c.y - r));
            Grow(new Vector2(c.x + r, c.y + r));
        }

        internal void AddPolygon(Vector2[] points)
        {
            if (points.Length < 3)
            {
                return;
            }
            Polygons.Add(points);
            foreach (Vector2 p in points)
            {
                Grow(p);
            }
        }

        /// <summary>A capsule: centre c, unit axis u, full length along u and full width across it.</summary>
        internal void AddCapsule(Vector2 c, Vector2 u, float along, float across)
        {
            float r = across * 0.5f, half = Math.Max(0f, along * 0.5f - r);
            if (half <= 0f)
            {
                AddCircle(c, r);
                return;
            }
            Vector2 a = c + u * half, b = c - u * half, n = new Vector2(-u.y, u.x) * r;
            AddCircle(a, r);
            AddCircle(b, r);
            AddPolygon(new[] { a + n, b + n, b - n, a - n });
        }

        /// <summary>A box centred on c with the given size, turned angle degrees counter-clockwise.</summary>
        internal void AddBox(Vector2 c, Vector2 size, float angle)
        {
            Vector2 u = Dir(angle), v = new Vector2(-u.y, u.x);
            Vector2 hx = u * (size.x * 0.5f), hy = v * (size.y * 0.5f);
            AddPolygon(new[] { c - hx - hy, c + hx - hy, c + hx + hy, c - hx + hy });
        }

        internal static Vector2 Dir(float angleDegrees)
        {
            double a = angleDegrees * Math.PI / 180.0;
            return new Vector2((float)Math.Cos(a), (float)Math.Sin(a));
        }

        private void Grow(Vector2 p)
        {
            Min = new Vector2(Math.Min(Min.x, p.x), Math.Min(Min.y, p.y));
            Max = new Vector2(Math.Max(Max.x, p.x), Math.Max(Max.y, p.y));
        }

        internal bool Contains(Vector2 p)
        {
            if (p.x < Min.x || p.y < Min.y || p.x > Max.x || p.y > Max.y)
            {
                return false;
            }
            for (int i = 0; i < CircleCenters.Count; i++)
            {
                if ((p - CircleCenters[i]).sqrMagnitude <= CircleRadii[i] * CircleRadii[i])
                {
                    return true;
                }
            }
            foreach (Vector2[] poly in Polygons)
            {
                if (InPolygon(p, poly))
                {
                    return true;
                }
            }
            return false;
        }

        internal bool Overlaps(Shape2D o)
        {
            if (IsEmpty || o.IsEmpty || Max.x < o.Min.x || o.Max.x < Min.x || Max.y < o.Min.y || o.Max.y < Min.y)
            {
                return false;
            }
            for (int i = 0; i < CircleCenters.Count; i++)
            {
                for (int j = 0; j < o.CircleCenters.Count; j++)
                {
                    float r = CircleRadii[i] + o.CircleRadii[j];
                    if ((CircleCenters[i] - o.CircleCenters[j]).sqrMagnitude <= r * r)
                    {
                        return true;
                    }
                }
                foreach (Vector2[] poly in o.Polygons)
                {
                    if (CircleHitsPolygon(CircleCenters[i], CircleRadii[i], poly))
                    {
                        return true;
                    }
                }
            }
            foreach (Vector2[] poly in Polygons)
            {
                for (int j = 0; j < o.CircleCenters.Count; j++)
                {
                    if (CircleHitsPolygon(o.CircleCenters[j], o.CircleRadii[j], poly))
                    {
                        return true;
                    }
                }
                foreach (Vector2[] other in o.Polygons)
                {
                    if (PolygonsOverlap(poly, other))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>First hit of the ray origin + dir * t (dir a unit vector, or zero for a point test), t in [0, maxDistance].</summary>
        internal bool Raycast(Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector2.zero;
            // A ray that starts inside the shape counts as a hit at distance 0. That matches Unity
            // with Physics2D.queriesStartInColliders left at its default of true, but this stub
            // offers no way to turn it off.
            if (Contains(origin))
            {
                distance = 0f;
                normal = -dir;
                return true;
            }
            if (dir.sqrMagnitude == 0f)
            {
                return false;
            }
            for (int i = 0; i < CircleCenters.Count; i++)
            {
                Vector2 m = origin - CircleCenters[i];
                float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - CircleRadii[i] * CircleRadii[i];
                float disc = b * b - c;
                if (b > 0f || disc < 0f)
                {
                    continue;
                }
                float t = -b - (float)Math.Sqrt(disc);
                if (t >= 0f && t < distance)
                {
                    distance = t;
                    normal = (origin + dir * t - CircleCenters[i]).normalized;
                }
            }
            foreach (Vector2[] poly in Polygons)
            {
                for (int i = 0; i < poly.Length; i++)
                {
                    Vector2 a = poly[i], e = poly[(i + 1) % poly.Length] - a;
                    float den = Cross(dir, e);
                    if (den == 0f)
                    {
                        continue;
                    }
                    Vector2 ao = a - origin;
                    float t = Cross(ao, e) / den, s = Cross(ao, dir) / den;
                    if (t >= 0f && s >= 0f && s <= 1f && t < distance)
                    {
                        distance = t;
                        Vector2 n = new Vector2(e.y, -e.x).normalized;
                        normal = Vector2.Dot(n, dir) > 0f ? -n : n;
                    }
                }
            }
            return !float.IsPositiveInfinity(distance) && distance <= maxDistance;
        }

        private static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        /// <summary>Even-odd test, so concave outlines work.</summary>
        internal static bool InPolygon(Vector2 p, Vector2[] poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                Vector2 a = poly[i], b = poly[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        private static bool CircleHitsPolygon(Vector2 c, float r, Vector2[] poly)
        {
            if (InPolygon(c, poly))
            {
                return true;
            }
            for (int i = 0; i < poly.Length; i++)
            {
                if (SqrDistanceToSegment(c, poly[i], poly[(i + 1) % poly.Length]) <= r * r)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool PolygonsOverlap(Vector2[] a, Vector2[] b)
        {
            if (InPolygon(a[0], b) || InPolygon(b[0], a))
            {
                return true;
            }
            for (int i = 0; i < a.Length; i++)
            {
                Vector2 p = a[i], q = a[(i + 1) % a.Length];
                for (int j = 0; j < b.Length; j++)
                {
                    if (SegmentsIntersect(p, q, b[j], b[(j + 1) % b.Length]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal static float SqrDistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            float t = len > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len) : 0f;
            return (a + ab * t - p).sqrMagnitude;
        }

        private static bool SegmentsIntersect(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            float d1 = Cross(q2 - q1, p1 - q1), d2 = Cross(q2 - q1, p2 - q1);
            float d3 = Cross(p2 - p1, q1 - p1), d4 = Cross(p2 - p1, q2 - p1);
            if (((d1 > 0f && d2 < 0f) || (d1 < 0f && d2 > 0f)) && ((d3 > 0f && d4 < 0f) || (d3 < 0f && d4 > 0f)))
            {
                return true;
            }
            return (d1 == 0f && OnSegment(q1, q2, p1)) || (d2 == 0f && OnSegment(q1, q2, p2))
                || (d3 == 0f && OnSegment(p1, p2, q1)) || (d4 == 0f && OnSegment(p1, p2, q2));
        }

        private static bool OnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            return Math.Min(a.x, b.x) <= p.x && p.x <= Math.Max(a.x, b.x) && Math.Min(a.y, b.y) <= p.y && p.y <= Math.Max(a.y, b.y);
        }
    }
}
