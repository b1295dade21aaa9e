using UnityEngine;
using UnityEngine.UI;

namespace EVLARO.Core
{
    /// <summary>
    /// Shows the language text of TextID on this object's Text and follows language changes.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class MultiLanguageComp : MultiLanguageCompBase
    {
        private Text _comp;

        void Awake()
        {
            MultiLanguage.OnLanguageChanged += OnLanguageChanged;
        }

        void Start()
        {
            OnLanguageChanged();
        }

        void OnDestroy()
        {
            MultiLanguage.OnLanguageChanged -= OnLanguageChanged;
        }

        /// <summary>
        /// Sets the key and shows its text at once.
        /// </summary>
        public void SetTextId(string textId)
        {
            TextID = textId;
            OnLanguageChanged();
        }

        public void OnLanguageChanged()
        {
            if (!string.IsNullOrEmpty(TextID))
            {
                SetMLText(MultiLanguage.ToCL(TextID));
            }
        }

        public override void SetMLText(string text)
        {
            if (_comp == null)
            {
                _comp = GetComponent<Text>();
            }
            _comp.text = text;
        }
    }
}
