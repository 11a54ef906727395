/*
 * Request and response types for a user profile search, built on SCAPI_Base. Open sends a path
 * made from the session id, access token and the client's current string parameter, then clears
 * RESULT. Done parses the JSON reply into the static Data and hands the server time, regenerated
 * token and result code to the base class. It returns true only for RESULT 1.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


public class SCAPI_ProfileSearch : SCAPI_Base
{
	#region -----------------Result-----------------

	/// <summary>
	/// LitJson maps JSON keys onto these fields by name, so a renamed field stops being filled.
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
		public int grade_level;
		public int goddess_id;		//リンク女神ID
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
	/// The user's own party has four slots, diver0 to diver3, one fewer than the assist set above.
	/// </summary>
	[System.Serializable]
	public class _USER_PARTY_DATA
	{
		public DIVER_PARAM diver0;
		public DIVER_PARAM diver1;
		public DIVER_PARAM diver2;
		public DIVER_PARAM diver3;
	}

	[System.Serializable]
	public class ProfileSearch
	{
		public int								RESULT;
		public _USER_DATA						USER_DATA;
		public _USER_PARTY_DATA					USER_PARTY_DATA;
		public _USER_ATTRIBUTE_LEADER			USER_ATTRIBUTE_LEADER;		//アシストダイバー

		public bool		IS_FRIEND_POSSIBLE;//フレンド違いならやり取り出来るstatus
		public string	ACCESS_TOKEN_REGEN;
		public long		CURRENT_TIME;
	}
	#endregion

	/// <summary>
	/// Each Done replaces this static object, so readers should fetch Data again after a request
	/// rather than keep the old reference.
	/// </summary>
	public static ProfileSearch Data = new ProfileSearch();
	
	public SCAPI_ProfileSearch(){}

	/// <summary>
	/// 打診
	/// </summary>
	public override void Open ()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID( "/user/profile/search/" + sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/" + sc.currentStringParam );
		// Resetting RESULT means a pending request is not mistaken for a success.
		Data.RESULT = 0;
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ProfileSearch> (res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		// Only RESULT 1 returns true; every other code has already been reported through
		// ResultCode.
		if(Data.RESULT == 1)
		return true;
		return false;
	}

}
