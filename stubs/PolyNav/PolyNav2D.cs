// Stand-in for PolyNav (a 2D polygon pathfinding asset): PolyNav2D, the navigation map. The map's
// polygons come from the scene's art, which is missing here, so a map knows only a custom map given
// to SetCustomMap; without one every point is walkable. PathNode and IHeapItem serve the game's
// A* (src/AStar.cs, src/Heap.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>An item that a binary heap keeps track of by its slot; CompareTo &gt; 0 means higher priority.</summary>
public interface IHeapItem<T> : IComparable<T>
{
    int heapIndex { get; set; }
}

/// <summary>The walkable area: a master polygon less its obstacle polygons.</summary>
public class PolyNav2D : MonoBehaviour
{
    private static PolyNav2D _current;
    private PolyMap _map;

    /// <summary>The scene's map (found once and kept), or null when the scene has none.</summary>
    public static PolyNav2D current
    {
        get
        {
            if (_current == null)
            {
                _current = FindObjectOfType<PolyNav2D>();
            }
            return _current;
        }
    }

    /// <summary>Replaces the map's polygons with the given map.</summary>
    public void SetCustomMap(PolyMap map)
    {
        _map = map;
    }

    /// <summary>True when the point is inside the master polygon and outside every obstacle (always, with no polygons).</summary>
    public bool PointIsValid(Vector2 point)
    {
        if (_map == null)
        {
            return true;
        }
        if (_map.masterPolygon != null && !_map.masterPolygon.ContainsPoint(point))
        {
            return false;
        }
        foreach (Polygon obstacle in _map.obstaclePolygons)
        {
            if (obstacle.ContainsPoint(point))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>The point if valid, else the nearest point on the map's polygon edges.</summary>
    public Vector2 GetClosestValid(Vector2 point)
    {
        if (PointIsValid(point))
        {
            return point;
        }
        Vector2 best = point;
        float bestDistance = float.MaxValue;
        var polygons = new List<Polygon>(_map.obstaclePolygons);
        if (_map.masterPolygon != null)
        {
            polygons.Add(_map.masterPolygon);
        }
        foreach (Polygon polygon in polygons)
        {
            Vector2[] p = polygon.points;
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 a = p[i], b = p[(i + 1) % p.Length], ab = b - a;
                float lengthSq = ab.x * ab.x + ab.y * ab.y;
                float t = lengthSq == 0 ? 0 : Math.Max(0, Math.Min(1, ((point.x - a.x) * ab.x + (point.y - a.y) * ab.y) / lengthSq));
                Vector2 onEdge = new Vector2(a.x + ab.x * t, a.y + ab.y * t);
                float d = (onEdge - point).magnitude;
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = onEdge;
                }
            }
        }
        return best;
    }

    /// <summary>A closed polygon.</summary>
    public class Polygon
    {
        public Vector2[] points;

        public Polygon(Vector2[] points)
        {
            this.points = points ?? new Vector2[0];
        }

        /// <summary>Even-odd test: true when the point is inside the polygon.</summary>
        public bool ContainsPoint(Vector2 point)
        {
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i], b = points[j];
                if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }

    /// <summary>A master polygon and the obstacle polygons (holes) inside it.</summary>
    public class PolyMap
    {
        public Polygon masterPolygon;
        public Polygon[] obstaclePolygons;

        public PolyMap(Polygon masterPolygon, params Polygon[] obstaclePolygons)
        {
            this.masterPolygon = masterPolygon;
            this.obstaclePolygons = obstaclePolygons ?? new Polygon[0];
        }
    }

    /// <summary>A node of the navigation graph: its position, its linked nodes (by index) and its A* costs.</summary>
    public class PathNode : IHeapItem<PathNode>
    {
        public Vector2 pos;
        public List<int> links = new List<int>();
        public float gCost;
        public float hCost;
        public PathNode parent;

        public PathNode(Vector2 pos)
        {
            this.pos = pos;
        }

        public float fCost => gCost + hCost;
        public int heapIndex { get; set; }

        /// <summary>Positive when this node is cheaper (lower fCost, then lower hCost), so it ranks higher in the heap.</summary>
        public int CompareTo(PathNode other)
        {
            int compare = fCost.CompareTo(other.fCost);
            if (compare == 0)
            {
                compare = hCost.CompareTo(other.hCost);
            }
            return -compare;
        }
    }
}
