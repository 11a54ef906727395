/*
 * Sends a session-authenticated request for event stage entrance data and parses the JSON reply
 * into the static Data, which every instance and caller shares. Open posts the request and sets
 * RESULT to 0. Done replaces Data, passes the time, token and result code to the base class, and
 * reports success only for RESULT 1. The static check/update pairs then compare the stage ids in
 * the current Data with SaveData's specialStageList. Each check returns true when some id is
 * missing from that list, and each update adds the missing ids and saves.
 */
using System.Collections.Generic;
using LitJson;

public class SCAPI_EventStageEntrance : SCAPI_Base
{
	[System.Serializable]
	public class _STAGE_ENTRANCE_BANNER_LIST
	{
		public int banner_type;
		public string banner_image;
		public int banner_link_type;
		public string banner_link_url;
		public int stage_type;
		public int schedule_master_id;
		public int stage_master_id;
		public long enabled_at;
		public long disabled_at;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA event_ap;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA event_reward_rate_mid;
	}

	[System.Serializable]
	public class _WEEK_STAGE_INFO
	{
		public int id;
		public int enable_weekday;
		public string stage_name;
		public string chapter_title;
		public long event_start_at;
		public long event_end_at;
		public int enable_flag;
		public int ip_flag;
		public string banner_url;
		public int banner_info_enable;
		public string  banner_info_url;
		public string banner_info_link_url;
		public List<int> sp_auto_skill_diver_ids;
		public int overlap_reinforce_lucky_flag;
		public long event_close_at;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA event_ap;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA event_exp;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA event_coin;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA event_drop_rate_mid;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA event_drop_rate_big;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA event_treasurebox_drop_rate;
		public bool isAllStageClear;
		public int playCountTotal;
	}

	[System.Serializable]
	public class EventStageEntranceResult
	{
		public int RESULT;
		// ==================
		// (TERM) EVENT STAGE
		public List<int> SP_STAGE_NORMAL_LIST = new List<int>();				// Normal List
		public List<int> SP_STAGE_KEYLOCKED_LIST = new List<int>();				// KeyLocked List
		public List<int> SP_STAGE_CHALLENGE_LIST = new List<int>();				// Challenge List
		public List<SCAPI_EventStageEntrance._STAGE_ENTRANCE_BANNER_LIST> STAGE_ENTRANCE_BANNER_LIST;	// Banner List
		// (WEEK) EVENT STAGE
		public List<int> WEEK_STAGE_LIST = new List<int>();						// Week List
		public SCAPI_EventStageEntrance._WEEK_STAGE_INFO WEEK_STAGE_INFO;
		// (CORPORATE) EVENT STAGE
		public List<int> SUBSTORY_STAGE_LIST = new List<int>(); 				// Substory List
		// COMMON
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	/// <summary>
	/// Before any reply, Data is a default object: the three term lists, the week list and the
	/// substory list are empty, but the banner list and WEEK_STAGE_INFO are null. The static checks
	/// therefore return false until Done has run.
	/// </summary>
	public static EventStageEntranceResult Data = new EventStageEntranceResult();

	public SCAPI_EventStageEntrance()
	{
	}

	public override void Open()
	{
		sc = ServerClient.Instance;
		// The session id and access token go in the URL path, joined by '@', and no post fields
		// are sent.
		sc.createConnectPost_SID("/game/eventstage/entrance/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);

		// This resets RESULT on the shared Data but keeps the lists from the previous reply. The
		// static guards only reject -1, so those older lists stay usable while the request is in
		// flight.
		Data.RESULT = 0;
	}

	public override bool Done(string res)
	{
		// The parsed object replaces the old Data outright, so readers holding the previous
		// instance no longer see updates.
		Data = JsonMapper.ToObject<EventStageEntranceResult>(res);

		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		// Any other code has already gone through ResultCode but counts as failure here.
		return Data.RESULT == 1;
	}

	// -----------------------------------------------------------------//
	/// EVENT STAGE
	// -----------------------------------------------------------------//
	#region (TERM) EVENT STAGE

	/// <summary>
	/// (기간한정) 이벤트 스테이지 업데이트 가능한가?
	/// </summary>
	public static bool IsUpdateEventTermStage(TermStageType type)
	{
		// A null Data or a RESULT of -1 means there is nothing to compare. A RESULT of 0 set by
		// Open does not stop the check.
		if(Data == null || Data.RESULT == -1) return false;
		
		var list = getTermStageList(type);
		// Example: the list holds {101, 102} and the saved list holds only 101. 101 is found, 102
		// is not, so the method returns true at 102.
		foreach(int stageMstID in list)
		{
			if(SaveData.Data.specialStageList.Contains(stageMstID) == false)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// (기간한정) 이벤트 스테이지 업데이트
	/// </summary>
	public static void UpdateEventTermStageList(TermStageType type)
	{
		// 데이터가 없거나 열리지 않았으면 체크할 필요 없음
		if(Data == null || Data.RESULT == -1) return;

		// This uses the same list selection as IsUpdateEventTermStage, so the check and the update
		// always look at the same ids.
		var list = getTermStageList(type);
		foreach(int stageMstID in list)
		{
			if(SaveData.Data.specialStageList.Contains(stageMstID) == false)
			{
				// Ids already saved are skipped, so calling the update twice adds no duplicates.
				SaveData.Data.specialStageList.Add(stageMstID);
			}
		}
		
		// The save runs after the loop even when nothing was added. Only the early guard skips it.
		SaveData.Save();
	}
	#endregion

	#region (WEEK) EVENT STAGE
	/// <summary>
	/// (요일한정) 이벤트 스테이지 업데이트 가능한가?
	/// </summary>
	public static bool IsUpdateEventWeekStage()
	{
		if(Data == null || Data.RESULT == -1) return false;
		if(Data.WEEK_STAGE_LIST.Count < 1) return false;

		foreach(int stageMstID in Data.WEEK_STAGE_LIST)
		{
			if(SaveData.Data.specialStageList.Contains(stageMstID) == false)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// (요일한정) 이벤트 스테이지 업데이트
	/// </summary>
	public static void UpdateEventWeekStageList()
	{
		// 데이터가 없거나 열리지 않았으면 체크할 필요 없음
		if(Data == null || Data.RESULT == -1) return;

		// This has no count check like IsUpdateEventWeekStage, so an empty week list still reaches
		// Save.
		foreach(int stageMstID in Data.WEEK_STAGE_LIST)
		{
			if(SaveData.Data.specialStageList.Contains(stageMstID) == false)
			{
				SaveData.Data.specialStageList.Add(stageMstID);
			}
		}
		SaveData.Save();
	}
	#endregion

	#region (CORPORATE) EVENT STAGE
	/// <summary>
	/// (제휴) 이벤트 스테이지 업데이트 가능한가?
	/// </summary>
	public static bool IsUpdateEventSubstoryStage()
	{
		if(Data == null || Data.RESULT == -1) return false;

		foreach(int stageMstID in Data.SUBSTORY_STAGE_LIST)
		{
			if(SaveData.Data.specialStageList.Contains(stageMstID) == false)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// (제휴) 이벤트 스테이지 업데이트
	/// </summary>
	public static void UpdateEventSubstoryStageList()
	{
		// 데이터가 없거나 열리지 않았으면 체크할 필요 없음
		if(Data == null || Data.RESULT == -1) return;
		
		foreach(int stageMstID in Data.SUBSTORY_STAGE_LIST)
		{
			if(SaveData.Data.specialStageList.Contains(stageMstID) == false)
			{
				SaveData.Data.specialStageList.Add(stageMstID);
			}
		}
		SaveData.Save();
	}
	#endregion

	/// <summary>
	/// Reads Data without a null check, so callers run the null and -1 guard first. Any type other
	/// than KeyLocked or Challenge falls back to the normal list.
	/// </summary>
	private static List<int> getTermStageList(TermStageType type)
	{
		switch(type)
		{
		case TermStageType.KeyLocked:
			return Data.SP_STAGE_KEYLOCKED_LIST;
		case TermStageType.Challenge:
			return Data.SP_STAGE_CHALLENGE_LIST;
		default:
			return Data.SP_STAGE_NORMAL_LIST;
		}
	}

}
