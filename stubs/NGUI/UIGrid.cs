// Stands in for NGUI.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays its children out in cells of a fixed size, in child order: along a row (or a column)
/// from the top left, starting a new line after maxPerLine children when that is set.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine = 0;

	/// <summary>
	/// Whether inactive children are left out of the layout.
	/// </summary>
	public bool hideInactive = false;

	/// <summary>
	/// Lays the children out at the end of the frame.
	/// </summary>
	public bool repositionNow = false;

	public OnReposition onReposition;

	void Start() { Reposition(); }

	void LateUpdate()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}

	public void Reposition()
	{
		int x = 0;
		int y = 0;
		foreach (Transform t in GetChildList())
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (maxPerLine > 0 && ++x >= maxPerLine)
			{
				x = 0;
				++y;
			}
			else if (maxPerLine <= 0)
			{
				++x;
			}
		}
		if (onReposition != null) onReposition();
	}
}
