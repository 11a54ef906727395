/*
 * Reads one score ranking, selected by sc.currentStringParam on the path, into static Data. That
 * data holds the top list, its count and the caller's own entry, which shares the list-entry type.
 * Done refreshes time and token and returns true only on RESULT_OK, without calling
 * OnSuccessOneShot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_Ranking : SCAPI_Base
{
	public class Ranking
	{
		public int RESULT;
		public long SCORE_RANKING_ID ;
		public int SCORE_RANKING_STATUS;
		public int TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST_COUNT;
		public List<_TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST> TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST;
		public _TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST GLOBAL_STAGE_SCORE_USER_RANKING;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	public class _TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST
	{
		public int ranking;
		public int userId;
		public string userName;
		public int score;
		public int rank;
		/// <summary>
		/// Five fixed diver slots, each with an id, a level and a skill level.
		/// </summary>
		public _partyInfo partyInfo;
		public long date;
	}
	
	public  class _partyInfo
	{
		public _diver_info diver1;
		public _diver_info diver2;
		public _diver_info diver3;
		public _diver_info diver4;
		public _diver_info diver5;
	}
	
	[Serializable]
	public class _diver_info
	{
		public int diverId;
		public int diverLevel;
		public int diverSkillLevel;
	}

	public static Ranking Data;

	public SCAPI_Ranking () {}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID ("/ranking/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/"
		                           + sc.currentStringParam);
	}
	
	public override bool Done (string res)
	{

		// LitJson reads numbers that fit in an int as int, so without this importer such values
		// could not fill long fields like SCORE_RANKING_ID, CURRENT_TIME or date. The registration
		// is global to JsonMapper and must come before ToObject.
		JsonMapper.RegisterImporter<int, long>(delegate(int  input) {
			return Convert.ToInt64(input);
		});

		Data = JsonMapper.ToObject<Ranking>(res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);

		ResultCode (Data.RESULT);
		if (Data.RESULT == RESULT_OK) {
			return true;
		}
		
		return false;
	}
}
