/*
 * Static builders that load a popup prefab from Resources and open it through the PopupManager
 * singleton under a caller-given ID. Most of them pass a setup callback that casts the opened
 * Popup to the prefab's concrete type and fills in its text, values and handlers. Some return null
 * instead of opening anything, so callers must allow for a null result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public static class PopupFactory
{
	/// <summary>
	/// 汎用1ボタンポップアップを生成
	/// </summary>
	public static Popup CommonPopup(string popupID, string title, string text)
	{
		var prefab = Resources.Load<GameObject>("popup/common_popup");
		// The cast uses as, so the prefab's popup component must be a CommonPopup. Otherwise popup
		// is null in the setup callback.
		return SingletonMonoBehaviour<PopupManager>.Instance.Open(popupID, prefab, p => {
			var popup = p as CommonPopup;
			popup.Title = title;
			popup.Text = text;
		});
	}

	/// <summary>
	/// 汎用1ボタンポップアップを生成
	/// ボタンを○ボタンのみ 
	/// </summary>
	public static Popup CommonPopupOneButton(string popupID, string title, string text)
	{
		var prefab = Resources.Load<GameObject>("popup/common_popup_1btn");
		return SingletonMonoBehaviour<PopupManager>.Instance.Open(popupID, prefab, p => {
			var popup = p as CommonPopup;
			popup.Title = title;
			popup.Text = text;
		});
	}

	/// <summary>
	/// 汎用選択式ポップアップを生成
	/// </summary>
	public static Popup CommonPopupYesNo(string popupID,
			string title, string text, Action<Popup> onClickYesButton, Action<Popup> onClickNoButton)
	{
		var prefab = Resources.Load<GameObject>("popup/common_popup_2btn");
		return SingletonMonoBehaviour<PopupManager>.Instance.Open(popupID, prefab, p => {
			var popup = p as CommonPopupYesNo;
			popup.Title = title;
			popup.Text = text;
			// The handlers are added with +=, so they join any already on the popup. A null Action
			// leaves the event unchanged.
			popup.OnClickYesButton += onClickYesButton;
			popup.OnClickNoButton += onClickNoButton;
		});
	}

	/// <summary>
	/// ゲーム中用のダメージアップ情報表示ポップアップを生成
	/// </summary>
	public static Popup FieldBuffPopup(string popupID)
	{
		GameFieldObject field = SingletonMonoBehaviour<GameFieldObject>.Instance;
		// Returns null unless a field exists, it is in the INPUT state and at least one buff is
		// active. Short-circuiting means the buff manager is only asked for buffs once the first
		// two checks pass.
		if (field == null || field.GameStatus != GameFieldObject.GAME_STATUS.INPUT ||
			SingletonMonoBehaviour<GameFieldFieldBuffManager>.Instance.GetActiveBuff().Count == 0) {
			return null;
		}
		var prefab = Resources.Load<GameObject>("popup/popup_field_buff");
		return SingletonMonoBehaviour<PopupManager>.Instance.Open(popupID, prefab);
	}

	/// <summary>
	/// ゲーム中用のジェム入手倍率情報表示ポップアップを生成
	/// </summary>
	public static Popup GemRatePopup(string popupId)
	{
		GameFieldObject field = SingletonMonoBehaviour<GameFieldObject>.Instance;

		// Uses the same INPUT-state guard as FieldBuffPopup, without the buff check.
		if (field == null || field.GameStatus != GameFieldObject.GAME_STATUS.INPUT) {
			return null;
		}

		var prefab = Resources.Load<GameObject>("popup/popup_gem_rate");
		return SingletonMonoBehaviour<PopupManager>.Instance.Open(popupId, prefab);
	}

	/// <summary>
	/// 夢箱らクロール画面を生成
	/// </summary>
	public static Popup DreamBoxPopup(string popupID)
	{
		var prefab = Resources.Load<GameObject>("popup/dreambox_popup");
		return SingletonMonoBehaviour<PopupManager>.Instance.Open(popupID, prefab);
	}

	/// <summary>
	/// 夢箱の景品獲得時のポップアップを生成
	/// </summary>
	public static Popup DreamBoxRewardPopup(string popupID, ExchangeItemInfo itemInfo)
	{
		var prefab = Resources.Load<GameObject>("popup/dreambox_reward_popup");
		return SingletonMonoBehaviour<PopupManager>.Instance.Open(popupID, prefab, p => {
			var popup = p as DreamBoxRewardPopup;
			popup.ItemInfo = itemInfo;
		});
	}

	/// <summary>
	/// グループのハイスコア一覧表示ポップアップを生成
	/// </summary>
	public static Popup GroupRankingPopup(string popupID, List<SCAPI_SpecialRankingStageDetail.TopRankingList> rankingData, int rankingMasterID, int rankingNumber)
	{
		// Null or empty data returns null before any prefab is loaded.
		if (rankingData == null || rankingData.Count == 0) {
			return null;
		}

		var prefab = Resources.Load<GameObject>("popup/popup_group_ranking");
		return SingletonMonoBehaviour<PopupManager>.Instance.Open(popupID, prefab, p => {
			ScrollViewPopup popup = p as ScrollViewPopup;
			popup.title.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "group_high_score_user");
			// This handler is registered before CreateListStart runs. When creation finishes, it
			// shows every grid child, hides the template item, then refreshes the scrollbars and
			// the grid layout.
			popup.scrollViewController.OnCreateFinished += () => {
				foreach (Transform child in popup.itemGrid.transform) {
					child.gameObject.SetActive(true);
				}
				popup.item.SetActive(false);
				popup.scrollView.UpdateScrollbars(true);
				popup.itemGrid.Reposition();
			};
			// The factory runs once per index from 0 to Count-1. Each call clones the template
			// item under the grid, fills it from rankingData[index] and re-lays out the grid. It
			// returns null if the clone fails.
			popup.scrollViewController.CreateListStart(popup.itemGrid.gameObject, rankingData.Count, (parent, index) => {
				GameObject obj = NGUITools.AddChild(popup.itemGrid.gameObject, popup.item);
				if (obj) {
					obj.SetActive(true);
					var listItem = rankingData[index];
					MenuSpecialRanking.RankingDetailListItem rankingDetailItem = obj.GetComponent<MenuSpecialRanking.RankingDetailListItem>();
					rankingDetailItem.SetUserName(listItem.user_name);
					rankingDetailItem.SetScore(listItem.high_score);
					rankingDetailItem.SetUserRank(listItem.user_rank);
					rankingDetailItem.SetRanking(listItem.ranking);
					rankingDetailItem.SetGrade(listItem.user_grade_level);
					rankingDetailItem.SetFaceIcon(listItem.party_info.diver1.diverId);
					rankingDetailItem.SetMasterIcon(listItem.master_title_count.getMaxCnt());
					// listItem is a fresh local in each factory call, so each row's click uses its
					// own user_id. The click finds the scene's PopUserInfo, loads that user with
					// the ranking master ID and number, and sets its layer to CameraTopMostUI.
					rankingDetailItem.OnClick = () => {
						PopUserInfo userProfile = GameObject.FindObjectOfType<PopUserInfo>();
						userProfile.initUserProfileForDreamMaster(rankingMasterID, rankingNumber, listItem.user_id);
						int l = LayerMask.NameToLayer("CameraTopMostUI");
						userProfile.gameObject.SetLayer(l, true);
					};
					popup.scrollView.UpdateScrollbars(true);
					popup.itemGrid.Reposition();
					return obj;
				}
				return null;
			}, null);
		});
	}

	/// <summary>
	/// カスタムスキル：枠開放確認ポップアップを生成
	/// </summary>
	public static Popup PopupCustomSkillOpenSlot(string popupID,
			string title, string text, int money, Action<Popup> onClickYesButton, Action<Popup> onClickNoButton)
	{
		var prefab = Resources.Load<GameObject>("popup/cs_popup_openslot");
		return SingletonMonoBehaviour<PopupManager>.Instance.Open(popupID, prefab, p => {
			var popup = p as PopupOpenSlot;
			popup.Title = title;
			popup.Text = text;
			popup.Money = money;
			popup.OnClickYesButton += onClickYesButton;
			popup.OnClickNoButton += onClickNoButton;
		});
	}

	/// <summary>
	/// カスタムスキル：ソートポップアップを生成
	/// </summary>
	public static Popup PopupSortCustomSkill(string popupID,
			string title, string text, CustomSkillPopupSort.callbackClose callbackClose)
	{
		var prefab = Resources.Load<GameObject>("popup/cs_popup_sort");

		return SingletonMonoBehaviour<PopupManager>.Instance.Open(popupID, prefab, p => {
			var popup = p as CustomSkillPopupSort;
			popup.Title = title;
			popup.Text = text;
			// The close button is bound to the same ID the popup was opened under.
			popup.SetButtonClose(popupID);
			popup.CallbackClosed = callbackClose;
		});
	}

	/// <summary>
	/// カスタムスキル：所持上限ポップアップを生成
	/// </summary>
	public static Popup PopupCustomSkillMax(Action<Popup> onClickCloseButton = null)
	{
		// This popup always opens under the fixed ID customskillmax, whoever calls it.
		string popupID = "customskillmax";

		var prefab = Resources.Load<GameObject>("popup/cs_popup_max");
		return SingletonMonoBehaviour<PopupManager>.Instance.Open(popupID, prefab, p => {
			// The OK sound plays from the setup callback, which means it plays as the popup is
			// opened.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

			var popup = p as PopupCustomSkillMax;
			popup.Title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_error_item_over_title");
			popup.Text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_error_item_over_desc");
			// Current comes from the custom skill list's inventory count and Max from save data,
			// both read at open time.
			popup.Current = SCAPI_CustomSkillList.Data.CUSTOM_SKILL_INVENTORY.Count;
			popup.Max = SaveData.Data.CustomSkillMax;
			popup.OnClickCloseButton += onClickCloseButton;
			popup.SetButtonClose(popupID);
		});
	}
}
