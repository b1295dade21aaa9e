// Stand-in for Unity: URP post-processing Volume and VolumeProfile (UnityEngine.Rendering); nothing is drawn.
namespace UnityEngine.Rendering
{
    /// <summary>Post-processing settings applied with a weight from 0 to 1.</summary>
    public class Volume : MonoBehaviour
    {
        [SerializeField] private float _weight = 1f;

        public VolumeProfile sharedProfile { get; set; }

        public float weight
        {
            get { return _weight; }
            set { _weight = Mathf.Clamp01(value); }
        }
    }

    public class VolumeProfile : ScriptableObject
    {
    }
}
