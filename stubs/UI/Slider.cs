// Stand-in for UnityEngine.UI.Slider (Unity UI): a value clamped to min/max that raises onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        /// <summary>
        /// Unlike Unity, whose Slider resizes the fill rect after every value, min, max or
        /// whole-number change, this stub stores fillRect but never moves or sizes it.
        /// </summary>
        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect
        {
            get => m_FillRect;
            set => m_FillRect = value;
        }

        public float minValue
        {
            get => m_MinValue;
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set { m_MaxValue = value; Set(m_Value); }
        }

        public bool wholeNumbers
        {
            get => m_WholeNumbers;
            set { m_WholeNumbers = value; Set(m_Value); }
        }

        public virtual float value
        {
            get => m_WholeNumbers ? (float)Math.Round(m_Value, MidpointRounding.ToEven) : m_Value;
            set => Set(value);
        }

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        // Clamps (and rounds for whole numbers); listeners hear only a real change.
        void Set(float input)
        {
            float v = input;
            if (v < m_MinValue) v = m_MinValue;
            else if (v > m_MaxValue) v = m_MaxValue;
            if (m_WholeNumbers) v = (float)Math.Round(v, MidpointRounding.ToEven);
            if (m_Value == v) return;
            m_Value = v;
            m_OnValueChanged?.Invoke(v);
        }
    }
}
