// Stands in for NGUI.
using UnityEngine;

/// <summary>
/// A widget showing text.
/// </summary>
public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
