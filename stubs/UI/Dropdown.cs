// Stand-in for UnityEngine.UI.Dropdown (Unity UI): options and a selected index that raises onValueChanged when it changes.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get => m_Options;
            set => m_Options = value;
        }

        // Kept within the options; with no options, or no change, nothing happens.
        public int value
        {
            get => m_Value;
            set
            {
                int count = m_Options == null ? 0 : m_Options.Count;
                if (count == 0 || value == m_Value) return;
                int v = value < 0 ? 0 : (value > count - 1 ? count - 1 : value);
                // Here, setting 5 when there are 3 options and the value is already 2 raises no
                // event; Unity still invokes onValueChanged with the clamped 2.
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged?.Invoke(v);
            }
        }

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public void AddOptions(List<string> options)
        {
            foreach (string s in options) m_Options.Add(new OptionData(s));
        }

        public void AddOptions(List<OptionData> options) => m_Options.AddRange(options);

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }
    }
}
