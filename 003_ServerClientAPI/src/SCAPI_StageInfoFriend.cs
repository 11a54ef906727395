/*
 * Requests the friends' stage data for the current session and parses the JSON reply into the
 * static Data. Done passes the server time, new token and result code to the base class, then
 * returns true only when RESULT is 1. Data is replaced even when the result is a failure.
 */
using LitJson;
using System.Collections.Generic;
using ServerClientAPI.ResponseData;

public class SCAPI_StageInfoFriend : SCAPI_Base {

	[System.Serializable]
	public class _FRIEND_STAGE_DATA
	{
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
		/// <summary>
		/// When the reply leaves out these fields, LitJson keeps these initial values.
		/// </summary>
		public int friend_list_id = 2;
		public int friend_user_id = 2;
		public string friend_fb_id = string.Empty;
		public string user_name = string.Empty;
	}

	[System.Serializable]
	public class StageInfoFriend
	{
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
		public List<_FRIEND_STAGE_DATA> FRIEND_STAGE_DATA = new List<_FRIEND_STAGE_DATA>();
	}

	public static StageInfoFriend Data = null;

	public override void Open()
	{
		sc = ServerClient.Instance;

		// Unlike the rail-map request, this path has no trailing parameter segment.
		sc.createConnectGet_SID("/game/stage/get/friend/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<StageInfoFriend>(res);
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
