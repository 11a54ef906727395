// Stands in for NGUI.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the content of a scroll view: lines its children up itemSize apart along the way the view
/// scrolls.
/// </summary>
public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;

	/// <summary>
	/// Keeps the children's order along the scroll (left to right, or top to bottom) and spaces
	/// them evenly from the first one's place.
	/// </summary>
	public void SortBasedOnScrollMovement()
	{
		UIScrollView sv = null;
		for (Transform p = transform; p != null && sv == null; p = p.parent) sv = p.GetComponent<UIScrollView>();
		bool horizontal = sv == null || sv.movement != UIScrollView.Movement.Vertical;

		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i) children.Add(transform.GetChild(i));
		if (horizontal) children.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else children.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));

		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			t.localPosition = horizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
		}
	}
}
