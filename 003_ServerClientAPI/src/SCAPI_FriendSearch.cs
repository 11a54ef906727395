/*
 * Searches user profiles on the server and stores the matches as guest entries in a static saved
 * list. Open sends a GET whose last path segment is currentStringParam. Done parses the reply into
 * the static Data and passes time, token and result code to the base class. On result 1 with an
 * active connection, it replaces SaveData.friendSearchList with one FriendInfo for each returned
 * user.
 */
using System;
using System.Collections.Generic;
using LitJson;
using ServerClientAPI.ResponseData;
using UnityEngine;

public class SCAPI_FriendSearch : SCAPI_Base
{
	[Serializable]
	public class _gradePointList
	{
		public int season_id;
		
		public int grade_point;
		
		public int grade_level;
		
		public int grade_rank;
		
		public string season_name;
	}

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
		/// Maps index 0 to Eighteen and 1 to 5 to the Red, Blue, Green, Light and Purple counters
		/// in that order; any other index, negatives included, yields 0, so out-of-range lookups
		/// need no check.
		/// </summary>
		public int getValueFromIndex(int idx)
		{
			switch (idx)
			{
			case 0:
				return this.Eighteen;
			case 1:
				return this.AttributionRed;
			case 2:
				return this.AttributionBlue;
			case 3:
				return this.AttributionGreen;
			case 4:
				return this.AttributionLight;
			case 5:
				return this.AttributionPurple;
			default:
				return 0;
			}
		}
	}

	[Serializable]
	public class _SEARCH_USER_LIST
	{
		public int user_id = 2;
		
		public string user_name = string.Empty;
		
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
		
		public int goddess_id;
		
		public int total_stars;
		
		public int grade_level;
		
		public SCAPI_FriendSearch._master_title_count master_title_count;
		
		/// <summary>
		/// Holds per-season grade data and starts empty, so a reply without this key still leaves a
		/// list to iterate.
		/// </summary>
		public List<SCAPI_FriendSearch._gradePointList> gradePointList = new List<SCAPI_FriendSearch._gradePointList>();
	}

	[Serializable]
	public class FriendSearch
	{
		public int RESULT;
		
		public int SEARCH_COUNT;
		
		public string ACCESS_TOKEN_REGEN;
		
		public long CURRENT_TIME;
		
		public List<SCAPI_FriendSearch._SEARCH_USER_LIST> SEARCH_USER_LIST = new List<SCAPI_FriendSearch._SEARCH_USER_LIST>();
	}

	public static SCAPI_FriendSearch.FriendSearch Data;

	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// Unlike the friend list and request calls, this one is a GET with no body.
		this.sc.createConnectGet_SID("/user/profile/search/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam);
	}
	
	public override bool Done(string res)
	{
		SCAPI_FriendSearch.Data = JsonMapper.ToObject<SCAPI_FriendSearch.FriendSearch>(res);
		this.UpdateTime(SCAPI_FriendSearch.Data.CURRENT_TIME);
		this.UpdateToken(SCAPI_FriendSearch.Data.ACCESS_TOKEN_REGEN);
		this.ResultCode(SCAPI_FriendSearch.Data.RESULT);
		switch (SCAPI_FriendSearch.Data.RESULT)
		{
		case 1:
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
				// The search list is a static on SaveData, not part of SaveData.Data, and is
				// cleared so that each search replaces the previous results.
				SaveData.friendSearchList.Clear();
				foreach (SCAPI_FriendSearch._SEARCH_USER_LIST current in SCAPI_FriendSearch.Data.SEARCH_USER_LIST)
				{
					// Found users are tagged "guest", the same tag given to received requests.
					SaveData.FriendInfo value = new SaveData.FriendInfo
						{
							Type = "guest"
						};
					value.UserName = current.user_name;
					value.UserID = current.user_id;
					// FriendListID is fixed at 0 for search hits; message, stars, title counts and
					// grade points are not copied.
					value.FriendListID = 0;
					value.Rank = current.user_rank;
					value.DiverID = current.diver_id;
					value.Level = current.diver_level;
					value.Cost = current.diver_cost;
					value.ClearStageNo = current.user_stage_clear;
					value.PlayTime = current.last_play_at;
					value.LifePromote = current.diver_life_promote;
					value.AttackPromote = current.diver_attack_promote;
					value.LifePromote = current.diver_life_promote;
					value.OverlapCount = current.diver_overlap_reinforce_count;
					value.GradeLevel = current.grade_level;
					SaveData.friendSearchList.Add(value);
				}
			}
			return true;
		// Result -9011 counts as handled but leaves friendSearchList as it was, so the previous
		// results remain.
		case -9011:
			return true;
		}
		// Every other code reports failure.
		return false;
	}
}
