// Stand-in for Unity: UnityEngine.UI.ILayoutElement, HorizontalLayoutGroup, ContentSizeFitter and LayoutRebuilder (horizontal axis only, as called).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float preferredWidth { get; }
        float preferredHeight { get; }
    }

    /// <summary>
    /// Lines up its active children left to right from its left edge, spacing apart, at their
    /// own widths; its preferred size is the row's width and the tallest child's height.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class HorizontalLayoutGroup : UIBehaviour, ILayoutElement
    {
        [SerializeField] private float m_Spacing;
        private float _preferredWidth;
        private float _preferredHeight;

        protected HorizontalLayoutGroup() { }

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public virtual float preferredWidth { get { return _preferredWidth; } }
        public virtual float preferredHeight { get { return _preferredHeight; } }

        private List<RectTransform> Children()
        {
            var list = new List<RectTransform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i) is RectTransform rt && rt.gameObject.activeInHierarchy) list.Add(rt);
            }
            return list;
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
            var children = Children();
            float w = 0;
            foreach (var c in children) w += c.rect.width;
            _preferredWidth = w + Math.Max(0, children.Count - 1) * m_Spacing;
        }

        public virtual void CalculateLayoutInputVertical()
        {
            float h = 0;
            foreach (var c in Children()) h = Math.Max(h, c.rect.height);
            _preferredHeight = h;
        }

        /// <summary>Anchors each child's x at the left edge and places it after the previous one.</summary>
        public virtual void SetLayoutHorizontal()
        {
            float x = 0;
            foreach (var c in Children())
            {
                float w = c.rect.width;
                c.anchorMin = new Vector2(0, c.anchorMin.y);
                c.anchorMax = new Vector2(0, c.anchorMax.y);
                c.sizeDelta = new Vector2(w, c.sizeDelta.y);
                c.anchoredPosition = new Vector2(x + w * c.pivot.x, c.anchoredPosition.y);
                x += w + m_Spacing;
            }
        }
    }

    /// <summary>With horizontalFit PreferredSize, sets its width to the preferred width of the layout elements on its object.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        [SerializeField] private FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] private FitMode m_VerticalFit = FitMode.Unconstrained;

        protected ContentSizeFitter() { }

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        public virtual void SetLayoutHorizontal()
        {
            var rt = transform as RectTransform;
            if (rt == null || m_HorizontalFit != FitMode.PreferredSize) return;
            float width = 0;
            foreach (var e in UIUtil.All<ILayoutElement>(gameObject))
            {
                if (e is Behaviour b && !b.enabled) continue;
                width = Math.Max(width, e.preferredWidth);
            }
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Measures the layout elements below layoutRoot (children first), then runs the horizontal fitters and groups from the top down.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            Measure(layoutRoot);
            Place(layoutRoot);
        }

        private static void Measure(Transform t)
        {
            for (int i = 0; i < t.childCount; i++) Measure(t.GetChild(i));
            foreach (var e in UIUtil.All<ILayoutElement>(t.gameObject))
            {
                e.CalculateLayoutInputHorizontal();
                e.CalculateLayoutInputVertical();
            }
        }

        private static void Place(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (var f in UIUtil.All<ContentSizeFitter>(t.gameObject)) if (f.enabled) f.SetLayoutHorizontal();
            foreach (var g in UIUtil.All<HorizontalLayoutGroup>(t.gameObject)) if (g.enabled) g.SetLayoutHorizontal();
            for (int i = 0; i < t.childCount; i++) Place(t.GetChild(i));
        }
    }
}
