// Stand-in for Unity: UnityEngine.Rigidbody2D (a body whose colliders take part in the 2D simulation; no motion is integrated).
namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField] private bool m_Simulated = true;

        /// <summary>How many bodies have had simulated turned off (lets colliders skip the body lookup while none has).</summary>
        internal static int s_unsimulatedCount;

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set => m_BodyType = value;
        }

        public bool isKinematic
        {
            get => m_BodyType == RigidbodyType2D.Kinematic;
            set => m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        /// <summary>When false the body's colliders leave every query and contact.</summary>
        public bool simulated
        {
            get => m_Simulated;
            set
            {
                if (m_Simulated != value)
                {
                    s_unsimulatedCount += value ? -1 : 1;
                }
                m_Simulated = value;
            }
        }
    }
}
