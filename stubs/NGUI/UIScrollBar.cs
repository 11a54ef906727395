// Stands in for NGUI.
using UnityEngine;

/// <summary>
/// The bar beside a scroll view: its value (0 to 1) is how far the view is scrolled, and its
/// bar size the share of the content in view.
/// </summary>
public class UIScrollBar : UISlider
{
	public UIWidget backgroundWidget;

	[SerializeField] float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
