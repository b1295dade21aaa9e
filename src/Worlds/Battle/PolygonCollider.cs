/*
 * Replaces the capsule approximation with a serialized PolygonCollider2D. SetPath does nothing, so
 * the polygon is kept, and hit tests use it.
 */
using UnityEngine;

namespace Worlds.Battle
{
    public class PolygonCollider : EllipseCollider2D
    {
        [SerializeField]
        UnityEngine.PolygonCollider2D polygonCollider2D;

        public override void SetPath()
        {
        }

        public override bool OverlapPoint(Vector2 p)
        {
            return polygonCollider2D.OverlapPoint(p);
        }
    }
}
