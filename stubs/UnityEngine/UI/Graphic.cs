// Stand-in for Unity: UnityEngine.UI.Graphic, MaskableGraphic and VertexHelper (nothing is drawn).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Colour, material and raycast target of a UI element; its RectTransform's rect is what raycasts hit.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        protected Material m_Material;

        protected Graphic()
        {
            useLegacyMeshGeneration = true;
        }

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        /// <summary>The shared default UI material while none is set.</summary>
        public virtual Material defaultMaterial
        {
            get
            {
                if (s_DefaultUI == null) s_DefaultUI = new Material(Shader.Find("UI/Default"));
                return s_DefaultUI;
            }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>The nearest enabled Canvas on this object or above.</summary>
        public Canvas canvas { get { return UIUtil.CanvasOf(transform); } }

        protected bool useLegacyMeshGeneration { get; set; }

        /// <summary>Would fill the mesh of the rect; nothing is drawn, so it is only there to override.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }

        public virtual void SetNativeSize()
        {
        }

        /// <summary>Hit test of a screen point: active, raycast target, not blocked by a CanvasGroup or a disabled GraphicRaycaster, inside the rect.</summary>
        internal bool RaycastHit(Vector2 screen, out Vector3 world)
        {
            world = default(Vector3);
            if (!IsActive() || !raycastTarget || !UIUtil.Groups(transform, g => g.blocksRaycasts)) return false;
            var canvas = this.canvas;
            if (canvas != null)
            {
                var raycaster = UIUtil.First<GraphicRaycaster>(canvas.gameObject);
                if (raycaster != null && !raycaster.enabled) return false;
            }
            var cam = UIUtil.EventCamera(canvas);
            world = UIUtil.ScreenToWorld(screen, cam);
            if (!UIUtil.Contains(transform, world)) return false;
            return !(this is Image image) || image.IsRaycastLocationValid(screen, cam);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>Collects the vertices a Graphic's mesh would have.</summary>
    public class VertexHelper
    {
        private readonly List<Vector3> _positions = new List<Vector3>();

        public void Clear()
        {
            _positions.Clear();
        }
    }
}
