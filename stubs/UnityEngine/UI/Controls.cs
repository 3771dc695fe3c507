// Stand-in for the Unity engine's UI controls (UnityEngine.UI): plain state holders whose events run their listeners.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        // The control last selected (by Select or OnSelect), as the event system would track it.
        public static Selectable currentSelected;
        Graphic m_TargetGraphic;

        public Graphic targetGraphic
        {
            get { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); return m_TargetGraphic; }
            set { m_TargetGraphic = value; }
        }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        public virtual void Select() { currentSelected = this; }
        public virtual void OnSelect(BaseEventData eventData) { currentSelected = this; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_OnClick;
        public ButtonClickedEvent onClick { get { return UnityEventBase.Own(ref m_OnClick, this); } set { m_OnClick = value; } }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        ToggleEvent m_OnValueChanged;
        public ToggleEvent onValueChanged { get { return UnityEventBase.Own(ref m_OnValueChanged, this); } set { m_OnValueChanged = value; } }
        ToggleGroup m_Group;
        bool m_IsOn;

        void OnEnable() { if (m_Group != null && !m_Group.toggles.Contains(this)) m_Group.toggles.Add(this); }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.toggles.Remove(this);
                m_Group = value;
                if (value != null) { value.toggles.Add(this); if (m_IsOn) value.TurnOthersOff(this); }
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                // Switching off a grouped toggle always works here, even when it is the only one
                // on. In Unity, a ToggleGroup that is active and has allowSwitchOff unset keeps
                // that toggle on.
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group != null) m_Group.TurnOthersOff(this);
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal List<Toggle> toggles = new List<Toggle>();

        internal void TurnOthersOff(Toggle on)
        {
            foreach (var t in toggles.ToArray())
                if (t != null && !ReferenceEquals(t, on)) t.isOn = false;
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        OnChangeEvent m_OnValueChanged;
        SubmitEvent m_OnEndEdit;
        string m_Text = "";

        public OnChangeEvent onValueChanged { get { return UnityEventBase.Own(ref m_OnValueChanged, this); } set { m_OnValueChanged = value; } }
        /// <summary>
        /// Nothing in this stub raises onEndEdit. Unity raises it when editing ends, such as on
        /// submit or when the field loses focus.
        /// </summary>
        public SubmitEvent onEndEdit { get { return UnityEventBase.Own(ref m_OnEndEdit, this); } set { m_OnEndEdit = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        ScrollEvent m_OnValueChanged;
        float m_Value;

        public ScrollEvent onValueChanged { get { return UnityEventBase.Own(ref m_OnValueChanged, this); } set { m_OnValueChanged = value; } }

        public float value
        {
            get { return m_Value; }
            set
            {
                value = Mathf.Clamp01(value);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public Scrollbar verticalScrollbar;
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        DropdownEvent m_OnValueChanged;
        int m_Value;

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged { get { return UnityEventBase.Own(ref m_OnValueChanged, this); } set { m_OnValueChanged = value; } }

        public int value
        {
            get { return m_Value; }
            set
            {
                value = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
