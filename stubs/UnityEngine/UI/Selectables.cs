// Stand-in for Unity's UnityEngine.UI selectables (Selectable, Button, Toggle, ToggleGroup, Slider, Dropdown, InputField) (headless): hold their state and raise their events as Unity does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                    return;
                m_Interactable = value;
                var system = EventSystem.existing;
                if (!m_Interactable && system != null && system.currentSelectedGameObject == gameObject)
                    system.SetSelectedGameObject(null);
            }
        }

        // Interactable unless a CanvasGroup on this object or above it says otherwise.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            // Walks up to the root every time; in Unity the walk stops at a group set to ignore
            // parent groups, a setting this CanvasGroup does not have.
            Transform t = transform;
            while (t != null)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled)
                        continue;
                    if (!group.interactable)
                        return false;
                }
                t = t.parent;
            }
            return true;
        }

        public virtual void Select()
        {
            var system = EventSystem.current;
            if (system == null || system.alreadySelecting)
                return;
            system.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler, IShowable
    {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        private void Press()
        {
            if (!IsActive() || !IsInteractable())
                return;
            m_OnClick.Invoke();
        }

        /// <summary>
        /// Any pointer button presses here; Unity's Button reacts only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }

        public string Show()
        {
            return IsInteractable() ? "button" : "button (disabled)";
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler, IShowable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group = value; }
        }

        // In a group, a toggle turned on turns the others off, and the last one on stays on.
        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            // Unlike Unity, the group's own active and enabled state is not checked, and there is
            // no allowSwitchOff, so the group always acts as Unity's does with that setting false.
            if (m_Group != null && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn()))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback)
                onValueChanged.Invoke(m_IsOn);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
                return;
            isOn = !isOn;
        }

        /// <summary>
        /// As with Button, the pointer button is not checked here, while Unity's Toggle reacts only
        /// to the left one.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { InternalToggle(); }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }

        public string Show()
        {
            return m_IsOn ? "on" : "off";
        }
    }

    // The group's toggles are the active ones that name it.
    public class ToggleGroup : UIBehaviour
    {
        internal bool AnyTogglesOn() => FindObjectsOfType<Toggle>().Any(t => t.group == this && t.isOn);

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var other in FindObjectsOfType<Toggle>().Where(t => t.group == this && t != toggle))
                other.Set(false, sendCallback);
        }
    }

    public class Slider : Selectable, IShowable
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;

        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value, true); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value, true); }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set { m_WholeNumbers = value; Set(m_Value, true); }
        }

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        private float ClampValue(float input)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
                newValue = Mathf.Round(newValue);
            return newValue;
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue)
                return;
            m_Value = newValue;
            if (sendCallback)
                onValueChanged.Invoke(newValue);
        }

        public string Show()
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }

    public class Dropdown : Selectable, IShowable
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

        // As in Unity: a value equal to the current one, or any value while there are no options, is ignored; others are clamped.
        public int value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0)
                return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (sendCallback)
                onValueChanged.Invoke(m_Value);
        }

        public void AddOptions(List<string> options)
        {
            foreach (var option in options)
                m_Options.Add(new OptionData(option));
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        public string Show()
        {
            if (m_Options.Count == 0)
                return "(no options)";
            return m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text ?? string.Empty;
        }
    }

    public class InputField : Selectable, IShowable, ITypeable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();

        // Setting the text raises onValueChanged when it differs, as Unity does.
        public string text
        {
            get { return m_Text; }
            set
            {
                // The text is kept as given; Unity's InputField also applies its character limit
                // and content validation, settings this stub does not have.
                string input = value ?? string.Empty;
                if (m_Text == input)
                    return;
                m_Text = input;
                onValueChanged.Invoke(m_Text);
            }
        }

        // Focus only steers a keyboard's typing; text arrives through Type.
        public void ActivateInputField()
        {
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
}
