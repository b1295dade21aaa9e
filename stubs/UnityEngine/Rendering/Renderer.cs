// Stand-in for Unity: Renderer and SpriteRenderer (state only; nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material _shared;
        private bool _ownMaterial;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get { return _shared ??= new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" }; }
            set
            {
                _shared = value;
                _ownMaterial = false;
            }
        }

        /// <summary>This renderer's own copy of its material, made on first use as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    Material source = sharedMaterial;
                    _shared = new Material(source) { name = source.name + " (Instance)" };
                    _ownMaterial = true;
                }
                return _shared;
            }
            set { sharedMaterial = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }
}
