// Stands in for NGUI.
using UnityEngine;

/// <summary>
/// On an item in a scroll view: hands the touches the item gets (OnPress, OnDrag) to the scroll
/// view.
/// </summary>
public class UIDragScrollView : MonoBehaviour
{
	/// <summary>
	/// The scroll view to drag; the nearest one above the item when unset.
	/// </summary>
	public UIScrollView scrollView;

	UIScrollView Find()
	{
		if (scrollView != null) return scrollView;
		for (Transform t = transform; t != null; t = t.parent)
		{
			UIScrollView sv = t.GetComponent<UIScrollView>();
			if (sv != null) return sv;
		}
		return null;
	}

	void OnPress(bool pressed)
	{
		UIScrollView sv = Find();
		if (enabled && sv != null) sv.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		UIScrollView sv = Find();
		if (enabled && sv != null) sv.Drag(delta);
	}
}
