/*
 * Builds the diver list screen and switches it between plain browsing and sell mode. `Start`
 * consumes a one-shot sell-mode flag from `Menu`, sorts the inventory into `_cellIndexList`, shows
 * or hides the sell panel, then fills the shared diver scroll view. Every mode switch clears the
 * current sell selection. After a sale, `MenuDiverSellController` calls `RebaseCellList` to
 * re-derive the cells from refreshed data.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuNewDiversList : MonoBehaviour
{
	[Header("Prefab"), SerializeField]
	private GameObject _prefabPopupCsItem;

	[Header("Header"), SerializeField]
	private ButtonObject _backButton;

	[SerializeField]
	private List<GameObject> _tabs;

	[SerializeField]
	private GameObject _toSellBtn;

	[Header("About bottom - sell"), SerializeField]
	private MenuDiverSellController _sellController;

	private bool _isSellMode;

	/// <summary>
	/// Cell indexes of the current sorted view. `updateDiverInventory` fills them, and the sort
	/// callback replaces them.
	/// </summary>
	private List<int> _cellIndexList = new List<int>();

	private const float _animationSpeed = 0.2f;

	private void Start()
	{
		this.InitBackButton();
		this.CheckDiverStartPage();
		this.ShowItemResources();
		this.SortList();
		this.InitSellController();
		this.InitDiverListScrollView(true);
	}

	private void InitBackButton()
	{
		if (this._backButton != null)
		{
			this._backButton.callBack = delegate(int _, int __)
			{
				Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.PARTY_SELECT, false, 20, null);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			};
			this._backButton.enableBack();
		}
	}

	/// <summary>
	/// The flag is cleared once read, so sell mode applies only to the entry that requested it.
	/// </summary>
	private void CheckDiverStartPage()
	{
		if (Menu.Instance.bDiversViewSellMode)
		{
			this._isSellMode = true;
			Menu.Instance.bDiversViewSellMode = false;
		}
	}

	private void ShowItemResources()
	{
		Menu.MenuSubRoot.showItemResources(-290f, ItemResources.ViewType.Default);
	}

	private void SortList()
	{
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.ALL;
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverCategoryFilter();
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(this._cellIndexList);
	}

	/// <summary>
	/// Only sell mode passes a select callback, so tapping a diver toggles it for sale; in browse
	/// mode taps select nothing. `reset` is forwarded to the scroll view.
	/// </summary>
	private void InitDiverListScrollView(bool reset)
	{
		Menu.MenuSubRoot.DiverScrollView.Show(true);
		if (this._isSellMode)
		{
			Menu.MenuSubRoot.DiverScrollView.InitDiverListWithIndexList(Constant.MENU_DIVER_SCROLL.DIVER_LIST_SELL, new PresetDiverData.callbackSelect(this.CallBackDiverSelect), new PresetDiverData.callbackProfile(this.CallBackDiverProfile), new MenuDiverSort.callbackSort(this.SortCallBack));
			// Renumbers the selected cells and updates the totals before the grid is refreshed.
			this._sellController.UpdateSellItemList();
			Menu.MenuSubRoot.DiverScrollView.UpdateScrollViewWithDiverList(reset);
		}
		else
		{
			Menu.MenuSubRoot.DiverScrollView.InitDiverListWithIndexList(Constant.MENU_DIVER_SCROLL.DIVER_LIST_BASE, null, new PresetDiverData.callbackProfile(this.CallBackDiverProfile), new MenuDiverSort.callbackSort(this.SortCallBack));
			Menu.MenuSubRoot.DiverScrollView.UpdateScrollViewWithDiverList(reset);
		}
	}

	/// <summary>
	/// Hiding is done by tweening the Y scale to 0 over 0.2 seconds; the sell panel and the "to
	/// sell" button always take opposite states.
	/// </summary>
	private void InitSellController()
	{
		this._sellController.ResetSellList();
		if (this._isSellMode)
		{
			TweenScale.Begin(this._toSellBtn, _animationSpeed, new Vector3(1f, 0f, 1f));
			TweenScale.Begin(this._sellController.gameObject, _animationSpeed, Vector3.one);
		}
		else
		{
			TweenScale.Begin(this._toSellBtn, _animationSpeed, Vector3.one);
			TweenScale.Begin(this._sellController.gameObject, _animationSpeed, new Vector3(1f, 0f, 1f));
		}
	}

	public void CallBackDiverSelect(int iid)
	{
		this._sellController.SetSellItem(iid);
	}

	public void CallBackDiverProfile(int iid)
	{
		this._sellController.CheckSellItemLock(iid);
	}

	/// <summary>
	/// Stores the newly sorted list and rebuilds the view with its scroll reset.
	/// </summary>
	public void SortCallBack(int idx, int param, List<int> list)
	{
		this._cellIndexList = list;
		Menu.MenuSubRoot.DiverScrollView.UpdateSortText();
		this.InitDiverListScrollView(true);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.MenuSubRoot.ClosePopup();
	}

	public void OnButtonToListMode()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		this._isSellMode = false;
		this.InitDiverListScrollView(false);
		this.InitSellController();
	}

	public void OnButtonToSellMode()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		this._isSellMode = true;
		this.InitDiverListScrollView(false);
		this.InitSellController();
	}

	/// <summary>
	/// Re-derives the inventory for the stored cell indexes after the server lists changed. The
	/// scroll position is kept.
	/// </summary>
	public void RebaseCellList()
	{
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(this._cellIndexList);
		this.InitDiverListScrollView(false);
	}
}
