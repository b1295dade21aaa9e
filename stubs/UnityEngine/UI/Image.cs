// Stand-in for Unity: UnityEngine.UI.Image (nothing is drawn; sprite and fill are kept).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        protected Image() { }

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        /// <summary>Shown share of a filled image, kept between 0 and 1.</summary>
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = value < 0 ? 0 : value > 1 ? 1 : value; } }

        /// <summary>Least sprite alpha a point needs to take a raycast (0: every point counts).</summary>
        public float alphaHitTestMinimumThreshold { get; set; }

        /// <summary>
        /// Every point of the rect counts: with no threshold by rule, and with one because the
        /// stand-in's sprites carry no pixels to read (art is missing), so they count as opaque.
        /// </summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return true;
        }

        /// <summary>Sizes the rect to the sprite's pixel size, scaled by the canvas's 100 reference pixels per unit over the sprite's pixels per unit.</summary>
        public override void SetNativeSize()
        {
            var rt = rectTransform;
            if (m_Sprite == null || rt == null) return;
            var r = m_Sprite.rect;
            float k = m_Sprite.pixelsPerUnit > 0 ? 100f / m_Sprite.pixelsPerUnit : 1f;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(r.width * k, r.height * k);
        }
    }
}
