/*
 * Fetches the cooperator list for the current session and, on success, rebuilds the saved
 * cooperator list from the reply. Open posts a path built from the ServerClient singleton's
 * session id, access token and current string parameter. Done parses the JSON reply into the
 * static Data and passes its time, token and result code to the base class. Only when RESULT is 1
 * and the connection is active does it clear SaveData.Data.cooperatorList and append every friend
 * entry, then every guest entry, as FriendInfo records.
 */
using System;
using System.Collections.Generic;

public class SCAPI_CooperatorList : SCAPI_Base
{
	[Serializable]
	public class _master_title_count
	{
		public int Eighteen;
		public int AttributionRed;
		public int AttributionBlue;
		public int AttributionGreen;
		public int AttributionLight;
		public int AttributionPurple;

		/// <summary>
		/// Sums all six counters; for example Eighteen 1, AttributionRed 2 and the rest 0 give 3,
		/// which Done stores as MasterCnt.
		/// </summary>
		public int getMaxCnt() {
			return 
				this.Eighteen +
				this.AttributionRed +
				this.AttributionBlue +
				this.AttributionGreen +
				this.AttributionLight +
				this.AttributionPurple;
		}
	}

	[Serializable]
	public class _COOPERATOR_LIST_FRIEND
	{
		/// <summary>
		/// Starts at 2, and keeps that value wherever the parsed reply does not assign it.
		/// </summary>
		public int friend_list_id = 2;
		public int friend_user_id = 2;
		public string user_name;
		public int user_rank;
		public int user_exp;
		public int user_stage_clear;
		public long last_login_at;
		public long last_play_at;
		public int diver_inventory_id;
		public int diver_id;
		public int diver_attribution;
		public int diver_cost;
		public int diver_rarity;
		public string diver_name;
		public int diver_level;
		public int diver_exp;
		public int diver_attack;
		public int diver_life;
		public int diver_heal;
		public int diver_skill_level;
		public int cooperate_reward_point_owner;
		public int cooperate_reward_point;
		public int diver_life_promote;
		public int diver_attack_promote;
		public int diver_heal_promote;
		public int diver_overlap_reinforce_count;
		public int diver_param_promote_count;
		public int diver_param_promote_reset_count;
		public int grade_level;
		/// <summary>
		/// Done calls getMaxCnt on this without a null check, so each entry is expected to carry
		/// it.
		/// </summary>
		public _master_title_count master_title_count;
		public int custom_od_skill_release_count;
		/// <summary>
		/// Done hands these lists to FriendInfo by reference, not as copies.
		/// </summary>
		public List<DiversData.JSON_OverDiveSkill> overdiveSkill;
		public List<DiversData.JSON_CustomOverDiveSkill> customOverdiveSkill;
	}

	[Serializable]
	public class _COOPERATOR_LIST_GUEST
	{
		public int user_id;
		public string fb_id;
		public string user_name;
		public int user_rank;
		public int user_exp;
		public int stage_clear;
		public long last_login_at;
		public long last_play_at;
		public int diver_inventory_id;
		public int diver_id;
		public int diver_attribution;
		public int diver_cost;
		public int diver_rarity;
		public string diver_name;
		public int diver_level;
		public int diver_exp;
		public int diver_attack;
		public int diver_life;
		public int diver_heal;
		public int diver_skill_level;
		public int cooperate_reward_point_owner;
		public int cooperate_reward_point;
		public int diver_life_promote;
		public int diver_attack_promote;
		public int diver_heal_promote;
		public int diver_overlap_reinforce_count;
		public int diver_param_promote_count;
		public int diver_param_promote_reset_count;
		public int grade_level;
		public _master_title_count master_title_count;
		public int custom_od_skill_release_count;
		public List<DiversData.JSON_OverDiveSkill> overdiveSkill;
		public List<DiversData.JSON_CustomOverDiveSkill> customOverdiveSkill;
	}

	[Serializable]
	public class CooperatorList
	{
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
		/// <summary>
		/// Both lists start empty, so Done's loops run zero times when a reply leaves them unset.
		/// </summary>
		public List<_COOPERATOR_LIST_FRIEND> COOPERATOR_LIST_FRIEND = new List<_COOPERATOR_LIST_FRIEND>();
		public List<_COOPERATOR_LIST_GUEST> COOPERATOR_LIST_GUEST = new List<_COOPERATOR_LIST_GUEST>();
	}

	/// <summary>
	/// Holds only the most recent parsed reply; each Done call replaces it.
	/// </summary>
	public static SCAPI_CooperatorList.CooperatorList Data;

	public SCAPI_CooperatorList()
	{
	}

	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// No slash separates the access token from currentStringParam in this path.
		string data = string.Format("/game/coop/list/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + this.sc.currentStringParam);
		this.sc.createConnectPost_SID(data, null);
	}

	public override bool Done(string res)
	{
		SCAPI_CooperatorList.Data = LitJson.JsonMapper.ToObject<SCAPI_CooperatorList.CooperatorList>(res);
		// Time, token and result code are applied before RESULT is checked, so a failed reply
		// still updates them.
		base.UpdateTime(SCAPI_CooperatorList.Data.CURRENT_TIME);
		base.UpdateToken(SCAPI_CooperatorList.Data.ACCESS_TOKEN_REGEN);
		base.ResultCode(SCAPI_CooperatorList.Data.RESULT);
		if (SCAPI_CooperatorList.Data.RESULT == 1)
		{
			// When the connection is inactive, the saved list is left untouched but Done still
			// returns true.
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
				// Clearing first makes the saved list hold only this reply's entries, with friends
				// before guests.
				SaveData.Data.cooperatorList.Clear();
				foreach (SCAPI_CooperatorList._COOPERATOR_LIST_FRIEND current in SCAPI_CooperatorList.Data.COOPERATOR_LIST_FRIEND)
				{
					SaveData.FriendInfo friendInfo = new SaveData.FriendInfo();
					// Type separates friends from guests within the one shared list.
					friendInfo.Type = "friend";
					friendInfo.FriendListID = current.friend_list_id;
					friendInfo.UserID = current.friend_user_id;
					friendInfo.UserName = current.user_name;
					friendInfo.Rank = current.user_rank;
					friendInfo.PlayTime = current.last_play_at;
					friendInfo.InventoryDID = current.diver_inventory_id;
					friendInfo.DiverID = current.diver_id;
					friendInfo.Cost = current.diver_cost;
					friendInfo.Level = current.diver_level;
					friendInfo.LifePromote = current.diver_life_promote;
					friendInfo.AttackPromote = current.diver_attack_promote;
					friendInfo.HealPromote = current.diver_heal_promote;
					friendInfo.OverlapCount = current.diver_overlap_reinforce_count;
					friendInfo.SkillLevel = current.diver_skill_level;
					friendInfo.GradeLevel = current.grade_level;
					friendInfo.MasterCnt = current.master_title_count.getMaxCnt();
					// GachaPoint comes from cooperate_reward_point_owner; cooperate_reward_point
					// is not copied.
					friendInfo.GachaPoint = current.cooperate_reward_point_owner;
					friendInfo.custom_od_skill_release_count = current.custom_od_skill_release_count;
					// Only a non-empty list replaces FriendInfo's own value; a null or empty one
					// leaves that value as it was.
					if(!current.overdiveSkill.IsNullOrEmpty()) {
						friendInfo.overDiveSkill = current.overdiveSkill;
					}
					if(!current.customOverdiveSkill.IsNullOrEmpty()) {
						friendInfo.customOverDiveSkill = current.customOverdiveSkill;
					}
					SaveData.Data.cooperatorList.Add(friendInfo);
				}
				foreach (SCAPI_CooperatorList._COOPERATOR_LIST_GUEST current2 in SCAPI_CooperatorList.Data.COOPERATOR_LIST_GUEST)
				{
					SaveData.FriendInfo friendInfo = new SaveData.FriendInfo();
					friendInfo.Type = "guest";
					// Guests have no friend list entry, so FriendListID is set to 0.
					friendInfo.FriendListID = 0;
					friendInfo.UserID = current2.user_id;
					friendInfo.UserName = current2.user_name;
					friendInfo.Rank = current2.user_rank;
					friendInfo.PlayTime = current2.last_play_at;
					friendInfo.InventoryDID = current2.diver_inventory_id;
					friendInfo.DiverID = current2.diver_id;
					friendInfo.Cost = current2.diver_cost;
					friendInfo.Level = current2.diver_level;
					friendInfo.LifePromote = current2.diver_life_promote;
					friendInfo.AttackPromote = current2.diver_attack_promote;
					friendInfo.HealPromote = current2.diver_heal_promote;
					friendInfo.OverlapCount = current2.diver_overlap_reinforce_count;
					friendInfo.SkillLevel = current2.diver_skill_level;
					friendInfo.GradeLevel = current2.grade_level;
					friendInfo.MasterCnt = current2.master_title_count.getMaxCnt();
					friendInfo.GachaPoint = current2.cooperate_reward_point_owner;
					// Same rule as for friends: a null or empty list is not assigned.
					if (current2.overdiveSkill != null && 0 < current2.overdiveSkill.Count)
					{
						friendInfo.overDiveSkill = current2.overdiveSkill;
					}
					friendInfo.custom_od_skill_release_count = current2.custom_od_skill_release_count;
					// For guests this list is assigned whenever it is non-null, including when it
					// is empty.
					if (current2.customOverdiveSkill != null)
					{
						friendInfo.customOverDiveSkill = current2.customOverdiveSkill;
					}
					SaveData.Data.cooperatorList.Add(friendInfo);
				}
			}
			// True means RESULT was 1, whether or not the saved list was rebuilt.
			return true;
		}
		return false;
	}
}
