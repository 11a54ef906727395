using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A vertical list that keeps only as many rows as the view shows: rows are made from cellPrefab,
/// laid out cellHeight apart from the top, and given the data of the row they stand at. Scrolling the
/// UIReuseScrollView above moves m_topIndex, the first row in view.
/// </summary>
public class UIReuseGrid : MonoBehaviour
{
	[SerializeField] private GameObject cellPrefab = null;
	[SerializeField] private float cellHeight = 100f;
	[SerializeField] private int viewCellCount = 8;

	public int m_topIndex = 0;

	private List<IReuseCellData> m_cellData = new List<IReuseCellData>();
	private List<UIReuseScrollViewCell> m_cells = new List<UIReuseScrollViewCell>();
	private UIPanel m_panel = null;

	public int MaxCellData
	{
		get { return m_cellData.Count; }
	}

	public void InitData(List<IReuseCellData> list)
	{
		m_cellData = list != null ? new List<IReuseCellData>(list) : new List<IReuseCellData>();
		m_topIndex = 0;
	}

	public void AddItem(IReuseCellData data, bool update)
	{
		m_cellData.Add(data);
		if (update)
		{
			UpdateAllCellData();
		}
	}

	public void ClearItem(bool update)
	{
		m_cellData.Clear();
		m_topIndex = 0;
		if (update)
		{
			UpdateAllCellData();
		}
	}

	public void RemoveCellAll()
	{
		foreach (UIReuseScrollViewCell cell in m_cells)
		{
			if (cell != null)
			{
				Destroy(cell.gameObject);
			}
		}
		m_cells.Clear();
	}

	/// <summary>
	/// Makes the row at index the first in view.
	/// </summary>
	public void SetPostion(int index)
	{
		m_topIndex = Mathf.Clamp(index, 0, Mathf.Max(0, m_cellData.Count - 1));
		UIPanel panel = Panel();
		if (panel != null)
		{
			panel.clipOffset = new Vector2(panel.clipOffset.x, -m_topIndex * cellHeight);
		}
		UpdateAllCellData();
	}

	/// <summary>
	/// Hands every row in view the data of the place it stands at; rows past the data are hidden.
	/// </summary>
	public void UpdateAllCellData()
	{
		int count = Mathf.Min(viewCellCount, m_cellData.Count);
		while (m_cells.Count < count && cellPrefab != null)
		{
			GameObject obj = NGUITools.AddChild(gameObject, cellPrefab);
			m_cells.Add(obj.GetComponent<UIReuseScrollViewCell>());
		}
		for (int i = 0; i < m_cells.Count; i++)
		{
			UIReuseScrollViewCell cell = m_cells[i];
			if (cell == null)
			{
				continue;
			}
			int index = m_topIndex + i;
			bool show = index < m_cellData.Count;
			cell.gameObject.SetActive(show);
			if (show)
			{
				cell.transform.localPosition = new Vector3(0f, -index * cellHeight, 0f);
				cell.UpdateData(m_cellData[index]);
			}
		}
	}

	private UIPanel Panel()
	{
		if (m_panel == null)
		{
			for (Transform t = transform; t != null && m_panel == null; t = t.parent)
			{
				m_panel = t.GetComponent<UIPanel>();
			}
		}
		return m_panel;
	}

	void LateUpdate()
	{
		UIPanel panel = Panel();
		if (panel == null || cellHeight <= 0f || m_cellData.Count == 0)
		{
			return;
		}
		int top = Mathf.Clamp((int)(-panel.clipOffset.y / cellHeight), 0, m_cellData.Count - 1);
		if (top != m_topIndex)
		{
			m_topIndex = top;
			UpdateAllCellData();
		}
	}
}
