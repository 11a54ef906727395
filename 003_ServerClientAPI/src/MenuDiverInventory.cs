using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The diver list's sort and filter settings, and the list of the player's divers (indices into
/// SaveData.Data.diverList) that they give. SortCategory picks the kinds of diver a screen lists;
/// ElementSortFilter the elements ("" for all, else element numbers joined by ','); each category
/// keeps its own element filter.
/// </summary>
public class MenuDiverInventory : SingletonMonoBehaviour<MenuDiverInventory>
{
	public SORT_TYPE SortType = SORT_TYPE.GETORDER;
	public SORT_CATEGORY SortCategory = SORT_CATEGORY.ALL;
	public bool bSortOrder = false;
	public string ElementSortFilter = string.Empty;
	public string ElementLeaderFilter = string.Empty;
	/// <summary>
	/// The only rarity listed; -1 for all.
	/// </summary>
	public int RarityFilter = -1;

	private Dictionary<SORT_CATEGORY, string> categoryFilter = new Dictionary<SORT_CATEGORY, string>();

	public void InitValues()
	{
		SortType = SORT_TYPE.GETORDER;
		SortCategory = SORT_CATEGORY.ALL;
		bSortOrder = false;
		ElementSortFilter = string.Empty;
		ElementLeaderFilter = string.Empty;
		RarityFilter = -1;
		categoryFilter.Clear();
	}

	/// <summary>
	/// Puts back the element filter last used in the current category.
	/// </summary>
	public void restoreDiverCategoryFilter()
	{
		string filter;
		ElementSortFilter = categoryFilter.TryGetValue(SortCategory, out filter) ? filter : string.Empty;
	}

	public void restoreDiverRarityFilter()
	{
		RarityFilter = -1;
	}

	/// <summary>
	/// Keeps the element filter for the current category.
	/// </summary>
	public void SetElementSortFilter(string filter)
	{
		ElementSortFilter = filter ?? string.Empty;
		categoryFilter[SortCategory] = ElementSortFilter;
	}

	/// <summary>
	/// Every diver the player has, in the order they were got.
	/// </summary>
	public void setDefaultDiverList(List<int> list)
	{
		list.Clear();
		for (int i = 1; i < SaveData.Data.diverList.Count; i++)
		{
			list.Add(i);
		}
	}

	/// <summary>
	/// The divers of the current category and filters, sorted.
	/// </summary>
	public void updateDiverInventory(List<int> list)
	{
		setDefaultDiverList(list);
		int bits = CategoryBits(SortCategory);
		List<int> elements = Elements(ElementSortFilter);
		list.RemoveAll(index =>
		{
			int diverID = SaveData.DiverIndexToDiverID(index);
			if (bits != 0 && !MenuUtil.isDiverCategory(diverID, bits))
			{
				return true;
			}
			DiversData.DiverData dd;
			if (!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.TryGetValue(diverID, out dd))
			{
				return true;
			}
			if (elements.Count > 0 && !elements.Contains(dd.attribution))
			{
				return true;
			}
			return RarityFilter >= 0 && dd.rarity != RarityFilter;
		});
		MenuDiverSort.Sort(list, SortType, bSortOrder);
	}

	/// <summary>
	/// The divers that raise parameters (the parameter-up materials), sorted.
	/// </summary>
	public void updateDiverInventoryParameter(List<int> list)
	{
		setDefaultDiverList(list);
		list.RemoveAll(index => !MenuUtil.isParamCategory(SaveData.DiverIndexToDiverID(index)));
		MenuDiverSort.Sort(list, SortType, bSortOrder);
	}

	/// <summary>
	/// The kinds of diver (MenuUtil.isDiverCategory bits) each category lists; 0 for all.
	/// </summary>
	private static int CategoryBits(SORT_CATEGORY category)
	{
		switch (category)
		{
		case SORT_CATEGORY.DIVER:		return 1;
		case SORT_CATEGORY.RAINFORCE:	return 1 | 2;
		case SORT_CATEGORY.EVOLVE:		return 1 | 16;
		case SORT_CATEGORY.SKILL:		return 1 | 4;
		case SORT_CATEGORY.PARAM:		return 64;
		default:						return 0;
		}
	}

	private static List<int> Elements(string filter)
	{
		List<int> elements = new List<int>();
		foreach (string s in (filter ?? string.Empty).Split(','))
		{
			int e;
			if (int.TryParse(s, out e))
			{
				elements.Add(e);
			}
		}
		return elements;
	}
}
