/*
 * Fetches gacha probability data and diver lists from the server, and turns individual diver
 * entries into save-data records. Open builds a GET path from the session ID, access token and
 * current parameter. Done parses the reply with LitJson into the static Data and passes on the
 * server time, a regenerated token and the result code. The static lookup helpers read Data
 * without a null check, so they are only usable once a response has been parsed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.Linq;

/// <summary>
/// 確率情報をサーバから取得する
/// </summary>
public class SCAPI_GachaProbabilityList : SCAPI_Base
{
	/// <summary>
	/// Null until the first Done, and replaced by each later reply.
	/// </summary>
	public static UserDiverList Data = null;

	public override void Open ()
	{
		sc = ServerClient.Instance;
        // With session "S", token "T" and parameter "P", the path becomes
        // "/gacha/get/probability/S@T/P".
        sc.createConnectGet("/gacha/get/probability/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}

    [System.Serializable]
    public class UserDiverList
	{
		public int RESULT;
		/// <summary>
		/// The _SP fields are a second probability set and diver list, and GetDiverInfoWithID reads
		/// them when isSpecial is true.
		/// </summary>
		public Probability PROBABILITY = new Probability();
		public System.Collections.Generic.List<DIVER_DATA> DIVERS_DATA = new System.Collections.Generic.List<DIVER_DATA>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
        public Probability PROBABILITY_SP = new Probability();
        public System.Collections.Generic.List<DIVER_DATA> DIVERS_DATA_SP = new System.Collections.Generic.List<DIVER_DATA>();
	}

	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<UserDiverList> (res);

		// Time, token and result code are passed on before RESULT is checked, so they are applied
		// even when the request failed.
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);

		// Only RESULT 1 fires the one-shot success callback and returns true; any other value
		// returns false.
		if (Data.RESULT == 1)
        {
            OnSuccessOneShot();
            return true;
		}

		return false;
	}
    public static SaveData.DiverInfo GetDiverInfoWithID(int diverID, bool isSpecial)
    {
        // FirstOrDefault returns the first entry with a matching diver_id, so later duplicates are
        // ignored; if nothing matches, the method returns null.
        var dd = isSpecial ? Data.DIVERS_DATA_SP : Data.DIVERS_DATA;
        DIVER_DATA item = dd.FirstOrDefault(x => x.diver_id == diverID);
        if (item != null)
        {
            return GetDiverInfoWithDiverData(item);
        }
        return null;
    }
    /// <summary>
    /// Copies a chosen subset of fields into a new DiverInfo; DIVER_DATA fields not assigned here,
    /// such as exp or rarity, are not carried over.
    /// </summary>
    public static SaveData.DiverInfo GetDiverInfoWithDiverData(DIVER_DATA item)
    {
        SaveData.DiverInfo nd = new SaveData.DiverInfo();
        nd.DiverID = item.diver_id;
        nd.Level = item.diver_level;
        nd.SkillLevel = item.diver_skill_level;
        nd.InventoryDID = item.id;
        nd.hp = item.diver_life;
        nd.diver_life_promote = item.diver_life_promote;
        nd.atk = item.diver_attack;
        nd.diver_attack_promote = item.diver_attack_promote;
        nd.heal = item.diver_heal;
        nd.diver_heal_promote = item.diver_heal_promote;
        nd.overlap_count = item.diver_overlap_reinforce_count;
        nd.diver_max_level = item.diver_max_level;
        nd.diver_max_level_over = item.diver_max_level_over;
        nd.diver_max_level_over_limit = item.diver_max_level_over_limit;
        nd.custom_od_skill_release_count = item.custom_od_skill_release_count;
        nd.probability = item.diver_probability;
        // The skill lists are assigned only when non-empty, and otherwise DiverInfo keeps its own
        // default. Assignment shares the list reference rather than copying it.
        if (!item.overdiveSkill.IsNullOrEmpty()) {
            nd.overDiveSkill = item.overdiveSkill;
        }
        if (!item.customOverdiveSkill.IsNullOrEmpty()) {
            nd.customOverDiveSkill = item.customOverdiveSkill;
        }
        return nd;
    }
    
    [System.Serializable]
    public class _USER_CUSTOM_SKILL
    {
       public int id;
       public int skill_id;
       public int diver_inventory_id;
       public int slot_id;
       public int skill_atk;
       public int skill_grade;
       public int custom_skill_flag;
       public string skill_icon;
       public string skill_name;
       public int sell_get_coin;
       public int sell_exchange_point;
    }
}

/// <summary>
/// LitJson maps the fields by name, so they must match the keys of each diver entry in the
/// response.
/// </summary>
public class DIVER_DATA
{
    public int id;
    public int diver_id;
    public int diver_level;
    public int diver_exp;
    public int diver_life;
    public int diver_life_promote;
    public int diver_attack;
    public int diver_attack_promote;
    public int diver_heal;
    public int diver_heal_promote;
    public int diver_skill_auto;
    public int diver_skill_auto_level;
    public int diver_skill;
    public int diver_skill_level;
    public int diver_overlap_reinforce_count;
    public int diver_param_promote_count;
    public int diver_param_promote_reset_count;
    public int diver_custom_skill_slot;
    public string diver_name;
    public int diver_rarity;
    public int diver_max_rarity;
    public int diver_cost;
    public int diver_base_life;
    public int diver_base_attack;
    public int diver_base_heal;
    public int diver_category_id;
    public int diver_attribution;
    public int diver_attribution_sub;
    public int diver_grow_type;
    public int diver_max_level;
    public int diver_max_level_over_limit;
    public int diver_evolve;
    public int diver_evolve_id;
    public int diver_evolve_cost;
    public int diver_evolve_card1;
    public int diver_evolve_card2;
    public int diver_evolve_card3;
    public int diver_evolve_card4;
    public int diver_evolve_card5;
    public int sell_flag;
    public int evolve_num;
    public int evolve_num_status;
    public int param_promote_grade;
    public int param_promote_evolve_flag;
    public int param_promote_evolve_id;
    public int param_promote_evolve_cost;
    public int param_promote_limit_count;
    public int param_promote_reset_cost;
    public System.Collections.Generic.List<int> diver_overlap_reinforce_card_ids;
    public int overlap_reinforce_only_flag;
    public int diver_overlap_reinforce_limit_count;
    public int custom_od_skill_release_count;
    public System.Collections.Generic.List<int> custom_skill_slot_release_card_ids;
    public int diver_max_level_over;
    public int exchange_point;
    
    public System.Collections.Generic.List<DiversData.JSON_OverDiveSkill> overdiveSkill;
    public System.Collections.Generic.List<DiversData.JSON_CustomOverDiveSkill> customOverdiveSkill;
    public string diver_probability;
}
