/*
 * One ranking reward row for ranks ranking_start to ranking_end of a schedule and stage. The
 * read-only properties just return the matching snake_case fields. item_info and diver_info start
 * null and stay so unless the reply fills them, and reward_item_level defaults to 0.
 */
using System;

namespace ServerClientAPI.ResponseData
{
	[System.Serializable]
	public class SpecialRankingRewardData : IReward
	{
		public int id;
		public int schedule_master_id;
		public int stage_master_id;
		public int stage_id;
		public int ranking_start;
		public int ranking_end;
		public int reward_category;
		public int reward_item_icon;
		public int reward_item_id;
		public int reward_item_level = 0;//報酬アイテムのレベル
		public int reward_item_amount;
		public string subject;
		public RewardItem		item_info		= null;		//アイテム情報
		public RewardDiver	diver_info		= null;		//ダイバー情報

		/// <summary>
		/// These getters add no logic, so the fields themselves must carry the JSON key names.
		/// </summary>
		public int ID { get { return  id; } }
		public int Category { get { return reward_category; } }
		public int ItemIcon { get { return reward_item_icon; } }
		public int ItemId { get { return reward_item_id; } }
		public int ItemLevel { get { return reward_item_level; } }
		public int ItemAmount { get { return reward_item_amount; } }
		public string Subject { get { return subject; } }
		public RewardItem ItemInfo { get { return item_info; } }
		public RewardDiver DiverInfo { get { return diver_info; } }
	}
}
