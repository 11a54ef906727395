/*
 * Holds one mission's definition and the player's progress on it as serializable fields with
 * defaults, plus three read-only properties derived from them. isBrowseMission and browseUrl both
 * switch on missionKind over the same five browse kinds, so a kind added to one must be added to
 * the other. Hide compares missionType with a threshold member of Type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

// ミッションデータ
[Serializable]
public class MissionInfo
{
	public int missionId;
	public int missionDay;
	public Type missionType = Type.Normal;
	public Kind missionKind;
	public int missionParam1;
	public int missionParam2;
	public string missionTitle = string.Empty;
	public StageType stageIdType = StageType.OTHERS;	
	public Status status = Status.None;
	/// <summary>
	/// new DateTime() is DateTime.MinValue, so each of these four times reads as the minimum date
	/// until something assigns it.
	/// </summary>
	public DateTime startAt = new DateTime();
	public DateTime endAt = new DateTime();
	public DateTime completedAt = new DateTime();
	public DateTime rewardDeadline = new DateTime();  // 交換期限
	public string rewardTitle = string.Empty;
	public bool canDisplay = true;
	public List<MissionReward> rewardList = new List<MissionReward>();
	public int norm;
	public int score;
	public MissionProgress progress = new MissionProgress();
	public string trigger_id;

	// 外部QA用
	public string url = string.Empty;

	public enum Type
	{
		Normal,				// 通常
		Daily,				// デイリー
		Term,				// 期間

		/// <summary>
		/// Hide treats every value at or above 100 as hidden, so tab-visible types must stay below
		/// it. For example, CroPro (101) is hidden and Term (2) is not.
		/// </summary>
		ThresholdForHiding = 100, // ここから下はタブで表示させない
		CroPro = 101,		// クロプロ
	}

	/// <summary>
	/// Members without an explicit value count up from 0 (GradeLevel 0 through BrowseTwitter 28),
	/// so inserting one mid-list renumbers every later member. BrowseUrl is pinned at 31, leaving
	/// 29 and 30 unused.
	/// </summary>
	public enum Kind
	{
		// 強化系
		GradeLevel,             // グレードレベル強化
		DiverEnhancement,       // ダイバー強化
		DiverLevel,             // レベル
		DiverSkillLevel,        // スキル強化
		DiverOverDive,          // オーバーダイブ
		DiverParam,             // 基礎能力ブーストLvアップ
		DiverEvolution,         // 進化
		DiverSelling,           // 売却

		// ダイバー配置
		LeaderDiverChanged,     // リーダー配置
		CoopDiverChanged,       // 協力者配置

		// コレクション
		GalleryCount,           // 図鑑登録

		// ユーザー
		FriendCount,            // 友達数

		// 女神
		GoddessChanged,            // 女神を配置
		GoddessInvoke,             // 女神召喚

		// クエスト
		AreaCleared,            // エリアクリア
		TreasureCompleted,      // お宝コンプリート
		MemoryFragmentCompleted, // かけらコンプリート

		// ゲーム
		CrownCount,             // 王冠総数
		StageCleared,           // ステージクリア
		MastersStageCleared,    // MASTERSステージクリア
		ChallengersStageCleared, // CHALLENGERSステージクリア

		// リソース
		Login,                  // ログイン
		LoginContinuance,       // 連続ログイン
		ItemUsed,               // アイテム使用
		NormalGachaUsed,        // 通常ガチャ使用

		//外部QA
		BrowseReview,           //レビュー
		BrowseQuestionnaire,    //アンケート
		BrowseLine,             //LINE
		BrowseTwitter,          //Twitter
		// Special
		BrowseUrl = 31,         // URLブラウズ
	}

	public enum Status
	{
		Undefined = -1,
		None = 0,           // 未クリア
		Cleared = 1,        // 未回収
		Recieved = 2,       // 回収済み
		/// <summary>
		/// UnRecieved has the same value as Cleared (1), so either name matches the same status.
		/// </summary>
		UnRecieved = Cleared,
		New = 3,            // 新着(表示のみ)
	}

	public enum StageType
	{
		OTHERS = -1,
		NORMAL = 0,
		/// <summary>
		/// Each *_OTHERS member shares its value with the member before it (1 or 2), so turning
		/// these numbers back into a name may give either name.
		/// </summary>
		SP_MASTER = 1, SP_MASTER_OTHERS = 1, SP_MASTER_KEY = 101, SP_MASTER_SUBSTORY = 102, SP_MASTER_CHALLENGE = 103,
		SP_GRADE = 2, SP_GRADE_OTHERS = 2, SP_GRADE_KEY = 201, SP_GRADE_SUBSTORY = 202, SP_GRADE_CHALLENGE = 203,
		SP_WEEK = 3,
		RANKING = 4,
	}

	public bool isBrowseMission
	{
		get
		{
			switch(missionKind)
			{
			case Kind.BrowseReview:
			case Kind.BrowseQuestionnaire:
			case Kind.BrowseLine:
			case Kind.BrowseTwitter:
			case Kind.BrowseUrl:
				return true;
			}
			return false;
		}
	}

	public string browseUrl
	{
		get
		{
			switch(missionKind)
			{
			case Kind.BrowseTwitter:
				// Three kinds read their address from the loaded game config, and the
				// questionnaire uses a fixed literal. BrowseUrl returns this mission's own url
				// field, and any other kind yields an empty string rather than null.
				return SCAPI_Config.Data.GAME_CONFIG.webview_url_official_twitter;
			case Kind.BrowseReview:
				return SCAPI_Config.Data.GAME_CONFIG.webview_url_review;
			case Kind.BrowseLine:
				return SCAPI_Config.Data.GAME_CONFIG.webview_url_official_line;
			case Kind.BrowseQuestionnaire:
				return "https://survey.example/e?questionnaire";
			case Kind.BrowseUrl:
				return url;
			}
			return string.Empty;
		}
	}

	public bool Hide
	{
		get { return missionType >= Type.ThresholdForHiding; }
	}
}
