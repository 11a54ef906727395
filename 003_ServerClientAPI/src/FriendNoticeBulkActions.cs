/*
 * Forwards the friend-notice bulk action buttons to a MenuFriendRoot found under the same parent
 * as m_transform. It also recolours the OK, reset and reject widgets to show whether they can be
 * used. Start has to run before any button handler, because every forwarding method goes through
 * m_friendRoot.
 */
using UnityEngine;

public class FriendNoticeBulkActions : MonoBehaviour
{
	[SerializeField] private Transform m_transform = null;
	[SerializeField] private TweenScale m_bulkActionButtonScale = null;
	[SerializeField] private TweenScale m_variousActionsButtonScale = null;
	[SerializeField] private UIWidget m_okWidget = null;
	[SerializeField] private UIWidget m_resetWidget = null;
	[SerializeField] private UIWidget m_allRejectWidget = null;

	private MenuFriendRoot m_friendRoot = null;

	[SerializeField] private UIScrollView m_scrollView = null;

	private void Start()
	{
		// Searches the parent of m_transform and all its children for the first MenuFriendRoot.
		// StateToBulkActions, Reset, AllRejects and BulkActionsOK all depend on this lookup.
		m_friendRoot = this.m_transform.parent.gameObject.GetComponentInChildren<MenuFriendRoot>();
	}

	public void StateToBulkActions()
	{
		// Both tweens are enabled and played together, and only then is the friend root switched
		// into bulk-action state.
		this.m_bulkActionButtonScale.enabled =  true;
		this.m_variousActionsButtonScale.enabled = true;

		this.m_bulkActionButtonScale.Play();
		this.m_variousActionsButtonScale.Play();

		this.m_friendRoot.StateToBulkActions();
	}

	public void Reset()
	{
		this.m_friendRoot.ResetCheck();
	}

	public void AllRejects()
	{
		this.m_friendRoot.AllRejects();
	}

	public void BulkActionsOK()
	{
		this.m_friendRoot.RequestToAssentsOrRejects();
	}

	private Color GetDisabledColor()
	{
		return new Color( ( 64.0f / 255.0f ), ( 64.0f / 255.0f ), ( 64.0f / 255.0f ) );
	}

	public void BulkActionsButtonEnabled(bool isEnabled)
	{
		if( isEnabled )
		{
			// The enabled colours are fixed RGB values out of 255: OK gets (23,199,126) and reset
			// gets (165,19,19).
			this.m_okWidget.color = new Color( ( 23.0f / 255.0f ), ( 199.0f / 255.0f ), ( 126.0f / 255.0f ) );
			this.m_resetWidget.color = new Color(( 165.0f / 255.0f ), ( 19.0f / 255.0f ), ( 19.0f / 255.0f ) );
		}
		else
		{
			// When disabled, both widgets get the dark gray (64,64,64) from GetDisabledColor,
			// which the all-reject widget also uses.
			var color = GetDisabledColor();
			this.m_okWidget.color = color;
			this.m_resetWidget.color = color;
		}
	}

	public void AllRejectButttonDisabled()
	{
		this.m_allRejectWidget.color = GetDisabledColor();
	}

	public void ScrollViewReset()
	{
		// Both the scroll view's local position and its panel clip offset go back to zero, so the
		// content and the clip region start from the same origin.
		this.m_scrollView.gameObject.transform.localPosition = new Vector3( 0f, 0f, 0f );
		this.m_scrollView.panel.clipOffset = new Vector2( 0, 0 );
	}
}
