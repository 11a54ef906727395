// Stands in for NGUI.
using UnityEngine;

/// <summary>
/// The bar beside a scroll view: its value (0 to 1) is how far the view is scrolled, and its
/// bar size the share of the content in view.
/// </summary>
public class UIScrollBar : UISlider
{
	[SerializeField] UIWidget mBG;

	/// <summary>
	/// The bar's background; unset, the "Background" child's widget, as the bar's prefab holds it.
	/// </summary>
	public UIWidget backgroundWidget
	{
		get
		{
			if (mBG == null && transform.Find("Background") != null)
				mBG = transform.Find("Background").GetComponent<UIWidget>();
			return mBG;
		}
		set { mBG = value; }
	}

	[SerializeField] float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
