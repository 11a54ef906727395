/*
 * Open posts a challenge-stage search request whose path carries the ServerClient session id,
 * access token and current string param. Done parses the reply into the static Data, refreshes the
 * cached time and the token, reports the result code and continues only on RESULT 1. The nested
 * classes mirror the reply's JSON shape, so their field names must equal the JSON keys for
 * JsonMapper to fill them.
 */
using System;
using System.Collections.Generic;
using LitJson;
using ServerClientAPI.ResponseData;


public class SCAPI_ChallengeRankingSearch : SCAPI_Base
{
	/** 結果クラスが入ります。 */
	public static ChallengeRankingSearch Data = new ChallengeRankingSearch();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/challengestage/detail/search/" +
			sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
		// Zeroing RESULT keeps Data from reading as a success until Done replaces it.
		Data.RESULT = 0;
	}

	public override bool Done(string res)
	{
		//サーバーから取得したJsonをパース。
		Data = JsonMapper.ToObject<ChallengeRankingSearch>(res);
		// cached time
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		
		ResultCode(Data.RESULT);
		
		//処理を続けるか？
		return Data.RESULT == 1;
	}

	/// <summary>
	/// Profile of the user found by the search, including grade points and the master title count.
	/// </summary>
	[Serializable]
	public class _USER_DATA
	{
		//ユーザID
		public int user_id;
		public string user_name;
		public string user_message;
		public int rank;//ユーザのレベルです。
		public int total_stars; //獲得星の合計です。
		public int total_stars2; //EX2-EX4の獲得星合計です。
		public int grade_level;//グレードランク
		public List<GRADE_POINT_LIST> gradePointList;//ユーザーの全グレードランクポイント
		
		public MASTER_TITLE_COUNT			master_title_count;			//神話称号のマスターの数
	}
	/// <summary>
	/// The leader slots are keyed diver0 to diver4, while _party_info below uses diver1 to diver5.
	/// Keep each name exactly as the reply sends it.
	/// </summary>
	[Serializable]
	public class _USER_ATTRIBUTE_LEADER
	{
		public DIVER_PARAM				diver0;
		public DIVER_PARAM				diver1;
		public DIVER_PARAM				diver2;
		public DIVER_PARAM				diver3;
		public DIVER_PARAM				diver4;
	}
	[Serializable]
	public class _RANK_PARTY_INFO
	{
		public string user_name;		//ユーザーネーム
		public int user_rank;			//ユーザーランク
		public int user_grade_level;	//グレードランク
		public _party_info party_info;	//発見時のパーティ
		public int goddess_id; //女神のID
	}

	[Serializable]
	public class _party_info
	{
		public DIVER_PARAM diver1;
		public DIVER_PARAM diver2;
		public DIVER_PARAM diver3;
		public DIVER_PARAM diver4;
		public DIVER_PARAM diver5;
	}

	/// <summary>
	/// Top-level reply. Nested objects stay null, and IS_FRIEND_POSSIBLE stays false, when their
	/// keys are absent.
	/// </summary>
	[Serializable]
	public class ChallengeRankingSearch
	{
	    public int RESULT;
	    public _USER_DATA USER_DATA;
	    public _USER_ATTRIBUTE_LEADER USER_ATTRIBUTE_LEADER;
	    public _RANK_PARTY_INFO PARTY_DIVER_INFO;
		public bool IS_FRIEND_POSSIBLE;
	    public string ACCESS_TOKEN_REGEN;
	    public long CURRENT_TIME;
	}
}
