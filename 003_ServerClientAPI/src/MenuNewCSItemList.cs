/*
 * Custom-skill list screen that switches between a browse mode and a sell mode. Init waits for a
 * CUSTOM_SKILL_LIST request to finish before building anything. It then reads a one-shot sell-mode
 * flag from Menu, sorts the list, and sets up the sell panel and the scroll view. Each mode change
 * rebuilds the scroll view with the matching mode and callbacks, and animates the sell panel and
 * the to-sell button in or out. MenuCSItemSellController calls RebaseCellList after a sale.
 */
using UnityEngine;

public class MenuNewCSItemList : MonoBehaviour
{
	private const float _animationSpeed = 0.2f;

	[Header("Prefab")]
	[SerializeField]
	private GameObject _prefabPopupCsItem;

	[Header("Header")]
	[SerializeField]
	private ButtonObject _backButton;
	[SerializeField]
	private GameObject _toSellBtn;

	[Header("About bottom - sell")]
	[SerializeField]
	private MenuCSItemSellController _sellController;

	private bool _isSellMode;

	private System.Collections.Generic.List<int> _cellIndexList = new System.Collections.Generic.List<int>();

	private void Start()
	{
		StartCoroutine(Init());
	}

	private System.Collections.IEnumerator Init()
	{
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CUSTOM_SKILL_LIST);
		// Waits until the server client is no longer busy, so the sort and the cells below use the
		// data the request returned.
		yield return new WaitWhile(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy);
		InitBackButton();
		CheckStartPage();
		ShowItemResources();
		SCAPI_CustomSkillList.UpdateListWithSort();
		InitSellController();
		InitCSItemListScrollView(true);
	}

	private void InitBackButton()
	{
		if (_backButton != null)
		{
			_backButton.callBack = delegate
			{
				Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.PARTY_SELECT);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			};
			_backButton.enableBack();
		}
	}

	private void ShowItemResources()
	{
		Menu.MenuSubRoot.showItemResources(-290f, ItemResources.ViewType.CustomSkill);
	}

	private void CheckStartPage()
	{
		// The menu flag is cleared once read, so a later visit opens in browse mode unless the
		// flag is set again.
		if (Menu.Instance.bCustomSkillViewSellMode)
		{
			_isSellMode = true;
			Menu.Instance.bCustomSkillViewSellMode = false;
		}
	}

	private void InitSellController()
	{
		_sellController.ResetSellList();
		if (_isSellMode)
		{
			// Scaling Y to 0 collapses a widget over 0.2 s: sell mode hides the to-sell button and
			// shows the panel, and browse mode does the reverse.
			TweenScale.Begin(_toSellBtn, _animationSpeed, new Vector3(1f, 0f, 1f));
			TweenScale.Begin(_sellController.gameObject, _animationSpeed, Vector3.one);
		}
		else
		{
			TweenScale.Begin(_toSellBtn, _animationSpeed, Vector3.one);
			TweenScale.Begin(_sellController.gameObject, _animationSpeed, new Vector3(1f, 0f, 1f));
		}
	}

	private void InitCSItemListScrollView(bool reset)
	{
		Menu.MenuSubRoot.DiverScrollView.Show();
		if (_isSellMode)
		{
			// Only sell mode passes a select callback, so taps in browse mode never add items to
			// the sale; the panel's labels are refreshed before the list redraws.
			Menu.MenuSubRoot.DiverScrollView.InitCSItemList(Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_LIST_SELL, CallBackCSItemSelect, CallBackCSItemProfile, SortCallBack);
			_sellController.UpdateSellItemList();
			Menu.MenuSubRoot.DiverScrollView.UpdateScrollViewWithCSItemList(reset);
		}
		else
		{
			Menu.MenuSubRoot.DiverScrollView.InitCSItemList(Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_LIST_BASE, null, CallBackCSItemProfile, SortCallBack);
			Menu.MenuSubRoot.DiverScrollView.UpdateScrollViewWithCSItemList(reset);
		}
	}

	public void CallBackCSItemSelect(int iid)
	{
		_sellController.SetSellItem(iid);
		Menu.MenuSubRoot.DiverScrollView.UpdateScrollViewWithCSItemList();
	}

	public void CallBackCSItemProfile(int iid)
	{
		GameObject popup = NGUITools.AddChild(base.gameObject, _prefabPopupCsItem);
		popup.SetLayer(_prefabPopupCsItem.layer);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		CustomSkillProfileWindow component = popup.GetComponent<CustomSkillProfileWindow>();
		PresetCSItemData itemWithItemID = Menu.MenuSubRoot.DiverScrollView.GetItemWithItemID(iid);
		// The profile window is set up from the cell's id and did, and when it calls back, the
		// list is rebuilt with reset off.
		component.SetPopup(itemWithItemID.id, itemWithItemID.did);
		component.callBack = delegate
		{
			InitCSItemListScrollView(false);
		};
	}

	public void SortCallBack()
	{
		// A changed sort order re-sorts the shared list and rebuilds the cells with reset on.
		SCAPI_CustomSkillList.UpdateListWithSort();
		InitCSItemListScrollView(true);
	}

	public void OnButtonToListMode()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		_isSellMode = false;
		InitCSItemListScrollView(false);
		InitSellController();
	}

	public void OnButtonToSellMode()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		_isSellMode = true;
		InitCSItemListScrollView(false);
		InitSellController();
	}

	public void RebaseCellList()
	{
		InitCSItemListScrollView(false);
	}
}
