/*
 * Serializable data holder for one diver's stats, name and skill lists, with no behaviour of its
 * own; both lists start empty rather than null, so callers can add to them directly.
 */
using System.Collections.Generic;

[System.Serializable]
public class DIVER_PARAM
{
	public int diver_id;
	public int diver_level = 1;
	public int diver_skill_level = 1;
	public int diver_life;
	public int diver_life_promote;
	public int diver_attack;
	public int diver_attack_promote;
	public int diver_heal;
	public int diver_heal_promote;
	public string diver_name;
	public int diver_overlap_reinforce_count;
	//ダイバーが持っているオーバーダイブスキル
	public List<DiversData.JSON_OverDiveSkill> overdiveSkill = new List<DiversData.JSON_OverDiveSkill>();
	//ダイバーが持っているカスタムオーバーダイブスキル
	public List<DiversData.JSON_CustomOverDiveSkill> customOverdiveSkill = new List<DiversData.JSON_CustomOverDiveSkill>();
	//カスタム達成状況系
	public int custom_od_skill_release_count = 99;
}
