// Stands in for NGUI.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays its children out in a table by the size of their widgets: each column as wide as its
/// widest child and each row as tall as its tallest, with padding round every cell, rows going
/// down from the top left. With no column count all children share one row.
/// </summary>
public class UITable : MonoBehaviour
{
	public enum Direction
	{
		Down,
		Up,
	}

	public delegate void OnReposition();

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;

	/// <summary>
	/// Whether inactive children are left out of the layout.
	/// </summary>
	public bool hideInactive = true;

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
		List<Transform> children = GetChildList();
		int count = children.Count;
		int cols = columns > 0 ? columns : Mathf.Max(count, 1);
		int rows = (count + cols - 1) / cols;

		// Each child's widget box in the table's space, measured from the child's own position.
		Bounds[] boxes = new Bounds[count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < count; ++i)
		{
			Transform t = children[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, t, !hideInactive);
			Vector3 p0 = Vector3.Scale(b.min, t.localScale);
			Vector3 p1 = Vector3.Scale(b.max, t.localScale);
			b = new Bounds(p0, Vector3.zero);
			b.Encapsulate(p1);
			boxes[i] = b;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b.size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b.size.y);
		}

		for (int i = 0; i < count; ++i)
		{
			int c = i % cols;
			int r = i / cols;
			float left = padding.x * (2 * c + 1);
			for (int k = 0; k < c; ++k) left += colWidth[k];
			float edge = padding.y * (2 * r + 1);
			for (int k = 0; k < r; ++k) edge += rowHeight[k];

			Transform t = children[i];
			Vector3 pos = t.localPosition;
			pos.x = left - boxes[i].min.x;
			pos.y = direction == Direction.Down ? -edge - boxes[i].max.y : edge - boxes[i].min.y;
			t.localPosition = pos;
		}
		if (onReposition != null) onReposition();
	}
}
