// Stand-in for Unity: UnityEngine.UI.Dropdown (the list is never opened; options and the chosen value are kept).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>value is an index into options, kept inside the list; a change invokes onValueChanged and shows the option's text in captionText.</summary>
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }

            public string text { get; set; }
            /// <summary>
            /// The image is stored but never shown, because this stub has no captionImage, unlike
            /// Unity's Dropdown, which shows the chosen option's image there.
            /// </summary>
            public Sprite image { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        private List<OptionData> m_Options = new List<OptionData>();
        private int m_Value;
        private Text m_CaptionText;
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        protected Dropdown() { }

        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }

        public int value { get { return m_Value; } set { Set(value, true); } }

        public void SetValueWithoutNotify(int input)
        {
            Set(input, false);
        }

        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0) return;
            m_Value = input < 0 ? 0 : input >= m_Options.Count ? m_Options.Count - 1 : input;
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var s in options) m_Options.Add(new OptionData(s));
            RefreshShownValue();
        }

        /// <summary>Empties the list; the value goes back to 0 without notifying.</summary>
        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText == null) return;
            // When value is at or past the end of the list, the caption goes empty here, while
            // Unity clamps the index and shows the last option's text.
            m_CaptionText.text = m_Options.Count > 0 && m_Value < m_Options.Count ? (m_Options[m_Value].text ?? "") : "";
        }
    }
}
