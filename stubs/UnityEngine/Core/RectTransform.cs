// Stand-in for Unity: UnityEngine.RectTransform (anchors, pivot, size; rect computed from them).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Positions and rect are worked out from anchors, pivot and sizeDelta against the parent's
    /// rect. A parent that is not a RectTransform counts as an empty rect at its origin.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        internal void CopyLayoutFrom(RectTransform o)
        {
            _anchorMin = o._anchorMin;
            _anchorMax = o._anchorMax;
            _pivot = o._pivot;
            _sizeDelta = o._sizeDelta;
        }

        private Rect ParentRect => _parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        /// <summary>Where anchoredPosition is measured from, in the parent's local space.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                float fx = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x;
                float fy = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
                return new Vector2(pr.x + pr.width * fx, pr.y + pr.height * fy);
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 r = AnchorReference;
                return new Vector2(_localPosition.x - r.x, _localPosition.y - r.y);
            }
            set
            {
                Vector2 r = AnchorReference;
                _localPosition = new Vector3(value.x + r.x, value.y + r.y, _localPosition.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector3(a.x, a.y, _localPosition.z);
            }
            set
            {
                anchoredPosition = new Vector2(value.x, value.y);
                _localPosition = new Vector3(_localPosition.x, _localPosition.y, value.z);
            }
        }

        /// <summary>Changes one of the layout values keeping anchoredPosition, as Unity stores it.</summary>
        private void KeepingAnchoredPosition(Action change)
        {
            Vector2 a = anchoredPosition;
            change();
            anchoredPosition = a;
        }

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { KeepingAnchoredPosition(() => _anchorMin = value); }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { KeepingAnchoredPosition(() => _anchorMax = value); }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { KeepingAnchoredPosition(() => _pivot = value); }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = _sizeDelta.x + pr.width * (_anchorMax.x - _anchorMin.x);
                float h = _sizeDelta.y + pr.height * (_anchorMax.y - _anchorMin.y);
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector2(a.x - _sizeDelta.x * _pivot.x, a.y - _sizeDelta.y * _pivot.y);
            }
            set
            {
                Vector2 max = offsetMax;
                _sizeDelta = new Vector2(max.x - value.x, max.y - value.y);
                anchoredPosition = new Vector2(value.x + _sizeDelta.x * _pivot.x, value.y + _sizeDelta.y * _pivot.y);
            }
        }

        public Vector2 offsetMax
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector2(a.x + _sizeDelta.x * (1f - _pivot.x), a.y + _sizeDelta.y * (1f - _pivot.y));
            }
            set
            {
                Vector2 min = offsetMin;
                _sizeDelta = new Vector2(value.x - min.x, value.y - min.y);
                anchoredPosition = new Vector2(min.x + _sizeDelta.x * _pivot.x, min.y + _sizeDelta.y * _pivot.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect pr = ParentRect;
            if (axis == Axis.Horizontal)
            {
                _sizeDelta = new Vector2(size - pr.width * (_anchorMax.x - _anchorMin.x), _sizeDelta.y);
            }
            else
            {
                _sizeDelta = new Vector2(_sizeDelta.x, size - pr.height * (_anchorMax.y - _anchorMin.y));
            }
        }

        /// <summary>Corners of rect in local space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetLocalCorners(Vector3[] corners)
        {
            // A null array throws here, and one shorter than four elements throws
            // IndexOutOfRangeException, whereas Unity logs an error and returns.
            Rect r = rect;
            corners[0] = new Vector3(r.x, r.y, 0f);
            corners[1] = new Vector3(r.x, r.y + r.height, 0f);
            corners[2] = new Vector3(r.x + r.width, r.y + r.height, 0f);
            corners[3] = new Vector3(r.x + r.width, r.y, 0f);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++)
            {
                corners[i] = TransformPoint(corners[i]);
            }
        }
    }
}
