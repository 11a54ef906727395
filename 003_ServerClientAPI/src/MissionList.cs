/*
 * Defines mission reward and progress data, plus request classes that fetch the normal and term
 * mission lists and acquire a normal mission. Each Open builds a GET path from the ServerClient
 * session id and access token, and each Done parses the JSON reply into a static Response. Done
 * returns true only when RESULT is 1, but it replaces the static Data before that check. The
 * acquire reply overwrites the normal list's shared Data, and IsShowBadge reads whichever reply
 * was stored last.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

[Serializable]
public class MissionReward
{
	public MISSON_REWARD_CATEGORY reward_category;
	public int					reward_item_icon;
	public int					reward_item_id;
	public int					reward_item_level;
	public int					reward_item_amount;
	public RewardDiverInfo		diver_info;
}

[Serializable]
public class MissionProgress
{
	public int comp;
	public int total;
}

public class SCAPI_MissionList_Normal : SCAPI_Base
{
	public class Response
	{
		public int					RESULT;
		public string				ACCESS_TOKEN_REGEN;
		public long					CURRENT_TIME;

		public List<MissionInfo>	USER_MISSION_LIST			= new List<MissionInfo>();
		public List<MissionInfo>	RECEIVED_USER_MISSION_LIST	= new List<MissionInfo>();
	}

	public static Response Data = new Response();

	public override void Open ()
	{
		// These importers convert int and long JSON values to DateTime through ServerClient; they
		// are set here, before the request, so that Done can use them when it parses.
		JsonMapper.RegisterImporter<int, DateTime>(input => {
			return SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(input);
		});
		JsonMapper.RegisterImporter<long, DateTime>(input => {
			return SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(input);
		});

		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/mission/normal/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<Response>(res);
		if (Data.RESULT == 1)
		{
			Data.USER_MISSION_LIST.ForEach(x =>{});
			return true;
		}
		return false;
	}

	public static bool IsShowBadge()
	{
		// A badge shows if any mission has no stored flag (GetInt defaults to 0) or is Cleared;
		// mission 5 on day 2 reads the key "UIViewMissionItem_5_2".
		return Data.USER_MISSION_LIST.Any(info => PlayerPrefs.GetInt(string.Format("UIViewMissionItem_{0}_{1}", info.missionId, info.missionDay), 0) == 0 || info.status == MissionInfo.Status.Cleared);
	}
}

public class SCAPI_MissionAcire_Normal : SCAPI_Base
{
	public override void Open ()
	{
		sc = SingletonMonoBehaviour<ServerClient> .Instance;
		// sc.currentStringParam must be set before Open, because it ends the path.
		sc.createConnectGet_SID("/mission/normal/acquire/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
	}

	public override bool Done (string res)
	{
		SCAPI_MissionList_Normal.Data = JsonMapper.ToObject<SCAPI_MissionList_Normal.Response>(res);
		if (SCAPI_MissionList_Normal.Data.RESULT == 1)
		{
			// The count of Cleared missions in the new list becomes the summary total, so a list
			// with two Cleared missions stores 2.
			SCAPI_SummaryInfomation.Data.COMPLETED_NORMAL_MISSION_COUNT = (SCAPI_MissionList_Normal.Data.USER_MISSION_LIST.Count(x => x.status == MissionInfo.Status.Cleared));
			return true;
		}
		return false;
	}
}

public class SCAPI_MissionList_Term : SCAPI_Base
{
	public class Response
	{
		public int					RESULT;
		public string				ACCESS_TOKEN_REGEN;
		public long					CURRENT_TIME;
		
		public List<MissionInfo>	USER_TERM_MISSION_LIST			= new List<MissionInfo>();
		public List<MissionInfo>	RECEIVED_USER_TERM_MISSION_LIST	= new List<MissionInfo>();
	}

	public static Response Data = new Response();

	public override void Open ()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/mission/term/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<Response>(res);
		if (Data.RESULT == 1)
		{
			return true;
		}
		return false;
	}

	public static bool IsShowBadge()
	{
		return Data.USER_TERM_MISSION_LIST.Any(info => PlayerPrefs.GetInt(string.Format("UIViewMissionItem_{0}_{1}", info.missionId, info.missionDay), 0) == 0 || info.status == MissionInfo.Status.Cleared);
	}
}
