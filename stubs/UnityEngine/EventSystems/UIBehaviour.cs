// Stand-in for Unity: UnityEngine.EventSystems.UIBehaviour, base of the UI components.
namespace UnityEngine.EventSystems
{
    /// <summary>Gives the UI components overridable message methods, as Unity's does.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour() { }
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        /// <summary>True while enabled on an active object.</summary>
        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }
}
