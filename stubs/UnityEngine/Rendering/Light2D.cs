// Stand-in for Unity: URP 2D light (UnityEngine.Experimental.Rendering.Universal.Light2D); nothing is lit.
namespace UnityEngine.Experimental.Rendering.Universal
{
    public sealed class Light2D : MonoBehaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }
}
