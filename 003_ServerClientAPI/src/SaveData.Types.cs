using System;
using System.Collections.Generic;
using ServerClientAPI.ResponseData;

/// <summary>
/// The kinds of data the player's save holds. Every field is public so the save file, the
/// customer-support report and the backups carry it under its own name.
/// </summary>
public static partial class SaveData
{
	/// <summary>
	/// Device settings kept as bits of GameData.systemFlag.
	/// </summary>
	public enum SYSTEM_FLAG
	{
		LOW_SPEC,		// 省電力(低スペック)モード
		HIDE_ATB,		// ATBゲージ非表示
		HIDE_GEM_RATE,	// ジェム出現率非表示
		MUTE_BANK,		// 課金情報の通知なし
	}

	/// <summary>
	/// Index of each volume in GameData.volume; MenuSystem casts its slider index to it.
	/// </summary>
	public enum VOLUME_ID
	{
		BGM,
		SE,
		VOICE,
	}

	/// <summary>
	/// Stage state bits: OPEN the stage can be played, CHECK it has been cleared.
	/// </summary>
	[Flags]
	public enum FLAG
	{
		OPEN	= 1,
		CHECK	= 2,
	}

	/// <summary>
	/// Debug switches kept as bits of GameData.debugFlag.
	/// </summary>
	public enum DEBUG_FLAG
	{
		GEM_WL,			// ジェム表示確認
		GAME_CLEAR,		// 即クリア
		ENEMY_BREAK,	// 敵即撃破
	}

	/// <summary>
	/// The player's data, saved as one object.
	/// </summary>
	[Serializable]
	public class GameData
	{
		/// <summary>
		/// Currency ids of USER_CURRENCY_LIST entries.
		/// </summary>
		public enum CurrencyID
		{
			GEM = 1,		// 無償石
			MONER = 2,		// ゲーム内コイン
			CRYSTAL = 3,	// 有償石
		}

		// ユーザー
		public int			USER_ID;
		public string		UserName = string.Empty;
		public string		INVITE_CODE = string.Empty;
		public InvitedInfo	invitedInfo = new InvitedInfo();
		public int			playerRank = 1;
		public int			playerRankMax;
		public int			Exp;
		public int			rankupNowExp;
		public int			rankupNextExp;
		public int			rankupRemainExp;
		public int			GradeLevel;
		public int			gradeupRemainExp;
		public int			MasterCnt;
		public int			TotalStars;
		public int			TotalStars2;
		public int			friendMax;
		public int			partyCost;
		public int			CardMax;
		public int			CustomSkillMax;
		public int			rankingStageUnlockUesrRank;
		public bool			isUnlockMasters;

		// AP (times in milliseconds)
		public int			ap;
		public int			apMax;
		public long			ap_recovery_at;
		public int			ap_recovery_interval;
		public long			apTime;
		public long			playTimeNow;

		// 通貨
		public CheckedInt	Money;
		public int			GiftPoint;		// 無償石
		public int			BuyPoint;		// 有償石
		public int			GachaPoint;
		public int			DCPoint;
		public int			ExChangePoint;
		public bool			bSaleExShop;
		public List<ExchangeItemInfo>	ExchangeItemList = new List<ExchangeItemInfo>();

		// ダイバー・パーティ
		public List<DiverInfo>	diverList = new List<DiverInfo>() { new DiverInfo() };
		public List<int>		get_diver_list = new List<int>();
		public List<PartyInfo>	partySets = new List<PartyInfo>() {
			new PartyInfo(), new PartyInfo(), new PartyInfo(), new PartyInfo(),
			new PartyInfo(), new PartyInfo(), new PartyInfo() };
		public int				partyIndex;
		public List<int>		elementLeader = new List<int>() { -1, -1, -1, -1, -1 };
		public int				setGoddess;
		public List<GoddessInfo>	goddessList = new List<GoddessInfo>();
		public List<ItemInfo>	itemList = new List<ItemInfo>();
		public int				SortTypeCustomSkill;
		public int				profileLastTab;
		public bool				bSwitchPramTab;

		// フレンド
		public List<FriendInfo>	friendList = new List<FriendInfo>();
		public List<FriendInfo>	noticeList = new List<FriendInfo>();
		public List<FriendInfo>	cooperatorList = new List<FriendInfo>();

		// ステージ
		public List<AreaInfo>	areaList = new List<AreaInfo>();
		public int				showEpisodeId = 1;
		public GradeMode		showGradeMode = GradeMode.NORMAL;
		public int				selectStageId;
		public List<int>		specialStageList = new List<int>();
		public List<GroupCompetitionHistory>	competitionHistory = new List<GroupCompetitionHistory>();
		public int				ranking_reccollection_episode;
		public bool				isShownRankingTutorial;
		public MenuMission.MissionMode	missionMode = MenuMission.MissionMode.Normal;

		// 進行
		public bool			bTutorialEnd;
		public bool			bFirstTutorialEnd;
		public bool			bTutorialGacha;
		public bool			bEnable18;
		public bool			isStartedEpisode2;
		public string		resumeEvent = string.Empty;
		public string		eventTitle = string.Empty;
		public List<SCAPI_HomeOpening._SCENARIO_LIST_>	homeOpeningList = new List<SCAPI_HomeOpening._SCENARIO_LIST_>();
		public List<int>	playedOpeningList = new List<int>();
		public long			elTimeHomeOpening;

		// ログイン・お知らせ
		public int			LoginBonusCount;
		public int			LoginBonusTotalCount;
		public bool			bUpdateLoginCount;
		public long			lastAccessDate;		// DateTime.Ticks (UTC)
		public int			PresentListCount;
		public string		NoticeUpdateTime = string.Empty;
		public string		missionClosePopupUpdateTime = string.Empty;
		public string		activationTOS = string.Empty;

		// 端末設定
		public int			fps = 60;
		public int			systemFlag;
		public int			debugFlag;
		public List<int>	volume = new List<int>();
		public bool			isFirstDownloadComplete;
		public bool			isUnity5AssetBundleDownloadComplete;
		public List<string>	patchFileList = new List<string>();
	}

	/// <summary>
	/// The invite code and token the app was opened with, and where it has been reported.
	/// </summary>
	[Serializable]
	public class InvitedInfo
	{
		public string	InviteCode = string.Empty;
		public string	AccessToken = string.Empty;
		public bool		IsSavedOnAppServer;
		public bool		IsSavedOnZeroServer;
	}

	/// <summary>
	/// One owned diver (or a diver shown from another player). Stats include the promote values.
	/// </summary>
	[Serializable]
	public class DiverInfo
	{
		public int		DiverID;			// ダイバーマスタID
		public int		InventoryDID;		// 個体識別値
		public int		Level;
		public int		Exp;
		public int		SkillLevel;
		public int		Flag;
		public int		hp;
		public int		atk;
		public int		heal;
		public long		CreatedAt;
		public bool		bNew;
		public bool		bLock;
		public int		overlap_count;
		public int		diver_life_promote;
		public int		diver_attack_promote;
		public int		diver_heal_promote;
		public int		diver_param_promote_count;
		public int		diver_param_promote_reset_count;
		public int		param_promote_limit_count;
		public int		diver_max_level;
		public int		diver_max_level_over;
		public int		diver_max_level_over_limit;
		public int		custom_od_skill_release_count;
		public string	probability;
		public List<DiversData.JSON_OverDiveSkill>			overDiveSkill = new List<DiversData.JSON_OverDiveSkill>();
		public List<DiversData.JSON_CustomOverDiveSkill>	customOverDiveSkill = new List<DiversData.JSON_CustomOverDiveSkill>();
	}

	/// <summary>
	/// A friend, friend request ("guest") or cooperator with the diver they lend.
	/// </summary>
	[Serializable]
	public class FriendInfo
	{
		public string	Type;				// "friend" / "guest"
		public int		UserID;
		public string	UserName;
		public string	UserMessage;
		public int		FriendListID;
		public int		Rank;
		public int		GradeLevel;
		public int		MasterCnt;
		public int		ClearStageNo;
		public long		PlayTime;
		public int		TotalStars;
		public int		TotalStars2;
		public int		GachaPoint;
		public int		InventoryDID;
		public int		DiverID;
		public int		Level;
		public int		SkillLevel;
		public int		Cost;
		public int		OverlapCount;
		public int		LifePromote;
		public int		AttackPromote;
		public int		HealPromote;
		public int		custom_od_skill_release_count;
		public AttributeLeader		attributeLeader;
		public List<ClearStage>		clearStageList = new List<ClearStage>();
		public List<DiversData.JSON_OverDiveSkill>			overDiveSkill = new List<DiversData.JSON_OverDiveSkill>();
		public List<DiversData.JSON_CustomOverDiveSkill>	customOverDiveSkill = new List<DiversData.JSON_CustomOverDiveSkill>();
	}

	/// <summary>
	/// A story stage's state. StageNo counts from 1 within its episode and grade mode.
	/// </summary>
	[Serializable]
	public class StageInfo
	{
		public int			StageId;
		public int			StageNo;
		public int			EpisodeId;
		public int			AreaId;
		public GradeMode	GradeMode;
		public FLAG			Flag;
		public int			StarNum;
		public long			HighScore;
		public int			DropBox;		// bit i: treasure box i (0-3) dropped, bit 4: all dropped
	}

	/// <summary>
	/// An area of the story map with its stages in map order and its goddess pieces (1-6).
	/// </summary>
	[Serializable]
	public class AreaInfo
	{
		public int				AreaId;
		public int				EpisodeId;
		public List<StageInfo>	Stage = new List<StageInfo>();
		public int[]			GoddessPiece = new int[7];
	}

	/// <summary>
	/// An owned item: ID is the inventory id, ItemID the item master id.
	/// </summary>
	[Serializable]
	public class ItemInfo
	{
		public int		ID;
		public string	Type;
		public int		ItemID;
		public int		ItemNum;
	}

	/// <summary>
	/// An owned goddess.
	/// </summary>
	[Serializable]
	public class GoddessInfo
	{
		public int		GoddessID;
		public int		InventoryGID;
		public int		EpisodeID = 1;
		public int		Level = 1;
	}

	/// <summary>
	/// One party: partys holds the four slots' diver indices (0 = empty).
	/// </summary>
	[Serializable]
	public class PartyInfo
	{
		public int		party_id;
		public int[]	partys = new int[4];
		public int		goddess_id = 1;
		public int		goddess_inventory_id;
	}

	/// <summary>
	/// One group's place in a competition ranking.
	/// </summary>
	[Serializable]
	public class GroupRankingData
	{
		public int		groupCategory;
		public int		rank;
	}

	/// <summary>
	/// The last two group rankings seen for one competition.
	/// </summary>
	[Serializable]
	public class GroupCompetitionHistory
	{
		public int		masterID;
		public List<GroupRankingData>	previousRankingData = new List<GroupRankingData>();
		public List<GroupRankingData>	currentRankingData = new List<GroupRankingData>();
	}
}
