/*
 * Holds one row of the gacha probability list: a title, a reusable-cell index, a header flag, and
 * diver entries that MakeDiverList converts from DIVER_DATA, replacing any earlier entries.
 */
using System;
using System.Collections.Generic;

public class GachaProbabilityItemData : IReuseCellData
{
	private int m_Index;

	private bool m_Header;

	public string title;

	public List<SaveData.DiverInfo> diverList = new List<SaveData.DiverInfo>();

	public int Index
	{
		get
		{
			return this.m_Index;
		}
		set
		{
			this.m_Index = value;
		}
	}

	public bool Header
	{
		get
		{
			return this.m_Header;
		}
		set
		{
			this.m_Header = value;
		}
	}

	public GachaProbabilityItemData()
	{
		this.diverList = new List<SaveData.DiverInfo>();
	}

	public void MakeDiverList(List<DIVER_DATA> list)
	{
		this.diverList.Clear();
		foreach (DIVER_DATA current in list)
		{
			SaveData.DiverInfo item = SCAPI_GachaProbabilityList.GetDiverInfoWithDiverData(current);
			this.diverList.Add(item);
		}
	}
}
