/*
 * Screen for unlocking custom-skill slots on the diver selected in the diver scroll view, spending
 * other divers as material. Start records the base diver and counts its unreleased slots. It then
 * fills cellInfoList with only those divers whose ID is in the base diver's release card list and
 * whose overlap count has reached their own limit. Tapping a cell toggles it in materialList,
 * capped at the slot count, and each change renumbers the picks and re-estimates the gold cost
 * through ServerClientDB. Confirming sends DIVER_REINFORCE; on a successful release the diver,
 * party and custom-skill lists are requested again and a result popup leads back to the diver's
 * profile.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuCSItemOpenSlot : MonoBehaviour
{
	[SerializeField]
	private ButtonObject backButton;

	[SerializeField]
	private GameObject btnOkMat;

	[SerializeField]
	private GameObject btnResetMat;

	[SerializeField]
	private UILabel lblCount;

	[SerializeField]
	private UILabel lblMoney;

	/// <summary>
	/// Inventory id of the diver whose slots are being opened, read from the scroll view's current
	/// item.
	/// </summary>
	private int baseInventoryID;

	/// <summary>
	/// Count of slots not yet released; it is also the most material divers that can be selected at
	/// once.
	/// </summary>
	private int maxSlotCnt;

	private List<SaveData.DiverInfo> cellInfoList = new List<SaveData.DiverInfo>();

	/// <summary>
	/// Inventory ids of the chosen material divers in pick order; each cell's number is its
	/// position plus one.
	/// </summary>
	private List<int> materialList = new List<int>();

	private int totalGold;

	private void Start()
	{
		InitBase();
		InitBackButton();
		ShowItemResources();
		SortList();
		InitDiverListScrollView(true);
	}

	private void InitBase()
	{
		baseInventoryID = Menu.MenuSubRoot.DiverScrollView.CurrentItem;
		SaveData.DiverInfo diverInfoDiverInventoryId = SaveData.GetDiverInfoDiverInventoryId(baseInventoryID);
		if (diverInfoDiverInventoryId != null)
		{
			// If the diver is not found, maxSlotCnt keeps its earlier value, which is 0 on a new
			// instance.
			maxSlotCnt = diverInfoDiverInventoryId.customOverDiveSkill.Count((DiversData.JSON_CustomOverDiveSkill x) => !x.skill_released);
		}
		materialList.Clear();
		cellInfoList.Clear();
		UpdateCount(0);
		UpdateMoney(0);
		UpdateButton(false);
	}

	private void InitBackButton()
	{
		if (backButton != null)
		{
			backButton.callBack = delegate
			{
				Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_NEW_DIVERLIST, false, 20);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			};
			backButton.enableBack();
		}
	}

	private void ShowItemResources()
	{
		Menu.MenuSubRoot.showItemResources(-290f, ItemResources.ViewType.Default);
	}

	private void SortList()
	{
		List<int> list = new List<int>();
		// The inventory fills list with ints, and each one is resolved below through
		// GetDiverInfoIndex.
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(list);
		cellInfoList.Clear();
		List<int> releaseIDList = new List<int>();
		int overlapLimit = 0;
		// A current item of zero or less leaves releaseIDList empty, so the method returns with no
		// selectable divers.
		if (0 < Menu.MenuSubRoot.DiverScrollView.CurrentItem)
		{
			SaveData.DiverInfo diverInfoDiverInventoryId = SaveData.GetDiverInfoDiverInventoryId(baseInventoryID);
			if (diverInfoDiverInventoryId != null && SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfoDiverInventoryId.DiverID))
			{
				DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfoDiverInventoryId.DiverID];
				overlapLimit = diverData.overlap_reinforce_limit_count;
				releaseIDList = diverData.custom_skill_slot_release_card_ids;
			}
		}
		if (releaseIDList.IsNullOrEmpty())
		{
			return;
		}
		list.ForEach(delegate(int x)
		{
			SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(x);
			if (diverInfoIndex != null && releaseIDList.Contains(diverInfoIndex.DiverID))
			{
				DiversData.DiverData diverData2 = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfoIndex.DiverID];
				// A candidate qualifies only when its overlap count equals the
				// overlap_reinforce_limit_count of its own diver data.
				if (diverData2.overlap_reinforce_limit_count == diverInfoIndex.overlap_count)
				{
					cellInfoList.Add(diverInfoIndex);
				}
			}
		});
	}

	private void InitDiverListScrollView(bool reset)
	{
		MenuDiverScrollView diverScrollView = Menu.MenuSubRoot.DiverScrollView;
		diverScrollView.Show();
		diverScrollView.InitDiverListWithDiverInfo(cellInfoList, Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_OPEN_SLOT, CallBackMaterialSelect);
		diverScrollView.HideSortButton();
		Menu.MenuSubRoot.DiverScrollView.UpdateScrollViewWithDiverList(reset);
	}

	public void CallBackMaterialSelect(int iid)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
		// A second tap on a chosen diver deselects it and clears its number. A new one is added
		// only while fewer than maxSlotCnt are chosen; with 2 slots, a third pick is ignored.
		if (0 < materialList.Count && materialList.Contains(iid))
		{
			PresetDiverData presetDiverData = Menu.MenuSubRoot.DiverScrollView.GetItemWithInventoryID(iid);
			if (presetDiverData != null)
			{
				presetDiverData.sellId = 0;
			}
			materialList.Remove(iid);
		}
		else if (maxSlotCnt > materialList.Count)
		{
			materialList.Add(iid);
		}
		UpdateSellItemList();
	}

	public void UpdateSellItemList()
	{
		// Everything is recomputed from materialList on each change, so the numbering and the
		// total always match the current picks.
		totalGold = 0;
		for (int i = 0; i < materialList.Count; i++)
		{
			PresetDiverData presetDiverData = Menu.MenuSubRoot.DiverScrollView.GetItemWithInventoryID(materialList[i]);
			if (presetDiverData != null)
			{
				presetDiverData.sellId = i + 1;
			}
			// The estimate is left in ExpResult, so price is read right after each call and
			// summed; two materials priced 1000 and 500 give 1500.
			SingletonMonoBehaviour<ServerClientDB>.Instance.EStimateExpRainforceInventoryId(baseInventoryID, materialList[i]);
			totalGold += SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.price;
		}
		UpdateCount(materialList.Count);
		UpdateMoney(totalGold);
		UpdateButton(0 < materialList.Count);
		Menu.MenuSubRoot.DiverScrollView.UpdateScrollViewWithDiverList(false);
	}

	private void UpdateCount(int cnt)
	{
		lblCount.text = $"{cnt}/{maxSlotCnt}";
	}

	private void UpdateMoney(int money)
	{
		// The n0 format prints a whole number with the current culture's group separators.
		lblMoney.text = money.ToString("n0");
	}

	private void UpdateButton(bool flag)
	{
		btnOkMat.SetActive(!flag);
		btnResetMat.SetActive(!flag);
	}

	public void OnButtonPowerup()
	{
		string text = "powerup";
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		// The popup id "powerup" is captured by both handlers so they can close this popup.
		PopupFactory.PopupCustomSkillOpenSlot(text, SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_release_popup_title"), SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_release_popup_desc"), totalGold, delegate
		{
			StartPowerup();
			SingletonMonoBehaviour<PopupManager>.Instance.Close(text);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}, delegate
		{
			SingletonMonoBehaviour<PopupManager>.Instance.Close(text);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		});
	}

	public void OnButtonReset()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		for (int i = 0; i < materialList.Count; i++)
		{
			PresetDiverData presetDiverData = Menu.MenuSubRoot.DiverScrollView.GetItemWithInventoryID(materialList[i]);
			if (presetDiverData != null)
			{
				presetDiverData.sellId = 0;
			}
		}
		materialList.Clear();
		UpdateSellItemList();
	}

	public void StartPowerup()
	{
		// The success handler is stored on the shared DIVER_REINFORCE API object in APIs,
		// replacing any handler set there earlier.
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_REINFORCE, baseInventoryID, materialList);
		SCAPI_Base requestClassInstance = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.DIVER_REINFORCE];
		requestClassInstance.OnSuccess = delegate
		{
			// A result popup appears only when the result code is 1 and the release flag is set;
			// any other response leaves the screen unchanged.
			if (SCAPI_DiverReinforce.Data.RESULT == 1 && SCAPI_DiverReinforce.Data.IS_CUSTOM_SKILL_RELEASE)
			{
				ShowResult();
			}
		};
	}

	public void ShowResult()
	{
		// Diver, party and custom-skill data are requested again before the result popup opens, so
		// the profile shown afterwards reads refreshed lists.
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_LIST);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CUSTOM_SKILL_LIST);
		PopupParts popupParts = Menu.MenuSubRoot.OpenPopup(4, null);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		popupParts.m_title.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_release_popup_title");
		popupParts.m_description.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_release_result_popup_desc");
		popupParts.SetButtonCallback(0, delegate
		{
			StartCoroutine(ReturnToDiverProfile());
		});
		popupParts.m_button1.enableBack();
	}

	/// <summary>
	/// Closes the popup, waits 0.1 s, returns to the diver list, waits a further 0.3 s and then
	/// opens the base diver's profile.
	/// </summary>
	public IEnumerator ReturnToDiverProfile()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.MenuSubRoot.ClosePopup();
		yield return new WaitForSeconds(0.1f);
		Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_NEW_DIVERLIST, false, 20);
		yield return new WaitForSeconds(0.3f);
		Menu.MenuSubRoot.OpenProfileUserInventoryID_AddPowerup(baseInventoryID, 100);
		yield return null;
	}
}
