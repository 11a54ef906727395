/*
 * Generic popup part holding three ButtonObject references, a UIButton array and a label array
 * that share indexes, plus a title, description and close button. The setters skip null labels and
 * out-of-range indexes. Update reapplies the public text field to the description on every frame
 * while that field is non-empty.
 */
using System;
using UnityEngine;

public class PopupParts : MonoBehaviour
{
    public ButtonObject m_button1;
    public ButtonObject m_button2;
    public ButtonObject m_button3;

    public UIButton[] m_UiButton;
    public UILabel[] m_ButtonLabel;

    public UILabel m_title;
    public UILabel m_description;
    public UIButton m_close;

    public string text;

    void Update()
    {
        if (!string.IsNullOrEmpty(text))
        {
            // Because this runs every frame, a non-empty text overrides whatever SetText wrote to
            // the description.
            m_description.text = m_description.JapaneseHyphenationLabel(text);
        }
    }

    public void SetText(string Title = "", string Description = "")
    {
        if (m_title != null)
        {
            m_title.text = Title;
        }

        if (m_description != null)
        {
            m_description.text = Description;
        }
    }

    public void SetButtonCallback(int Idx, Action Callback = null)
    {
        // Indexes at or past the array length are ignored, and EventDelegate.Set replaces the
        // button's existing handlers.
        if (m_UiButton != null && Idx < m_UiButton.Length)
        {
            EventDelegate.Set(m_UiButton[Idx].onClick, new EventDelegate.Callback(Callback.Invoke));
        }
    }

    public void SetButtonText(int Idx, string text)
    {
        // Empty text keeps the label's current caption.
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        if (m_ButtonLabel != null && Idx < m_ButtonLabel.Length)
        {
            m_ButtonLabel[Idx].text = text;
        }
    }

    public void SetCloseButtonCallback(Action callback)
    {
        EventDelegate.Set(m_close.onClick, new EventDelegate.Callback(callback.Invoke));
    }
}
