// Stands in for NGUI.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the content of a scroll view: lines its children up itemSize apart along the way the view
/// scrolls, and as the panel's view moves, switches off the children more than itemSize outside it
/// and on again those it comes near.
/// </summary>
public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;
	public bool cullContent = true;

	UIPanel mPanel;

	// The panel whose view moves over this content: the scroll view's, its parent's.
	void Start()
	{
		mPanel = transform.parent != null ? transform.parent.GetComponent<UIPanel>() : null;
		if (mPanel == null) return;
		mPanel.onClipMove = OnMove;
		WrapContent();
	}

	void OnMove(UIPanel panel) { WrapContent(); }

	/// <summary>
	/// Shows each child that lies within itemSize of the panel's view along the way it scrolls,
	/// and hides the others.
	/// </summary>
	public void WrapContent()
	{
		if (!cullContent || mPanel == null) return;
		UIScrollView sv = mPanel.GetComponentInParent<UIScrollView>();
		bool horizontal = sv == null || sv.movement != UIScrollView.Movement.Vertical;
		Vector4 clip = mPanel.finalClipRegion;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			Vector3 pos = mPanel.transform.InverseTransformPoint(t.position);
			float distance = horizontal ? pos.x - clip.x : pos.y - clip.y;
			float half = (horizontal ? clip.z : clip.w) * 0.5f;
			t.gameObject.SetActive(Mathf.Abs(distance) < half + itemSize);
		}
	}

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
