// Stands in for NGUI.
using UnityEngine;

/// <summary>
/// Holds the widgets below it: their shared alpha, draw order, and the clip rectangle that a
/// scroll view moves over them. A panel without a clip size shows the whole screen of its root.
/// </summary>
public class UIPanel : MonoBehaviour
{
	public delegate void OnClippingMoved(UIPanel panel);

	/// <summary>
	/// Called each time the clip offset changes, as a scroll view moves the panel's view.
	/// </summary>
	public OnClippingMoved onClipMove;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] int mSortingOrder = 0;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int sortingOrder
	{
		get { return mSortingOrder; }
		set { mSortingOrder = value; }
	}

	/// <summary>
	/// Centre (x, y) and size (z, w) of the clip rectangle, before the clip offset.
	/// </summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (Mathf.Abs(mClipOffset.x - value.x) <= 0.001f && Mathf.Abs(mClipOffset.y - value.y) <= 0.001f) return;
			mClipOffset = value;
			if (onClipMove != null) onClipMove(this);
		}
	}

	/// <summary>
	/// The clip rectangle in the panel's space: centre (x, y) and size (z, w).
	/// </summary>
	public Vector4 finalClipRegion
	{
		get
		{
			Vector2 size = GetViewSize();
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
		}
	}

	public UIRoot root
	{
		get
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				UIRoot r = t.GetComponent<UIRoot>();
				if (r != null) return r;
			}
			return null;
		}
	}

	public Vector2 GetViewSize()
	{
		if (mClipRange.z != 0f || mClipRange.w != 0f) return new Vector2(mClipRange.z, mClipRange.w);
		UIRoot r = root;
		if (r != null) return new Vector2(r.manualWidth, r.manualHeight);
		return new Vector2(Screen.width, Screen.height);
	}

	/// <summary>
	/// Bottom left, top left, top right and bottom right corners of the clip rectangle in the
	/// world.
	/// </summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector4 cr = finalClipRegion;
			float x0 = cr.x - cr.z * 0.5f, y0 = cr.y - cr.w * 0.5f;
			float x1 = x0 + cr.z, y1 = y0 + cr.w;
			return new Vector3[]
			{
				transform.TransformPoint(new Vector3(x0, y0, 0f)),
				transform.TransformPoint(new Vector3(x0, y1, 0f)),
				transform.TransformPoint(new Vector3(x1, y1, 0f)),
				transform.TransformPoint(new Vector3(x1, y0, 0f)),
			};
		}
	}

	/// <summary>
	/// How far content with these edges (in the panel's space) must move to lie inside the clip
	/// rectangle; content larger than the rectangle lines up with its top left.
	/// </summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		float cx0 = cr.x - cr.z * 0.5f, cx1 = cr.x + cr.z * 0.5f;
		float cy0 = cr.y - cr.w * 0.5f, cy1 = cr.y + cr.w * 0.5f;
		Vector3 offset = Vector3.zero;
		if (max.x - min.x > cx1 - cx0)
		{
			if (min.x > cx0) offset.x = cx0 - min.x;
			else if (max.x < cx1) offset.x = cx1 - max.x;
		}
		else
		{
			if (min.x < cx0) offset.x = cx0 - min.x;
			else if (max.x > cx1) offset.x = cx1 - max.x;
		}
		if (max.y - min.y > cy1 - cy0)
		{
			if (max.y < cy1) offset.y = cy1 - max.y;
			else if (min.y > cy0) offset.y = cy0 - min.y;
		}
		else
		{
			if (max.y > cy1) offset.y = cy1 - max.y;
			else if (min.y < cy0) offset.y = cy0 - min.y;
		}
		return offset;
	}

	/// <summary>
	/// Moves the target so that its widgets lie inside the clip rectangle.
	/// </summary>
	public bool ConstrainTargetToBounds(Transform target, bool immediate)
	{
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, target, false);
		Vector3 offset = CalculateConstrainOffset(b.min, b.max);
		if (offset.sqrMagnitude == 0f) return false;
		// The offset is in the panel's space; the target moves in its parent's.
		Vector3 from = transform.TransformPoint(Vector3.zero);
		Vector3 to = transform.TransformPoint(offset);
		if (target.parent != null) target.localPosition += target.parent.InverseTransformPoint(to) - target.parent.InverseTransformPoint(from);
		else target.localPosition += to - from;
		return true;
	}

	/// <summary>
	/// Redraws the panel's widgets: nothing is drawn here.
	/// </summary>
	public void Refresh() { }

	public void SetDirty() { }
}
