/*
 * Sizes and centres this element to its layout's preferred size, then sets the parent's size to
 * fit it plus padding on the enabled axes. OnLanguageChanged is not subscribed here, so something
 * else must call it.
 */
using UnityEngine;
using UnityEngine.UI;
namespace EVLARO.Core
{
    public class LanguageContentParentSize : MonoBehaviour
    {
        public bool Horizontal = true;
        public bool Vertical = true;
        public Vector2 Padding;
        public void OnLanguageChanged()
        {
            RectTransform rt = transform.AsRT();
            // Needs an ILayoutElement such as Text on this object, and the layout inputs must be
            // recalculated first so the preferred sizes reflect the current text.
            ILayoutElement layout = GetComponent<ILayoutElement>();
            layout.CalculateLayoutInputHorizontal();
            layout.CalculateLayoutInputVertical();
            rt.anchorMin = new Vector2(0.5f, 0.5f);
            rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            float width = layout.preferredWidth;
            float height = layout.preferredHeight;
            rt.sizeDelta = new Vector2(width, height);
            // The parent uses the scaled size: preferred width 200 at scale 0.5 with Padding.x 10
            // gives a parent width of 100 + 20 = 120.
            width *= rt.localScale.x;
            height *= rt.localScale.y;
            rt = transform.parent.AsRT();
            Vector2 size = rt.sizeDelta;
            if (Horizontal)
                size.x = width + Padding.x * 2;
            if (Vertical)
                size.y = height + Padding.y * 2;
            rt.sizeDelta = size;
        }
    }
}
