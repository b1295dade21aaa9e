/*
 * Picks a random position that lies inside a trapezoid search area and also on one of the road
 * colliders. Range turns and places the area collider from Rotation and Offset, rebuilds its
 * polygon from AreaSize and computes a bounding box relative to this transform. RangeRoadPoint
 * then samples that box. Results are left in Pos, Suc and TryTime rather than returned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EVLARO.Core
{
    /// <summary>
    /// 随机战斗点
    /// </summary>
    public class RandomRoadPoint : MonoBehaviour
    {
        public float Rotation;
        public Vector2 AreaSize;

        [Header("点随机区域")]
        public PolygonCollider2D RangeCollider;

        [Header("道路区域")]
        public List<PolygonCollider2D> RoadCollider = new List<PolygonCollider2D>();

        [Header("距离起点的距离")]
        public float Offset = 50f;

        [Header("最大尝试次数")]
        public int max = 200;
        public Vector2 Pos;
        public bool Suc;

        [Header("尝试次数")]
        public int TryTime;

        public void Range()
        {
            if (RangeCollider == null)
            {
                Debug.LogError("[RandomRoadPoint]随机点区域为空");
                return;
            }

            if (RoadCollider == null || RoadCollider.Count == 0)
            {
                Debug.LogError("[RandomRoadPoint]道路区域为空");
                return;
            }

            // The negative angle turns the area clockwise, so with Rotation 90 its local up axis
            // points right, matching what Dir returns for 90.
            RangeCollider.transform.rotation = Quaternion.Euler(new Vector3(0, 0, Rotation * -1f));

            RangeCollider.transform.localPosition = Vector3.zero + Dir() * Offset;

            int index = 0;

            Vector2[] pointSource = new Vector2[4];
            // Trapezoid that is narrow at the near edge and twice as wide at the far edge;
            // AreaSize (100, 50) gives (-50,0), (50,0), (100,50) and (-100,50) in the collider's
            // local space.
            pointSource[0] = new Vector2(-AreaSize.x / 2, 0);
            pointSource[1] = new Vector2(AreaSize.x / 2, 0);
            pointSource[2] = new Vector2(AreaSize.x, AreaSize.y);
            pointSource[3] = new Vector2(-AreaSize.x, AreaSize.y);

            // Overwrites path 0 only; any further paths on the collider stay as they are.
            RangeCollider.SetPath(index, pointSource);

            //计算包围盒
            Vector2 rangeX = Vector2.zero;
            // The box starts at zero, so it always contains this object's position, even when the
            // area lies wholly to one side.
            Vector2 rangeY = Vector2.zero;
            foreach (var s in pointSource)
            {
                // Each corner goes to world space, including the collider offset, and is then made
                // relative to this object so RangePoint can add the position back.
                Vector2 v = RangeCollider.transform.TransformPoint(s + RangeCollider.offset) - transform.position;
                rangeX.x = Mathf.Min(rangeX.x, v.x);
                rangeX.y = Mathf.Max(rangeX.y, v.x);

                rangeY.x = Mathf.Min(rangeY.x, v.y);
                rangeY.y = Mathf.Max(rangeY.y, v.y);
            }
            RangeRoadPoint(rangeX, rangeY);
            if (!Suc)
            {
                Debug.Log($"[RandomRoadPoint]随机点失败.尝试次数:{TryTime}");
            }

        }

        /// <summary>
        /// Maps Rotation in degrees to a cardinal direction: (45,135] is right, (135,225] is down,
        /// (225,315] is left, and anything else is up, including negatives and values over 315.
        /// </summary>
        private Vector3 Dir()
        {
            //右
            if (Rotation > 45 && Rotation <= 135)
            {
                return Vector3.right;
            }
            //下
            if (Rotation > 135 && Rotation <= 225)
            {
                return Vector3.down;
            }
            //左
            if (Rotation > 225 && Rotation <= 315)
            {
                return Vector3.left;
            }

            return Vector3.up;
        }

        public void RangeRoadPoint(Vector2 rangeX, Vector2 rangeY)
        {
            // On failure Pos keeps the last sampled point, so callers must check Suc.
            Pos = Vector2.zero;
            Suc = false;
            TryTime = 0;
            // In the worst case this runs max outer attempts, each with up to max inner samples,
            // so the default 200 allows 40,000 samples.
            while (!Suc && TryTime < max)
            {
                int times = 0;
                bool isInside = false;
                Pos = RangePoint(rangeX, rangeY, out isInside, out times);

                // isInside is false when the inner sampler ran out of tries; the point must also
                // hit a road collider.
                if (isInside && RoadColliderOverlapPoint(Pos))
                {
                    Suc = true;
                }
                TryTime++;
            }
        }

        private bool RoadColliderOverlapPoint(Vector2 pos)
        {
            foreach (var item in RoadCollider)
            {
                if (item.OverlapPoint(pos))
                {
                    return true;
                }
            }
            return false;
        }

        private Vector2 RangePoint(Vector2 rangeX, Vector2 rangeY, out bool op, out int t)
        {
            Vector2 p = Vector2.zero;
            t = 0;
            op = false;

            while (!op && t < max)
            {
                p.x = Random.Range(rangeX.x, rangeX.y);
                p.y = Random.Range(rangeY.x, rangeY.y);

                // Samples are drawn relative to this object, so the position is added back here to
                // test in world space.
                p += (Vector2)transform.position;

                if (RangeCollider.OverlapPoint(p))
                {
                    op = true;
                }
                t++;
            }
            // Returns the last sample even when none hit the area; op reports which case occurred.
            return p;
        }
    }
}
