/*
 * Requests a stage group's high-score ranking from the server and keeps the parsed reply in the
 * static Data field, where other code can read it. Open sends the request, and Done maps the JSON
 * reply, refreshes the stored server time and access token, reports the result code, and returns
 * true only when RESULT is 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class SCAPI_RankingStageGroupHighScore : SCAPI_Base
{
	//----------------------------------------------------------------------
	// MARK: - JSON用クラス定義
	//----------------------------------------------------------------------
	#region JSON CLASS

	[SerializeField]
	public class GroupInfo
	{
		public int categoryId;
		string groupName;
	}

	// ランキング情報
	[SerializeField]
	public class GroupHighScore
	{
		public int RESULT;											// 結果コード
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;									// 現在時刻（ミリ秒）
		public List<SCAPI_SpecialRankingStageDetail.TopRankingList> GROUP_CATEGORY_TOP_RANKING_LIST;
		public GroupInfo GROUP_INFO;
	}

	#endregion

	public static GroupHighScore Data = new GroupHighScore();

	public SCAPI_RankingStageGroupHighScore()
	{
	}

	//----------------------------------------------------------------------
	// MARK: - リクエスト作成 
	//----------------------------------------------------------------------
	public override void Open()
	{
		sc = ServerClient.Instance;
	
		// The path has the form
		// /rankingstage/detail/get/group/highscore/SESSION_ID@ACCESS_TOKEN/currentStringParam. The
		// body is null, so everything the server gets travels in this path.
		sc.createConnectPost_SID( "/rankingstage/detail/get/group/highscore/" + sc.SESSION_ID +
			"@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null );
		Data.RESULT = 0;
	}

	//---------------------------------------------------------------------
	// MARK: - レスポンス解析  
	//---------------------------------------------------------------------
	public override bool Done( string res )
	{
		// Replaces the whole object, including the one reset in Open.
		Data = LitJson.JsonMapper.ToObject<GroupHighScore>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);

		ResultCode( Data.RESULT );

		// Any result code other than 1 counts as failure, including the 0 set in Open if the reply
		// leaves RESULT out.
		return Data.RESULT ==1 ? true : false;
	}
}
