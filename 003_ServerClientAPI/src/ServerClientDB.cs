using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Master data from the server kept in memory: login bonuses, items and the diver growth tables,
/// with the diver stat, reinforce and sell estimates worked out from them.
/// </summary>
public class ServerClientDB : SingletonMonoBehaviour<ServerClientDB>
{
	public class LoginBonusInfo
	{
		public int id;
		public string icon_name;
		public int loginday;
		public string category;
		public int item_icon;
		public int item_category;
		public int item_id;
		public int item_level;
		public int item_amount;
		public string subject;
		public string message;
		public int status_flag;
	}

	public class ItemInfo
	{
		public int id;
		public string item_name;
		public int item_type;
		public int item_effect;
		public int item_icon;
		public string item_description;
	}

	/// <summary>
	/// Per grow type and level: the exp to reach the level and the stat rate (1.0 = base stats).
	/// </summary>
	[Serializable]
	public class _diverExp
	{
		public int grow_type;
		public int level;
		public int exp;
		public float status_rate;
	}

	[Serializable]
	public class _gameDataDiverExpTable
	{
		public int RESULT;
		public List<_diverExp> gameDataDiverExpTable = new List<_diverExp>();
	}

	/// <summary>
	/// Per material rarity: the exp a material gives and the coin a reinforce costs, each per
	/// material level.
	/// </summary>
	[Serializable]
	public class _diverExpReinforce
	{
		public int rarity;
		public int exp;
		public int price;
	}

	[Serializable]
	public class _diverExpReinforceTable
	{
		public int RESULT;
		public List<_diverExpReinforce> gameDataDiverExpReinforceTable = new List<_diverExpReinforce>();
	}

	/// <summary>
	/// Per material rarity: the chance (0-1) that the base diver's skill level rises.
	/// </summary>
	[Serializable]
	public class _diverSkillRateReinforce
	{
		public int rarity;
		public float rate;
	}

	[Serializable]
	public class _diverSkillRateReinforceTable
	{
		public int RESULT;
		public List<_diverSkillRateReinforce> gameDataDiverSkillRateReinforceTable = new List<_diverSkillRateReinforce>();
	}

	/// <summary>
	/// The last reinforce estimate.
	/// </summary>
	public class _ExpResult
	{
		public int exp;
		public int price;
		public int level;
	}

	public List<LoginBonusInfo> LoginBonusDayLists = new List<LoginBonusInfo>();
	public List<LoginBonusInfo> LoginBonusTotalDayLists = new List<LoginBonusInfo>();
	public Dictionary<int, ItemInfo> ItemInfoTable = new Dictionary<int, ItemInfo>();

	public _gameDataDiverExpTable gameDataDiverExpTable = new _gameDataDiverExpTable();
	public _diverExpReinforceTable diverExpReinforceTable = new _diverExpReinforceTable();
	public _diverSkillRateReinforceTable diverSkillRateReinforceTable = new _diverSkillRateReinforceTable();

	public _ExpResult ExpResult = new _ExpResult();

	/// <summary>
	/// No table is kept on the device: the master replies fill them, before the title's first
	/// load of the config calls this, so what they gave stays.
	/// </summary>
	public void LoadLocalData()
	{
	}

	/// <summary>
	/// The category's name (DiverDefine.Category): 0 a diver, above it the material cards in the
	/// order the exchange's filters give them (power-up, evolve, skill, parameter), which the
	/// evolve screen evolves several at once.
	/// </summary>
	public string DB_CategoryString(int category_id)
	{
		switch (category_id) {
		case 0:	return DiverDefine.Category.DIVER;
		case 1:	return DiverDefine.Category.GROW_EXP;
		case 2:	return DiverDefine.Category.GROW_EVOLVE;
		case 3:	return DiverDefine.Category.GROW_SKILL;
		case 4:	return DiverDefine.Category.GROW_PARAM;
		}
		return string.Empty;
	}

	DiversData.DiverData Master(int diverID)
	{
		return SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverID];
	}

	_diverExp ExpRow(int grow_type, int level)
	{
		return gameDataDiverExpTable.gameDataDiverExpTable.Find(x => x.grow_type == grow_type && x.level == level);
	}

	/// <summary>
	/// Sets the diver's hp, atk and heal for its DiverID and Level: the master's base stats times
	/// the level's rate (the base stats when the table has no row).
	/// </summary>
	public void GetDiverInfo(SaveData.DiverInfo info)
	{
		DiversData.DiverData master = Master(info.DiverID);
		_diverExp row = ExpRow(master.grow_type, info.Level);
		float rate = row != null ? row.status_rate : 1f;
		info.hp = Mathf.FloorToInt(master.base_life * rate);
		info.atk = Mathf.FloorToInt(master.base_attack * rate);
		info.heal = Mathf.FloorToInt(master.base_heal * rate);
	}

	/// <summary>
	/// The same for every diver the player has.
	/// </summary>
	public void GetDiverInfo()
	{
		foreach (SaveData.DiverInfo info in SaveData.Data.diverList) {
			GetDiverInfo(info);
		}
	}

	/// <summary>
	/// Estimates reinforcing the diver at baseIndex with the one at materialIndex (indexes in
	/// SaveData.Data.diverList) into ExpResult: the exp gained, the coin cost, the level reached and
	/// the skill-up chance.
	/// </summary>
	public void EstimateExpRainforce(int baseIndex, int materialIndex)
	{
		ExpResult = new _ExpResult();
		SaveData.DiverInfo baseInfo = SaveData.GetDiverInfoIndex(baseIndex);
		SaveData.DiverInfo material = SaveData.GetDiverInfoIndex(materialIndex);
		DiversData.DiverData baseMaster = Master(baseInfo.DiverID);
		DiversData.DiverData materialMaster = Master(material.DiverID);

		_diverExpReinforce reinforce = diverExpReinforceTable.gameDataDiverExpReinforceTable.Find(x => x.rarity == materialMaster.rarity);
		if (reinforce != null) {
			ExpResult.exp = reinforce.exp * material.Level;
			ExpResult.price = reinforce.price * material.Level;
		}

		// The highest level, up to the diver's maximum, whose exp the new total reaches.
		int exp = baseInfo.Exp + ExpResult.exp;
		ExpResult.level = baseInfo.Level;
		foreach (_diverExp row in gameDataDiverExpTable.gameDataDiverExpTable) {
			if (row.grow_type == baseMaster.grow_type && row.level > ExpResult.level && row.level <= baseMaster.max_level && row.exp <= exp) {
				ExpResult.level = row.level;
			}
		}
	}

	public void EStimateExpRainforceInventoryId(int baseInventoryId, int materialInventoryId)
	{
		EstimateExpRainforce(SaveData.DiverInventoryIDToIndex(baseInventoryId), SaveData.DiverInventoryIDToIndex(materialInventoryId));
	}

	/// <summary>
	/// The coin a diver sells for: its master's base price per level.
	/// </summary>
	public int GetPriceDiver(int index)
	{
		SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(index);
		return Master(info.DiverID).sell_base_price * info.Level;
	}

	/// <summary>
	/// The exchange points a diver sells for.
	/// </summary>
	public int GetDiverPoint(int index)
	{
		return Master(SaveData.GetDiverInfoIndex(index).DiverID).exchange_point;
	}
}
