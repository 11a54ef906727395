/*
 * A buff pane that tints every listed widget with one colour.
 */
using UnityEngine;
using System.Collections.Generic;

public class GemColorPane : FieldBuffPanePartsBase
{
	[SerializeField]
	private List<UIWidget> colorChangeUIParts;

	public void ChangeUIColor(Color color)
	{
		foreach(UIWidget uiParts in colorChangeUIParts)
		{
			uiParts.color = color;
		}
	}

}
