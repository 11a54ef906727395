using System;
using UnityEngine;

/// <summary>
/// Put on the grid or table of a horizontal scroll view: every interval seconds it centres the next
/// child (through the UICenterOnChild beside it), and after a wrap copy of the first child it jumps
/// back to the start, so the items go round. CheckClosest finds the child nearest the view's centre
/// each frame.
/// </summary>
public class UIAutoScrollOnChild : MonoBehaviour
{
	[SerializeField] protected float interval = 5f;

	protected UIScrollView m_ScrollView = null;
	protected Transform m_CenteredObject = null;
	protected Transform m_NextCenterObject = null;
	protected int currentIndex = 0;

	private bool bWrap = false;
	private float timer = 0f;

	void Awake()
	{
		for (Transform t = transform.parent; t != null && m_ScrollView == null; t = t.parent)
		{
			m_ScrollView = t.GetComponent<UIScrollView>();
		}
	}

	/// <summary>
	/// Adds a copy of the first child at the end, so that scrolling on from the last child shows
	/// the first again; onCopy(original, copy) fills the copy.
	/// </summary>
	public void SetupWrapContent(Action<Transform, Transform> onCopy)
	{
		if (bWrap || transform.childCount < 2)
		{
			return;
		}
		Transform first = transform.GetChild(0);
		GameObject copy = NGUITools.AddChild(gameObject, first.gameObject);
		bWrap = true;
		if (onCopy != null)
		{
			onCopy(first, copy.transform);
		}
		UITable table = GetComponent<UITable>();
		if (table != null)
		{
			table.Reposition();
		}
		UIGrid grid = GetComponent<UIGrid>();
		if (grid != null)
		{
			grid.Reposition();
		}
	}

	public void CenterOn(Transform target)
	{
		if (target == null)
		{
			return;
		}
		UICenterOnChild center = GetComponent<UICenterOnChild>();
		if (center != null)
		{
			center.CenterOn(target);
		}
		timer = 0f;
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i) == target)
			{
				currentIndex = i;
			}
		}
		m_CenteredObject = target;
		m_NextCenterObject = transform.GetChild(Mathf.Min(currentIndex + 1, transform.childCount - 1));
	}

	/// <summary>
	/// Finds the child nearest the centre of the view.
	/// </summary>
	protected virtual void CheckClosest()
	{
		Vector3[] corners = m_ScrollView.panel.worldCorners;
		float center = (corners[2].x + corners[0].x) * 0.5f;
		float min = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			float d = Mathf.Abs(transform.GetChild(i).position.x - center);
			if (d < min)
			{
				min = d;
				currentIndex = i;
			}
		}
		m_CenteredObject = transform.GetChild(currentIndex);
		m_NextCenterObject = transform.GetChild(Mathf.Min(currentIndex + 1, transform.childCount - 1));
	}

	void Update()
	{
		if (m_ScrollView == null || transform.childCount == 0)
		{
			return;
		}
		CheckClosest();
		if (m_ScrollView.isDragging)
		{
			timer = 0f;
			return;
		}
		timer += Time.deltaTime;
		if (timer < interval || transform.childCount < 2)
		{
			return;
		}
		// 最後(先頭のコピー)まで来たら先頭へ戻ってから次へ
		if (bWrap && currentIndex >= transform.childCount - 1)
		{
			CenterOn(transform.GetChild(0));
			return;
		}
		CenterOn(transform.GetChild((currentIndex + 1) % transform.childCount));
	}
}
