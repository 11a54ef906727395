/*
 * Fills one face icon cell in a scrolling list with either a custom skill item or a diver
 * inventory entry, and wires the icon's button callbacks. For divers, the inventory ID is mapped
 * to a save-data index. The current page then picks which markers, badges and grey-out show.
 * UpdateIconGrayOut and CanClick apply nearly the same per-page rules, both reading the scroll
 * view's TeamIndex and CurrentItem. CanClick differs on evolve pages and on a zero index, where it
 * allows the click. Private predicates wrap SaveData and master-data checks for cost, level caps,
 * evolution materials, selling and material use.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PresetDiver : MonoBehaviour
{
    /// <summary>
    /// Every update writes to this icon, and its ButtonObject component receives the tap and click
    /// handlers.
    /// </summary>
    [SerializeField]
    MenuFaceIcon faceicon;

	/// <summary>
    /// カスタムスキルのアイコンをセットする時に呼ばれる
    /// </summary>
    public void UpdateCSItemData( PresetCSItemData CellData )
    {
        PresetCSItemData item = CellData;

        // A null cell returns at once, so the icon keeps whatever state earlier data gave it.
        if (item == null)
        {
            return;
        }

        UpdateCSItemIcon (item);

        UpdateCSItemEvent (item);
    }

	/// <summary>
	/// 指定カスタムスキルのアイコンを更新する
	/// </summary>
    private void UpdateCSItemIcon (PresetCSItemData item) {
        int itemCSIId = item.id;
        int itemCSDId = item.did;
        int itemCSSkillId = item.skill_id;

        faceicon.SetCSIcon (item.skill_icon);
        faceicon.SetCustomSkillAtkInfo (item.skill_atk);
        // The use marker follows did being positive on every page, before any page-specific
        // handling.
        faceicon.SetActiveUse (0 < item.did);

        if( item.curPage == Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_LIST_BASE ) {
            faceicon.SetActiveNotUse (false);
            faceicon.SetCustomSkillGrade (item);
        }else if( item.curPage == Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_LIST_SELL ) {
            // On the sell page a skill with positive did is greyed; a positive sellId below then
            // forces grey-out regardless.
            faceicon.SetActiveNotUse (0 < item.did);
            faceicon.SetCustomSkillGrade (item);
            // A positive sellId shows the badge with that number, e.g. sellId 3 gives the label
            // "3", and greys the icon.
            if ( 0 < item.sellId ) {
                faceicon.SetActiveSelectBadge (true);
                faceicon.SetSelectBadgeLabel (item.sellId.ToString ());
                faceicon.SetActiveNotUse (true);
            }else {
                faceicon.SetActiveSelectBadge (false);
            }
        }
    }

    /// <summary>
    /// Only the two custom-skill pages assign callBack; on any other page, and for an attached
    /// skill on the sell page, callBack is left cleared.
    /// </summary>
    private void UpdateCSItemEvent (PresetCSItemData item) {
        ButtonObject b = faceicon.GetComponent<ButtonObject>();
        // Cleared first so a handler set by an earlier call on this icon does not survive when the
        // new item or page assigns none.
        b.callBack = null;

        if (item.curPage == Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_LIST_BASE) {
            // The lambda captures item, so a later click reports this item's id even if the icon
            // is refreshed with other data meanwhile.
            b.callBack = (x,_)=>{
                 item.CallbackProfile(item.id);
            };
        }else if(item.curPage == Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_LIST_SELL) {
            // Only skills with did equal to 0 get a click handler on the sell page.
            if( item.did == 0 ) {
                b.callBack = (x,_)=>{
                     item.Callback(item.id);
                };
            }
        }
    }

	public void UpdateDiverData( PresetDiverData item )
	{
		if (item == null)
		{
			return;
		}

		// Icon state is set before events, and the event wiring reads CanClick, which uses the
		// same save data as the icon checks.
		UpdateItemIcon(item);

		UpdateItemEvent(item);
	}

	private void UpdateItemIcon(PresetDiverData item)
	{
		UpdateCommonIcon(item);
		UpdatePageIcon(item);
	}

	private void UpdateCommonIcon(PresetDiverData item)
	{
		// An empty slot (inventoryId 0) shows face 0 and returns, so sort display, new and lock
		// markers are left untouched.
		if (item.inventoryId == 0)
		{
			faceicon.SetFaceIconUserID(item.inventoryId);
			return;
		}

		// The save-data index, not the inventory ID, is what SaveData and MenuUtil checks below
		// take.
		int dataIndex = SaveData.DiverInventoryIDToIndex(item.inventoryId);
		faceicon.SetFaceIconUserID(dataIndex);
		// The sub display follows the inventory menu's current sort type, read from its singleton.
		faceicon.ChangeSubDispSortID((int)SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType);
        faceicon.SetActiveNew(item.isNew);
        faceicon.SetActiveLock(item.isLock);
	}

	private void UpdatePageIcon(PresetDiverData item)
	{
		// Empty slots get no grey-out and no page markers.
		if (item.inventoryId == 0)
		{
            return;
        }

		// Grey-out must run before UpdateSelectIcon below, which can force NotUse to true;
		// reversing the order would let the mask clear a selected icon's grey.
		UpdateIconGrayOut(item);

		int dataIndex = SaveData.DiverInventoryIDToIndex(item.inventoryId);
		// Party membership here reads the scroll view's TeamIndex, as grey-out and clicks do.
		int teamIndex = Menu.MenuSubRoot.DiverScrollView.TeamIndex;

		switch (item.curPage)
		{
		case Constant.MENU_DIVER_SCROLL.TEAM_LEADER_SELECT:		// 通常パーティ編成（リーダー選択）
		case Constant.MENU_DIVER_SCROLL.TEAM_MEMBER_SELECT:		// 通常パーティ編成（サブ）
			faceicon.SetActiveUse(MenuUtil.CheckParty(teamIndex, dataIndex));
            faceicon.SetActiveCostOver(this.IsCostOver(dataIndex));
			break;

		case Constant.MENU_DIVER_SCROLL.ELEMENT_LEADER_SELECT:	// 属性パーティ編成
            // Only the diver matching the scroll view's CurrentItem is marked in use.
            faceicon.SetActiveUse(Equals(Menu.MenuSubRoot.DiverScrollView.CurrentItem, item.inventoryId));
			break;

		case Constant.MENU_DIVER_SCROLL.REINFORCE_BASE_SELECT:		// 強化対象ダイバー選択
		case Constant.MENU_DIVER_SCROLL.PARAMETER_BASE_SELECT:		// パラメータ強化対象ダイバー選択
            faceicon.SetActiveUse(MenuUtil.CheckPartyAll(dataIndex));
			break;

		case Constant.MENU_DIVER_SCROLL.REINFORCE_MATERIAL_SELECT:	// 強化素材ダイバー選択
        case Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_OPEN_SLOT:      // カスタムスキルレベル上昇
			// The base icon marks the diver currently chosen as the base in CurrentItem.
			faceicon.SetActiveBaseIcon(Equals(Menu.MenuSubRoot.DiverScrollView.CurrentItem, item.inventoryId));
			faceicon.SetActiveBonus(item.isBonus);
            // A diver counts as in use if it is in any party or is a leader diver.
            faceicon.SetActiveUse(MenuUtil.CheckPartyAll(dataIndex) || MenuUtil.IsLeaderDiver(dataIndex));
            UpdateSelectIcon(item);
			break;

		case Constant.MENU_DIVER_SCROLL.PARAMETER_MATERIAL_SELECT:	// パラメータ強化素材ダイバー選択
            UpdateSelectIcon(item);
			break;

		case Constant.MENU_DIVER_SCROLL.EVOLVE_BASE_SELECT:		// 進化対象ダイバー選択
			faceicon.SetActiveUse(MenuUtil.CheckPartyAll(dataIndex) || MenuUtil.IsLeaderDiver(dataIndex));
			break;

		case Constant.MENU_DIVER_SCROLL.DIVER_LIST_BASE:
			faceicon.SetActiveUse(MenuUtil.CheckPartyAll(dataIndex) || MenuUtil.IsLeaderDiver(dataIndex));
			faceicon.SetActiveSelectBadge (false);
			break;

		case Constant.MENU_DIVER_SCROLL.DIVER_LIST_SELL:
			faceicon.SetActiveUse(MenuUtil.CheckPartyAll(dataIndex) || MenuUtil.IsLeaderDiver(dataIndex));
			UpdateSelectIcon(item);
			break;

		default:
			// Pages not listed reset the face to 0 even for a real diver.
			faceicon.SetFaceIconUserID(0);	// 初期画面
			break;
		}
	}

	/// <summary>
	/// isMask starts false and each failed check sets it, so checks combine by OR; pages absent
	/// from the switch, such as DIVER_LIST_BASE, never grey out.
	/// </summary>
	public void UpdateIconGrayOut(PresetDiverData item)
	{
        int dataIndex  = SaveData.DiverInventoryIDToIndex(item.inventoryId);
        int teamIndex = Menu.MenuSubRoot.DiverScrollView.TeamIndex;
		bool isMask = false;
		switch (item.curPage)
		{
		case Constant.MENU_DIVER_SCROLL.TEAM_LEADER_SELECT:		// 通常パーティ編成（リーダー選択）
			// Divers failing MenuUtil.IsCategoryDiverIndex are greyed on this page.
			if (!MenuUtil.IsCategoryDiverIndex(dataIndex))
			{
				isMask = true;
			}

            if (Equals(Menu.MenuSubRoot.DiverScrollView.CurrentItem, item.inventoryId))  
			{
				isMask = true;
			}

			if (this.IsCostOver(dataIndex))
			{
				isMask = true;
			}
			break;

		case Constant.MENU_DIVER_SCROLL.TEAM_MEMBER_SELECT:		// 通常パーティ編成（サブ）
			if (!MenuUtil.IsCategoryDiverIndex(dataIndex))
			{
				isMask = true;
			}

            if (Equals(Menu.MenuSubRoot.DiverScrollView.CurrentItem, item.inventoryId)) 
			{
				isMask = true;
			}

			if (this.IsCostOver(dataIndex))
			{
				isMask = true;
			}

            //リーダー上限に達してるのにリーダー入れ替えなら編集不可にする
            if((MenuUtil.CheckPartyNomber(teamIndex, dataIndex) == 0) && Equals( Menu.MenuSubRoot.DiverScrollView.CurrentItem,0))
            {
                isMask = true;
            }
			break;

		case Constant.MENU_DIVER_SCROLL.ELEMENT_LEADER_SELECT:	// 属性パーティ編成
            if( Equals(Menu.MenuSubRoot.DiverScrollView.CurrentItem, item.inventoryId) )
            {
                isMask = true;  
            }
			break;

		case Constant.MENU_DIVER_SCROLL.REINFORCE_BASE_SELECT:		// 強化対象ダイバー選択
			if (!MenuUtil.IsCategoryDiverIndex(dataIndex))
			{
				isMask = true;
			}

			// A base is greyed only when all four caps are reached; e.g. level max with skill
			// level not max keeps it selectable.
			if (this.IsMaxLevel(dataIndex) && this.IsSkillMaxLevel(dataIndex)
                && this.IsMaxOverlap(dataIndex) && this.IsMaxCSlot(dataIndex))
			{
				isMask = true;
			}
			break;

		case Constant.MENU_DIVER_SCROLL.PARAMETER_BASE_SELECT:		// パラメータ強化対象ダイバー選択
			if (!MenuUtil.IsCategoryDiverIndex(dataIndex))
			{
				isMask = true;
			}

			if (this.IsPromoteLimitZero(dataIndex))
			{
				isMask = true;
			}
			break;

		case Constant.MENU_DIVER_SCROLL.REINFORCE_MATERIAL_SELECT:	// 強化素材ダイバー選択
        case Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_OPEN_SLOT:      // カスタムスキルレベル上昇
            if (Equals(Menu.MenuSubRoot.DiverScrollView.CurrentItem, item.inventoryId)) 
			{
				isMask = true;
			}

			if (MenuUtil.CheckPartyAll(dataIndex) || MenuUtil.IsLeaderDiver(dataIndex))
			{
				isMask = true;
			}

			if (item.isLock)
			{
				isMask = true;
			}

			if (item.isBlack)
			{
				isMask = true;
			}

			if (this.CanNotUseForReinForceMaterial(dataIndex))
			{
				isMask = true;
			}
			break;

        case Constant.MENU_DIVER_SCROLL.PARAMETER_MATERIAL_SELECT:	// パラメータ強化素材ダイバー選択
            if( item.isLock )
            {
                isMask = true;
            }

            if( item.isBlack )
            {
                isMask = true;
            }

            // This checks the base diver in CurrentItem, not this item, so when IsPromoteLimitZero
            // holds for the base every material is greyed.
            if( IsPromoteLimitZero(SaveData.DiverInventoryIDToIndex( Menu.MenuSubRoot.DiverScrollView.CurrentItem) ) )
            {
                isMask = true;
            }
            break;

		case Constant.MENU_DIVER_SCROLL.EVOLVE_BASE_SELECT:		// 進化対象ダイバー選択
			// Evolution is checked on the DiverInfo found by inventory ID rather than by index.
			if (!this.IsPossibleToEvolve(SaveData.GetDiverInfoDiverInventoryId(item.inventoryId)))
			{
				isMask = true;
			}
			break;

		case Constant.MENU_DIVER_SCROLL.DIVER_LIST_SELL:		// ダイバー一覧
			if (MenuUtil.CheckPartyAll(dataIndex) || MenuUtil.IsLeaderDiver(dataIndex))
			{
				isMask = true;
			}

			if (item.isLock)
			{
				isMask = true;
			}

			if (!this.IsSell(dataIndex))
			{
				isMask = true;
			}
			break;
		}

		faceicon.SetActiveNotUse(isMask);
	}

	/// <summary>
	/// Without a positive sellId only the badge is hidden; NotUse keeps the value grey-out set.
	/// </summary>
	public void UpdateSelectIcon(PresetDiverData item)
	{
		if (0 < item.sellId)
		{
			faceicon.SetActiveSelectBadge(true);
			faceicon.SetSelectBadgeLabel(item.sellId.ToString());
			faceicon.SetActiveNotUse(true);
		}
		else
		{
			faceicon.SetActiveSelectBadge(false);
		}
	}

	private void UpdateItemEvent(PresetDiverData item)
	{
		// With no CallbackProfile on the item, closing the profile closes the popup and shows the
		// scroll view again; otherwise the inventory ID is forwarded.
		DiverProfileWindow.callbackProfile callbackProfile = (index, invId)=>{
			if( item.CallbackProfile == null ){
				Menu.MenuSubRoot.ClosePopup();
                Menu.MenuSubRoot.DiverScrollView.Show(false);
			}else{
				item.CallbackProfile(item.inventoryId);
			}
        };

        ButtonObject b = faceicon.GetComponent<ButtonObject>();
		b.callBackTap=(x,_)=>{
            // Taps are ignored while a popup is open, so a second profile popup cannot be opened
            // over the first.
            if( Menu.MenuSubRoot.IsPopupActive() ) return;

			// Clears the new flag, hides the list, then opens the profile with the menu ID from
			// GetCurrentMenuID and the callback above.
			DeactiveNew(item.inventoryId);
			Menu.MenuSubRoot.DiverScrollView.Hide();
			Menu.MenuSubRoot.OpenProfileUserInventoryID_AddPowerup(item.inventoryId,this.GetCurrentMenuID(),true,callbackProfile);
		};

		// ダイバーが登録されていない場合
		if( item.inventoryId == 0 ){
			// Empty slots get no tap handler.
			b.callBackTap=null;
		}

        // CanClick is evaluated once here while wiring, not at tap time, so clicks follow the
        // state of the last refresh.
        b.callBack = null;
        if (item.Callback != null)
        {
            if (this.CanClick(item))
            {
                b.callBack=(x,_)=>{
					item.Callback(item.inventoryId);
				};
            }
        }
        else
        {
            // With no item Callback a click acts as a tap; for an empty slot this copies null,
            // leaving no click handler.
            b.callBack = b.callBackTap;
        }
    }

    /// <summary>
    /// Returns 2 or 12 when that menu task is active, testing 2 first, else 100.
    /// </summary>
    private int GetCurrentMenuID()
    {
        int id = 100;
        if(Menu.MenuSubRoot.IsMenuTask(2))
        {
            id = 2;
        }else if(Menu.MenuSubRoot.IsMenuTask(12))
        {
            id = 12;
        }
        return id;
    }

    /// <summary>
    /// アイコンをクリックできるか
    /// </summary>
    /// <returns><c>true</c>, if click was caned, <c>false</c> otherwise.</returns>
    /// <param name="item">Item.</param>
    public bool CanClick(PresetDiverData item)
    {
        int dataIndex  = SaveData.DiverInventoryIDToIndex(item.inventoryId);
        int teamIndex = Menu.MenuSubRoot.DiverScrollView.TeamIndex;

		// ダイバーがいない
		if (dataIndex == 0)
		{
			return true;
		}


        bool isClick  = true;
        switch (item.curPage)
        {
            case Constant.MENU_DIVER_SCROLL.TEAM_LEADER_SELECT:     // 通常パーティ編成（リーダー選択）
                if(!MenuUtil.IsCategoryDiverIndex(dataIndex))
                {
                    isClick  = false;
                }
                // だめ
                if (Equals(Menu.MenuSubRoot.DiverScrollView.CurrentItem, item.inventoryId)) 
                {
                    isClick  = false;
                }
                if (this.IsCostOver(dataIndex)) 
                {
                    isClick  = false;
                }
                break;

            case Constant.MENU_DIVER_SCROLL.TEAM_MEMBER_SELECT:     // 通常パーティ編成（サブ）
                if(!MenuUtil.IsCategoryDiverIndex(dataIndex))
                {
                    isClick  = false;
                }

                if (Equals(Menu.MenuSubRoot.DiverScrollView.CurrentItem, item.inventoryId)) 
                {
                    isClick  = false;
                }
                if (this.IsCostOver(dataIndex)) 
                {
                    isClick  = false;
                }

                //リーダー上限に達してるのにリーダー入れ替えなら編集不可にする
                if((MenuUtil.CheckPartyNomber(teamIndex, dataIndex) == 0) && Equals( Menu.MenuSubRoot.DiverScrollView.CurrentItem,0))
                {
                    isClick  = false;
                }
                break;

            case Constant.MENU_DIVER_SCROLL.ELEMENT_LEADER_SELECT:  // 属性パーティ編成

                if( Equals(Menu.MenuSubRoot.DiverScrollView.CurrentItem, item.inventoryId) )
                {
                    isClick  = false;
                }
                break;

            case Constant.MENU_DIVER_SCROLL.REINFORCE_BASE_SELECT:      // 強化対象ダイバー選択
                if (!MenuUtil.IsCategoryDiverIndex(dataIndex))
                {
                    isClick  = false;
                }

                if (this.IsMaxLevel(dataIndex) && this.IsSkillMaxLevel(dataIndex)
                    && this.IsMaxOverlap(dataIndex) && this.IsMaxCSlot(dataIndex))
                {
                    isClick  = false;
                }
                break;

            case Constant.MENU_DIVER_SCROLL.PARAMETER_BASE_SELECT:      // パラメータ強化対象ダイバー選択
                if (!MenuUtil.IsCategoryDiverIndex(dataIndex))
                {
                    isClick  = false;
                }

                if (this.IsPromoteLimitZero(dataIndex))
                {
                    isClick  = false;
                }
                break;

            case Constant.MENU_DIVER_SCROLL.REINFORCE_MATERIAL_SELECT:  // 強化素材ダイバー選択
            case Constant.MENU_DIVER_SCROLL.CUSTOMSKILL_OPEN_SLOT:      // カスタムスキルレベル上昇
                if (Equals(Menu.MenuSubRoot.DiverScrollView.CurrentItem, item.inventoryId)) 
                {
                    isClick  = false;
                }

                if (MenuUtil.CheckPartyAll(dataIndex) || MenuUtil.IsLeaderDiver(dataIndex))
                {
                    isClick  = false;
                }

                if (item.isLock)
                {
                    isClick  = false;
                }

                if (item.isBlack)
                {
                    isClick  = false;
                }

                if (this.CanNotUseForReinForceMaterial(dataIndex))
                {
                    isClick  = false;
                }
                break;

            case Constant.MENU_DIVER_SCROLL.PARAMETER_MATERIAL_SELECT:  // パラメータ強化素材ダイバー選択
                if( item.isLock )
                {
                    isClick  = false;
                }

                if( item.isBlack )
                {
                    isClick  = false;
                }

                if( IsPromoteLimitZero(SaveData.DiverInventoryIDToIndex( Menu.MenuSubRoot.DiverScrollView.CurrentItem) ) )
                {
                    isClick  = false;
                }
                break;

            case Constant.MENU_DIVER_SCROLL.EVOLVE_BASE_SELECT:     // 進化対象ダイバー選択

                break;

            case Constant.MENU_DIVER_SCROLL.DIVER_LIST_SELL:        // ダイバー一覧
                if (MenuUtil.CheckPartyAll(dataIndex) || MenuUtil.IsLeaderDiver(dataIndex))
                {
                    isClick  = false;
                }

                if (item.isLock)
                {
                    isClick  = false;
                }

                if (!this.IsSell(dataIndex))
                {
                    isClick  = false;
                }
                break;
        }

        return isClick ;
    }

    /// <summary>
    /// コストが超えているか
    /// </summary>
    /// <returns><c>true</c> if this instance is cost over; otherwise, <c>false</c>.</returns>
    /// <param name="diverindex">Diverindex.</param>
    public bool IsCostOver(int diverindex)
    {
        int teamIndex = Menu.MenuSubRoot.DiverScrollView.TeamIndex;
        if (!MenuUtil.CheckPartyJoin(teamIndex, Menu.MenuSubRoot.DiverScrollView.CurrentIndex, diverindex) && !MenuUtil.CheckParty(teamIndex, diverindex) && MenuUtil.IsCategoryDiverIndex(diverindex))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// ダイバーのレベルがマックスか
    /// </summary>
    private bool IsMaxLevel(int index)
    {
        return SaveData.IsDiverLevelMax(index);
    }

    /// <summary>
    /// ダイバースキルのレベルがマックスか
    /// </summary>
    private bool IsSkillMaxLevel(int index)
    {
        return SaveData.IsSkillLevelMax(index);
    }

    /// <summary>
    /// 重複上限を超えているか
    /// </summary>
    /// <returns><c>true</c>, if max overlap was ised, <c>false</c> otherwise.</returns>
    /// <param name="index">Index.</param>
    private bool IsMaxOverlap(int index)
    {
        return SaveData.IsDiverOverlapMax(index);
    }

    /// <summary>
    /// カスタムスキル枠が開放上限に達しているか
    /// </summary>
    private bool IsMaxCSlot(int index)
    {
        return SaveData.IsDiverCSlotMax(index);
    }

    private bool IsPromoteLimitZero(int index)
    {
        return SaveData.IsPromoteLimitZero(index);
    }

    /// <summary>
    /// True when level, owned materials and money all allow evolving this diver.
    /// </summary>
    private bool IsPossibleToEvolve(SaveData.DiverInfo diverInfo)
    {
        // Master data is indexed directly by DiverID with no ContainsKey check.
        var masterDataE = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];

        // Unless param_promote_evolve_flag is 1, the diver must be at max_level.
        if (masterDataE.param_promote_evolve_flag != 1)
        {
            if (diverInfo.Level < masterDataE.max_level)
            {
                return false;
            }
        }

        //必要な素材の組みと数をDictionaryにセットする
        Dictionary<int, int> evolveData = new Dictionary<int, int>();
        // Counts required copies per card ID, skipping 0 entries; e.g. evolve_card [5,5,7,0] gives
        // {5:2, 7:1}.
        foreach (int id in masterDataE.evolve_card)
        {
            if (id == 0) continue;

            if (evolveData.ContainsKey(id))
            {
                evolveData[id]++;
            }
            else
            {
                evolveData.Add(id, 1);
            }
        }

        //不足チェック
        foreach (var element in evolveData)
        {
            // Counts owned divers of that ID across the whole list, including locked ones.
            int ownNum = SaveData.Data.diverList.Count(x => x.DiverID == element.Key);
            // When the material ID equals the evolving diver's own id, one owned copy is the diver
            // itself; e.g. owning 3 of id 5 leaves 2, enough for a need of 2.
            if (masterDataE.id == element.Key)
            {
                ownNum -= 1;
            }

            if (ownNum < element.Value)
            {
                return false;
            }
        }

        // パラメータ強化カードベースの場合、所持金
        if ("grow_param" == masterDataE.category)
        {
            if (SaveData.Data.Money - masterDataE.param_promote_evolve_cost < 0)
            {
                return false;
            }
        }
        else if (SaveData.Data.Money - masterDataE.evolve_cost < 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Clears bNew on the save-data entry; the icon's own new marker is set elsewhere from
    /// item.isNew.
    /// </summary>
    private void DeactiveNew(int iid)
    {
        SaveData.DiverInfo target  =SaveData.GetDiverInfoDiverInventoryId(iid);
        target.bNew=false;
    }

    /// <summary>
    /// 売却に使用出来るか
    /// </summary>
    /// <returns><c>true</c>, if sell was ised, <c>false</c> otherwise.</returns>
    /// <param name="diverIndex">Diver index.</param>
    private bool IsSell(int diverIndex)
    {
        SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoIndex(diverIndex);

        if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfo.DiverID))
        {
            DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
            return (!diverInfo.bLock && diverData.sell_flag > 0 && diverData.overlap_reinforce_only_flag == 0) ? true : false;
        }

        return false;
    }

    /// <summary>
    /// 強化素材に使用出来るか
    /// </summary>
    private bool CanNotUseForReinForceMaterial(int diverIndex)
    {
        SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoIndex(diverIndex);

        // 対象のダイバーのIDを
        int baseIndex = SaveData.DiverInventoryIDToIndex(Menu.MenuSubRoot.DiverScrollView.CurrentItem);
		int baseDiverId = SaveData.DiverInventoryIdToDiverId(Menu.MenuSubRoot.DiverScrollView.CurrentItem);

        // Base master data is indexed directly by its diver ID with no ContainsKey check.
        DiversData.DiverData diverBaseData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverId];

        // 基準のダイバー
        if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfo.DiverID))
        {
            DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];

            // 下の項目はカード強化専用ダイバーか
            if (diverData.overlap_reinforce_only_flag > 0 && diverInfo.DiverID != baseDiverId)
            {
                // 基盤にできるダイバーでなければ使用不可
                if (diverBaseData.overlap_reinforce_card_ids.IsNullOrEmpty() || !diverBaseData.overlap_reinforce_card_ids.Contains(diverInfo.DiverID))
                {
                    return true;
                }
            }
            // 基準のダイバーがマックスかどうか
            if (SaveData.IsDiverLevelMax(baseIndex) && SaveData.IsSkillLevelMax(baseIndex) && !SaveData.IsDiverOverlapMax(baseIndex))
			{
                if (diverBaseData.overlap_reinforce_card_ids.IsNullOrEmpty() || !diverBaseData.overlap_reinforce_card_ids.Contains(diverInfo.DiverID))
                {
                    return true;
                }
			}
        }

        // A material whose ID is missing from master data is not blocked.
        return false;
    }
}
