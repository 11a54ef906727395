/*
 * Sell panel of the custom-skill list, collecting the items to sell. SetSellItem toggles an item
 * id in _sellItemList up to MAX_SELL_COUNT. UpdateSellItemList then renumbers the chosen cells and
 * sums their sell_gold and sell_point. OnButtonOK opens a two-button confirm popup with those
 * totals. Confirming sends DIVER_SELL; on success the list is reset, the custom-skill list is
 * requested again, and its success makes the owning MenuNewCSItemList rebuild its cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuCSItemSellController : MonoBehaviour
{
	/// <summary>
	/// Cap on items chosen for one sale; it is also the denominator shown in the count label.
	/// </summary>
	private const int MAX_SELL_COUNT = 50;

	[SerializeField]
	private GameObject _prefabSubExchange;

	[SerializeField]
	private MenuNewCSItemList _root;

	[SerializeField]
	private UILabel _lblCount;

	[SerializeField]
	private UILabel _lblMoney;

	[SerializeField]
	private UILabel _lblPoint;

	[SerializeField]
	private GameObject _btnOkMat;

	[SerializeField]
	private GameObject _btnResetMat;

	[SerializeField]
	private GameObject _btnToList;

	private int _totalGold;

	private int _totalPoint;

	/// <summary>
	/// Diver inventory ids checked by CheckSellItemLock; a locked diver found here is taken out and
	/// its number cleared.
	/// </summary>
	private List<int> _sellDiverList = new List<int>();

	/// <summary>
	/// Custom-skill item ids chosen for sale, in tap order; each cell's sellId is its position plus
	/// one.
	/// </summary>
	private List<int> _sellItemList = new List<int>();

	public void CheckSellItemLock(int iid)
	{
		if (0 < _sellDiverList.Count && _sellDiverList.Contains(iid))
		{
			PresetDiverData presetDiverData = Menu.MenuSubRoot.DiverScrollView.GetItemWithInventoryID(iid);
			if (presetDiverData.isLock)
			{
				presetDiverData.sellId = 0;
				_sellDiverList.Remove(iid);
			}
		}
		UpdateSellItemList();
	}

	public void SetSellItem(int iid)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
		// A second tap on a chosen item deselects it. A new item is added only while fewer than 50
		// are chosen, so a 51st pick does nothing.
		if (0 < _sellItemList.Count && _sellItemList.Contains(iid))
		{
			PresetCSItemData presetCSItemData = Menu.MenuSubRoot.DiverScrollView.GetItemWithItemID(iid);
			if (presetCSItemData != null)
			{
				presetCSItemData.sellId = 0;
			}
			_sellItemList.Remove(iid);
		}
		else if (MAX_SELL_COUNT > _sellItemList.Count)
		{
			_sellItemList.Add(iid);
		}
		UpdateSellItemList();
	}

	public void UpdateSellItemList()
	{
		// Totals are rebuilt from the list on each call; an id whose cell is not found adds
		// nothing but still keeps its place and count.
		_totalGold = 0;
		_totalPoint = 0;
		for (int i = 0; i < _sellItemList.Count; i++)
		{
			PresetCSItemData presetCSItemData = Menu.MenuSubRoot.DiverScrollView.GetItemWithItemID(_sellItemList[i]);
			if (presetCSItemData != null)
			{
				presetCSItemData.sellId = i + 1;
				_totalGold += presetCSItemData.sell_gold;
				_totalPoint += presetCSItemData.sell_point;
			}
		}
		UpdateButton(0 < _sellItemList.Count);
		UpdateCount(_sellItemList.Count);
		Menu.MenuSubRoot.DiverScrollView.UpdateScrollViewWithCSItemList();
		UpdateMoney();
		UpdatePoint();
	}

	private void UpdateCount(int cnt)
	{
		_lblCount.text = $"{cnt}/{MAX_SELL_COUNT}";
	}

	private void UpdateButton(bool flag)
	{
		// With a selection, the OK and reset buttons show and the back-to-list button hides; with
		// none, the reverse.
		_btnOkMat.SetActive(flag);
		_btnResetMat.SetActive(flag);
		_btnToList.SetActive(!flag);
	}

	private void UpdateMoney()
	{
		_lblMoney.text = _totalGold.ToString("n0");
	}

	private void UpdatePoint()
	{
		_lblPoint.text = _totalPoint.ToString("n0");
	}

	public void ResetSellList()
	{
		// The cancel sound plays only when there was something to clear.
		if (!_sellItemList.IsNullOrEmpty())
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		}
		for (int i = 0; i < _sellItemList.Count; i++)
		{
			PresetCSItemData presetCSItemData = Menu.MenuSubRoot.DiverScrollView.GetItemWithItemID(_sellItemList[i]);
			if (presetCSItemData != null)
			{
				presetCSItemData.sellId = 0;
			}
		}
		_sellItemList.Clear();
		UpdateSellItemList();
	}

	public void OnButtonOK()
	{
		// An empty selection opens no popup.
		if (_sellItemList.Count == 0)
		{
			return;
		}
		ShowSelloutPopup();
	}

	private void ShowSelloutPopup()
	{
		// Touch stays blocked until the player answers; both MakeSell and the No button lift the
		// block.
		Menu.MenuSubRoot.BlockTouch = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.MenuSubRoot.OpenPopup(5, null, false);
		// The popup is found by its instantiated object name in the scene, and its buttons by
		// child paths under pos.
		GameObject popup = GameObject.Find("common_popup_2btn(Clone)").gameObject;
		ButtonObject buttonObject = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if (buttonObject != null)
		{
			buttonObject.callBack = delegate
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				MakeSell();
			};
		}
		ButtonObject buttonObject2 = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if (buttonObject2 != null)
		{
			buttonObject2.enableBack();
			buttonObject2.callBack = delegate
			{
				Menu.MenuSubRoot.BlockTouch = false;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				Menu.MenuSubRoot.ClosePopup();
			};
		}
		popup.LabelText("pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell"));
		// A PopupSubExchange is added under the popup's pos node to show the coin and point
		// totals.
		PopupSubExchange component = NGUITools.AddChild(popup.transform.Find("pos").gameObject, _prefabSubExchange).GetComponent<PopupSubExchange>();
		component.setText(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_sell_info"));
		component.setCoin(_totalGold);
		component.setPoint(_totalPoint);
	}

	private void MakeSell()
	{
		Menu.MenuSubRoot.BlockTouch = false;
		Menu.MenuSubRoot.DiverScrollView.MakeTempIndex(_sellItemList, false);
		_sellDiverList.Clear();
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_SELL, _sellDiverList, _sellItemList);
		SCAPI_Base requestClassInstance = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.DIVER_SELL];
		requestClassInstance.OnSuccess = delegate
		{
			ResetSellList();
			Menu.MenuSubRoot.ClosePopup();
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CUSTOM_SKILL_LIST);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("get_coin", true);
		};
		// The list refresh is requested from inside the sale's success handler, and the handler
		// set here rebuilds the cells once that refresh succeeds.
		SCAPI_Base requestClassInstance2 = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.CUSTOM_SKILL_LIST];
		requestClassInstance2.OnSuccess = delegate
		{
			_root.RebaseCellList();
		};
	}
}
