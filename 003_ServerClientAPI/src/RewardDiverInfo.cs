/*
 * Carries the stats of a diver offered as a reward, as serializable fields. Both skill lists start
 * empty rather than null, and custom_od_skill_release_count holds -1 until something assigns it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RewardDiverInfo
{
	public int id;
	public int category_id;
	public string name = string.Empty;
	public int rarity;
	public int cost;
	public int grow_type;
	public int attribution;
	public int base_life;
	public int base_attack;
	public int base_heal;
	public int max_level;
	public int diver_skill_level;
	public int diver_overdive;
	public int diver_param_promote_atk;
	public int diver_param_promote_life;
	public int diver_param_promote_heal;
	public int custom_od_skill_release_count = -1;
	public List<DiversData.JSON_OverDiveSkill>	overdiveSkill = new List<DiversData.JSON_OverDiveSkill>();
	public List<DiversData.JSON_CustomOverDiveSkill>	customOverdiveSkill = new List<DiversData.JSON_CustomOverDiveSkill>();
}
