// Stands in for NGUI.
using UnityEngine;

/// <summary>
/// Scrolls the widgets under its panel: moving the panel's object moves the content, and the clip
/// offset moves the other way so the visible window stays put. Drag amounts run from 0 (content's
/// left / top edge in view) to 1 (right / bottom edge in view). Drags come from UIDragScrollView on
/// the content (Press, Drag).
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;

	/// <summary>
	/// Set by a UICenterOnChild on the content; it picks where the view settles after a drag.
	/// </summary>
	public UICenterOnChild centerOnChild;

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;

	bool mPressed;
	bool mDragging;
	bool mIgnoreCallbacks;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	public bool isDragging { get { return mPressed && mDragging; } }

	/// <summary>
	/// The box round the content's widgets, in the panel's space.
	/// </summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform, false); } }

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }

	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	public bool shouldMoveVertically
	{
		get { return canMoveVertically && panel != null && bounds.size.y > panel.finalClipRegion.w; }
	}

	void Start()
	{
		if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
		if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
		UpdateScrollbars(true);
	}

	void OnScrollBar()
	{
		if (mIgnoreCallbacks) return;
		float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
		float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
		SetDragAmount(x, y, false);
	}

	/// <summary>
	/// Brings the content's top left into view.
	/// </summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, true);
	}

	/// <summary>
	/// Scrolls to the given drag amounts on the axes the view moves along. Content smaller than
	/// the view lines up with its top left.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		Vector4 clip = p.finalClipRegion;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float left = b.min.x + hx;
		float right = Mathf.Max(b.max.x - hx, left);
		float top = b.max.y - hy;
		float bottom = Mathf.Min(b.min.y + hy, top);
		float cx = canMoveHorizontally ? Mathf.Lerp(left, right, x) : clip.x;
		float cy = canMoveVertically ? Mathf.Lerp(top, bottom, y) : clip.y;
		MoveRelative(new Vector3(clip.x - cx, clip.y - cy, 0f));
		if (updateScrollbars) UpdateScrollbars(false);
	}

	/// <summary>
	/// Scrolls to where the scroll bars say, after the content changed.
	/// </summary>
	public void UpdatePosition()
	{
		float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
		float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
		SetDragAmount(x, y, true);
	}

	/// <summary>
	/// Moves the content by the offset, in the panel's parent's space.
	/// </summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
	}

	/// <summary>
	/// Sets the scroll bars' values and sizes from where the content is.
	/// </summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		UIPanel p = panel;
		if (p == null || (horizontalScrollBar == null && verticalScrollBar == null)) return;
		Bounds b = bounds;
		Vector4 clip = p.finalClipRegion;
		mIgnoreCallbacks = true;
		if (horizontalScrollBar != null)
			SetBar(horizontalScrollBar, b.size.x, clip.z, (clip.x - clip.z * 0.5f) - b.min.x);
		if (verticalScrollBar != null)
			SetBar(verticalScrollBar, b.size.y, clip.w, b.max.y - (clip.y + clip.w * 0.5f));
		mIgnoreCallbacks = false;
	}

	static void SetBar(UIScrollBar bar, float contentSize, float viewSize, float scrolled)
	{
		if (contentSize <= viewSize || contentSize <= 0f)
		{
			bar.barSize = 1f;
			bar.value = 0f;
			return;
		}
		bar.barSize = viewSize / contentSize;
		bar.value = scrolled / (contentSize - viewSize);
	}

	/// <summary>
	/// Brings content dragged past its edges back into view: at once, or springing there.
	/// </summary>
	public bool RestrictWithinBounds(bool instant)
	{
		UIPanel p = panel;
		if (p == null) return false;
		Bounds b = bounds;
		Vector3 offset = p.CalculateConstrainOffset(b.min, b.max);
		if (!canMoveHorizontally) offset.x = 0f;
		if (!canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		if (offset.sqrMagnitude <= 0.1f) return false;
		if (instant)
		{
			MoveRelative(offset);
			UpdateScrollbars(false);
		}
		else
		{
			SpringPanel.Begin(gameObject, transform.localPosition + offset, 13f);
		}
		return true;
	}

	/// <summary>
	/// A touch on the content went down or up. Letting go after a drag ends the drag, then the
	/// view settles: on the centred child, or back within bounds.
	/// </summary>
	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		if (pressed)
		{
			mPressed = true;
			mDragging = false;
			SpringPanel sp = GetComponent<SpringPanel>();
			if (sp != null) sp.enabled = false;
			return;
		}
		bool wasDragging = mPressed && mDragging;
		mPressed = false;
		mDragging = false;
		if (centerOnChild != null) centerOnChild.Recenter();
		else RestrictWithinBounds(false);
		if (wasDragging && onDragFinished != null) onDragFinished();
	}

	/// <summary>
	/// The pressed touch moved by delta: the content follows on the axes the view moves along.
	/// </summary>
	public void Drag(Vector2 delta)
	{
		if (!mPressed || !enabled || !gameObject.activeInHierarchy) return;
		if (!mDragging)
		{
			mDragging = true;
			if (onDragStarted != null) onDragStarted();
		}
		Vector3 offset = new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f, 0f);
		MoveRelative(offset);
		UpdateScrollbars(false);
	}
}
