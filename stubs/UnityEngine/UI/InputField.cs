// Stand-in for Unity: UnityEngine.UI.InputField (nothing is typed here; a host sets text and invokes onEndEdit).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        protected InputField() { }

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
    }
}
