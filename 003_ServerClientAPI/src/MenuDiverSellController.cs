/*
 * Runs the diver sell panel. The player toggles diver inventory IDs into `_sellDiverList` (at most
 * 50), and every change goes through `UpdateSellItemList`, which renumbers the selected cells and
 * recomputes the gold and point totals. Pressing OK opens a confirmation popup. If any selected
 * diver has rarity above 1, a second warning popup follows before `MakeSell` sends the sale. A
 * successful sale chains server requests (diver list, then party list) and ends by asking
 * `MenuNewDiversList` to rebuild its cells. `Menu.MenuSubRoot.BlockTouch` is set when the first
 * popup opens and cleared on cancel or when the sale is sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuDiverSellController : MonoBehaviour
{
	[SerializeField]
	private GameObject _prefabSubExchange;

	[SerializeField]
	private MenuNewDiversList _root;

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

	/// <summary>
	/// Inventory IDs picked for sale, kept in the order they were picked; that order becomes each
	/// cell's `sellId`.
	/// </summary>
	private List<int> _sellDiverList = new List<int>();

	/// <summary>
	/// Sent alongside the divers in the sell request, and it is always empty when sent.
	/// </summary>
	private List<int> _sellItemList = new List<int>();

	private int _totalGold;

	private int _totalPoint;

	private const int MAX_SELL_COUNT = 50;

	/// <summary>
	/// Runs after a diver's profile was viewed: if a selected diver is now locked, it is dropped
	/// from the sale. The list is refreshed either way.
	/// </summary>
	public void CheckSellItemLock(int iid)
	{
		if (0 < this._sellDiverList.Count && this._sellDiverList.Contains(iid))
		{
			PresetDiverData itemWithInventoryID = Menu.MenuSubRoot.DiverScrollView.GetItemWithInventoryID(iid);
			if (itemWithInventoryID.isLock)
			{
				itemWithInventoryID.sellId = 0;
				this._sellDiverList.Remove(iid);
			}
		}
		this.UpdateSellItemList();
	}

	/// <summary>
	/// Toggles a diver in or out of the sale. Once 50 are selected, further picks are ignored, but
	/// the list is still refreshed.
	/// </summary>
	public void SetSellItem(int iid)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
		if (0 < this._sellDiverList.Count && this._sellDiverList.Contains(iid))
		{
			PresetDiverData itemWithInventoryID = Menu.MenuSubRoot.DiverScrollView.GetItemWithInventoryID(iid);
			// The sale ID is cleared on the cell first, because `UpdateSellItemList` only touches
			// IDs still in the list and would leave a stale number on a removed cell.
			if (itemWithInventoryID != null)
			{
				itemWithInventoryID.sellId = 0;
			}
			this._sellDiverList.Remove(iid);
		}
		else if (MAX_SELL_COUNT > this._sellDiverList.Count)
		{
			this._sellDiverList.Add(iid);
		}
		this.UpdateSellItemList();
	}

	/// <summary>
	/// Rebuilds all derived state from `_sellDiverList` from scratch. Example: for the list [305,
	/// 112], 305 gets `sellId` 1 and 112 gets 2; after 305 is removed, 112 becomes 1. Gold and
	/// points are summed from the price tables for each diver's save index.
	/// </summary>
	public void UpdateSellItemList()
	{
		this._totalGold = 0;
		this._totalPoint = 0;
		for (int i = 0; i < this._sellDiverList.Count; i++)
		{
			PresetDiverData itemWithInventoryID = Menu.MenuSubRoot.DiverScrollView.GetItemWithInventoryID(this._sellDiverList[i]);
			if (itemWithInventoryID != null)
			{
				itemWithInventoryID.sellId = i + 1;
			}
			int index = SaveData.DiverInventoryIDToIndex(this._sellDiverList[i]);
			this._totalGold += SingletonMonoBehaviour<ServerClientDB>.Instance.GetPriceDiver(index);
			this._totalPoint += SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverPoint(index);
		}
		// With a selection, the OK and reset buttons show and the back-to-list button hides; with
		// none, the reverse.
		this.UpdateButton(0 < this._sellDiverList.Count);
		this.UpdateCount(this._sellDiverList.Count);
		Menu.MenuSubRoot.DiverScrollView.UpdateScrollViewGrid();
		this.UpdateMoney();
		this.UpdatePoint();
	}

	private void UpdateCount(int cnt)
	{
		// Shows picked versus maximum, e.g. "3/50".
		this._lblCount.text = string.Format("{0}/{1}", cnt, MAX_SELL_COUNT);
	}

	private void UpdateButton(bool flag)
	{
		this._btnOkMat.SetActive(flag);
		this._btnResetMat.SetActive(flag);
		this._btnToList.SetActive(!flag);
	}

	private void UpdateMoney()
	{
		this._lblMoney.text = this._totalGold.ToString("n0");
	}

	private void UpdatePoint()
	{
		this._lblPoint.text = this._totalPoint.ToString("n0");
	}

	/// <summary>
	/// The cancel sound plays only when there was something to clear. Cells are unnumbered before
	/// the list is cleared, since afterwards they could no longer be found through it.
	/// </summary>
	public void ResetSellList()
	{
		if (!this._sellDiverList.IsNullOrEmpty<int>())
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		}
		for (int i = 0; i < this._sellDiverList.Count; i++)
		{
			PresetDiverData itemWithInventoryID = Menu.MenuSubRoot.DiverScrollView.GetItemWithInventoryID(this._sellDiverList[i]);
			if (itemWithInventoryID != null)
			{
				itemWithInventoryID.sellId = 0;
			}
		}
		this._sellDiverList.Clear();
		this.UpdateSellItemList();
	}

	public void OnButtonOK()
	{
		if (this._sellDiverList.Count == 0 || this._sellDiverList == null)
		{
			return;
		}
		this.ShowSelloutPopup();
	}

	private void ShowSelloutPopup()
	{
		// Touch stays blocked until the player cancels or `MakeSell` runs.
		Menu.MenuSubRoot.BlockTouch = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.MenuSubRoot.OpenPopup(5, null, false);
		// The popup is found by the name of its instantiated clone, so `OpenPopup` must have
		// created it by this point.
		GameObject popup = GameObject.Find("common_popup_2btn(Clone)").gameObject;
		ButtonObject component = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if (component != null)
		{
			component.callBack = delegate(int res, int pressed)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				// The rarity check runs as a coroutine because it may have to wait for this popup
				// to finish closing.
				base.StartCoroutine(this.CheckRarityInSellList());
			};
		}
		component = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if (component != null)
		{
			component.enableBack();
			component.callBack = delegate(int res, int pressed)
			{
				Menu.MenuSubRoot.BlockTouch = false;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				Menu.MenuSubRoot.ClosePopup();
			};
		}
		MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell"), false);
		// The exchange panel is added under the popup's "pos" node and shows the totals computed
		// by `UpdateSellItemList`.
		PopupSubExchange component2 = NGUITools.AddChild(popup.transform.Find("pos").gameObject, this._prefabSubExchange).GetComponent<PopupSubExchange>();
		component2.setText(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell_info"));
		component2.setCoin(this._totalGold);
		component2.setPoint(this._totalPoint);
	}

	private IEnumerator CheckRarityInSellList()
	{
		// `Find` returns the first inventory ID whose diver has rarity above 1, or 0 when none
		// matches, so a positive result means a rarer diver is in the sale.
		if (0 < this._sellDiverList.Find((int x) => SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[SaveData.GetDiverInfoDiverInventoryId(x).DiverID].rarity > 1))
		{
			// The warning reuses the same two-button popup, so the first one is closed and awaited
			// before the second is opened.
			Menu.MenuSubRoot.ClosePopup();
			yield return StartCoroutine(Menu.MenuSubRoot.PopupCloseWait());
			ShowRareCheckPopup();
		}
		else
		{
			MakeSell();
		}
		yield return null;
	}

	/// <summary>
	/// Same popup layout as the first confirmation, with a different message. Yes sells right away;
	/// No unblocks touch and closes.
	/// </summary>
	private void ShowRareCheckPopup()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.MenuSubRoot.OpenPopup(5, null, false);
		GameObject popup = GameObject.Find("common_popup_2btn(Clone)").gameObject;
		ButtonObject component = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if (component != null)
		{
			component.callBack = delegate(int res, int pressed)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				MakeSell();
			};
		}
		component = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if (component != null)
		{
			component.enableBack();
			component.callBack = delegate(int res, int pressed)
			{
				Menu.MenuSubRoot.BlockTouch = false;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				Menu.MenuSubRoot.ClosePopup();
			};
		}
		MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell"), false);
		PopupSubExchange component2 = NGUITools.AddChild(popup.transform.Find("pos").gameObject, this._prefabSubExchange).GetComponent<PopupSubExchange>();
		component2.setText(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell_info_lv"));
		component2.setCoin(this._totalGold);
		component2.setPoint(this._totalPoint);
	}

	/// <summary>
	/// `OnSuccess` is assigned rather than added, so these handlers replace whatever the shared API
	/// objects held before. Together they chain: sell, then diver and custom-skill lists, then
	/// party list, then the list rebuild.
	/// </summary>
	private void MakeSell()
	{
		Menu.MenuSubRoot.BlockTouch = false;
		this._sellItemList.Clear();
		// The scroll view is told which IDs are being sold before the request goes out.
		Menu.MenuSubRoot.DiverScrollView.MakeTempIndex(this._sellDiverList, true);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_SELL, this._sellDiverList, this._sellItemList);
		SCAPI_Base sCAPI_Base = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.DIVER_SELL];
		sCAPI_Base.OnSuccess = new Action(delegate
		{
			// `ResetSellList` runs before the diver list is re-requested, so cell numbers and
			// totals are cleared for the sold divers.
			this.ResetSellList();
			Menu.MenuSubRoot.ClosePopup();
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST, null, null);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CUSTOM_SKILL_LIST, null, null);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("get_coin", true);
		});
		SCAPI_Base sCAPI_Base2 = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.DIVER_LIST];
		sCAPI_Base2.OnSuccess = new Action(delegate
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_LIST, null, null);
		});
		SCAPI_Base sCAPI_Base3 = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.PARTY_LIST];
		sCAPI_Base3.OnSuccess = new Action(delegate
		{
			this._root.RebaseCellList();
		});
	}
}
