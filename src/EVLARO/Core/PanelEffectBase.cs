using UnityEngine;

namespace EVLARO.Core
{
    /// <summary>
    /// A panel's show and hide: Show activates this object and Hide deactivates it.
    /// </summary>
    public abstract class PanelEffectBase : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
