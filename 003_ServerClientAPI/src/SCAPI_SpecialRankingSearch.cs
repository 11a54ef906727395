/*
 * Request and response types for a special stage ranking detail search, built on SCAPI_Base. Open
 * sends a path made from the session id, access token and the client's current string parameter,
 * then clears RESULT. Done parses the JSON reply into the static Data and passes the server time,
 * regenerated token and result code to the base class. It returns true only for RESULT 1. The
 * reply carries two ranked parties, one for high score and one for high accumulated points, both
 * of type _RANK_PARTY_INFO.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


public class SCAPI_SpecialRankingSearch : SCAPI_Base
{
	#region -----------------Result-----------------
	/// <summary>
	/// LitJson fills these fields by name, so each field name has to match its JSON key.
	/// </summary>
	[System.Serializable]
	public class _USER_DATA
	{
		public int user_id;
		public string user_name;
		public string user_message;
		public int rank;
		public int total_stars;
		public int total_stars2;
		public int grade_level;	//ユーザ称号
		public List<GRADE_POINT_LIST> gradePointList;		//ユーザ称号の日本語
		public MASTER_TITLE_COUNT master_title_count;		//ユーザVクリア数
	}

	[System.Serializable]
	public class _USER_ATTRIBUTE_LEADER
	{
		public DIVER_PARAM diver0;	//PARTY
		public DIVER_PARAM diver1;
		public DIVER_PARAM diver2;
		public DIVER_PARAM diver3;
		public DIVER_PARAM diver4;
	}

	/// <summary>
	/// パーティ情報
	/// </summary>
	[System.Serializable]
	public class _RANK_PARTY_INFO
	{
		public string		user_name;		//アカウント名
		public int			user_rank;		//ランキング順位
		public int			user_grade_level;	//ユーザ称号		*S254 master追加分
		public _party_info	party_info;		//パーティ情報

		public int			goddess_id;		//リンク女神ID
	}
	/// <summary>
	/// Party slots here run from diver1 to diver5, unlike the diver0 to diver4 of the assist set.
	/// </summary>
	[System.Serializable]
	public class _party_info
	{
		public DIVER_PARAM diver1;
		public DIVER_PARAM diver2;
		public DIVER_PARAM diver3;
		public DIVER_PARAM diver4;
		public DIVER_PARAM diver5;
	}

	[System.Serializable]
	public class SpecialRankingSearch
	{
		public int			RESULT;
		public _USER_DATA				USER_DATA;
		public _USER_ATTRIBUTE_LEADER	USER_ATTRIBUTE_LEADER;		//アシストダイバー
		/// <summary>
		/// The two ranked parties share one type and are filled from separate keys of the same
		/// reply.
		/// </summary>
		public _RANK_PARTY_INFO			HIGH_SCORE_PARTY_DIVER_INFO;
		public _RANK_PARTY_INFO			HIGH_ACCU_POINT_PARTY_DIVER_INFO;
		public bool						IS_FRIEND_POSSIBLE;//フレンド違いならやり取り出来るstatus
		public string		ACCESS_TOKEN_REGEN;
		public long			CURRENT_TIME;
	}
	#endregion

	/// <summary>
	/// Replaced by a new object on every Done; a reference kept from before still holds the earlier
	/// reply.
	/// </summary>
	public static SpecialRankingSearch Data = new SpecialRankingSearch();
	
	public SCAPI_SpecialRankingSearch(){}

	/// <summary>
	/// 打診
	/// </summary>
	public override void Open ()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID( "/game/specialstage/detail/search/" + sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/" + sc.currentStringParam );
		// RESULT is cleared so Data does not read as a success before Done runs.
		Data.RESULT = 0;
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<SpecialRankingSearch> (res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		// Only RESULT 1 counts as success; ResultCode has already received the value either way.
		if(Data.RESULT == 1)
		return true;
		return false;
	}

}
