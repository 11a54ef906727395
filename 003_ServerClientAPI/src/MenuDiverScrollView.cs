/*
 * Turns diver and custom-skill inventory data into rows for a reusable NGUI grid, with five items
 * per row and optional header rows, and sizes the clipped panel for each menu page. An Init method
 * first fills cellDiverList or cellCSItemList with PresetDiverData or PresetCSItemData models and
 * stores the callbacks. It then calls customInitWithType, which resets the grid and layout only
 * when the page changes. The matching UpdateScrollView method then clears the grid and rebuilds
 * its rows. The sort, bonus, price and temp-index helpers all read the same cell lists and
 * currentPage, so they give correct results only after an Init call for the page.
 */
using System.Linq;
using System.Collections.Generic;
using ServerClientAPI.ResponseData;
using UnityEngine;

/// <summary>
/// - Custom Scroll for All DiverList
/// </summary>
public class MenuDiverScrollView : MonoBehaviour
{
	#region UI fields
	/// <summary>
	/// Container that setPanelHeight moves to a per-page vertical offset, in step with the panel
	/// clip height.
	/// </summary>
	[SerializeField] private Transform pos;
	[SerializeField] private UIPanel panel;
	[SerializeField] private UIReuseGrid grid;
	[SerializeField] private UIReuseScrollView scrollView;
	[SerializeField] private UIScrollBar scrollBar;
	[SerializeField] private CustomScrollBar customScrollBar;
	[SerializeField] private GameObject txtNoDiver;
	[SerializeField] private GameObject txtNoCustomSkill;
	[SerializeField] private GameObject scrollBtn;
	[SerializeField] private GameObject sortBtn;
	[SerializeField] private UILabel	sortText;
	#endregion
	/// <summary>
	/// Page the grid layout was last built for. customInitWithType compares against it to skip
	/// resets, and it picks the sort override, the remove cell and the sort popup.
	/// </summary>
	private Constant.MENU_DIVER_SCROLL currentPage;
	private List<PresetDiverData> 	cellDiverList = new List<PresetDiverData>();
	private List<PresetCSItemData> 	cellCSItemList = new List<PresetCSItemData>();
	/// <summary>
	/// Model Index values recorded by MakeTempIndex, which getTempPosition uses to pull the top row
	/// back after those items leave the list.
	/// </summary>
	private List<int>				tmpSellIndexList = new List<int>();
	/// <summary>
	/// Callbacks kept from the last Init call so remove cells, MakeDefaultCellList and the sort
	/// reload can reuse them.
	/// </summary>
	public PresetDiverData.callbackSelect 		CallbackDiverSelect;
	public PresetDiverData.callbackProfile 		CallbackDiverProfile;
	public PresetCSItemData.callbackSelect		CallbackCSItemSelect;
	public PresetCSItemData.callbackProfile		CallbackCSItemProfile;
	public MenuDiverSort.callbackSort 			callBackSort;
	public CustomSkillPopupSort.callbackClose	callBackSortCustomSkill;

	#region PROPERTY
	private int teamIndex;
	/// <summary>
	/// Treated as an inventory id by CheckRemoveButton, CheckItemBonus and CheckItemPriceOver. A
	/// value above zero enables the remove cell on team member and element leader pages.
	/// </summary>
	private int currentItem;
	private int currentIndex;
	public Constant.MENU_DIVER_SCROLL CurrentPage
	{
		get { return currentPage; }
		set { currentPage = value; }
	}
	public int TeamIndex
	{
		get {return teamIndex;}
		set {teamIndex = value;}
	}
	public int CurrentItem
	{
		get { return currentItem; }
		set { currentItem = value; }
	}
	public int CurrentIndex
	{
		get { return currentIndex; }
		set { currentIndex = value; }
	}
	#endregion
	
	#region REINFORCE
	public void InitDiverListWithDiverInfo(List<SaveData.DiverInfo> list, Constant.MENU_DIVER_SCROLL type = Constant.MENU_DIVER_SCROLL.DEFAULT, PresetDiverData.callbackSelect callback = null, PresetDiverData.callbackProfile callbackprofile = null, MenuDiverSort.callbackSort callbacksort = null)
	{
		txtNoCustomSkill.SetActive(false);
		// Clearing first means a later early return leaves no models from an earlier call.
		if ( 0 < cellDiverList.Count )
		{
			cellDiverList.Clear();
		}
		// When IsNullOrEmpty holds, the method shows the empty label and returns before the sort
		// button, side scroller and page layout are touched.
		if ( list.IsNullOrEmpty() )
		{
			txtNoDiver.SetActive(true);
			return;
		}
		txtNoDiver.SetActive(false);
		for ( int i = 0; i < list.Count; i ++ )
		{
			PresetDiverData model = new PresetDiverData(list[i]);
			// Index is the position in the source list and is set before the inventoryId filter,
			// so the kept models can have gaps, for example 0, 2, 3.
			model.Index = i;
			if ( callback != null )
			{
				model.Callback = callback;
				// The stored select callback is replaced only when a new one is given, so earlier
				// callbacks survive calls that pass null.
				CallbackDiverSelect = callback;
			}
			// The profile callback is always wrapped by CallBackProfile, even when null is passed,
			// so a profile tap still closes popups and rebuilds the list.
			model.CallbackProfile = CallBackProfile(callbackprofile);
			CallbackDiverProfile = CallBackProfile(callbackprofile);
			
			// Models whose inventoryId is zero or less are left out of the grid but still count
			// toward Index.
			if ( 0 < model.inventoryId )
			{
				cellDiverList.Add(model);
			}
		}
		callBackSort = CallBackSort(callbacksort);
		sortBtn.SetActive(true);
		UpdateSortText();
		// The side scroller is built from the full incoming list, not from the filtered
		// cellDiverList.
		updateDiverProfileScroller(list);
		customInitWithType(type);
	}
	#endregion
	
	#region BASE
	/// <summary>
	/// Initializes the diver list with most basic information.
	/// - Called in init
	/// - Called ReSort
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="callbackprofile">Callbackprofile.</param>
	/// <param name="callbacksort">Callbacksort.</param>
	public void InitDiverListWithIndexList(Constant.MENU_DIVER_SCROLL type = Constant.MENU_DIVER_SCROLL.DEFAULT, PresetDiverData.callbackSelect callback = null, PresetDiverData.callbackProfile callbackprofile = null, MenuDiverSort.callbackSort callbacksort = null)
	{
		txtNoCustomSkill.SetActive(false);

		// Filled by the MenuDiverInventory update methods, which pass the index list in and fill
		// it.
		List<int> list = new List<int>();
		if ( type == Constant.MENU_DIVER_SCROLL.PARAMETER_MATERIAL_SELECT )
		{
			MenuDiverInventory.Instance.updateDiverInventoryParameter(list);
		}
		else if ( type == Constant.MENU_DIVER_SCROLL.ELEMENT_LEADER_SELECT )
		{
			// The element-leader filter is swapped into ElementSortFilter only for this one update
			// and then put back, so the normal diver list keeps its own filter.
			var curSort = MenuDiverInventory.Instance.ElementSortFilter;
			MenuDiverInventory.Instance.ElementSortFilter = MenuDiverInventory.Instance.ElementLeaderFilter;
			MenuDiverInventory.Instance.updateDiverInventory(list);
			MenuDiverInventory.Instance.ElementSortFilter = curSort;
		}
		else
		{
			MenuDiverInventory.Instance.updateDiverInventory(list);
		}
		if ( 0 < cellDiverList.Count )
		{
			cellDiverList.Clear();
		}

		// Unlike the DiverInfo version, an empty list does not return early: the sort button, sort
		// text and page layout are still set up.
		if ( list.IsNullOrEmpty() )
		{
			txtNoDiver.SetActive(true);
		}
		else
		{
			txtNoDiver.SetActive(false);
		}
		for ( int i = 0; i < list.Count; i ++ )
		{
			PresetDiverData model = new PresetDiverData(list[i]);
			model.Index = i;
			if ( callback != null )
			{
				model.Callback = callback;
				CallbackDiverSelect = callback;
			}
			model.CallbackProfile = CallBackProfile(callbackprofile);
			CallbackDiverProfile = CallBackProfile(callbackprofile);
			
			if ( 0 < model.inventoryId )
			{
				cellDiverList.Add(model);
			}
		}
		callBackSort = CallBackSort(callbacksort);
		sortBtn.SetActive(true);
		UpdateSortText();
		updateDiverProfileScroller(list);
		customInitWithType(type);
	}
	#endregion

	#region CUSTOMSKILL
	/// <summary>
	/// Initializes the CS item list.
	/// </summary>
	public void InitCSItemList(Constant.MENU_DIVER_SCROLL type = Constant.MENU_DIVER_SCROLL.DEFAULT, PresetCSItemData.callbackSelect callback = null, PresetCSItemData.callbackProfile callbackprofile = null, CustomSkillPopupSort.callbackClose callbacksort = null)
	{
		txtNoDiver.SetActive(false);

		// Reads the shared custom-skill inventory from the last API response rather than from a
		// parameter.
		List<CustomSkillInventory> list = SCAPI_CustomSkillList.Data.CUSTOM_SKILL_INVENTORY;

		if ( 0 < cellCSItemList.Count )
		{
			cellCSItemList.Clear();
		}
		
		if ( list.IsNullOrEmpty() )
		{
			txtNoCustomSkill.SetActive(true);
			// With no custom skills, the sort button is hidden and nothing else, including the
			// page layout, is updated.
			HideSortButton();
			return;
		}
		txtNoCustomSkill.SetActive(false);
		for ( int i = 0; i < list.Count; i ++ )
		{
			PresetCSItemData model = new PresetCSItemData(SCAPI_CustomSkillList.Data.CUSTOM_SKILL_INVENTORY[i]);
			model.Index = i;
			if ( callback != null )
			{
				model.Callback = callback;
				CallbackCSItemSelect = callback;
			}
			// The custom-skill profile callback is stored as given, without the CallBackProfile
			// wrapper used for divers.
			model.CallbackProfile = callbackprofile;
			CallbackCSItemProfile = callbackprofile;
			if ( 0 < model.id )
			{
				cellCSItemList.Add(model);
			}
		}
		callBackSortCustomSkill = callbacksort;
		UpdateSortTextCustomSkill();
		customInitWithType(type);
	}
	#endregion

	/// <summary>
	/// Custom initialize Grid, Size of ScrollPanel by each type page
	/// </summary>
	/// <param name="type">Type.</param>
	private void customInitWithType(Constant.MENU_DIVER_SCROLL type)
	{
		// Returning on an unchanged page keeps the current grid cells and panel size, so reloading
		// a list on the same page relies on UpdateScrollView clearing the items itself.
		if ( currentPage == type )
			return;

		currentPage = type;

		// size, place by page
		switch ( type )
		{
		case Constant.MENU_DIVER_SCROLL.TEAM_LEADER_SELECT:
		case Constant.MENU_DIVER_SCROLL.TEAM_MEMBER_SELECT: 
		case Constant.MENU_DIVER_SCROLL.ELEMENT_LEADER_SELECT:
		case Constant.MENU_DIVER_SCROLL.REINFORCE_BASE_SELECT: 
		case Constant.MENU_DIVER_SCROLL.PARAMETER_BASE_SELECT:
		case Constant.MENU_DIVER_SCROLL.EVOLVE_BASE_SELECT:
			// Selection pages get a 630 clip height with the container at -20. Material and list
			// pages get 570 with offsets of 25 or 20. DEFAULT only resets the grid.
			setPanelHeight(630f, -20);
			resetGrid();
			break;
			
		case Constant.MENU_DIVER_SCROLL.REINFORCE_MATERIAL_SELECT:
		case Constant.MENU_DIVER_SCROLL.PARAMETER_MATERIAL_SELECT:
			setPanelHeight(570f, 25);
			resetGrid();
			break;
			
		case Constant.MENU_DIVER_SCROLL.DIVER_LIST_BASE:
		case Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_LIST_BASE:
		case Constant.MENU_DIVER_SCROLL.DIVER_LIST_SELL:
		case Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_LIST_SELL:
		case Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_OPEN_SLOT:
			setPanelHeight(570f, 20);
			resetGrid();
			break;
		case Constant.MENU_DIVER_SCROLL.DEFAULT:
			resetGrid();
			break;
		}
	}
	/// <summary>
	/// Update grid all CellData.
	/// </summary>
	public void UpdateScrollViewGrid()
	{
		grid.UpdateAllCellData();
	}
	/// <summary>
	/// Updates the scroll view with diver list.
	/// </summary>
	/// <param name="reposition">If set to <c>true</c> reposition.</param>
	public void UpdateScrollViewWithDiverList(bool reposition = false)
	{
		// When the grid already holds cells, they are cleared and the grid is moved to y 300
		// before rows are added again.
		if ( 0 < grid.MaxCellData )
		{
			grid.ClearItem(false);
			Vector3 postion = grid.transform.localPosition;
			grid.transform.localPosition = new Vector3(postion.x, 300f, postion.z);
		}
		MakeCellList();
		grid.UpdateAllCellData();
		// The scroll view snaps back only on request or when it is still at its origin, so a
		// scrolled list keeps its place across rebuilds.
		if ( reposition || scrollView.transform.localPosition.y == 0f )
		{
			scrollView.ResetPosition();
		}
	}
	#region MAKE LIST
	/// <summary>
	/// Appends rows to the grid without clearing it, so callers clear first, as
	/// UpdateScrollViewWithDiverList does.
	/// </summary>
	public void MakeCellList()
	{
		SORT_TYPE sorttype = MenuDiverInventory.Instance.SortType;
		// Some pages force a sort: element leader groups by attribute, parameter material by
		// rarity, and open slot uses GETORDER, which falls through to the plain list.
		if ( currentPage == Constant.MENU_DIVER_SCROLL.ELEMENT_LEADER_SELECT )
		{
			sorttype = SORT_TYPE.ATTRIBUTE;
		}
		else if ( currentPage == Constant.MENU_DIVER_SCROLL.PARAMETER_MATERIAL_SELECT )
		{
			sorttype = SORT_TYPE.RARITY;
		}
        else if ( currentPage == Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_OPEN_SLOT )
        {
            sorttype = SORT_TYPE.GETORDER;
        }

		
		switch (sorttype)
		{
		case SORT_TYPE.ATTRIBUTE:
			MakeAttributeCellList();
			break;
		case SORT_TYPE.RARITY:
			MakeRarityCellList();
			break;
		case SORT_TYPE.TYPE:
			MakeTypeCellList();
			break;
		case SORT_TYPE.RACE:
			MakeRaceCellList();
			break;
		default:
			MakeDefaultCellList();
			break;
		}
	}
	public void MakeAttributeCellList()
	{
		// Each attribute value pairs with the header text at the same position. Reversing both
		// lists together keeps the pairs while flipping the group order.
		List<int> attrlist = new List<int>(){ 1, 2, 3, 0, 4, -1 };
		List<string> titlelist = new List<string>(){ SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_header_attribute_red")
													, SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_header_attribute_blue")
													, SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_header_attribute_green")
													, SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_header_attribute_white")
													, SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_header_attribute_purple")
													, SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_filter_etc") };
		if ( MenuDiverInventory.Instance.bSortOrder )
		{
			attrlist.Reverse();
			titlelist.Reverse();
		}
		int index = 0;

		if ( CheckRemoveButton() )
		{
			MakeRemoveCell(index ++);
		}

		for ( int i = 0; i < attrlist.Count; i ++ )
		{

			// Only divers whose attrMain matches this value are taken; divers with values outside
			// attrlist get no row.
			List<PresetDiverData> tempList = cellDiverList.Where(x => x.attrMain == attrlist[i] ).ToList();
			if ( 0 < tempList.Count )
			{
				CellItemData data = new CellItemData();
				data.Header = true;
				data.Index = index++;
				data.title = titlelist[i];
				grid.AddItem(data, false);
			}
			// Rows are cut five at a time: 12 divers give rows of 5, 5 and 2. Except removes the
			// taken models from the rest, and the loop ends when none are left.
			while ( 0 < tempList.Count )
			{
				CellItemData data = new CellItemData();
				data.diverDataList = tempList.Take(5).ToList();
				if ( 0 < data.diverDataList.Count )
				{
					tempList = tempList.Except(data.diverDataList).ToList();
				}
				data.Header = false;
				data.curPage = currentPage;
				data.Index = index++;
				grid.AddItem(data, false);
			}
		}
	}
	public void MakeRarityCellList()
	{
		// The highest rarity in the full diver master data sets the loop bound, so every rarity
		// from 0 up to it is checked even if no owned diver has it.
		int maxrarity = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.Max( x => x.Value.rarity );
		int index = 0;
		if ( CheckRemoveButton() )
		{
			MakeRemoveCell(index ++);
		}
		for ( int i = 0; i <= maxrarity; i ++ )
		{
			// bSortOrder lists rarities in ascending order. Otherwise the loop counts down, so
			// with maxrarity 4 the order is 4, 3, 2, 1, 0.
			int cnt = MenuDiverInventory.Instance.bSortOrder ? i : maxrarity-i;
			List<PresetDiverData> tempList = cellDiverList.Where(x => x.rarity == cnt ).ToList();
			if ( 0 < tempList.Count )
			{
				CellItemData data = new CellItemData();
				data.Header = true;
				data.Index = index++;
				// The header shows one star per rarity step plus one: rarity 2 gives three stars.
				data.title = new string('★', cnt + 1);
				grid.AddItem(data, false);
			}
			while ( 0 < tempList.Count )
			{
				CellItemData data = new CellItemData();
				data.diverDataList = tempList.Take(5).ToList();
				if ( 0 < data.diverDataList.Count )
				{
					tempList = tempList.Except(data.diverDataList).ToList();
				}
				data.Header = false;
				data.curPage = currentPage;
				data.Index = index++;
				grid.AddItem(data, false);
			}
		}
	}
	public void MakeTypeCellList()
	{
		int index = 0;
		if ( CheckRemoveButton() )
		{
			MakeRemoveCell(index ++);
		}
		// GroupBy keeps groups in the order each type first appears in cellDiverList, and
		// bSortOrder is not applied here.
		IEnumerable<IGrouping<int, PresetDiverData>> groupingList = cellDiverList.GroupBy(x=>x.diverData.type);
		foreach ( var grouping in groupingList )
		{
			CellItemData data = new CellItemData();
			data.Header = true;
			data.Index = index++;
			data.title = SCAPI_GameDataDiverType.GetTypeName(grouping.Key);
			grid.AddItem(data, false);

			// Each non-empty group gets a header, then one row per chunk of up to five divers.
			IEnumerable<IEnumerable<PresetDiverData>> chunkList = grouping.Chunk(5);
			foreach( var chunk in chunkList )
			{
				CellItemData data2 = new CellItemData();
				data2.diverDataList = chunk.ToList();
				data2.Header = false;
				data2.curPage = currentPage;
				data2.Index = index++;
				grid.AddItem(data2, false);
			}
		}
	}
	public void MakeRaceCellList()
	{
		int index = 0;
		if ( CheckRemoveButton() )
		{
			MakeRemoveCell(index ++);
		}
		// Same layout as MakeTypeCellList, but groups by race_id and uses race names as headers.
		IEnumerable<IGrouping<int, PresetDiverData>> groupingList = cellDiverList.GroupBy(x=>x.diverData.race_id);
		foreach ( var grouping in groupingList )
		{
			CellItemData data = new CellItemData();
			data.Header = true;
			data.Index = index++;
			data.title = SCAPI_GameDataDiverRace.GetRaceName(grouping.Key);
			grid.AddItem(data, false);

			IEnumerable<IEnumerable<PresetDiverData>> chunkList = grouping.Chunk(5);
			foreach( var chunk in chunkList )
			{
				CellItemData data2 = new CellItemData();
				data2.diverDataList = chunk.ToList();
				data2.Header = false;
				data2.curPage = currentPage;
				data2.Index = index++;
				grid.AddItem(data2, false);
			}
		}
	}
	public void MakeDefaultCellList()
	{
		int index = 0;
		List<PresetDiverData> tempList = cellDiverList.ToList();
		// Here the remove entry is put in front of the first row, so it shares that row with up to
		// four divers instead of taking its own row.
		if ( CheckRemoveButton() )
		{
			PresetDiverData model = new PresetDiverData();
			model.Callback = CallbackDiverSelect;
			tempList.Insert(0, model);
		}
		// No header rows. With a remove entry and 9 divers, the rows hold 5 and 5 entries.
		while ( 0 < tempList.Count )
		{
			CellItemData data = new CellItemData();
			data.diverDataList = tempList.Take(5).ToList();
			if ( 0 < data.diverDataList.Count )
			{
				tempList = tempList.Except(data.diverDataList).ToList();
			}
			data.Header = false;
			data.curPage = currentPage;
			data.Index = index++;
			grid.AddItem(data, false);
		}
	}
	/// <summary>
	/// Adds a row with a single empty PresetDiverData bound to the stored select callback. Its
	/// Index is the caller's next row number.
	/// </summary>
	public void MakeRemoveCell(int index)
	{
		CellItemData data = new CellItemData();
		data.diverDataList = new List<PresetDiverData>();
		
		PresetDiverData model = new PresetDiverData();
		model.Callback = CallbackDiverSelect;
		data.diverDataList.Add(model);
		
		data.Header = false;
		data.curPage = currentPage;
		data.Index = index;
		grid.AddItem(data, false);
	}
	public bool CheckRemoveButton()
	{
		// Team member and element leader pages offer removal only when a current item is set.
		// Material pages always offer it.
		if ( currentPage == Constant.MENU_DIVER_SCROLL.TEAM_MEMBER_SELECT && 0 <currentItem )
		{
			return true;
		}
		if ( currentPage == Constant.MENU_DIVER_SCROLL.ELEMENT_LEADER_SELECT && 0 < currentItem ) 
		{
			return true;
		}
		if ( currentPage == Constant.MENU_DIVER_SCROLL.REINFORCE_MATERIAL_SELECT 
			|| currentPage == Constant.MENU_DIVER_SCROLL.PARAMETER_MATERIAL_SELECT )
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Updates the scroll view with cS item list.
	/// </summary>
	/// <param name="reposition">If set to <c>true</c> reposition.</param>
	public void UpdateScrollViewWithCSItemList(bool reposition = false)
	{
		// Builds header-less rows of five custom skills. Unlike the diver version, the grid is not
		// moved before the rebuild.
		if ( 0 < grid.MaxCellData )
		{
			grid.ClearItem(false);
		}

		int index = 0;

		var tempCellCSItemList = cellCSItemList.ToList();
		while ( 0 < tempCellCSItemList.Count )
		{
			CellItemData data = new CellItemData();
			data.csItemDataList = tempCellCSItemList.Take(5).ToList();
			if ( 0 < data.csItemDataList.Count )
			{
				tempCellCSItemList = tempCellCSItemList.Except(data.csItemDataList).ToList();
			}
			data.Header = false;
			data.curPage = currentPage;
			data.Index = index++;
			grid.AddItem(data, false);
		}

		grid.UpdateAllCellData();
		if ( reposition || scrollView.transform.localPosition.y == 0f )
		{
			scrollView.ResetPosition();
		}
	}
	#endregion
	
	#region SCROLLVIEW CONTROL
	/// <summary>
	/// Show does nothing unless one of these menu tasks is active in the sub-root menu.
	/// </summary>
	public bool CanShowDiverList()
	{
		if ( Menu.MenuSubRoot.IsMenuTask((int)Menu.WINDOW_TAB.REINFORCE_CHECK)
			|| Menu.MenuSubRoot.IsMenuTask((int)Menu.WINDOW_TAB.PARAMETER_INSPECT) 
			|| Menu.MenuSubRoot.IsMenuTask((int)Menu.GAME_MENU.DIVER_LIST_BASE) 
			|| Menu.MenuSubRoot.IsMenuTask((int)Menu.GAME_MENU.TEAMEDIT) 
			|| Menu.MenuSubRoot.IsMenuTask((int)Constant.SUB_MENU.POWERUP_BASE_SELECT)
			|| Menu.MenuSubRoot.IsMenuTask((int)Constant.SUB_MENU.EVOLVE_BASE_SELECT)
			|| Menu.MenuSubRoot.IsMenuTask((int)Menu.GAME_MENU.CUSTOM_SKILL)
			|| Menu.MenuSubRoot.IsMenuTask((int)Menu.GAME_MENU.DIVER_LIST_SELL)
			|| Menu.MenuSubRoot.IsMenuTask((int)Menu.GAME_MENU.CSLIST_BASE)
			|| Menu.MenuSubRoot.IsMenuTask((int)Menu.GAME_MENU.CSLIST_SELL) )
		{
			return true;
		}
		return false;
	}
	
	public void Show(bool animate = true)
	{
		if ( !CanShowDiverList() )
		{
			return;
		}
		gameObject.SetActive(true);
		// After Hide has squashed the x scale to zero, the tween grows it back to full size over
		// 0.2 seconds.
		if ( animate )
		{
			TweenScale.Begin(gameObject, 0.2f, Vector3.one);
		}
		else
		{
			gameObject.transform.localScale = Vector3.one;
		}
	}
	public void Hide()
	{
		gameObject.SetActive(false);
		// The Vector2 converts to a Vector3 with z 0, leaving the view flattened on x for the next
		// animated Show.
		transform.localScale = new Vector2(0,1);
	}
	private void setPanelHeight(float sheight, int fheight = 0)
	{
		pos.localPosition = new Vector3(0, fheight, 0);
		// Only the clip height changes. The clip centre and width are kept, and the scroll bar
		// gets the same height as an integer.
		panel.baseClipRegion = new Vector4(panel.baseClipRegion.x, panel.baseClipRegion.y, panel.baseClipRegion.z, sheight);
		customScrollBar.SetScrollBarHeight((int)sheight);
	}
	private void resetGrid()
	{
		// Removes every cell and resets the grid data, so the next MakeCellList starts from an
		// empty grid.
		grid.RemoveCellAll();
		grid.InitData(null);
	}
	#endregion
	
	#region BUTTON SORT
	public void UpdateSortText()
	{
		sortText.text = MenuDiverSort.SortName(MenuDiverInventory.Instance.SortType);
	}
	public void UpdateSortTextCustomSkill()
	{
		sortText.text = CustomSkillPopupSort.GetCustomSkillSortTypeText((Constant.Sort.CustomSkill)SaveData.Data.SortTypeCustomSkill);
	}
	/// <summary>
	/// NOT classified for DiverProfileScroller
	/// </summary>
	/// <param name="list">List.</param>
	private void updateDiverProfileScroller(List<int> list)
	{
		// The side scroller is found by scene path. When that object is absent, this step is
		// skipped.
		GameObject obj = GameObject.Find("menu_sub_root/scroll_side");
		if ( obj != null )
		{
			DiverProfileScroller scroller = obj.GetComponent<DiverProfileScroller>();
			scroller.CreateList(list, null);
		}
	}

	/// <summary>
	/// NOT classified for DiverProfileScroller
	/// </summary>
	/// <param name="list">List.</param>
	private void updateDiverProfileScroller(List<SaveData.DiverInfo> list)
	{
		GameObject obj = GameObject.Find("menu_sub_root/scroll_side");
		if ( obj != null )
		{
			DiverProfileScroller scroller = obj.GetComponent<DiverProfileScroller>();
			List<int> indexlist = new List<int>();
			// Inventory ids are turned into inventory indexes because the side scroller takes an
			// index list.
			list.ForEach(x =>{
				indexlist.Add(SaveData.DiverInventoryIDToIndex(x.InventoryDID));
			});
			scroller.CreateList(indexlist, null); 
		}
	}

	public void RebaseCellList()
	{
		// The grid is set to the adjusted top row. When that row is 0, the scroll view also snaps
		// back to its start.
		grid.SetPostion(getTempPosition());
		if ( getTempPosition() == 0 )
		{
			scrollView.ResetPosition();
		}
	}
	public void MakeTempIndex(List<int> list, bool isdiver)
	{
		// An empty id list leaves tmpSellIndexList as it was, so indexes from an earlier call stay
		// in effect.
		if ( list.Count == 0 )
		{
			return;
		}
		tmpSellIndexList.Clear();
		for(int i = 0; i < list.Count; i++)
		{
			int index = 0;
			if ( isdiver )
			{
				// Ids are looked up in the current cellDiverList, so ids no longer in it, and
				// models whose Index is 0, add nothing.
				PresetDiverData temp = cellDiverList.FirstOrDefault(x=>x.inventoryId == list[i]);
				if ( temp != null )
				{
					index = temp.Index;
				}
			}
			else
			{
				PresetCSItemData temp = cellCSItemList.FirstOrDefault(x=>x.id == list[i]);
				if ( temp != null )
				{
					index = temp.Index;
				}
			}
			
			if ( 0 < index )
			{
				tmpSellIndexList.Add(index);
			}
		}
	}
	private int getTempPosition()
	{
		int result = grid.m_topIndex;
		int cnt = 0;
		// With nothing recorded or the grid already at the top, the current top index is returned
		// unchanged.
		if ( tmpSellIndexList.Count == 0 || result == 0 )
		{
			return result;
		}

		for ( int i = 0; i < tmpSellIndexList.Count; i ++ )
		{
			if ( tmpSellIndexList[i] < result )
			{
				cnt ++;
			}
		}
		// Each recorded index above the top row moves it up by one: top 10 with recorded {3, 7,
		// 12} gives 8. The result is never below zero.
		return Mathf.Max(0, result - cnt);
	}
	
	public void OnButtonSort()
	{
		// Custom-skill list pages open their own sort popup, whose close action runs
		// callBackSortCustomSkill when it is set.
		if (currentPage == Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_LIST_BASE || currentPage == Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_LIST_SELL)
		{
			string popupKey = "cs_sort_popup";
			
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			PopupFactory.PopupSortCustomSkill(popupKey, SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_sort_popup_title"), SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_sort_popup_desc"), () =>
			                         {
				if (callBackSortCustomSkill != null)
				{
					callBackSortCustomSkill();
				}
			});
		}
		else
		{
			Menu.MenuSubRoot.OpenPopup((int)Menu.POPUP.SORT_DIVER, null, false);
			MenuDiverSort scrd;
			// The opened diver sort popup is found as a sibling clone under this view's parent so
			// the sort callback can be attached to it.
			scrd = gameObject.transform.Find("../popup_diver_sort(Clone)").gameObject.GetComponent<MenuDiverSort>();
			if ( null != scrd )
			{
				if ( callBackSort != null )
				{
					scrd.callBackSortBack = callBackSort;
				}
				else
				{
					CallBackSort(null);
				}
			}
			
		}
	}
    #endregion BUTTON

	#region SELECT CALLBACK
	/// <summary>
	/// Wraps a profile callback so that it shows the list without animation, closes the popup,
	/// plays a sound, runs the given callback with the diver value, and then rebuilds the grid.
	/// </summary>
	public PresetDiverData.callbackProfile CallBackProfile(PresetDiverData.callbackProfile callback)
	{
		return new PresetDiverData.callbackProfile((int x)=>{
			Menu.MenuSubRoot.DiverScrollView.Show(false);
			Menu.MenuSubRoot.ClosePopup();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			if ( callback != null )
			{
				callback(x);
			}
			UpdateScrollViewWithDiverList();
		});
	}
	public MenuDiverSort.callbackSort CallBackSort(MenuDiverSort.callbackSort callback)
	{
		// When a callback was given it handles the result. Otherwise a SORT result updates the
		// label, reloads the list for the current page with the stored callbacks and rebuilds it
		// scrolled to the start.
		return new MenuDiverSort.callbackSort ((int x, int y, List<int> list)=>{
			Menu.MenuSubRoot.ClosePopup();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			if ( callback != null )
			{
				callback(x, y, list);
			}
			else if ( x == (int)MenuDiverSort.SORT_KIND.SORT )
			{
				UpdateSortText();
				InitDiverListWithIndexList(currentPage, CallbackDiverSelect, CallbackDiverProfile, callBackSort);
				UpdateScrollViewWithDiverList(true);
			}
		});
	}
    #endregion SELECT

    #region SORT CALLBACK
    // Check For ItemBonus only with Inventory Index
    public void CheckItemBonus(List<int> inventoryList)
	{
		// Divers sharing the current item's diver id but with a different inventory id are bonus
		// candidates.
		int baseid = SaveData.DiverInventoryIdToDiverId(currentItem);
		// searching list for same diver index
		int bonusindex = inventoryList.FirstOrDefault(x=> SaveData.DiverInventoryIdToDiverId(x) == baseid && x != currentItem );
		
		// FirstOrDefault yields 0 when no id matches, so only a real match takes this branch.
		// Example: current 101 of diver 7 and list [55, 102], where 102 is diver 7, flags only
		// 102.
		if ( 0 < bonusindex )
		{
			// remove all Bonus
			cellDiverList.ForEach(x=>{
				x.isBonus = false;
			});
			// just set default item as isBonus which in list
			var targetItem = GetItemWithInventoryID(bonusindex);
			targetItem.isBonus = true;
		}
		else
		{
			cellDiverList.ForEach(x=>{
				// With no match in the given list, every other copy of the same diver in
				// cellDiverList is flagged.
				x.isBonus = (x.diverId == baseid && x.inventoryId != currentItem);
			});
		}
	}

	public void CheckItemPriceOver(int curprice)
	{
		// On these pages each diver's cost is estimated against the current base. isBlack is set
		// when curprice plus that cost exceeds the player's money: 300 plus 250 against 500 marks
		// it.
		if ( currentPage == Constant.MENU_DIVER_SCROLL.REINFORCE_MATERIAL_SELECT || currentPage == Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_OPEN_SLOT )
		{
			cellDiverList.ForEach(x=>{
				SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforce(SaveData.DiverInventoryIDToIndex(currentItem), SaveData.DiverInventoryIDToIndex(x.inventoryId));
				var price = SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.price;
				// item price + cur next item price - current user money
				x.isBlack = (curprice + price > SaveData.Data.Money);
			});
		}
		else
		{
			// Elsewhere the cost is the base diver's param_promote_coin, which depends only on
			// currentItem, so every entry gets the same result.
			cellDiverList.ForEach(x=>{
				// item price + cur next item price - current user money
				var maxprice = MenuUtil.GetDiverData(SaveData.DiverInventoryIDToIndex(currentItem)).param_promote_coin;
				x.isBlack = (curprice + maxprice > SaveData.Data.Money);
			});
		}
	}
	#endregion SORT
	
	#region FORCED Method
	public PresetDiverData GetItemWithInventoryID(int iid)
	{
		// Returns null for an empty list. Otherwise Find returns the first match, or null when no
		// model has that id.
		if ( cellDiverList.IsNullOrEmpty() )
		{
			return null;
		}
		return cellDiverList.Find(x => x.inventoryId == iid);
	}
	public PresetCSItemData GetItemWithItemID(int id)
	{
		if ( cellCSItemList.IsNullOrEmpty() )
		{
			return null;
		}
		return cellCSItemList.Find(x => x.id == id);
	}
	
	public void HideSortButton()
	{
		sortBtn.SetActive(false);
	}
	#endregion
}
