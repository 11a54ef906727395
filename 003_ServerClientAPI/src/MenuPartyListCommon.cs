/*
 * Gathers the released over-dive skills of a party's four divers and shows them in a popup.
 * Initialize stores the party number, and the button handler rebuilds the list slot by slot
 * through AddOverDiveSkill. Each skill ID is resolved in the master dictionary, tagged with its
 * slot, diver and optional inventory ID, and merged with any entry that has an equal hashCode. The
 * finished list is handed to a popup created under menu_sub_root.
 */
using UnityEngine;
using System.Collections.Generic;  // For List
using System.Linq;

public class MenuPartyListCommon : MonoBehaviour {

	//-------------------------------------------------------------
	#region variables
	
	
	private int partyNo = 0;


	/// <summary>
	/// Cleared and refilled on each button click before it is passed to the popup.
	/// </summary>
	private List<OverDiveSkillData> overDiveSkillList = new List<OverDiveSkillData>();
	
	//-------------------------------------------------------------
	#endregion ///< variables
	
	
	//-------------------------------------------------------------
	#region main
	//-------------------------------------------------------------
	// =================================================
	public void ClearOverDiveSkillList()
	{
		overDiveSkillList.Clear ();
	}

	/// <summary>
	/// index is the party slot, 0 to 3 when called from CreateOverDiveSkillList; skills whose
	/// skill_released is false are skipped.
	/// </summary>
	public void AddOverDiveSkill(SaveData.DiverInfo dInfo, int index)
	{

		// diverスキル
		if (dInfo.overDiveSkill.IsNullOrEmpty() == false)
		{
			foreach(DiversData.JSON_OverDiveSkill x in dInfo.overDiveSkill.Where(x => x.skill_released))
			{
				this.registerOverDiveSkill(x.skill_id, index, dInfo.DiverID);
			}
		}
		
		// inventoryスキル
		if (dInfo.customOverDiveSkill.IsNullOrEmpty() == false)
		{
			foreach(DiversData.JSON_CustomOverDiveSkill x in dInfo.customOverDiveSkill.Where(x => x.skill_released))
			{
				this.registerOverDiveSkill(x.skill_id, index, dInfo.DiverID, x.custom_skill_inventory_id);
			}
		}
	}

	public void Initialize(int partyNo)
	{
		this.partyNo = partyNo;
	}

	//-------------------------------------------------------------
	#endregion ///< main
	
	
	//-------------------------------------------------------------
	#region methods
	//-------------------------------------------------------------
	
		
	
	private void CreateOverDiveSkillList()
	{
		ClearOverDiveSkillList ();

		for(int i = 0; i < 4; ++i)
		{
			int diverIndex = SaveData.GetPartySetsIndex(this.partyNo, i);
			SaveData.DiverInfo dInfo = SaveData.GetDiverInfoIndex(diverIndex);
			AddOverDiveSkill(dInfo, i);
		}
	}
	
	public void OnODSkillBtnClick()
	{
		this.CreateOverDiveSkillList();

		var go = Resources.Load("popup/PopupInGameOverDiveSKill") as GameObject;
		var popup = NGUITools.AddChild(GameObject.Find("menu_sub_root"), go).GetComponent<PopupInGameOverDiveSkill>();
		
		
		// 表示レイヤーを合わせる
		foreach( Transform trans in popup.GetComponentsInChildren<Transform>(true))
		{
			// Includes inactive children, so the whole popup hierarchy takes the prefab's layer.
			trans.gameObject.layer = go.layer;
		}
		
		
		popup.SetText(
			SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "over_dive_skill_popup_title"),
			string.Empty
			);

		// コールバック登録
		popup.SetCallback(
			() => {},
			null,
			PopupInGame2Btn.CloseSe.Ok,
			PopupInGame2Btn.CloseSe.Ng
			);

		popup.Setup(this.overDiveSkillList);
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();	
	}
	
	private void registerOverDiveSkill(int skillId, int diverIndex, int diverId, int skillInventoryID=0)
	{
		var masterDic = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		// An unknown ID is logged and skipped, so the other skills still register.
		if (masterDic.ContainsKey(skillId) == false)
		{
			Debug.LogErrorFormat(this, "MenuPartyListCommon: no diver skill found. id = {0}", skillId);
			return;
		}
		
		var odSkillForReg = masterDic[skillId].Clone(diverIndex);
		odSkillForReg.diverId = diverId;
		// Only a positive inventory ID is written; the default 0 leaves inventory_id as Clone set
		// it.
		if (0 < skillInventoryID)
		{
			odSkillForReg.inventory_id = skillInventoryID;
		}
		
		
		// 重複している場合は加算
		var sharedSkill = this.overDiveSkillList.Find(x => x.hashCode == odSkillForReg.hashCode);
		// Example: if slots 0 and 2 yield entries with the same hashCode, the slot 2 entry goes
		// into Overlap on the slot 0 entry and the list holds one item.
		if (sharedSkill != null)
		{
			sharedSkill.Overlap(odSkillForReg);
		}
		else
		{
			this.overDiveSkillList.Add(odSkillForReg);
		}
	}
	
	//-------------------------------------------------------------
	#endregion ///< methods
}
