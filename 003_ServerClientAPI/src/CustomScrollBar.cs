/*
 * Keeps a button sprite lined up with a scroll bar's thumb: Start fills any unassigned references
 * from this object and its child paths, and Update repositions the button every frame from the
 * bar's value and size.
 */
using UnityEngine;

public class CustomScrollBar : MonoBehaviour
{
	[SerializeField]
	private UIScrollBar scrollBar;
	[SerializeField]
	public UISprite background;
	[SerializeField]
	public UISprite outline;
	[SerializeField]
	public UISprite foreground;
	[SerializeField]
	public GameObject Button;
	void Start()
	{
		if (null == scrollBar)
		{
			scrollBar = GetComponent<UIScrollBar>();
		}
		if (null == background)
		{
			background = transform.Find("Background").GetComponent<UISprite>();
		}
		if (null == outline)
		{
			outline = transform.Find("Background/outline").GetComponent<UISprite>();
		}
		if (null == foreground)
		{
			foreground = transform.Find("Foreground").GetComponent<UISprite>();
		}

		// Button
		if (null == Button)
		{
			Button = transform.Find("Background/btn").gameObject;
		}
	}
	void Update()
	{
		if (null != Button)
		{
			float backgroundHeight = scrollBar.backgroundWidget.height;
			// Thumb centre from the top: with height 200, barSize 0.25 and value 0.5, it is 100 -
			// 150*0.5 - 25 = 0.
			float buttonPosY = backgroundHeight * 0.5f - (backgroundHeight - backgroundHeight * scrollBar.barSize) * scrollBar.value - backgroundHeight * scrollBar.barSize * 0.5f;
			Button.transform.localPosition = new Vector3(0f, buttonPosY, 0f);
		}
	}

	public void SetScrollBarHeight(int height)
	{
		background.height = height;
		outline.height = height;
		foreground.height = height;
	}
}
