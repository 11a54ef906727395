/*
 * Requests the friend score ranking for one stage, which currentStringParam selects, and parses
 * the JSON reply into the static Data. Done updates the server time and token and reports the
 * result code. It returns true only for RESULT 1, and it replaces Data even when the request
 * fails.
 */
using LitJson;
using System.Collections.Generic;

public class SCAPI_StageInfoRanking : SCAPI_Base {

	[System.Serializable]
	public class _diver_info {
		public int diverId;
		public int diverLevel;
		public int diverSkillLevel;
	}
	public class _party_info {
		public _diver_info diver1;
		public _diver_info diver2;
		public _diver_info diver3;
		public _diver_info diver4;
		public _diver_info diver5;
	}
	public class _ranking {
		public int user_id;
		public int stage_id;
		public int play_count;
		public int no_continue_clear_count;
		public int continue_clear_count;
		public long high_score;
		public int min_clear_turn;
		public int total_clear_turn;
		public int stars;
		public _party_info party_info;
	}

	public class _FRIEND_SCORE_RANKING_LIST {
		public int stage_id;
		public List<_ranking> ranking;
	}

	public class StageInfoRanking
	{
		public int RESULT;
		/// <summary>
		/// This is a single object holding one stage id and its ranking list, not a list over all
		/// stages.
		/// </summary>
		public _FRIEND_SCORE_RANKING_LIST FRIEND_SCORE_RANKING_LIST;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	public static StageInfoRanking Data = null;

	public override void Open()
	{
		sc = ServerClient.Instance;

		sc.createConnectGet_SID("/game/stage/get/ranking/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<StageInfoRanking>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		if (Data.RESULT == 1)
		{
			return (true);
		}
		else {
			return (false);
		}
	}
}
