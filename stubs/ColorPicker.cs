// Stand-in for the colour-picker UI control: holds the picked colour; setting it raises onValueChanged.
using UnityEngine;
using UnityEngine.Events;

public class ColorPicker : MonoBehaviour
{
    public class ColorChangedEvent : UnityEvent<Color> { }
    ColorChangedEvent m_OnValueChanged;
    Color m_Color = Color.red;

    public ColorChangedEvent onValueChanged { get { return UnityEventBase.Own(ref m_OnValueChanged, this); } set { m_OnValueChanged = value; } }

    public Color CurrentColor
    {
        get { return m_Color; }
        set
        {
            if (m_Color == value) return;
            m_Color = value;
            onValueChanged.Invoke(value);
        }
    }
}
