/*
 * Requests the player's friend list from the server and copies it into saved data. Open posts to
 * the friend list path, built from the session id, the access token and the caller-set
 * currentStringParam. Done parses the JSON reply into the static Data and passes its time, token
 * and result code to the base class. On result 1 with an active connection, it rebuilds
 * SaveData.Data.friendList from the accepted entries and SaveData.Data.noticeList from the
 * received ones. Entries in FRIEND_LIST_APPLICATE are parsed but not copied anywhere here.
 */
using System;
using System.Collections.Generic;
using LitJson;
using ServerClientAPI.ResponseData;
using UnityEngine;

public class SCAPI_FriendList : SCAPI_Base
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

		public _master_title_count()
		{
		}
		
		/// <summary>
		/// Sums the six per-attribute title counters into one total, which the list builders store
		/// as MasterCnt; counts of 1, 2, 0, 0, 3 and 0 give 6.
		/// </summary>
		public int getMaxCnt()
		{
			return this.Eighteen + this.AttributionRed + this.AttributionBlue + this.AttributionGreen + this.AttributionLight + this.AttributionPurple;
		}
	}

	[Serializable]
	public class _FRIEND_LIST
	{
		public int friend_list_id = 2;
		
		public int friend_user_id = 2;
		
		public string user_name = string.Empty;
		
		public string user_message = string.Empty;
		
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
		
		public int diver_attack_promote;
		
		public int diver_life_promote;
		
		public int diver_heal_promote;
		
		public int diver_overlap_reinforce_count;
		
		public long friend_list_created_at;
		
		public int total_stars;
		
		public int grade_level;
		
		public int diver_skill_level;
		
		public SCAPI_FriendList._master_title_count master_title_count;
		
		public AttributeLeader friend_attribute_leader;
		
		public List<ClearStage> clear_stage_list;
	}

	[Serializable]
	public class FriendList
	{
		public int RESULT;
		
		public int FRIEND_COUNT;
		
		public int FRIEND_COUNT_RECEIVED;
		
		public int FRIEND_LIMIT_COUNT;
		
		public string ACCESS_TOKEN_REGEN;
		
		public long CURRENT_TIME;
		
		public List<SCAPI_FriendList._FRIEND_LIST> FRIEND_LIST_ACCEPTED = new List<SCAPI_FriendList._FRIEND_LIST>();
		
		public List<SCAPI_FriendList._FRIEND_LIST> FRIEND_LIST_APPLICATE = new List<SCAPI_FriendList._FRIEND_LIST>();
		
		public List<SCAPI_FriendList._FRIEND_LIST> FRIEND_LIST_RECEIVED = new List<SCAPI_FriendList._FRIEND_LIST>();
	}

	/// <summary>
	/// Holds the last parsed reply, shared statically; each Done replaces it, and UpdateFriendList
	/// reads it, so it stays in use after Done returns.
	/// </summary>
	public static SCAPI_FriendList.FriendList Data;

	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// currentStringParam must be set on the shared ServerClient before Open, because it
		// becomes the last path segment.
		this.sc.createConnectPost_SID("/friend/list/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null);
	}
	
	public override bool Done(string res)
	{
		SCAPI_FriendList.Data = JsonMapper.ToObject<SCAPI_FriendList.FriendList>(res);
		// Time, token and result code are passed on before the result is checked, so they are
		// applied even when the request failed.
		this.UpdateTime(SCAPI_FriendList.Data.CURRENT_TIME);
		this.UpdateToken(SCAPI_FriendList.Data.ACCESS_TOKEN_REGEN);
		this.ResultCode(SCAPI_FriendList.Data.RESULT);
		if (SCAPI_FriendList.Data.RESULT == 1)
		{
			// The saved lists are rebuilt only while the connection is active, yet result 1 still
			// reports success without a rebuild.
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
				SCAPI_FriendList.UpdateFriendList(SCAPI_FriendList.Data.FRIEND_LIST_ACCEPTED);
				SCAPI_FriendList.UpdateNoticeList(SCAPI_FriendList.Data.FRIEND_LIST_RECEIVED);
			}
			return true;
		}
		return false;
	}

	public static void UpdateFriendList(List<SCAPI_FriendList._FRIEND_LIST> list)
	{
		// The list is cleared first, so the saved list holds only the latest accepted entries,
		// with none left over from earlier calls.
		SaveData.Data.friendList.Clear();
		// The loop reads the static Data and not the argument, so Done must have parsed a reply
		// before this runs.
		foreach (SCAPI_FriendList._FRIEND_LIST current in SCAPI_FriendList.Data.FRIEND_LIST_ACCEPTED)
		{
			// Accepted entries are tagged "friend", while UpdateNoticeList tags received ones
			// "guest".
			SaveData.FriendInfo value = new SaveData.FriendInfo
				{
					Type = "friend"
				};
			value.UserName = current.user_name;
			value.UserMessage = current.user_message;
			value.UserID = current.friend_user_id;
			value.FriendListID = current.friend_list_id;
			value.Rank = current.user_rank;
			value.DiverID = current.diver_id;
			value.Level = current.diver_level;
			value.Cost = current.diver_cost;
			value.ClearStageNo = current.user_stage_clear;
			value.PlayTime = current.last_play_at;
			value.TotalStars = current.total_stars;
			// TotalStars2 gets the same star total as TotalStars.
			value.TotalStars2 = current.total_stars;
			value.LifePromote = current.diver_life_promote;
			value.AttackPromote = current.diver_attack_promote;
			value.LifePromote = current.diver_life_promote;
			value.OverlapCount = current.diver_overlap_reinforce_count;
			value.GradeLevel = current.grade_level;
			value.SkillLevel = current.diver_skill_level;
			// Every entry must carry master_title_count, because getMaxCnt is called on it
			// directly.
			value.MasterCnt = current.master_title_count.getMaxCnt();
			value.attributeLeader = new AttributeLeader();
			value.attributeLeader = current.friend_attribute_leader;
			// The stage list is copied into a new list, so changing the saved list leaves the
			// response unchanged, though the ClearStage items are shared; a null clear_stage_list
			// makes the List constructor throw.
			value.clearStageList = new List<ClearStage>(current.clear_stage_list);
			SaveData.Data.friendList.Add(value);
		}
	}

	public static void UpdateNoticeList(List<SCAPI_FriendList._FRIEND_LIST> list)
	{
		// Uses the same mapping as UpdateFriendList, but reads its argument, writes to noticeList
		// and does not set TotalStars2.
		SaveData.Data.noticeList.Clear();
		foreach (SCAPI_FriendList._FRIEND_LIST current in list)
		{
			SaveData.FriendInfo value = new SaveData.FriendInfo
				{
					Type = "guest"
				};
			value.UserName = current.user_name;
			value.UserMessage = current.user_message;
			value.UserID = current.friend_user_id;
			value.FriendListID = current.friend_list_id;
			value.Rank = current.user_rank;
			value.DiverID = current.diver_id;
			value.Level = current.diver_level;
			value.Cost = current.diver_cost;
			value.ClearStageNo = current.user_stage_clear;
			value.PlayTime = current.last_play_at;
			value.TotalStars = current.total_stars;
			value.LifePromote = current.diver_life_promote;
			value.AttackPromote = current.diver_attack_promote;
			value.LifePromote = current.diver_life_promote;
			value.OverlapCount = current.diver_overlap_reinforce_count;
			value.GradeLevel = current.grade_level;
			value.SkillLevel = current.diver_skill_level;
			value.MasterCnt = current.master_title_count.getMaxCnt();
			value.attributeLeader = new AttributeLeader();
			value.attributeLeader = current.friend_attribute_leader;
			value.clearStageList = new List<ClearStage>(current.clear_stage_list);
			SaveData.Data.noticeList.Add(value);
		}
	}
}
