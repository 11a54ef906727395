/*
 * Fetches the list of open special ranking stages and stores the parsed reply in the static Data
 * field. Open posts a path built from the session id and access token alone, and Done parses the
 * reply, updates time, token and result code, then branches on RESULT. On success it also prunes
 * the saved competition history down to the stage ids in the main list. Clone builds a new
 * RankingList from selected fields of another instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using ServerClientAPI.ResponseData;
using UnityEngine;

/// <summary>
/// アクティブな特別ランキングバトルの一覧を取得
/// </summary>
public class SCAPI_SpecialRankingStageList : SCAPI_SpecialRankingStageBase
{
	/// <summary>受取ったJSON結果データから変換後のデータ</summary>
	public static RankingList Data;

	 /*=============================================================================*/
	/* 接続処理 -connect-															   */
	/*=============================================================================*/
	
	// OPEN時に行う処理
	public override void Open()
	{
		sc = ServerClient.Instance;
		string urlparam = "/rankingstage/list/get/open/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN;
		sc.createConnectPost_SID(urlparam, null);
	}

	// DONE時に行う処理
	public override bool Done(string res)
	{
		JsonMapper.RegisterImporter<int, long> (input => Convert.ToInt64(input)); //[MEMO]intの値がjson側には空で送られてくるので読み込ませる
		// As in the other stage requests, Data is replaced before the result is checked, so an
		// error reply also overwrites the previous list.
		Data = JsonMapper.ToObject<RankingList>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		if(Data.RESULT == 1)
		{
			OnSuccessOneShot();
			
			// TPOで扱うコンペ履歴情報で、存在しないコンペID情報を削除する
			List<int> competitionIdLst = Data.RANKING_STAGE_MASTERS_LIST_DATA.Select(x => x.ranking_master_id).ToList();
			// Only ids from RANKING_STAGE_MASTERS_LIST_DATA are kept; ids appearing only in
			// RANKING_STAGE_MINOR_LIST_DATA are not in competitionIdLst. Select is called on the
			// list directly, so a success reply must include it.
			SaveData.RemoveUnusedCompetitionHistory(competitionIdLst);
			
			return true;
		}
		else
		{
			OnErrorOneShot();
			return false;
		}
	}

	/*=============================================================================*/
	/*  データクラス作成														   */
	/*=============================================================================*/

	// ランキングバトルのデータ型
	public class RankingList
	{
		public int	RESULT;
		public string ERROR_MESSAGE;
		public long	CURRENT_TIME;
		public string ACCESS_TOKEN_REGEN;
		public List<SpecialRankingMasterDataList> RANKING_STAGE_MASTERS_LIST_DATA;
		public List<SpecialRankingMasterDataList> RANKING_STAGE_MINOR_LIST_DATA;
		
		public RankingStageCategoryBanner RANKING_STAGE_CATEGORY_BANNER;

		/// <summary>
		/// These two fields start as fresh empty objects, so a reply that omits them leaves them
		/// non-null.
		/// </summary>
		public ServerClientAPI.ResponseData.USER_GRADE_POINT_EP2 USER_GRADE_POINT_EP2 = new ServerClientAPI.ResponseData.USER_GRADE_POINT_EP2();
		public List<ServerClientAPI.ResponseData.SCENARIO_DATA_EP2> SCENARIO_DATA_EP2 = new List<ServerClientAPI.ResponseData.SCENARIO_DATA_EP2>();

		/// <summary>
		/// Reads only the list argument and ignores this instance. Both stage lists become new List
		/// objects that share the same elements; ERROR_MESSAGE and the category banner are left
		/// unset, and the EP2 fields get fresh empty instances. The List constructor throws if
		/// either source list is null.
		/// </summary>
		public RankingList Clone(RankingList list)
		{
			return new RankingList() 
			{
				RESULT = list.RESULT,
				RANKING_STAGE_MASTERS_LIST_DATA = new List<SpecialRankingMasterDataList>(list.RANKING_STAGE_MASTERS_LIST_DATA),
				RANKING_STAGE_MINOR_LIST_DATA = new List<SpecialRankingMasterDataList>(list.RANKING_STAGE_MINOR_LIST_DATA),
				ACCESS_TOKEN_REGEN = list.ACCESS_TOKEN_REGEN,
				CURRENT_TIME = list.CURRENT_TIME
			};
		}

	}
}
