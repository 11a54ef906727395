using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The diver sort popup ("popup_diver_sort"): its buttons choose the sort (OnSort) or the element
/// filter (OnFilter) of MenuDiverInventory and report through callBackSortBack(kind, value, divers),
/// divers being the list the new setting gives. Sort and SortDivers order diver indices.
/// </summary>
public class MenuDiverSort : MonoBehaviour
{
	public delegate void callbackSort(int kind, int value, List<int> list);

	public enum SORT_KIND
	{
		CLOSE = 0,
		SORT,
		FILTER,
	}

	public callbackSort callBackSortBack = null;

	/// <summary>
	/// The sort's name as the list's sort button shows it.
	/// </summary>
	public static string SortName(SORT_TYPE type)
	{
		return SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_" + type.ToString().ToLower());
	}

	/// <summary>
	/// Orders diver indices by the sort type: ascending when order is true, else descending;
	/// divers alike keep the order they were got in.
	/// </summary>
	public static void Sort(List<int> list, SORT_TYPE type, bool order)
	{
		var sets = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets;
		System.Func<int, int> key = index =>
		{
			DiversData.DiverData dd;
			if (!sets.TryGetValue(SaveData.DiverIndexToDiverID(index), out dd))
			{
				return 0;
			}
			switch (type)
			{
			case SORT_TYPE.RARITY:		return dd.rarity;
			case SORT_TYPE.ATTRIBUTE:	return dd.attribution;
			case SORT_TYPE.TYPE:		return dd.type;
			case SORT_TYPE.RACE:		return dd.category_id;
			default:					return index;
			}
		};
		List<int> sorted = order ? list.OrderBy(key).ThenBy(i => i).ToList() : list.OrderByDescending(key).ThenBy(i => i).ToList();
		list.Clear();
		list.AddRange(sorted);
	}

	/// <summary>
	/// Fills list with the player's divers sorted by type (a SORT_TYPE), with the inventory's
	/// category and filters when filter is true.
	/// </summary>
	public static void SortDivers(int type, List<int> list, bool filter)
	{
		MenuDiverInventory inventory = SingletonMonoBehaviour<MenuDiverInventory>.Instance;
		if (filter)
		{
			SORT_TYPE current = inventory.SortType;
			inventory.SortType = (SORT_TYPE)type;
			inventory.updateDiverInventory(list);
			inventory.SortType = current;
			return;
		}
		inventory.setDefaultDiverList(list);
		Sort(list, (SORT_TYPE)type, inventory.bSortOrder);
	}

	/// <summary>
	/// A sort button: type is a SORT_TYPE; a second tap on the current sort turns the order round.
	/// </summary>
	public void OnSort(int type)
	{
		MenuDiverInventory inventory = SingletonMonoBehaviour<MenuDiverInventory>.Instance;
		if (inventory.SortType == (SORT_TYPE)type)
		{
			inventory.bSortOrder = !inventory.bSortOrder;
		}
		inventory.SortType = (SORT_TYPE)type;
		Report(SORT_KIND.SORT, type);
	}

	/// <summary>
	/// An element filter button: element numbers joined by ',', "" for all.
	/// </summary>
	public void OnFilter(string elements)
	{
		MenuDiverInventory inventory = SingletonMonoBehaviour<MenuDiverInventory>.Instance;
		inventory.SetElementSortFilter(elements);
		Report(SORT_KIND.FILTER, 0);
	}

	public void OnClose()
	{
		if (callBackSortBack != null)
		{
			callBackSortBack((int)SORT_KIND.CLOSE, 0, null);
		}
	}

	private void Report(SORT_KIND kind, int value)
	{
		List<int> list = new List<int>();
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(list);
		if (callBackSortBack != null)
		{
			callBackSortBack((int)kind, value, list);
		}
	}
}
