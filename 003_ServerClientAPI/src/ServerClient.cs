/*
 * Queues server API calls and runs them one at a time from Unity's Update loop. Request turns its
 * arguments into a RequestEntry and appends it to the queue. Update takes the head of the queue,
 * and Send copies that entry's parameters into currentStringParam and currentDictionaryParam
 * before calling the API object's Open. The createConnect methods set the www field, which Update
 * polls until the reply can go to the API's Done; a successful Done may chain a follow-up through
 * Next, which runs ahead of the rest of the queue. Any failure drops the whole queue and sets
 * IsError, and the class also keeps the server clock offset, the session id file, the device id
 * and some time and string helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Gallerex.GALLANO;

/// <summary>
/// Every server call goes through here: Request queues an API by SEQ, Update sends one at a time
/// (Open), hands the reply to its Done and follows its Next.
/// </summary>
public class ServerClient : SingletonMonoBehaviour<ServerClient>
{
	/// <summary>
	/// Keys of APIs and of the queue. NONE has no API, so Request rejects it, and Next returns it
	/// to mean no follow-up. The values are implicit ordinals, so inserting a member renumbers
	/// every member after it.
	/// </summary>
	public enum SEQ
	{
		NONE,
		// 接続開始
		MAINTENANCE,
		VERSION_CHECK,
		GALLEREX_BANK_INIT,
		CONFIG,
		SESSION,
		TOKEN,
		LOGIN,
		// マスターデータ
		GAME_DATA_DIVER,
		GAME_DATA_SKILL,
		GAME_DATA_AUTOSKILL,
		GAME_DATA_COEFFICIENT,
		GAME_DATA_GODDESS,
		GAME_DATA_GODDESS_SKILL,
		GAME_DATA_STAGE,
		GAME_DATA_STAGE_REWARD,
		GAME_DATA_DIVER_EXP_TABLE,
		GAME_DATA_DIVER_EXP_REINFORCE_TABLE,
		GAME_DATA_DIVER_SKILL_RATE_REINFORCE_TABLE,
		GAME_DATA_DIVER_RACE,
		GAME_DATA_DIVER_TYPE,
		GAME_DATA_CUSTOM_SKILL_GRADE,
		GAME_DATA_CUSTOM_SKILL_REINFORCE,
		GAME_DATA_OVER_DIVE_SKILL,
		GAME_DATA_GRADE_SEASON,
		ITEM_LIST,
		LOGIN_BONUS_LIST,
		// ユーザー
		USER_PROFILE,
		USER_NAME,
		USER_PROFILE_MESSAGE,
		USER_RANK,
		USER_SUMMARY_INFOMATION,
		USER_ITEM_LIST,
		USER_TRANSFER,
		USER_TRANSFER_PASSWORD,
		PLAYER_INFO,
		PROFIE_SEARCH,
		ELEMENT_LEADER_GET,
		ELEMENT_LEADER_SEARCH,
		ELEMENT_LEADER_UPDATE,
		AP_UPDATE,
		DIVER_LIST,
		DIVER_HISTORY,
		DIVER_SELL,
		DIVER_REINFORCE,
		DIVER_REINFORCE_PARAMETER,
		DIVER_PARAMETER_RESET,
		DIVER_EVOLVE,
		DIVER_EVOLVE_MULTI,
		DIVER_EVOLVE_PARAMETER,
		CUSTOM_SKILL_LIST,
		CUSTOM_SKILL_REINFORCE,
		SET_CUSTOM_SKILL,
		PARTY_LIST,
		PARTY_LIST_SEARCH,
		PARTY_ALL_UPDATE,
		PARTY_MEMBER_UPDATE,
		GODDESS_SET,
		ITEM_USE,
		// ステージ
		STAGE_INFO,
		STAGE_INFO_RANKING,
		STAGE_INFO_FRIEND,
		GODDESS_PIECE,
		COOPERATOR_LIST,
		GAME_START,
		GAME_START_RANKING,
		GAME_START_SUBSTORY,
		GAME_RESULT,
		GAME_RESULT_WEEK,
		GAME_RESULT_TERM,
		GAME_RESULT_RANKING,
		GAME_RESULT_SUBSTORY,
		GAME_PULLOUT,
		GAME_PULLOUT_WEEK,
		GAME_PULLOUT_TERM,
		GAME_PULLOUT_RANKING,
		GAME_PULLOUT_SUBSTORY,
		HOME_OPENING,
		OPENING_LOG,
		TUTORIAL_UPDATE,
		// 特別クエスト
		SPECIAL_TOP_ENTRANCE,
		EVENT_STAGE_MASTER_LIST,
		SPECIAL_TERM_MASTER_GET,
		SPECIAL_WEEK_MASTER_GET,
		SPECIAL_WEEK_LEVEL_GET,
		EVENT_STAGELEVEL_LIST_TERM,
		EVENT_STAGELEVEL_LIST_WEEK,
		SUBSTORY_MASTER_GET,
		SUBSTORY_GRADE_LIST,
		SCENARIO_GALLERY_LIST,
		SCENARIO_GALLERY_DETAIL,
		SPECIALSTAGE_RANKING_DETAIL,
		SPECIALSTAGE_RANKING_REWARD,
		SPECIALSTAGE_RANKING_SEARCH,
		SPECIALSTAGE_POINT_REWARD,
		CHALLENGE_RANKING_DETAIL,
		CHALLENGE_RANKING_REWARD,
		CHALLENGE_RANKING_SEARCH,
		// ランキング
		RANKING_LIST,
		RANKING,
		SPECIAL_RANKING_LIST,
		SPECIAL_PAST_RANKING_LIST,
		SPECIAL_RANKING_DETAIL,
		SPECIAL_RANKING_GROUP_DETAIL,
		SPECIAL_RANKING_HIGHSCORE,
		SPECIAL_RANKING_HIGHSCORE_PARTY,
		SPECIAL_RANKING_GROUP_HIGHSCORE,
		SPECIAL_RANKING_REWARD,
		SPECIAL_RANKING_SCORE_LOG,
		// ショップ・ガチャ
		SHOP_AP,
		SHOP_CONTINUE,
		SHOP_DIVER_WAKU,
		SHOP_SKILL_RECOVERY,
		SHOP_SKILL_RECOVERY_ALL,
		SHOP_ITEM,
		GACHA,
		GACHA_LIST,
		GACHA_POPUP_PROBABILITY,
		EXCHANGE_ITEM_LIST,
		EXCHANGE_ITEM_PURCHASE,
		EXCHANGE_ITEM_PURCHASE_DC,
		CURRENCY_HISTORY_CHECK,
		CURRENCY_HISTORY_UPDATE,
		GALLEREX_BANK_INFO,
		GALLEREX_BANK_CHECK,
		GALLEREX_CONNECT_REGISTER,
		GALLEREX_CONNECT_TRANSFER,
		GALLEREX_CONNECT_URL,
		ANALYSTYCS,
		PRELOAD_PLACEMENT,
		// ホーム
		MQ,
		BANNER_LIST,
		PRESENTBOX_LIST,
		PRESENTBOX_ACQUIRE,
		PRESENTBOX_ACQUIRE_ALL,
		PRESENTBOX_ACQUIRE_ITEMALL,
		MISSION_LIST_NORMAL,
		MISSION_LIST_TERM,
		MISSION_ACIRE_NORMAL,
		MISSION_ACIRE_TERM,
		MISSION_POST,
		DREAM_BOX_ENTRANCE,
		DREAM_BOX_REWARD,
		EVENT_LIST,
		EVENT_REGIST,
		CS_DETAIL_SET,
		// フレンド
		FRIEND_LIST,
		FRIEND_REQUEST,
		FRIEND_ACCEPT,
		FRIEND_DECLINE,
		FRIEND_DELETE,
		FRIEND_SEARCH,
		FRIEND_BULK_ACCEPT_DECLINE,
		FRIEND_INVITE_URL,
		FRIEND_INVITE_LOCATION_URL,
		FRIEND_INVITE_RESULT_NOTIFICATION,
		INVITEREGIST,
		// クロスプロモーション
		CROPRO_APP_LIST,
		CROPRO_APP_DETAIL,
		CROPRO_COLLABORATE,
		CROPRO_REWARD_LIST,
		CROPRO_REWARD_GET,
	}

	public enum SC_RESULT
	{
		SC_OK = 1,
	}

	/// <summary>
	/// The game server's base address; the host sets it, or GAME_SERVER_URL gives it.
	/// </summary>
	public static string ServerURL = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? string.Empty;

	/// <summary>
	/// The server's environment; GAME_SERVER_ENVIRONMENT gives it by name (Production sends the
	/// analytics).
	/// </summary>
	public static Constant.ServerEnvironment serverEnvironment = (Constant.ServerEnvironment)Enum.Parse(typeof(Constant.ServerEnvironment), Environment.GetEnvironmentVariable("GAME_SERVER_ENVIRONMENT") ?? "Localhost");

	private static int _appVersion = 1;
	public static int AppVersion { get { return _appVersion; } }
	public static string BundleVersion = "1.0.0";

	/// <summary>
	/// Instance view of the static ServerURL, so a change to ServerURL shows here at once.
	/// </summary>
	public string base_url { get { return ServerURL; } }

	// Gallerex SDK
	public int SYVERIO_GALLEREX_GAME_ID = 1;
	/// <summary>
	/// These are public fields of a MonoBehaviour, so Unity serializes them, and values set on the
	/// scene object replace these initializers.
	/// </summary>
	public string GALLEREX_USER_ID_PREFIX = "u";
	public ENV_TYPE gallerexEnvType;
	public RuntimePlatform sdkPlatform = RuntimePlatform.Android;
	public int marketType = 1;
	public bool sdkDebugMode = false;
	public int MarketID = 1;

	public bool ProductionEnvironment { get { return serverEnvironment == Constant.ServerEnvironment.Production; } }
	/// <summary>
	/// The home screen's debug button and the MpDebugOption scene: GAME_DEBUG_OPTION=1 turns them on.
	/// </summary>
	public bool DebugOption = Environment.GetEnvironmentVariable("GAME_DEBUG_OPTION") == "1";
	public bool ReleasedVersion = false;
	public bool FirstConnected = false;
	/// <summary>
	/// Set when a request has used up its HTTP resends, or when the MAINTENANCE reply's Done fails;
	/// any later successful Done clears it.
	/// </summary>
	public bool AppConnectError = false;
	/// <summary>
	/// false: the replies are read but not written into the player's data.
	/// </summary>
	public bool ConnectActive = true;
	/// <summary>
	/// Set while an SDK call answers in place of the HTTP request; Done runs once it is cleared.
	/// </summary>
	public bool wwwAccessDummy = false;

	/// <summary>
	/// LoadSessionData reads this from the file at SessionDataPath. StartSequence queues SESSION
	/// when it is empty and TOKEN otherwise, and RemoveSessionData clears it together with
	/// ACCESS_TOKEN.
	/// </summary>
	public string SESSION_ID = string.Empty;
	public string ACCESS_TOKEN = string.Empty;
	public string TRANSFER_CODE = string.Empty;
	public string TRANSFER_PASSWORD = string.Empty;

	/// <summary>
	/// Shared with the APIs. Request copies its value into each entry at queue time, and Send
	/// overwrites it with the running entry's value just before Open. A no-argument Request made
	/// while a request is running therefore captures that request's parameter unless the caller
	/// sets this field first.
	/// </summary>
	public string currentStringParam = string.Empty;
	public Dictionary<string, string> currentDictionaryParam;

	/// <summary>
	/// Logged by Update when a Done returns false; nothing in this class writes it.
	/// </summary>
	public int ErrorCode;

	/// <summary>
	/// Each API object is created once and reused for every call of its SEQ, so per-API state such
	/// as last_access_at carries over between calls. A SEQ that is missing from this table is
	/// refused by Request with a logged error.
	/// </summary>
	public Dictionary<SEQ, SCAPI_Base> APIs = new Dictionary<SEQ, SCAPI_Base>()
	{
		{ SEQ.MAINTENANCE,						new SCAPI_Maintenance() },
		{ SEQ.VERSION_CHECK,					new SCAPI_VersionCheck() },
		{ SEQ.GALLEREX_BANK_INIT,				new SCAPI_GallerexBankInit() },
		{ SEQ.CONFIG,							new SCAPI_Config() },
		{ SEQ.SESSION,							new SCAPI_Session() },
		{ SEQ.TOKEN,							new SCAPI_Token() },
		{ SEQ.LOGIN,							new SCAPI_Login() },
		{ SEQ.GAME_DATA_DIVER,					new SCAPI_GameDataDiver() },
		{ SEQ.GAME_DATA_SKILL,					new SCAPI_GameDataSkill() },
		{ SEQ.GAME_DATA_AUTOSKILL,				new SCAPI_GameDataAutoSkill() },
		{ SEQ.GAME_DATA_COEFFICIENT,			new SCAPI_GameDataCoefficient() },
		{ SEQ.GAME_DATA_GODDESS,				new SCAPI_GameDataGoddess() },
		{ SEQ.GAME_DATA_GODDESS_SKILL,			new SCAPI_GameDataGoddessSkill() },
		{ SEQ.GAME_DATA_STAGE,					new SCAPI_GameDataStage() },
		{ SEQ.GAME_DATA_STAGE_REWARD,			new SCAPI_GameDataStageReward() },
		{ SEQ.GAME_DATA_DIVER_EXP_TABLE,		new SCAPI_GameDataDiverExpTable() },
		{ SEQ.GAME_DATA_DIVER_EXP_REINFORCE_TABLE,			new SCAPI_GameDataDiverExpReinforceTable() },
		{ SEQ.GAME_DATA_DIVER_SKILL_RATE_REINFORCE_TABLE,	new SCAPI_GameDataDiverSkillRateReinforceTable() },
		{ SEQ.GAME_DATA_DIVER_RACE,				new SCAPI_GameDataDiverRace() },
		{ SEQ.GAME_DATA_DIVER_TYPE,				new SCAPI_GameDataDiverType() },
		{ SEQ.GAME_DATA_CUSTOM_SKILL_GRADE,		new SCAPI_GameDataCustomSkillGrade() },
		{ SEQ.GAME_DATA_CUSTOM_SKILL_REINFORCE,	new SCAPI_GameDataCustomSkillReinforce() },
		{ SEQ.GAME_DATA_OVER_DIVE_SKILL,		new SCAPI_GameDataOverDiveSkill() },
		{ SEQ.GAME_DATA_GRADE_SEASON,			new SCAPI_GameDataGradeSeason() },
		{ SEQ.ITEM_LIST,						new SCAPI_ItemList() },
		{ SEQ.LOGIN_BONUS_LIST,					new SCAPI_LoginBonusList() },
		{ SEQ.USER_PROFILE,						new SCAPI_UserProfile() },
		{ SEQ.USER_NAME,						new SCAPI_UserName() },
		{ SEQ.USER_PROFILE_MESSAGE,				new SCAPI_UserProfileMessage() },
		{ SEQ.USER_RANK,						new SCAPI_UserRank() },
		{ SEQ.USER_SUMMARY_INFOMATION,			new SCAPI_SummaryInfomation() },
		{ SEQ.USER_ITEM_LIST,					new SCAPI_UserItemList() },
		{ SEQ.USER_TRANSFER,					new SCAPI_Transfer() },
		{ SEQ.USER_TRANSFER_PASSWORD,			new SCAPI_TransferCode() },
		{ SEQ.PLAYER_INFO,						new SCAPI_PlayerInfomation() },
		{ SEQ.PROFIE_SEARCH,					new SCAPI_ProfileSearch() },
		{ SEQ.ELEMENT_LEADER_GET,				new SCAPI_ElementLeaderGet() },
		{ SEQ.ELEMENT_LEADER_SEARCH,			new SCAPI_ElementLeaderSearch() },
		{ SEQ.ELEMENT_LEADER_UPDATE,			new SCAPI_ElementLeaderUpdate() },
		{ SEQ.AP_UPDATE,						new SCAPI_ApUpdate() },
		{ SEQ.DIVER_LIST,						new SCAPI_DiverList() },
		{ SEQ.DIVER_HISTORY,					new SCAPI_DiverHistory() },
		{ SEQ.DIVER_SELL,						new SCAPI_DiverSell() },
		{ SEQ.DIVER_REINFORCE,					new SCAPI_DiverReinforce() },
		{ SEQ.DIVER_REINFORCE_PARAMETER,		new SCAPI_DiverReinforcePrameter() },
		{ SEQ.DIVER_PARAMETER_RESET,			new SCAPI_DiverParameterReset() },
		{ SEQ.DIVER_EVOLVE,						new SCAPI_DiverEvolve() },
		{ SEQ.DIVER_EVOLVE_MULTI,				new SCAPI_DiverEvolveMulti() },
		{ SEQ.DIVER_EVOLVE_PARAMETER,			new SCAPI_DiverEvolveParameter() },
		{ SEQ.CUSTOM_SKILL_LIST,				new SCAPI_CustomSkillList() },
		{ SEQ.CUSTOM_SKILL_REINFORCE,			new SCAPI_CustomSkillReinforce() },
		{ SEQ.SET_CUSTOM_SKILL,					new SCAPI_SetCustomSkill() },
		{ SEQ.PARTY_LIST,						new SCAPI_PartyList() },
		{ SEQ.PARTY_LIST_SEARCH,				new SCAPI_PartyListSearch() },
		{ SEQ.PARTY_ALL_UPDATE,					new SCAPI_PartyAllUpdate() },
		{ SEQ.PARTY_MEMBER_UPDATE,				new SCAPI_PartyMemberUpdate() },
		{ SEQ.GODDESS_SET,						new SCAPI_GoddessSet() },
		{ SEQ.ITEM_USE,							new SCAPI_ItemUse() },
		{ SEQ.STAGE_INFO,						new SCAPI_StageInfo() },
		{ SEQ.STAGE_INFO_RANKING,				new SCAPI_StageInfoRanking() },
		{ SEQ.STAGE_INFO_FRIEND,				new SCAPI_StageInfoFriend() },
		{ SEQ.GODDESS_PIECE,					new SCAPI_GoddessPiece() },
		{ SEQ.COOPERATOR_LIST,					new SCAPI_CooperatorList() },
		{ SEQ.GAME_START,						new SCAPI_GameStart() },
		{ SEQ.GAME_START_RANKING,				new SCAPI_GameStartRanking() },
		{ SEQ.GAME_START_SUBSTORY,				new SCAPI_GameStartSubstory() },
		{ SEQ.GAME_RESULT,						new SCAPI_GameResult() },
		{ SEQ.GAME_RESULT_WEEK,					new SCAPI_GameResultWeek() },
		{ SEQ.GAME_RESULT_TERM,					new SCAPI_GameResultTerm() },
		{ SEQ.GAME_RESULT_RANKING,				new SCAPI_GameResultRanking() },
		{ SEQ.GAME_RESULT_SUBSTORY,				new SCAPI_GameResultSubstory() },
		{ SEQ.GAME_PULLOUT,						new SCAPI_GamePullout() },
		{ SEQ.GAME_PULLOUT_WEEK,				new SCAPI_GamePulloutWeek() },
		{ SEQ.GAME_PULLOUT_TERM,				new SCAPI_GamePulloutTerm() },
		{ SEQ.GAME_PULLOUT_RANKING,				new SCAPI_GamePulloutRanking() },
		{ SEQ.GAME_PULLOUT_SUBSTORY,			new SCAPI_GamePulloutSubstory() },
		{ SEQ.HOME_OPENING,						new SCAPI_HomeOpening() },
		{ SEQ.OPENING_LOG,						new SCAPI_OpeningLog() },
		{ SEQ.TUTORIAL_UPDATE,					new SCAPI_TutorialUpdate() },
		{ SEQ.SPECIAL_TOP_ENTRANCE,				new SCAPI_EventStageEntrance() },
		{ SEQ.EVENT_STAGE_MASTER_LIST,			new SCAPI_EventStageMasterList() },
		{ SEQ.SPECIAL_TERM_MASTER_GET,			new SCAPI_TermEventStageMaster() },
		{ SEQ.SPECIAL_WEEK_MASTER_GET,			new SCAPI_WeekEventStageMaster() },
		{ SEQ.SPECIAL_WEEK_LEVEL_GET,			new SCAPI_WeekEventStageGrade() },
		{ SEQ.EVENT_STAGELEVEL_LIST_TERM,		new SCAPI_EventStageLevelListTerm() },
		{ SEQ.EVENT_STAGELEVEL_LIST_WEEK,		new SCAPI_EventStageLevelListWeek() },
		{ SEQ.SUBSTORY_MASTER_GET,				new SCAPI_SubstoryStageMasterList() },
		{ SEQ.SUBSTORY_GRADE_LIST,				new SCAPI_SubstoryStageGradeList() },
		{ SEQ.SCENARIO_GALLERY_LIST,			new SCAPI_ScenarioGalleryMaster() },
		{ SEQ.SCENARIO_GALLERY_DETAIL,			new SCAPI_ScenarioGalleryDetail() },
		{ SEQ.SPECIALSTAGE_RANKING_DETAIL,		new SCAPI_SpecialRankingDetail() },
		{ SEQ.SPECIALSTAGE_RANKING_REWARD,		new SCAPI_SpecialRankingReward() },
		{ SEQ.SPECIALSTAGE_RANKING_SEARCH,		new SCAPI_SpecialRankingSearch() },
		{ SEQ.SPECIALSTAGE_POINT_REWARD,		new SCAPI_SpecialPointReward() },
		{ SEQ.CHALLENGE_RANKING_DETAIL,			new SCAPI_ChallengeRankingDetail() },
		{ SEQ.CHALLENGE_RANKING_REWARD,			new SCAPI_ChallengeRankingReward() },
		{ SEQ.CHALLENGE_RANKING_SEARCH,			new SCAPI_ChallengeRankingSearch() },
		{ SEQ.RANKING_LIST,						new SCAPI_RankingList() },
		{ SEQ.RANKING,							new SCAPI_Ranking() },
		{ SEQ.SPECIAL_RANKING_LIST,				new SCAPI_SpecialRankingStageList() },
		{ SEQ.SPECIAL_PAST_RANKING_LIST,		new SCAPI_SpecialPastRankingStageList() },
		{ SEQ.SPECIAL_RANKING_DETAIL,			new SCAPI_SpecialRankingStageDetail() },
		{ SEQ.SPECIAL_RANKING_GROUP_DETAIL,		new SCAPI_SpecialRankingGroupStageDetail() },
		{ SEQ.SPECIAL_RANKING_HIGHSCORE,		new SCAPI_DreamMasterSearch() },
		{ SEQ.SPECIAL_RANKING_HIGHSCORE_PARTY,	new SCAPI_SpecialRankingHighScore() },
		{ SEQ.SPECIAL_RANKING_GROUP_HIGHSCORE,	new SCAPI_RankingStageGroupHighScore() },
		{ SEQ.SPECIAL_RANKING_REWARD,			new SCAPI_SpecialRankingStageReward() },
		{ SEQ.SPECIAL_RANKING_SCORE_LOG,		new SCAPI_SpecialRankingScoreLog() },
		{ SEQ.SHOP_AP,							new SCAPI_ShopAP() },
		{ SEQ.SHOP_CONTINUE,					new SCAPI_ShopContinue() },
		{ SEQ.SHOP_DIVER_WAKU,					new SCAPI_ShopDiverWaku() },
		{ SEQ.SHOP_SKILL_RECOVERY,				new SCAPI_ShopSkillRecovery() },
		{ SEQ.SHOP_SKILL_RECOVERY_ALL,			new SCAPI_ShopSkillRecoveryAll() },
		{ SEQ.SHOP_ITEM,						new SCAPI_ShopItem() },
		{ SEQ.GACHA,							new SCAPI_Gacha() },
		{ SEQ.GACHA_LIST,						new SCAPI_GachaList() },
		{ SEQ.GACHA_POPUP_PROBABILITY,			new SCAPI_GachaProbabilityList() },
		{ SEQ.EXCHANGE_ITEM_LIST,				new SCAPI_ExchangeItemList() },
		{ SEQ.EXCHANGE_ITEM_PURCHASE,			new SCAPI_PurchaseExChangeItem() },
		{ SEQ.EXCHANGE_ITEM_PURCHASE_DC,		new SCAPI_PurchaseExChangeItemDCPoint() },
		{ SEQ.CURRENCY_HISTORY_CHECK,			new SCAPI_CurrencyHistoryCheck() },
		{ SEQ.CURRENCY_HISTORY_UPDATE,			new SCAPI_CurrencyHistoryUpdate() },
		{ SEQ.GALLEREX_BANK_INFO,				new SCAPI_GallerexBankInfo() },
		{ SEQ.GALLEREX_BANK_CHECK,				new SCAPI_GallerexBankCheck() },
		{ SEQ.GALLEREX_CONNECT_REGISTER,		new SCAPI_GallerexConnectRegister() },
		{ SEQ.GALLEREX_CONNECT_TRANSFER,		new SCAPI_GallerexConnectTransfer() },
		{ SEQ.GALLEREX_CONNECT_URL,				new SCAPI_GallerexConnectUrl() },
		{ SEQ.ANALYSTYCS,						new SCAPI_Analystycs() },
		{ SEQ.PRELOAD_PLACEMENT,				new SCAPI_PreloadPlacement() },
		{ SEQ.MQ,								new SCAPI_MQ() },
		{ SEQ.BANNER_LIST,						new SCAPI_BannerList() },
		{ SEQ.PRESENTBOX_LIST,					new SCAPI_PresentBoxList() },
		{ SEQ.PRESENTBOX_ACQUIRE,				new SCAPI_PresentBoxAcquire() },
		{ SEQ.PRESENTBOX_ACQUIRE_ALL,			new SCAPI_PresentBoxAcquireAll() },
		{ SEQ.PRESENTBOX_ACQUIRE_ITEMALL,		new SCAPI_PresentBoxAcquireItemAll() },
		{ SEQ.MISSION_LIST_NORMAL,				new SCAPI_MissionList_Normal() },
		{ SEQ.MISSION_LIST_TERM,				new SCAPI_MissionList_Term() },
		{ SEQ.MISSION_ACIRE_NORMAL,				new SCAPI_MissionAcire_Normal() },
		{ SEQ.MISSION_ACIRE_TERM,				new SCAPI_MissionAcire_Term() },
		{ SEQ.MISSION_POST,						new SCAPI_MissionPost() },
		{ SEQ.DREAM_BOX_ENTRANCE,				new SCAPI_DreamBoxEntrance() },
		{ SEQ.DREAM_BOX_REWARD,					new SCAPI_DreamBoxReward() },
		{ SEQ.EVENT_LIST,						new SCAPI_EventList() },
		{ SEQ.EVENT_REGIST,						new SCAPI_EventRegist() },
		{ SEQ.CS_DETAIL_SET,					new SCAPI_CustomerSupport() },
		{ SEQ.FRIEND_LIST,						new SCAPI_FriendList() },
		{ SEQ.FRIEND_REQUEST,					new SCAPI_FriendRequest() },
		{ SEQ.FRIEND_ACCEPT,					new SCAPI_FriendAccept() },
		{ SEQ.FRIEND_DECLINE,					new SCAPI_FriendDecline() },
		{ SEQ.FRIEND_DELETE,					new SCAPI_FriendDelete() },
		{ SEQ.FRIEND_SEARCH,					new SCAPI_FriendSearch() },
		{ SEQ.FRIEND_BULK_ACCEPT_DECLINE,		new SCAPI_FriendBulkAcceptDecline() },
		{ SEQ.FRIEND_INVITE_URL,				new SCAPI_FriendInviteUrl() },
		{ SEQ.FRIEND_INVITE_LOCATION_URL,		new SCAPI_FriendInviteLocationUrl() },
		{ SEQ.FRIEND_INVITE_RESULT_NOTIFICATION,	new SCAPI_FriendInviteResultNotification() },
		{ SEQ.INVITEREGIST,						new SCAPI_InviteRegist() },
		{ SEQ.CROPRO_APP_LIST,					new SCAPI_CroProAppList() },
		{ SEQ.CROPRO_APP_DETAIL,				new SCAPI_CroProCampaign() },
		{ SEQ.CROPRO_COLLABORATE,				new SCAPI_CroProCollaborate() },
		{ SEQ.CROPRO_REWARD_LIST,				new SCAPI_CroProRewardList() },
		{ SEQ.CROPRO_REWARD_GET,				new SCAPI_CroProRewardGet() },
	};

	/// <summary>
	/// One queued call. retry counts the resends after HTTP errors. An entry chained through Next
	/// starts again at 0 and inherits the string and dictionary parameters of the entry that
	/// chained it.
	/// </summary>
	class RequestEntry
	{
		public SEQ seq;
		public string stringParam;
		public Dictionary<string, string> dictionaryParam;
		public int retry;
	}

	/// <summary>
	/// Times a request is sent again after an HTTP error (its OnHttpError may mend it first).
	/// </summary>
	const int HTTP_RETRY = 1;

	/// <summary>
	/// Plain FIFO order. Update takes index 0 and Next inserts at index 0, so a chained follow-up
	/// runs before anything that was queued earlier.
	/// </summary>
	private List<RequestEntry> queue = new List<RequestEntry>();
	/// <summary>
	/// Not null from the moment Update dequeues the entry until its Done succeeds or Fail runs.
	/// IsBusy depends on this.
	/// </summary>
	private RequestEntry current;
	/// <summary>
	/// Set by the createConnect methods during Open. It stays null while an SDK call stands in for
	/// HTTP.
	/// </summary>
	private WWW www;
	private bool isError = false;
	/// <summary>
	/// Counts every Send, so an HTTP resend counts as a second request.
	/// </summary>
	private int requestTotalCount = 0;

	// サーバー時刻(ms) = 端末時刻 + serverTimeOffset
	private long serverTimeOffset = 0;

	// 通信中ポップアップ
	public bool ConnectShow = true;
	/// <summary>
	/// PopupConnectEnable(false) clears this, and then neither Request nor PopupConnectShow can
	/// raise the popup flag.
	/// </summary>
	private bool connectEnable = true;
	private bool connectPopupShown = false;
	/// <summary>
	/// When true, Update lowers the popup flag as soon as the queue and current are both empty.
	/// </summary>
	private bool connectPopupUntilIdle = false;

	/// <summary>
	/// The server's clock in milliseconds since 1970, as the replies' CURRENT_TIME and times give it.
	/// </summary>
	public long ServerTime
	{
		// Example: if the setter ran with 1,000,500 while the local clock read 1,000,000, the
		// offset is 500, so a later local reading of 1,002,000 returns 1,002,500.
		get { return LocalUnixTime() + serverTimeOffset; }
		// The offset is stored rather than the time, so the value keeps advancing with the device
		// clock after the setter runs.
		set { serverTimeOffset = value - LocalUnixTime(); }
	}

	public string SessionDataPath
	{
		// Under Application.persistentDataPath, so the file outlives app restarts and
		// LoadSessionData finds it on the next launch.
		get { return Path.Combine(Application.persistentDataPath, "SessionData.dat"); }
	}

	/// <summary>
	/// This device's id, made once and kept in PlayerPrefs.
	/// </summary>
	public string DeviceUUID
	{
		// The "DeviceUUID" key is read on every access, and an empty value counts as missing.
		get {
			string uuid = PlayerPrefs.GetString("DeviceUUID");
			if (string.IsNullOrEmpty(uuid)) {
				// The "N" format gives 32 hex digits with no hyphens.
				uuid = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString("DeviceUUID", uuid);
				// Saving right away writes the new id to disk, so a later launch reads the same id
				// instead of making another one.
				PlayerPrefs.Save();
			}
			return uuid;
		}
	}

	void Awake()
	{
		// Any object that is not the singleton Instance destroys itself before Init, so only the
		// kept object loads the session file and runs the queue.
		if (this != Instance) {
			Destroy(gameObject);
			return;
		}
		// Keeps the queue and any request in flight alive across scene loads; RequestBackgroundApi
		// relies on this.
		DontDestroyOnLoad(gameObject);
		Init();
	}

	public void Init()
	{
		LoadSessionData();
	}

	public void LoadSessionData()
	{
		// Cleared first, so a missing file leaves the session empty and the next StartSequence
		// takes the SESSION path. Trim drops surrounding whitespace such as a trailing newline in
		// the file.
		SESSION_ID = string.Empty;
		if (File.Exists(SessionDataPath)) {
			SESSION_ID = File.ReadAllText(SessionDataPath).Trim();
		}
	}

	public void RemoveSessionData()
	{
		// After this, StartSequence requests a new SESSION, because SESSION_ID is empty.
		if (File.Exists(SessionDataPath)) {
			File.Delete(SessionDataPath);
		}
		SESSION_ID = string.Empty;
		ACCESS_TOKEN = string.Empty;
	}

	//================================================================
	// リクエスト
	//================================================================

	/// <summary>
	/// Queues the API. The arguments become currentStringParam, joined by '/' (a list's items by
	/// ','); a Dictionary becomes currentDictionaryParam. With no argument the currentStringParam
	/// the caller set is sent.
	/// </summary>
	public void Request(SEQ seq, params object[] args)
	{
		// An unmapped SEQ, NONE included, is logged and dropped without touching the queue or the
		// popup.
		if (!APIs.ContainsKey(seq)) {
			Debug.LogError("ServerClient: no API for " + seq);
			return;
		}
		// The error flag is cleared only when nothing is queued or running. Fail empties the
		// queue, so the first Request after a failure starts with IsError false.
		if (!IsBusy()) {
			isError = false;
		}
		RequestEntry entry = new RequestEntry();
		entry.seq = seq;
		// Defaults taken from the shared fields; the arguments below override them.
		entry.stringParam = currentStringParam;
		entry.dictionaryParam = currentDictionaryParam;
		List<string> parts = new List<string>();
		if (args != null) {
			foreach (object arg in args) {
				// Request(seq, null) passes a null array, which the check above handles. Null
				// items inside the array are skipped and add no path part.
				if (arg == null) {
					continue;
				}
				// A dictionary replaces dictionaryParam and adds nothing to the path string. If
				// several are passed, the last one wins.
				if (arg is Dictionary<string, string>) {
					entry.dictionaryParam = (Dictionary<string, string>)arg;
				} else if (arg is IEnumerable && !(arg is string)) {
					List<string> items = new List<string>();
					foreach (object item in (IEnumerable)arg) {
						items.Add(item.ToString());
					}
					parts.Add(string.Join(",", items.ToArray()));
				} else {
					parts.Add(arg.ToString());
				}
			}
		}
		// Example: Request(STAGE_INFO, 12, 2) stores "12/2", and Request(X, 7, new[]{1, 2}) stores
		// "7/1,2". If only a dictionary was passed, parts stays empty and the earlier
		// currentStringParam is kept.
		if (parts.Count > 0) {
			entry.stringParam = string.Join("/", parts.ToArray());
		}
		queue.Add(entry);
		// Shown with untilIdle true, so Update lowers the flag by itself once the queue drains.
		if (ConnectShow && connectEnable && !connectPopupShown) {
			PopupConnectShow(true);
		}
	}

	/// <summary>
	/// The stage info, then the analytics, which read it and the profile.
	/// </summary>
	public void Request_STAGE_INFO(int episodeId, GradeMode mode)
	{
		// The cast sends the mode as a number in the path. ANALYSTYCS is queued with no arguments,
		// so it captures currentStringParam as it is now, not "episodeId/mode". Because it is
		// queued behind STAGE_INFO, it runs only after STAGE_INFO and any follow-up chained
		// through STAGE_INFO's Next.
		Request(SEQ.STAGE_INFO, episodeId, (int)mode);
		Request(SEQ.ANALYSTYCS);
	}

	public void Request_GODDESS_PIECE(int episodeId, GradeMode mode)
	{
		Request(SEQ.GODDESS_PIECE, episodeId, (int)mode);
	}

	/// <summary>
	/// The title's connection: maintenance, version, config, session (or token for a kept session),
	/// login, master data, the player's data, then the ad placements.
	/// </summary>
	public void StartSequence()
	{
		// Everything is queued at once. A failure at any step drops the rest, so login stops at
		// the first step that fails.
		Request(SEQ.MAINTENANCE);
		Request(SEQ.VERSION_CHECK);
		Request(SEQ.CONFIG);
		// The choice between SESSION and TOKEN is made now, at queue time. A change to SESSION_ID
		// made by the earlier steps does not alter it.
		if (string.IsNullOrEmpty(SESSION_ID)) {
			Request(SEQ.SESSION);
		} else {
			Request(SEQ.TOKEN);
		}
		Request(SEQ.LOGIN);
		Request(SEQ.GAME_DATA_DIVER);
		Request(SEQ.GAME_DATA_SKILL);
		Request(SEQ.GAME_DATA_AUTOSKILL);
		Request(SEQ.GAME_DATA_COEFFICIENT);
		Request(SEQ.GAME_DATA_GODDESS);
		Request(SEQ.GAME_DATA_GODDESS_SKILL);
		Request(SEQ.GAME_DATA_STAGE);
		Request(SEQ.GAME_DATA_STAGE_REWARD);
		Request(SEQ.GAME_DATA_DIVER_EXP_TABLE);
		Request(SEQ.GAME_DATA_DIVER_EXP_REINFORCE_TABLE);
		Request(SEQ.GAME_DATA_DIVER_SKILL_RATE_REINFORCE_TABLE);
		Request(SEQ.GAME_DATA_DIVER_RACE);
		Request(SEQ.GAME_DATA_DIVER_TYPE);
		Request(SEQ.GAME_DATA_CUSTOM_SKILL_GRADE);
		Request(SEQ.GAME_DATA_CUSTOM_SKILL_REINFORCE);
		Request(SEQ.GAME_DATA_OVER_DIVE_SKILL);
		Request(SEQ.GAME_DATA_GRADE_SEASON);
		Request(SEQ.ITEM_LIST);
		Request(SEQ.LOGIN_BONUS_LIST);
		// Queued in place, so the player data comes after the master data and before
		// PRELOAD_PLACEMENT.
		UserSequence();
		Request(SEQ.PRELOAD_PLACEMENT);
	}

	/// <summary>
	/// The player's own data (the player info holds the coins and the box sizes).
	/// </summary>
	public void UserSequence()
	{
		// Also called from StartSequence, so the same order holds whether it runs alone or at
		// login.
		Request(SEQ.USER_PROFILE);
		Request(SEQ.PLAYER_INFO);
		Request(SEQ.USER_SUMMARY_INFOMATION);
		Request(SEQ.DIVER_LIST);
		Request(SEQ.DIVER_HISTORY);
		Request(SEQ.PARTY_LIST);
		Request(SEQ.ELEMENT_LEADER_GET);
		Request(SEQ.CUSTOM_SKILL_LIST);
		Request(SEQ.USER_ITEM_LIST);
	}

	/// <summary>
	/// What the home screen shows, fetched while the next scene loads.
	/// </summary>
	public void RequestBackgroundApi()
	{
		// Request does not start these; Update does, and the singleton survives scene loads, so
		// these replies arrive while the next scene loads.
		Request(SEQ.MQ);
		Request(SEQ.BANNER_LIST);
		Request(SEQ.PRESENTBOX_LIST);
		Request(SEQ.MISSION_LIST_NORMAL);
		Request(SEQ.MISSION_LIST_TERM);
	}

	public void RequestStageDataForResume()
	{
		// Uses the episode and mode kept in SaveData, and goes through Request_STAGE_INFO, so
		// ANALYSTYCS follows too.
		Request_STAGE_INFO(SaveData.Data.showEpisodeId, SaveData.Data.showGradeMode);
	}

	public bool IsBusy()
	{
		// True from the first Request until the last Done, a Fail, or an empty queue.
		return current != null || queue.Count > 0;
	}

	public bool IsBusyUI()
	{
		// Also true while the popup flag is up. A popup raised with untilIdle false stays up, and
		// keeps this true, until PopupConnectHide is called.
		return IsBusy() || IsPopupShow();
	}

	public bool IsError()
	{
		return isError;
	}

	/// <summary>
	/// The server time (ms) of the API's last successful reply; 0 before it.
	/// </summary>
	public long RequestedTime(SEQ seq)
	{
		// The Dictionary indexer throws KeyNotFoundException for a SEQ that has no API, such as
		// NONE.
		return APIs[seq].last_access_at;
	}

	public void ResetRequestedTime(SEQ seq)
	{
		// Returns the API to the value it has before its first success, as RequestedTime reports
		// it.
		APIs[seq].last_access_at = 0;
	}

	public int GetRequestTotalCount()
	{
		return requestTotalCount;
	}

	void Update()
	{
		// Update does one step per frame. It dequeues and sends in one frame, then polls in the
		// frames after, so at most one request is ever in flight.
		if (current == null) {
			if (queue.Count == 0) {
				// Only a popup raised with untilIdle is lowered here; one raised with untilIdle
				// false waits for PopupConnectHide.
				if (connectPopupShown && connectPopupUntilIdle) {
					PopupConnectHide();
				}
				return;
			}
			current = queue[0];
			queue.RemoveAt(0);
			Send(current);
			return;
		}

		SCAPI_Base api = APIs[current.seq];
		string res = string.Empty;
		// With no WWW and the dummy flag not set, Done runs at once with an empty reply. An API
		// whose Open starts no request therefore finishes in the same frame as its first poll.
		if (www != null) {
			if (!www.isDone) {
				return;
			}
			if (!string.IsNullOrEmpty(www.error)) {
				Debug.LogError("ServerClient: " + current.seq + " " + www.error);
				// The field is cleared before the resend, and the failed WWW is kept so
				// OnHttpError can still read it.
				WWW failed = www;
				www = null;
				api.OnHttpError(failed);
				// With HTTP_RETRY at 1, a request is sent at most twice. The resend goes out in
				// this same frame and reuses the entry's parameters.
				if (current.retry < HTTP_RETRY) {
					current.retry++;
					Send(current);
					return;
				}
				Fail();
				AppConnectError = true;
				return;
			}
			res = www.text;
			www = null;
		} else if (wwwAccessDummy) {
			return;
		}

		bool done;
		// An exception thrown in Done is handled like a false result: it is logged, and then Fail
		// runs.
		try {
			done = api.Done(res);
		} catch (Exception e) {
			Debug.LogError("ServerClient: " + current.seq + " reply not read: " + e.Message);
			done = false;
		}
		if (!done) {
			Debug.LogError("ServerClient: " + current.seq + " failed, RESULT " + ErrorCode);
			// Only the MAINTENANCE step marks a failed Done as a connection error; for every other
			// API this flag is left as it was.
			if (current.seq == SEQ.MAINTENANCE) {
				AppConnectError = true;
			}
			Fail();
			return;
		}
		AppConnectError = false;
		// The stamp is taken after Done, so a Done that sets ServerTime from its reply is stamped
		// with the new clock.
		api.last_access_at = ServerTime;
		SEQ next = api.Next();
		// Example: if A's Next returns B while C is still queued, the order becomes B then C. B
		// also inherits A's parameters.
		if (next != SEQ.NONE) {
			RequestEntry entry = new RequestEntry();
			entry.seq = next;
			entry.stringParam = current.stringParam;
			entry.dictionaryParam = current.dictionaryParam;
			queue.Insert(0, entry);
		}
		// Releasing current lets the next frame dequeue the following entry.
		current = null;
	}

	void Send(RequestEntry entry)
	{
		// Set before Open, because Open reads these shared fields to build its request.
		currentStringParam = entry.stringParam;
		currentDictionaryParam = entry.dictionaryParam;
		requestTotalCount++;
		// Cleared so that an Open which starts no WWW does not leave an old one for Update to
		// poll.
		www = null;
		try {
			APIs[entry.seq].Open();
		} catch (Exception e) {
			Debug.LogError("ServerClient: " + entry.seq + " not sent: " + e.Message);
			www = null;
			Fail();
		}
	}

	/// <summary>
	/// The request failed: the rest of the queue is dropped and IsError holds until the next
	/// Request.
	/// </summary>
	void Fail()
	{
		// The dummy flag is cleared as well; otherwise the next request that starts no WWW would
		// wait forever.
		isError = true;
		current = null;
		queue.Clear();
		wwwAccessDummy = false;
	}

	//================================================================
	// 通信
	//================================================================

	string Url(string api)
	{
		// Example: a base ending in "/" plus an api starting with "/" yields exactly one slash
		// between them.
		return ServerURL.TrimEnd('/') + api;
	}

	string ZeroUrl(string api)
	{
		// The _Zero calls go to the Gallerex platform, at the SDK's address when one is set.
		string zero = string.IsNullOrEmpty(Settings.ServerURL) ? ServerURL : Settings.ServerURL;
		return zero.TrimEnd('/') + api;
	}

	void Connect(string url, WWWForm form)
	{
		// A null form means GET; a form, even an empty one, makes WWW send a POST.
		Debug.Log("ServerClient: " + (form == null ? "GET " : "POST ") + url);
		www = form == null ? new WWW(url) : new WWW(url, form);
	}

	WWWForm Form(Dictionary<string, string> fields)
	{
		// A null dictionary gives an empty form, and null values are sent as empty strings.
		WWWForm form = new WWWForm();
		if (fields != null) {
			foreach (KeyValuePair<string, string> field in fields) {
				form.AddField(field.Key, field.Value ?? string.Empty);
			}
		}
		return form;
	}

	public void createConnectGet(string api)
	{
		// Delegates with no header, so both overloads send the same GET.
		createConnectGet(api, null);
	}

	public void createConnectGet(string api, Dictionary<string, string> header)
	{
		Connect(Url(api), null);
	}

	/// <summary>
	/// Posts json as the body when given, else the form fields.
	/// </summary>
	public void createConnectPost(string api, Dictionary<string, string> header, string json, string time, Dictionary<string, string> fields)
	{
		// With no JSON, the request is a form post that carries the time field when time is given.
		if (json == null) {
			WWWForm form = Form(fields);
			if (time != null) {
				form.AddField("time", time);
			}
			Connect(Url(api), form);
			return;
		}
		// The caller's header dictionary is copied, so forcing Content-Type here leaves it
		// unchanged. On this path, time and fields are not sent.
		Dictionary<string, string> headers = header != null ? new Dictionary<string, string>(header) : new Dictionary<string, string>();
		headers["Content-Type"] = "application/json";
		Debug.Log("ServerClient: POST " + Url(api));
		// Passing a byte array with headers makes WWW post the raw UTF-8 JSON as the body.
		www = new WWW(Url(api), Encoding.UTF8.GetBytes(json), headers);
	}

	public void createConnectGet_SID(string api)
	{
		Connect(Url(api), null);
	}

	public void createConnectPost_SID(string api)
	{
		createConnectPost_SID(api, null);
	}

	public void createConnectPost_SID(string api, Dictionary<string, string> fields)
	{
		// Form always returns a form, so createConnectPost_SID(api) with no fields still posts and
		// never becomes a GET.
		Connect(Url(api), Form(fields));
	}

	public void createConnectPost_Enc_SID(string api)
	{
		createConnectPost_Enc_SID(api, null);
	}

	public void createConnectPost_Enc_SID(string api, Dictionary<string, string> fields)
	{
		Connect(Url(api), Form(fields));
	}

	/// <summary>
	/// Posts the encoded body (EBP) with the server time it was made at.
	/// </summary>
	public void createConnectPost_SID_EBP(string api, string ebp, string time, Dictionary<string, string> fields)
	{
		// The caller's fields come first. EBP and time are appended after them, and each only when
		// it is not null.
		WWWForm form = Form(fields);
		if (ebp != null) {
			form.AddField("EBP", ebp);
		}
		if (time != null) {
			form.AddField("time", time);
		}
		Connect(Url(api), form);
	}

	public void createConnectGet_Zero(string api)
	{
		// Same as createConnectGet, except the base address comes from ZeroUrl.
		Connect(ZeroUrl(api), null);
	}

	public void createConnectPost_Zero(string api, Dictionary<string, string> fields)
	{
		Connect(ZeroUrl(api), Form(fields));
	}

	public void createConnectGet_Maintenance(string api)
	{
		// A plain GET on the game server, with the same address as createConnectGet.
		Connect(Url(api), null);
	}

	//================================================================
	// 通信中ポップアップ
	//================================================================

	/// <summary>
	/// untilIdle: the popup closes by itself once the queue is empty; otherwise PopupConnectHide
	/// closes it.
	/// </summary>
	public void PopupConnectShow(bool untilIdle)
	{
		// Does nothing while disabled. Only the flag is set here; IsPopupShow and IsBusyUI report
		// it.
		if (!connectEnable) {
			return;
		}
		connectPopupShown = true;
		connectPopupUntilIdle = untilIdle;
	}

	public void PopupConnectHide()
	{
		connectPopupShown = false;
	}

	public void PopupConnectEnable(bool enable)
	{
		// Disabling also lowers a popup flag that is already up, and Request will not raise it
		// again until it is enabled.
		connectEnable = enable;
		if (!enable) {
			connectPopupShown = false;
		}
	}

	public bool IsPopupShow()
	{
		return connectPopupShown;
	}

	public void PopupDestroy()
	{
		// Same effect as PopupConnectHide: only the flag is lowered.
		connectPopupShown = false;
	}

	//================================================================
	// 時刻
	//================================================================

	static long LocalUnixTime()
	{
		// Milliseconds since 1970 in UTC from the device clock; ServerTime adds the offset to it.
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}

	public DateTime GetDateTime(long time)
	{
		// Converts server milliseconds to a DateTime in the device's local time zone.
		return DateTimeOffset.FromUnixTimeMilliseconds(time).LocalDateTime;
	}

	public DateTime GetTimeLocalTime(long time)
	{
		return GetDateTime(time);
	}

	public string GetTimeString(long time)
	{
		// Four-digit year, zero-padded month and day, and a 24-hour clock.
		return GetTimeString(time, "yyyy/MM/dd HH:mm");
	}

	public string GetTimeString(long time, string format)
	{
		return GetDateTime(time).ToString(format);
	}

	public string GetEndTimeString(long time)
	{
		// Month and day without padding, with hours and minutes padded.
		return GetTimeString(time, "M/d HH:mm");
	}

	public bool IsTimeOver(long time)
	{
		// Compares against the server clock, not the device clock, so changing the device time
		// does not move deadlines once the offset is set.
		return ServerTime >= time;
	}

	/// <summary>
	/// Time left until the given time.
	/// </summary>
	public TimeSpan GetRemainTime(long time)
	{
		// Negative once the time has passed.
		return TimeSpan.FromMilliseconds(time - ServerTime);
	}

	/// <summary>
	/// Time passed since the given time.
	/// </summary>
	public TimeSpan GetTimeSpan(long time)
	{
		return TimeSpan.FromMilliseconds(ServerTime - time);
	}

	public int GetRemainingDays(long time)
	{
		// TimeSpan.Days truncates toward zero: 1 day 23 hours gives 1, less than a day gives 0,
		// and a time 1.5 days past gives -1.
		return GetRemainTime(time).Days;
	}

	public string GetLastPlayString(long time)
	{
		// Example: 45 minutes gives "45分前"; 90 minutes fails the first check, and its TotalHours
		// of 1.5 truncates to "1時間前"; 30 hours gives "1日前".
		TimeSpan span = GetTimeSpan(time);
		if (span.TotalMinutes < 60) {
			// A time in the future gives a negative span, which lands in this branch; the Max
			// turns it into 0.
			return Math.Max(0, (int)span.TotalMinutes) + "分前";
		}
		if (span.TotalHours < 24) {
			return (int)span.TotalHours + "時間前";
		}
		return span.Days + "日前";
	}

	//================================================================
	// 文字列
	//================================================================

	public string MD5Hash(string text, int length)
	{
		// length must not be negative, since Substring throws for a negative count; any value
		// above 32 returns the whole digest.
		using (MD5 md5 = MD5.Create()) {
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
			StringBuilder sb = new StringBuilder();
			foreach (byte b in hash) {
				// "x2" writes each byte as two lowercase hex digits, so the 16-byte digest becomes
				// 32 characters, and length 8 keeps the first 8.
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString().Substring(0, Math.Min(length, sb.Length));
		}
	}

	/// <summary>
	/// The text as a request may carry it: trimmed, without control characters.
	/// </summary>
	public static string RequestString(string text)
	{
		// A null input gives an empty string, never null.
		if (text == null) {
			return string.Empty;
		}
		StringBuilder sb = new StringBuilder();
		foreach (char c in text.Trim()) {
			if (!char.IsControl(c)) {
				sb.Append(c);
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// A user name may be empty (unset) and holds no more than 10 characters, none of them a
	/// control character or outside the Basic Multilingual Plane (emoji).
	/// </summary>
	public static bool EnableUserName(string name)
	{
		// Null and empty names both pass, as the unset case.
		if (string.IsNullOrEmpty(name)) {
			return true;
		}
		// Length counts UTF-16 units, so an 11-character name fails here before any character is
		// checked.
		if (name.Length > 10) {
			return false;
		}
		foreach (char c in name) {
			// Any surrogate half means a character outside the Basic Multilingual Plane, so one
			// emoji rejects the whole name.
			if (char.IsControl(c) || char.IsSurrogate(c)) {
				return false;
			}
		}
		return true;
	}

	public bool CheckUpdatePatchFiles(string category)
	{
		// Passes the category to the static check on SCAPI_Config; no request is queued.
		return SCAPI_Config.UpdatePatchFiles(category);
	}
}
