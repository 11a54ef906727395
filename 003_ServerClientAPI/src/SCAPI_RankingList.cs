/*
 * Loads the score-ranking master entries, each with a stage, a start and end time and reward
 * tiers, into static Data. Done refreshes time and token and returns true only on RESULT_OK.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_RankingList : SCAPI_Base
{
	public class RankingList
	{
		public int RESULT;
		
		public List<_SCORE_RANKING_MASTER_DATA_LIST> SCORE_RANKING_MASTER_DATA_LIST;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	

	
	public class _SCORE_RANKING_MASTER_DATA_LIST
	{
		public long scoreRankingId;
		public int stageId;
		public long rankinStartAt;
		public long rankinEndAt;
		public string bannerUrl;
		/// <summary>
		/// Each reward carries a rankingStart/rankingEnd pair, and entryRewardList uses the same
		/// shape.
		/// </summary>
		public List<_rewardList> rewardList;
		public List<_rewardList> entryRewardList;
	}
	
	[Serializable]
	public class _rewardList
	{
		public int rankingStart;
		public int rankingEnd;
		public int rewardCategory;
		public int rewardItemIcon;
		public int rewardItemId;
		public int rewardItemLevel;
		public int rewardItemAmount;
		public string subject;
	}
	
	public static RankingList Data;
	
	public SCAPI_RankingList () {}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID ("/game/ranking/list/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	public override bool Done (string res)
	{

		// Lets the long fields here (scoreRankingId, rankinStartAt, rankinEndAt and CURRENT_TIME)
		// accept JSON numbers that LitJson reads as int.
		JsonMapper.RegisterImporter<int, long>(delegate(int  input) {
			return Convert.ToInt64(input);
		});

		Data = JsonMapper.ToObject<RankingList>(res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		
		ResultCode (Data.RESULT);
		if (Data.RESULT == RESULT_OK) {
			return true;
		}
		
		return false;
	}
}
