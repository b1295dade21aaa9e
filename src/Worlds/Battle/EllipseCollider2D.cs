/*
 * Gives an object an elliptical hit area approximated by a horizontal trigger capsule. SetPath
 * removes any PolygonCollider2D, adds the capsule once and sizes it, and OverlapPoint tests points
 * against it, so SetPath must run before OverlapPoint.
 */
using UnityEngine;

namespace Worlds.Battle
{
    public class EllipseCollider2D : MonoBehaviour
    {
        /// <summary>
        /// Width to height ratio of the game's range ellipses.
        /// </summary>
        public const float W_H = 1.4f;
        public float Width = 100;
        public float Height = 50;
        public Vector2 Center;
        public int PointCount = 20;
        public float Rotation = 0f;

        private CapsuleCollider2D _capsuleCollider2D;
        private void tryAddComp()
        {
            Destroy(GetComponent<PolygonCollider2D>());
            if (_capsuleCollider2D == null)
            {
                _capsuleCollider2D = this.gameObject.AddComponent<CapsuleCollider2D>();
                _capsuleCollider2D.direction = CapsuleDirection2D.Horizontal;
                _capsuleCollider2D.isTrigger = true;
            }
        }

        public virtual void SetPath()
        {
            tryAddComp();
            // Width and Height act as half-axes, and the width is trimmed to 94 percent. For
            // example, Width 100 and Height 50 give a capsule of 188 by 100.
            Vector2 size = new Vector2(Width * 2f *0.94f, Height * 2);
            _capsuleCollider2D.size = size;
        }

        public virtual bool OverlapPoint(Vector2 p)
        {
            return _capsuleCollider2D.OverlapPoint(p);
        }
    }
}
