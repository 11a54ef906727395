using UnityEngine;

/// <summary>
/// Reference holder for a full-size event screen; fields are assigned in the inspector.
/// </summary>
public class FullSizeEventParts : MonoBehaviour
{
    public UILabel m_titleLabel;

    public Transform m_opening;
    public Transform m_tapBone;

    public UIWidget m_openingLogoWidget;
    public UIWidget m_openingBackgroundWidget;
}
