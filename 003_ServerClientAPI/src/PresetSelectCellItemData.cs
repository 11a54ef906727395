/*
 * Holds the data for a reusable scroll cell in the preset selection: its index, whether it is a
 * header, the page, a title, and the diver and CS item lists. A serializable group stores the
 * prefab parts that a cell uses to show it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CellItemData : IReuseCellData
{
    private int m_Index;
    private bool m_Header;

    //CS情報
    public Constant.MENU_DIVER_SCROLL curPage;

    //ダイバー情報
    public String title;
    public List<PresetDiverData> diverDataList = new List<PresetDiverData>();
    public List<PresetCSItemData> csItemDataList = new List<PresetCSItemData>();

    /// <summary>
    /// The lists are already created by the field initializers, so the constructor replaces them
    /// with new empty lists.
    /// </summary>
    public CellItemData()
    {
        diverDataList = new List<PresetDiverData>();
        csItemDataList = new List<PresetCSItemData>();
    }

    public int Index { get { return m_Index; } set { m_Index = value; } }
    public bool Header { get { return m_Header; } set { m_Header = value; } }
}

[Serializable]
public class CellItemPrefabData
{
    public GameObject HeaderObject;
    public UILabel HeaderTitle;
    public GameObject ItemObject;
    /// <summary>
    /// Holds the item views shown in one cell.
    /// </summary>
    public PresetDiver[] ItemsList;
}
