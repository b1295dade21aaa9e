// Stand-in for Unity: UnityEngine.UI.Slider and Scrollbar.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>value is kept between minValue and maxValue (rounded with wholeNumbers); a change invokes onValueChanged.</summary>
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        private SliderEvent m_OnValueChanged = new SliderEvent();

        protected Slider() { }

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, true); } }

        public virtual float value
        {
            get { return m_WholeNumbers ? (float)Math.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        public virtual void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void Set(float input, bool sendCallback)
        {
            float lo = Math.Min(m_MinValue, m_MaxValue), hi = Math.Max(m_MinValue, m_MaxValue);
            float v = Math.Clamp(input, lo, hi);
            if (m_WholeNumbers) v = (float)Math.Round(v);
            if (v == m_Value) return;
            // Unity's Slider also moves its fill and handle rects at this point; this stub has
            // neither and only stores the value and sends the callback.
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }

    /// <summary>value is kept between 0 and 1 and, with numberOfSteps above 1, read in that many steps; a change invokes onValueChanged.</summary>
    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] private float m_Value;
        [SerializeField] private int m_NumberOfSteps;
        private ScrollEvent m_OnValueChanged = new ScrollEvent();

        protected Scrollbar() { }

        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float value
        {
            get
            {
                if (m_NumberOfSteps <= 1) return m_Value;
                return (float)Math.Round(m_Value * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
            }
            set { Set(value, true); }
        }

        public int numberOfSteps
        {
            get { return m_NumberOfSteps; }
            set { m_NumberOfSteps = value; Set(m_Value, true); }
        }

        public virtual void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void Set(float input, bool sendCallback)
        {
            float before = value;
            m_Value = Math.Clamp(input, 0f, 1f);
            if (value != before && sendCallback) m_OnValueChanged.Invoke(value);
        }
    }
}
