using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches several toggles by one value. Each entry of toggleList is on when the value selects it:
/// booleanValue turns entry 1 on when true and entry 0 when false; indexValue only the entry of that
/// index; bitMaskValue every entry whose bit is set; countValue the first countValue entries. An
/// entry that is on tints its widget with the entry's colour.
/// </summary>
public class UICompositeToggle : MonoBehaviour
{
	[Serializable]
	public class ToggleItem
	{
		public UIToggle toggle;
		public Color color = Color.white;
	}

	public List<ToggleItem> toggleList = new List<ToggleItem>();

	private int value = 0;

	public bool booleanValue
	{
		get { return value != 0; }
		set { SetIndexValue(value ? 1 : 0); }
	}

	public int indexValue
	{
		get { return value; }
		set { SetIndexValue(value); }
	}

	public int bitMaskValue
	{
		get { return value; }
		set
		{
			this.value = value;
			for (int i = 0; i < toggleList.Count; i++)
			{
				Show(i, (value & (1 << i)) != 0);
			}
		}
	}

	public int countValue
	{
		get { return value; }
		set
		{
			this.value = value;
			for (int i = 0; i < toggleList.Count; i++)
			{
				Show(i, i < value);
			}
		}
	}

	public void SetIndexValue(int index)
	{
		value = index;
		for (int i = 0; i < toggleList.Count; i++)
		{
			Show(i, i == index);
		}
	}

	private void Show(int i, bool show)
	{
		ToggleItem item = toggleList[i];
		if (item == null || item.toggle == null)
		{
			return;
		}
		item.toggle.value = show;
		UIWidget widget = item.toggle.GetComponent<UIWidget>();
		if (show && widget != null)
		{
			widget.color = item.color;
		}
	}
}
