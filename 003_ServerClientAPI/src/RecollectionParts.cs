/*
 * Holds the labels and button of one replay row and tints it. SetActive picks the active or
 * inactive colors for the frame sprite, the frame UIButton's default color and the background. It
 * enables the UIButton only when active, so inactive rows keep their tint and do not react.
 */
using UnityEngine;

public class RecollectionParts : MonoBehaviour {
	public ButtonObject m_button;

	public UILabel m_title;

	public UILabel m_description;

	[SerializeField]
	private UISprite m_frameSprite;

	[SerializeField]
	private UIButton m_frameUIButton;

	[SerializeField]
	private UISprite m_bg;

	[SerializeField]
	private Color m_activeFrameColor;

	[SerializeField]
	private Color m_inactiveFrameColor;

	[SerializeField]
	private Color m_activeBGColor;

	[SerializeField]
	private Color m_inactiveBGColor;

	public void SetActive(bool active) {
		if (active) {
			if(m_frameSprite != null){
				m_frameSprite.color = m_activeFrameColor;
				// The default color is set too, so the button's own tinting restores this color
				// rather than an older one.
				m_frameUIButton.defaultColor = m_activeFrameColor;
				m_frameUIButton.enabled = true;
			}
			if (m_bg != null) {
				m_bg.color = m_activeBGColor;
			}
		}
		else {
			if(m_frameSprite != null){
				m_frameSprite.color = m_inactiveFrameColor;
				m_frameUIButton.defaultColor = m_inactiveFrameColor;
				m_frameUIButton.enabled = false;
			}
			if (m_bg != null) {
				m_bg.color = m_inactiveBGColor;
			}
		}
	}
}
