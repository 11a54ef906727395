/*
 * Holds the display data for one custom skill inventory entry. It copies the entry's IDs and looks
 * up the skill's master record for its icon, name, sell values and grade. When no master record
 * exists, those fields stay at their defaults: null strings and zeros.
 */
using System;
using UnityEngine;

public class PresetCSItemData
{
	public delegate void callbackSelect(int iid);

	public delegate void callbackProfile(int iid);

	private int m_Index;

	public Constant.MENU_DIVER_SCROLL curPage;

	public PresetCSItemData.callbackSelect Callback;

	public PresetCSItemData.callbackProfile CallbackProfile;

	public int id;

	public int skill_id;

	public int did;

	public string skill_icon;

	public string skill_name;

	public int sell_gold;

	public int sell_point;

	public int skill_atk;

	public int skillGrade;

	public int sellId;

	public int Index
	{
		get
		{
			return this.m_Index;
		}
		set
		{
			this.m_Index = value;
		}
	}

	public PresetCSItemData(ServerClientAPI.ResponseData.CustomSkillInventory data)
	{
		this.id = data.id;
		this.skill_id = data.skill_id;
		this.did = data.diver_inventory_id;
		OverDiveSkillData customSkillDataWithSkillID = SCAPI_CustomSkillList.GetCustomSkillDataWithSkillID(data.skill_id);
		if (customSkillDataWithSkillID != null)
		{
			this.skill_icon = customSkillDataWithSkillID.skill_icon;
			this.skill_name = customSkillDataWithSkillID.skill_name;
			this.sell_gold = customSkillDataWithSkillID.sell_get_coin;
			this.sell_point = customSkillDataWithSkillID.sell_exchange_point;
			this.skill_atk = SCAPI_CustomSkillList.GetSkillAtkWithInventoryID(data.id);
            // A skill with neither a previous nor a next skill gets grade -1, for example when
            // both `skill_prev_id` and `skill_next_id` are 0.
            this.skillGrade = ((customSkillDataWithSkillID.skill_prev_id == 0 && customSkillDataWithSkillID.skill_next_id == 0) ? -1 : customSkillDataWithSkillID.skill_grade);
		}
		// A `sellId` of 0 means the skill is not selected for sale.
		this.sellId = 0;
	}
}
