// Stand-in for TextMeshPro's TMPro.TMP_InputField and TMP_Dropdown (headless): hold their state and raise their events as TextMeshPro does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IShowable, ITypeable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();

        // Setting the text raises onValueChanged when it differs, as TextMeshPro does.
        public string text
        {
            get { return m_Text; }
            set
            {
                string input = value ?? string.Empty;
                if (m_Text == input)
                    return;
                m_Text = input;
                onValueChanged.Invoke(m_Text);
            }
        }

        // What a user does: types the text and presses Enter (submit, then the field ends editing).
        public void Type(string input)
        {
            text = input;
            onSubmit.Invoke(m_Text);
            onEndEdit.Invoke(m_Text);
        }

        public string Show()
        {
            return ShowText.OneLine(m_Text);
        }
    }

    public class TMP_Dropdown : Selectable, IShowable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }

            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;

        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value; }
        }

        // As in TextMeshPro: a value equal to the current one, or any value while there are no options, is ignored; others are clamped.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                    return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }

        public string Show()
        {
            if (m_Options.Count == 0)
                return "(no options)";
            return m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text ?? string.Empty;
        }
    }
}
