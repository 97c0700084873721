/*
 * Wraps a list row's Toggle and text label behind value, name and selection properties. Selection
 * set from code stays silent, while selection set from the UI also raises the row's change event.
 */
using TorsaNix.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Item : MonoBehaviour
{
    [SerializeField]
    protected Toggle m_Toggle;

    [SerializeField]
    protected TMPro.TextMeshProUGUI m_Label;

    [SerializeField]
    protected UnityEngine.Events.UnityEvent m_OnSelectedChanged = new UnityEngine.Events.UnityEvent();

    /// <summary>
    /// Stays -1 until a list assigns the row its value.
    /// </summary>
    private int m_Value = -1;

    public UnityEngine.Events.UnityEvent OnSelectedChanged => m_OnSelectedChanged;

    public int Value
    {
        get => m_Value;
        set => m_Value = value;
    }

    public string Name
    {
        get
        {
            if (null != m_Label)
            {
                return m_Label.text;
            }
            // Without a label the name reads as null and writes are dropped.
            return null;
        }

        set
        {
            if (null != m_Label)
            {
                m_Label.text = value;
            }
        }
    }

    public bool Selected
    {
        get => (null != m_Toggle) && m_Toggle.isOn;
        set
        {
            if (null != m_Toggle)
            {
                // SetIsOnWithoutNotify keeps Toggle.onValueChanged from firing, so selection set
                // from code does not loop back into UI handlers.
                m_Toggle.SetIsOnWithoutNotify(value);
            }
        }
    }

    /// <summary>
    /// Write-only: applies the value through Selected, then raises m_OnSelectedChanged, which
    /// ListBehaviour forwards as its list-wide selection event.
    /// </summary>
    public bool SelectedByUI
    {
        set
        {
            Selected = value;
            if (null != m_OnSelectedChanged)
            {
                m_OnSelectedChanged.Invoke();
            }
        }
    }

}
