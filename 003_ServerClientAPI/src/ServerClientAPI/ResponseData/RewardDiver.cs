/*
 * Diver reward details: identity, rarity, cost, growth, base stats, level cap, skill and overdive
 * levels, overdive skill list and promote values. The list, the promote values and the custom
 * skill object start initialized.
 */
using System;
using System.Collections.Generic;

namespace ServerClientAPI.ResponseData
{
	/**
		ダイバー情報
	*/
	[System.Serializable]
	public class RewardDiver
	{
		public int	id;
		public int	category_id;
		public string	name;
		public int	rarity;
		public int	cost;
		public int	grow_type;
		public int	attribution;
		public int	base_life;
		public int	base_attack;
		public int	base_heal;
		public int	max_level;

		public int	diver_skill_level;//ダイバースキルレべル
		public int	diver_overdive;			// 起動時
		public List<DiversData.JSON_OverDiveSkill>	overdiveSkill = new List<DiversData.JSON_OverDiveSkill>();
			
	 	public int	diver_param_promote_atk		= 0;
	 	public int	diver_param_promote_life	= 0;
	 	public int	diver_param_promote_heal	= 0;
		
		//単極カスタム：-1はカスタムスキル対応前
		public int						 custom_od_skill_release_count			= -1;
		public DiversData.JSON_CustomOverDiveSkill	 customOverdiveSkill	 = new DiversData.JSON_CustomOverDiveSkill();
	}
}
