/*
 * Lists a diver's custom skill slots and lets the owner of that diver equip, swap or remove
 * skills. InitCustomSkill fills one prefab item per slot and keeps two parallel lists indexed by
 * slot. baseList holds the last server state; customSkillInventoryIDList holds the local choice,
 * with 0 for locked slots. Selecting a slot rewrites the title and description and decides whether
 * the set or open-slot button shows. The set button opens a selection popup whose callback reaches
 * UpdateCustomSkill, which changes the cached assignments and sends SET_CUSTOM_SKILL only when
 * some slot differs from baseList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class CustomSkillWindow : MonoBehaviour
{
    [SerializeField] private GameObject _prefabPopup;

    [SerializeField]
    private List<OverDiveSkillItem> customSkillItemList = new List<OverDiveSkillItem>();

    [SerializeField] private GameObject noItem;

    [SerializeField] private UILabel customSkillTitle;
    [SerializeField] private UILabel customSkillDesc;

    [SerializeField] private GameObject btnSetCustomSkill;
    [SerializeField] private GameObject btnOpenSlot;

    private int diverInventoryID;
    private bool isMyDiver;
    private OverDiveSkillItem currentItem;

    private List<DiversData.JSON_CustomOverDiveSkill> baseList = new List<DiversData.JSON_CustomOverDiveSkill>();
    private List<int> customSkillInventoryIDList = new List<int>();

    /// <summary>
    /// Hides every slot and button first, so a shorter or empty list leaves nothing stale behind.
    /// Item i is taken straight from customSkillItemList for data i, so the list cannot be longer
    /// than the prefab items. It ends by selecting slot 0.
    /// </summary>
    public void InitCustomSkill(List<DiversData.JSON_CustomOverDiveSkill> list, int inventoryID)
    {
        // 一旦すべての表示を更新
		customSkillItemList.ForEach (x => {
            x.gameObject.SetActive (false);
        });
        customSkillTitle.text = string.Empty;
        customSkillDesc.text = string.Empty;
        btnSetCustomSkill.SetActive (false);
        btnOpenSlot.SetActive (false);

		noItem.SetActive (list.IsNullOrEmpty ());
        if (list.IsNullOrEmpty ())
            return;

        baseList = list;
        customSkillInventoryIDList.Clear();

        for (int i = 0; i < list.Count; i++) {
            var item = customSkillItemList [i];
            var data = list [i];

            item.gameObject.SetActive (true);

            item.setLock(!data.skill_released);
            item.InventoryID = data.custom_skill_inventory_id;
            item.SetIcon(data.skill_released ? data.skill_id : 0);

            customSkillInventoryIDList.Add(data.skill_released ? data.custom_skill_inventory_id : 0);

            ButtonObject btn = item.GetComponent<ButtonObject>();
            if (btn) {
                btn.callBack = CallBackSelectCustomSkill;
                // The slot index travels as the button parameter and comes back as param in
                // CallBackSelectCustomSkill.
                btn.callBackParam = i;
            }
        }

        diverInventoryID = inventoryID;

        SetSelectedCustomSkill (0);
    }

	/// <summary>
	/// Moves the arrows to the chosen slot and recomputes isMyDiver, which needs a save record with
	/// a positive InventoryDID. On a locked slot, the open-slot button appears only when the
	/// diver's overlap_count equals its overlap_reinforce_limit_count. On an unlocked slot, the
	/// owner gets the set button. An unknown skill ID returns early and leaves the title and
	/// description empty or as before.
	/// </summary>
	private void SetSelectedCustomSkill(int index)
	{
        btnSetCustomSkill.SetActive (false);
        btnOpenSlot.SetActive (false);

		customSkillItemList.ForEach (x => x.setArrows(false));
		currentItem = customSkillItemList [index];
        currentItem.Index = index;
		currentItem.setArrows (true);

        var diverInfo = SaveData.GetDiverInfoDiverInventoryId (diverInventoryID);
        isMyDiver = diverInfo != null && diverInfo.InventoryDID > 0;

		if (currentItem.IsLock()) {

            if (isMyDiver) {
                // 解放できるか
                var data = SaveData.GetDiverInfoDiverInventoryId(diverInventoryID);
                var DiverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[data.DiverID];
                if (data != null && 
                    DiverData.overlap_reinforce_limit_count == data.overlap_count) {

                    btnOpenSlot.SetActive (true);
                }
            }

			customSkillTitle.text = SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "profile_cs_title_unreleased");
			customSkillDesc.text = SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", isMyDiver ? "profile_cs_description_unreleased" : "profile_cs_description_unreleased_other");
		}
        else {

            if (isMyDiver) {
                btnSetCustomSkill.SetActive (true);
            }

            int id = currentItem.SkillID;
			if (0 < id) {
				Dictionary<int, OverDiveSkillData> tsd = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
                if (!tsd.ContainsKey(id))
                    return;

                if(!string.IsNullOrEmpty(tsd[id].skill_name)) {
                    customSkillTitle.text = tsd[id].skill_name;
                }

				if (!string.IsNullOrEmpty (tsd [id].skill_description)) {
					customSkillDesc.text = tsd [id].ToString (SCAPI_CustomSkillList.GetSkillAtkWithInventoryID (currentItem.InventoryID));
				}
			} else {
				customSkillTitle.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "profile_cs_title_unset");
				customSkillDesc.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", isMyDiver ? "profile_cs_description_unset" : "profile_cs_description_unset_other");
			}
        }
	}

    /// <summary>
    /// iid 0 clears the slot. The inventory ID held before is detached, and the new one is attached
    /// to this diver only if it maps to a positive skill ID. The slot is recorded, synced with the
    /// server, then redrawn.
    /// </summary>
    public void UpdateCustomSkill(int iid, int index)
    {
        var item = customSkillItemList [index];

        // 反映
        int id = SCAPI_CustomSkillList.GetSkillIDWithInventoryID(iid);
        item.InventoryID = iid;
        item.SetIcon (id);

        // 外す（意味ないかと思ったけどあり得る）
        SCAPI_CustomSkillList.SetCustomSkillToDiverWithInventoryID(customSkillInventoryIDList[index], 0);

        // つける（未開放は 0 なので除外）
        if (0 < id)
            SCAPI_CustomSkillList.SetCustomSkillToDiverWithInventoryID(iid, diverInventoryID);

        customSkillInventoryIDList[index] = iid;

        RequestCustomSkill ();

        // 更新
		SetSelectedCustomSkill(index);
    }

    /// <summary>
    /// Does nothing for another player's diver. On the first slot that differs from baseList, it
    /// sends the whole local list once and stops. Example: baseList [12, 0] and local [12, 34]
    /// differ at slot 1, so one request carries [12, 34]. On success, baseList becomes the server's
    /// list.
    /// </summary>
    public void RequestCustomSkill()
    {
        if (!isMyDiver)
            return;

        // セーブデータとカスタムスキルの更新に差があればリクエストする
        for (int i = 0; i < baseList.Count; i++) {
            int inventoryId = baseList [i].custom_skill_inventory_id;
            int id = customSkillInventoryIDList[i];

            if (inventoryId != id) {
                SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.SET_CUSTOM_SKILL, diverInventoryID, customSkillInventoryIDList);
                var api = SingletonMonoBehaviour<ServerClient>.Instance.APIs [ServerClient.SEQ.SET_CUSTOM_SKILL];
                api.OnSuccess = () => {
                    baseList = SCAPI_SetCustomSkill.Data.USER_CUSTOM_SKILL.customOverdiveSkill;
                };
                break;
            }
        }
    }

    public void OnClickSetCustomSkill()
    {
        // The popup gets the current slot index as callBackParam, so its callback returns the
        // chosen inventory ID with that index.
        GameObject popup = NGUITools.AddChild(Menu.MenuSubRoot.gameObject, _prefabPopup).gameObject;
        MenuUtil.SetLayer(popup, _prefabPopup);

        var selectCS = popup.GetComponent<SelectCustomSkill>();
        selectCS.callBack = CallBackSetCustomSkill;
        selectCS.callBackParam = currentItem.Index;
        selectCS.InitWithID(diverInventoryID, currentItem.InventoryID, customSkillInventoryIDList);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

	/// <summary>
	/// Closes the popup and switches to the slot-opening menu with this diver as the scroll view's
	/// current item.
	/// </summary>
	public void OnClickOpenSlot()
	{
        Menu.MenuSubRoot.ClosePopup();
        Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_NEW_CSOPENSLOT, false, 20, null);
        Menu.MenuSubRoot.DiverScrollView.CurrentItem = diverInventoryID;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

    public void CallBackSelectCustomSkill(int idx, int param)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

        //選択中のスキルの表示を変える
		SetSelectedCustomSkill(param);
    }

    /// <summary>
    /// A cid of 0 means removal. Any other value is looked up in the cached inventory, and the id
    /// of the entry found is passed on.
    /// </summary>
    public void CallBackSetCustomSkill(int cid, int index)
    {
        // 解除
        if (cid == 0) {
            UpdateCustomSkill (0, index);
            return;
        }

        var ci = SCAPI_CustomSkillList.Data.CUSTOM_SKILL_INVENTORY.Where(x => x.id == cid).FirstOrDefault();
        UpdateCustomSkill(ci.id, index);
    }
}
