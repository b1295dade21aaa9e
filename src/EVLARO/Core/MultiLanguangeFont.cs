/*
 * Defines a font-list asset and a component that sets its Text font from
 * MultiLanguage.GetMultiLanguangeFont. The component registers for language changes in Awake,
 * applies the font once in Start, and unregisters in OnDestroy, so the static event holds no
 * destroyed component.
 */
using UnityEngine;
using UnityEngine.UI;
namespace EVLARO.Core
{
    [CreateAssetMenu]
    public class MultiLanguangeFont : ScriptableObject
    {
        public Font[] Fonts;
    }

    #region 多语言适应
    [RequireComponent(typeof(UnityEngine.UI.Text))]
    public class MultiLanguangeFontComp : MonoBehaviour
    {
        private UnityEngine.UI.Text _comp;
        void Awake()
        {
            _comp = GetComponent<UnityEngine.UI.Text>();
            MultiLanguage.OnLanguageChanged += OnLanguageChanged;
        }
        void Start()
        {
            OnLanguageChanged();
        }
        public void OnLanguageChanged()
        {
            // Fetching the Text again covers calls that arrive before Awake has cached it.
            if (_comp == null)
            {
                _comp = GetComponent<UnityEngine.UI.Text>();
            }
            _comp.font = MultiLanguage.GetMultiLanguangeFont();
        }
        void OnDestroy()
        {
            MultiLanguage.OnLanguageChanged -= OnLanguageChanged;
        }
    }
    #endregion
}
