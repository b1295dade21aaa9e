// Stand-in for Unity: UnityEngine.Camera (orthographic projection over the screen; nothing is drawn).
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private RenderTexture _targetTexture;

        public float orthographicSize { get; set; } = 5f;

        /// <summary>Where the camera renders; null (the screen) unless a script sets it.</summary>
        public RenderTexture targetTexture
        {
            get { return _targetTexture; }
            set { _targetTexture = value; }
        }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        /// <summary>The first enabled camera tagged MainCamera. The scenes here are placeholders, so when none holds
        /// one a placeholder "Main Camera" is made, as the scene would hold.</summary>
        public static Camera main
        {
            get
            {
                Camera found = GameObject.AllLive.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
                if (found != null)
                {
                    return found;
                }
                var go = GameObject.CreatePlaceholder("Main Camera");
                go.tag = "MainCamera";
                go.transform.position = new Vector3(0f, 0f, -10f);
                return go.AddComponent<Camera>();
            }
        }

        /// <summary>Renders the scene; nothing is drawn here.</summary>
        public void Render()
        {
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        /// <summary>Viewport (0..1 across the view, z = distance in front) to world, orthographic.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * aspect;
            var local = new Vector3((position.x * 2f - 1f) * w, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = orthographicSize, w = h * aspect;
            return new Vector3((local.x / w * 0.5f + 0.5f) * pixelWidth, (local.y / h * 0.5f + 0.5f) * pixelHeight, local.z);
        }
    }
}
