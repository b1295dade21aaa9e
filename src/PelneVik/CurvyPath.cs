using System.Collections.Generic;
using UnityEngine;

namespace PelneVik
{
    /// <summary>
    /// A route drawn by its CurvyItem children in child order: each two neighbouring anchors are
    /// joined by a Bezier segment through their handles, sampled into pointList.
    /// </summary>
    public class CurvyPath : MonoBehaviour
    {
        /// <summary>
        /// Draws the handles of the CurvyItem children as gizmos.
        /// </summary>
        public bool OnShow;

        /// <summary>
        /// Points sampled on each segment between two anchors.
        /// </summary>
        private const int SegmentSteps = 20;

        private List<Vector3> _pointList;
        private float _totalDis;

        /// <summary>
        /// Points along the route, relative to the map that holds the route's container (the
        /// container's parent, usually the terrain, is the origin). Built on first use.
        /// </summary>
        public List<Vector3> pointList
        {
            get
            {
                if (_pointList == null)
                {
                    build();
                }
                return _pointList;
            }
        }

        /// <summary>
        /// Length of the route: the sum of the distances between neighbouring points.
        /// </summary>
        public float totalDis
        {
            get
            {
                if (_pointList == null)
                {
                    build();
                }
                return _totalDis;
            }
        }

        /// <summary>
        /// A copy of pointList that the caller may change.
        /// </summary>
        public List<Vector3> GetLocalPath()
        {
            return new List<Vector3>(pointList);
        }

        private void build()
        {
            var anchors = new List<CurvyItem>();
            foreach (Transform child in transform)
            {
                var item = child.GetComponent<CurvyItem>();
                if (item != null)
                {
                    anchors.Add(item);
                }
            }

            Vector3 origin = transform.parent != null && transform.parent.parent != null ? transform.parent.parent.position : Vector3.zero;
            _pointList = new List<Vector3>();
            if (anchors.Count > 0)
            {
                _pointList.Add(anchors[0].transform.position - origin);
            }
            for (int i = 1; i < anchors.Count; i++)
            {
                // The segment leaves the previous anchor along its end handle and reaches the next
                // anchor along its start handle.
                Vector3 p0 = anchors[i - 1].transform.position;
                Vector3 p1 = anchors[i - 1].vectorPoint2;
                Vector3 p2 = anchors[i].vectorPoint;
                Vector3 p3 = anchors[i].transform.position;
                for (int s = 1; s <= SegmentSteps; s++)
                {
                    float t = (float)s / SegmentSteps;
                    float u = 1 - t;
                    Vector3 p = u * u * u * p0 + 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t * p3;
                    _pointList.Add(p - origin);
                }
            }

            _totalDis = 0;
            for (int i = 1; i < _pointList.Count; i++)
            {
                _totalDis += Vector3.Distance(_pointList[i - 1], _pointList[i]);
            }
        }
    }
}
