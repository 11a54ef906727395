/*
 * Fetches the player's stage rail-map state from the server and copies it into local save data.
 * Open sends a GET request built from the session id, access token and current string parameter.
 * Done parses the JSON reply with LitJson into the static Data, passes the server time, new token
 * and result code to the base class, and on a successful, active connection fills SaveData and the
 * friend ranking list. A static dictionary keyed by episode and mode records finished loads.
 * ResetLoadComplate clears that record along with the saved drop boxes, scores and ranking list.
 */
using LitJson;
using System.Collections.Generic;

public class SCAPI_StageInfo : SCAPI_Base {

	static private Dictionary<string, bool> loadComplete = new Dictionary<string, bool>();


	/// <summary>
	/// The key joins the episode number and the mode's ToString text, so episode 3 in a mode named
	/// Normal gives "3Normal". A key that was never set returns false.
	/// </summary>
	public static bool isLoadComplete(int episode, GradeMode mode) {
		string key = episode.ToString() + mode.ToString();
		if(loadComplete.ContainsKey(key)) {
			return (loadComplete[key]);
		}
		else {
			return false;
		}
	}

	/// <summary>
	/// This adds the key or sets it to true. Nothing in this class sets an entry back to false;
	/// ResetLoadComplate drops all entries instead.
	/// </summary>
	public static void SetLoadComplete(int episode, GradeMode mode) {
		string key = episode.ToString() + mode.ToString();
		if(loadComplete.ContainsKey(key)) {
			loadComplete[key] = true;
		}
		else {
			loadComplete.Add(key, true);
		}
	}

	public static void ResetLoadComplate() {
		// This replaces the dictionary with a new one rather than clearing it, and then empties
		// the data that Done fills in.
		loadComplete = new Dictionary<string, bool>();
		SaveData.ClearDropBox();
		SaveData.ClearScoreInfo();
        FriendHighScoreRankingData.Clear();
	}

	[System.Serializable]
	public class _GAME_FRIEND_STAGE_DATA {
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
		public long friend_list_created_at;
		public List<ServerClientAPI.ResponseData.ClearStage> clear_stage_list;
		/// <summary>
		/// When the reply leaves out these fields, LitJson keeps these initial values.
		/// </summary>
		public int friend_list_id = 2;
		public int friend_user_id = 2;
		public string user_name = string.Empty;
	}
	public class _USER_STATE_TREASUREBOX_LIST {
		public int stage_id;
		public int drop_complete;
		public int treasure_box1_drop_flag;
		public int treasure_box2_drop_flag;
		public int treasure_box3_drop_flag;
		public int treasure_box4_drop_flag;
	}
	public class _USER_STATE_SCORE_LIST {
		public int stage_id;
		public long high_score;
        public int stars;
	}
    public class _FRIEND_HIGH_SCORE_RANKING_DATA
    {
        public int stage_id;
        public int ranking;
    }

	/// <summary>
	/// Done only appends to this list. Only ResetLoadComplate empties it, so two successful loads
	/// without a reset leave both sets of entries.
	/// </summary>
	static public List<_FRIEND_HIGH_SCORE_RANKING_DATA> FriendHighScoreRankingData = new List<_FRIEND_HIGH_SCORE_RANKING_DATA>();

	public class _stageUnlockConditionStatus
	{
		public string cond_text;
		public bool cond_clear;
		public int complete_count;
		public int current_count;
	}

	public class _SUBSTORY_STAGE_LIST {
		public int stage_master_id;
		public string stage_name;
		public int cond_main_stage_id;
		public string banner_url;
		public int playCount;
		public List<_stageUnlockConditionStatus> stageUnlockConditionStatus;
		public bool isStageUnlock;
		public string character_name;
	}

	public class StageInfo {
		public int RESULT;
		public int USER_STAGE_CLEAR;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
		public List<_USER_STATE_TREASUREBOX_LIST> USER_STATE_TREASUREBOX_LIST = new List<_USER_STATE_TREASUREBOX_LIST>();
		public List<_GAME_FRIEND_STAGE_DATA> GAME_FRIEND_STAGE_DATA = new List<_GAME_FRIEND_STAGE_DATA>();
		public List<_USER_STATE_SCORE_LIST> USER_STATE_SCORE_LIST = new List<_USER_STATE_SCORE_LIST>();
        public List<_FRIEND_HIGH_SCORE_RANKING_DATA> FRIEND_HIGH_SCORE_RANKING_DATA = new List<_FRIEND_HIGH_SCORE_RANKING_DATA>();
		public List<_SUBSTORY_STAGE_LIST> SUBSTORY_STAGE_LIST = new List<_SUBSTORY_STAGE_LIST>();
	}

	public static StageInfo Data = null;

	public override void Open()
	{
		sc = ServerClient.Instance;

		// The session id and token are joined by '@', and currentStringParam becomes the last path
		// segment.
		sc.createConnectGet_SID("/game/stage/get/railmap/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);

	}

	public override bool Done(string res)
	{
		// Data is replaced before RESULT is checked, so a failed reply still becomes the Data that
		// HasSubstoryQuest reads. Time, token and result code are passed on in every case.
		Data = JsonMapper.ToObject<StageInfo>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		if (Data.RESULT == 1)
		{
            // When ConnectActive is false, Done returns true without copying anything into
            // SaveData.
            if (ServerClient.Instance.ConnectActive == true)
            {
                foreach (_USER_STATE_TREASUREBOX_LIST box in Data.USER_STATE_TREASUREBOX_LIST)
                {
                    // Each flag above zero marks box slot 0 to 3, and drop_complete is stored as
                    // slot 4. For example, flags 1,0,1,0 with drop_complete 0 call SetDropBox(id,
                    // 0) and SetDropBox(id, 2).
                    if (box.treasure_box1_drop_flag > 0)
                    {
                        SaveData.SetDropBox(box.stage_id, 0);
                    }
                    if (box.treasure_box2_drop_flag > 0)
                    {
                        SaveData.SetDropBox(box.stage_id, 1);
                    }
                    if (box.treasure_box3_drop_flag > 0)
                    {
                        SaveData.SetDropBox(box.stage_id, 2);
                    }
                    if (box.treasure_box4_drop_flag > 0)
                    {
                        SaveData.SetDropBox(box.stage_id, 3);
                    }
                    if (box.drop_complete > 0)
                    {
                        SaveData.SetDropBox(box.stage_id, 4);
                    }
                }

                foreach (SCAPI_StageInfo._USER_STATE_SCORE_LIST scol in Data.USER_STATE_SCORE_LIST)
                {
                    SaveData.SetScoreInfo(scol.stage_id, scol.stars, scol.high_score);
                }
                // The friend list is emptied first, so it holds only the friends from this reply.
                SaveData.Data.friendList.Clear();
                foreach (_GAME_FRIEND_STAGE_DATA fdl in Data.GAME_FRIEND_STAGE_DATA)
                {
                    SaveData.FriendInfo friend = new SaveData.FriendInfo();
                    friend.Type = "friend";
                    friend.UserName = fdl.user_name;
                    friend.UserID = fdl.friend_user_id;
                    friend.FriendListID = fdl.friend_list_id;
                    friend.Rank = fdl.user_rank;
                    friend.DiverID = fdl.diver_id;
                    friend.Level = fdl.diver_level;
                    friend.Cost = fdl.diver_cost;
                    friend.ClearStageNo = fdl.user_stage_clear;
                    friend.PlayTime = fdl.last_play_at;
                    // The clear list is copied into a new List. A null clear_stage_list makes this
                    // constructor throw ArgumentNullException.
                    friend.clearStageList = new List<ServerClientAPI.ResponseData.ClearStage>(fdl.clear_stage_list);
                    SaveData.Data.friendList.Add(friend);
                }

                foreach (_FRIEND_HIGH_SCORE_RANKING_DATA datas in Data.FRIEND_HIGH_SCORE_RANKING_DATA)
                {
                    FriendHighScoreRankingData.Add(datas);
                }
            }
            return (true);
		}
		else {
			return (false);
		}
	}

	/// <summary>
	/// This returns false before any load or after a reply with RESULT -1. Otherwise it is true
	/// when any substory names stageNo as its cond_main_stage_id.
	/// </summary>
	public static bool HasSubstoryQuest(int stageNo) {
		if(Data == null || Data.RESULT == -1) {
			return (false);
		}
		return(System.Linq.Enumerable.Any(SCAPI_StageInfo.Data.SUBSTORY_STAGE_LIST, (_sbstory) => { return(_sbstory.cond_main_stage_id == stageNo); }));
	}

}
