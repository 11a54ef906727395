/*
 * Request and response types for a ranking stage high score detail lookup, built on SCAPI_Base.
 * Open sends a path made from the session id, access token and the client's current string
 * parameter, then clears RESULT. Done parses the JSON reply into the static Data and passes the
 * server time, regenerated token and result code to the base class. It reports success only for
 * RESULT 1. Callers read the results from Data once the client is idle.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


public class SCAPI_DreamMasterSearch : SCAPI_Base
{
	#region -----------------Result-----------------

	/// <summary>
	/// LitJson fills these classes by field name, so each field name must match its JSON key.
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

	/// <summary>
	/// The assist party is numbered diver0 to diver4, while _party_info below uses diver1 to
	/// diver5.
	/// </summary>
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

		public int			goddess_id;		//女神ID
	}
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
	public class DreamMasterSearch
	{
		public int			RESULT;
		public _USER_DATA				USER_DATA;
		public _USER_ATTRIBUTE_LEADER	USER_ATTRIBUTE_LEADER;		//アシストダイバー
		public _RANK_PARTY_INFO			HIGH_SCORE_INFO;
		public bool			IS_FRIEND_POSSIBLE;//フレンド違いならやり取り出来るstatus
		public string		ACCESS_TOKEN_REGEN;
		public long			CURRENT_TIME;
	}
	#endregion

	/// <summary>
	/// Shared by all readers and replaced by a new object in each Done, so a reference kept from
	/// earlier still sees the previous reply.
	/// </summary>
	public static DreamMasterSearch Data = new DreamMasterSearch();
	
	public SCAPI_DreamMasterSearch(){}

	/// <summary>
	/// 打診
	/// </summary>
	public override void Open ()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID( "/rankingstage/detail/get/highscore/" + sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/" + sc.currentStringParam );
		// Clearing RESULT here keeps Data from reading as a success while the request is pending.
		Data.RESULT = 0;
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<DreamMasterSearch> (res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		// Only RESULT 1 counts as success; ResultCode has already been given whatever value
		// arrived.
		if(Data.RESULT == 1)
		return true;
		return false;
	}

}
