/*
 * Fetches reward lists for a special ranking stage and stores the parsed reply in the static Data
 * field. Open posts to the detail path with a reward segment, ending in the client's current
 * string parameter. Done parses the reply, updates time, token and result code, rewrites guild
 * prize entries in PRIZE_LIST_ALL, and only then branches on RESULT.
 */
using System;
using System.Collections.Generic;
using LitJson;
using ServerClientAPI.ResponseData;
using UnityEngine;

/// <summary>
/// 特別ランキングバトルの報酬一覧を取得
/// </summary>
public class SCAPI_SpecialRankingStageReward : SCAPI_Base
{
	/// <summary>受取ったJSON結果データから変換後のデータ</summary>
	public static RewardList Data;

	 /*=============================================================================*/
	/* 接続処理 -connect-															   */
	/*=============================================================================*/
	
	// OPEN時に行う処理
	public override void Open()
	{
		sc = ServerClient.Instance;
		string urlparam = "/rankingstage/detail/get/reward/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam;
		sc.createConnectPost_SID(urlparam, null);
	}

	// DONE時に行う処理
	public override bool Done(string res)
	{
		JsonMapper.RegisterImporter<int, long> (input => Convert.ToInt64(input)); //[MEMO]intの値がjson側には空で送られてくるので読み込ませる
		Data = JsonMapper.ToObject<RewardList>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		
		// マージする必要があるギルドランキング報酬情報をマージする
		MergeGroupCompetitionData();
		
		// The guild prize rewrite above has already run, even for error replies, and its foreach
		// requires PRIZE_LIST_ALL to be non-null.
		if(Data.RESULT == 1)
		{
			OnSuccessOneShot();
			return true;
		}
		else
		{
			OnErrorOneShot();
			return false;
		}
	}
	
	/// <summary>マージする必要があるギルドランキング報酬情報をマージする</summary>
	static void MergeGroupCompetitionData()
	{
		// Only PRIZE_LIST_ALL is processed, and entries are changed in place; PRIZE_LIST_GROUP is
		// left as parsed.
		foreach(SCAPI_SpecialRankingStageDetail.StagePrizeList prizeData in Data.PRIZE_LIST_ALL)
		{
			// ギルド特別ステージ以外はスキップ
			if (1 != prizeData.gvg_flag)
				continue;
			
			// ランキング表示は0にしておく
			// ギルドランキングの報酬は必ずランキング０扱いなので、ここで下位１千万位をマージすると、個人戦報酬と
			// マージしてしまう。ただし、主にDBMasterViewerで確認しやすくするため、下位１千万位の個人戦報酬と同じ値にしておく
			prizeData.ranking_start = prizeData.ranking_end = prizeData.ranking;
			// For example, a guild entry with ranking 0 ends with ranking_start 0, ranking_end 0
			// and subject equal to present_subject.
			prizeData.subject = prizeData.present_subject;
		}
	}
	
	/*=============================================================================*/
	/*  データクラス作成														   */
	/*=============================================================================*/
	[Serializable]
	public class RewardList 
	{
		public int	RESULT;
		public string ERROR_MESSAGE;
		public long	CURRENT_TIME;
		public string ACCESS_TOKEN_REGEN;
		public List<SCAPI_SpecialRankingStageDetail.StagePrizeList> PRIZE_LIST_ALL;//非公開順位を除くランキング報酬と組織ランキング上位3位までの報酬情報（受取り可能かどうかの情報付き）
		public List<SCAPI_SpecialRankingStageDetail.StagePrizeList> PRIZE_LIST_GROUP; //ギルド以上のストライフユーザーは組織ランキング報酬をすべて含む その他のユーザーは0

		public RewardList Clone()
		{
			// A shallow copy: both prize lists and their entries are shared with the original.
			return (RewardList)MemberwiseClone();
		}
	}
}
