/*
 * Wraps the PolygonCollider2D required on the same GameObject so other code can test whether a
 * position falls inside its polygon.
 */
using UnityEngine;

namespace EVLARO.Core
{
    [RequireComponent(typeof(PolygonCollider2D))]
    public class BoundingBox : MonoBehaviour
    {
        [SerializeField]
        private PolygonCollider2D polygonCollider2D;

        void Start()
        {
            // Fetched in Start, so before Start runs, OverlapPoint returns false unless the
            // inspector assigned the collider.
            polygonCollider2D = GetComponent<PolygonCollider2D>();
        }

        public bool OverlapPoint(Vector3 pos) 
        {
            if (polygonCollider2D == null)
            {
                return false;
            }
            
            // The Vector3 converts to Vector2, dropping z.
            return polygonCollider2D.OverlapPoint(pos);
        }
    }
}
