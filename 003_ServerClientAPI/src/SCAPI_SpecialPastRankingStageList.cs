/*
 * Fetches the list of past special ranking stages, with sc.currentStringParam as the last path
 * segment, and stores the parsed reply in the static Data. Done updates time and token, then fires
 * the base class's one-shot success or error callback according to RESULT.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SCAPI_SpecialPastRankingStageList : SCAPI_SpecialRankingStageBase
{
	static public RankingList Data;

	public SCAPI_SpecialPastRankingStageList()
	{
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;

		sc.createConnectPost_SID( "/rankingstage/list/get/past/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null );
	}

	public override bool Done( string res )
	{
		// Lets LitJson fill long fields such as CURRENT_TIME and the ranking start and end times
		// from JSON integers. It is registered again on every call.
		LitJson.JsonMapper.RegisterImporter <int,long> ( (int input) => { return System.Convert.ToInt64(input); } );
		
		Data = LitJson.JsonMapper.ToObject<RankingList>(res);
		this.UpdateTime(Data.CURRENT_TIME);
		this.UpdateToken(Data.ACCESS_TOKEN_REGEN);
		this.ResultCode(Data.RESULT);

		switch ((ResultCode)Data.RESULT) {
		case ResultCode.SUCCESS:
			OnSuccessOneShot();
			return true;
		default:
			OnErrorOneShot();
			break;
		}

		return false;
	}

	public class RankingList
	{
		public int			RESULT;
		public string		ERROR_MESSAGE;

		public Int64		CURRENT_TIME;
		public string		ACCESS_TOKEN_REGEN;

		public List<SpecialRankingMasterDataList> RANKING_STAGE_PAST_MASTERS_LIST_DATA;

		/// <summary>
		/// The copy gets a new list but shares its elements, and it throws ArgumentNullException if
		/// the list field is null.
		/// </summary>
		public RankingList Clone()
		{
			return new RankingList
			{
				RESULT							= RESULT,
				RANKING_STAGE_PAST_MASTERS_LIST_DATA = new List<SpecialRankingMasterDataList> (RANKING_STAGE_PAST_MASTERS_LIST_DATA) ,
				ACCESS_TOKEN_REGEN				= ACCESS_TOKEN_REGEN,
				CURRENT_TIME					= CURRENT_TIME,
			};
		}
	}

}
