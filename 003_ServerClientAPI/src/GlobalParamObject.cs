/*
 * Keeps, in one singleton that survives scene loads, what scenes hand each other: the selected
 * stage, special-stage and event settings, battle outcome values, scores for the result screen,
 * menu return targets, and three per-element color tables. Other code reads and writes most fields
 * directly. The methods only look up colors, map an area to its goddess, and set or clear the
 * stage selection.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// シーンをまたいで持つ共通パラメータ(選択中のステージ、特殊ステージ、メニュー復帰先、色表など)。
/// </summary>
public class GlobalParamObject : SingletonMonoBehaviour<GlobalParamObject>
{
	// SpecialStageType がランキングステージ
	public const int SPECIAL_STAGE_TYPE_RANKING = (int)StageType.Ranking;

	// 属性色(ELEMENT の並び: 白 赤 青 緑 紫 ライフ マルチ)
	public Color[] ElementColors = new Color[] {
		new Color(0.85f, 0.85f, 0.85f),
		new Color(1.0f, 0.3f, 0.3f),
		new Color(0.3f, 0.5f, 1.0f),
		new Color(0.3f, 0.85f, 0.3f),
		new Color(0.75f, 0.3f, 1.0f),
		new Color(1.0f, 0.85f, 0.3f),
		new Color(1.0f, 1.0f, 1.0f),
	};
	/// <summary>
	/// The three color tables share one order, so an element index picks the matching color in
	/// each; an index outside 0 to 6 throws in the getters below.
	/// </summary>
	public Color[] ElementGaugeColors = new Color[] {
		new Color(1.0f, 1.0f, 1.0f),
		new Color(1.0f, 0.5f, 0.5f),
		new Color(0.5f, 0.7f, 1.0f),
		new Color(0.5f, 1.0f, 0.5f),
		new Color(0.9f, 0.5f, 1.0f),
		new Color(1.0f, 1.0f, 0.5f),
		new Color(1.0f, 1.0f, 1.0f),
	};
	public Color[] ElementDarkColors = new Color[] {
		new Color(0.35f, 0.35f, 0.35f),
		new Color(0.5f, 0.1f, 0.1f),
		new Color(0.1f, 0.2f, 0.5f),
		new Color(0.1f, 0.4f, 0.1f),
		new Color(0.35f, 0.1f, 0.5f),
		new Color(0.5f, 0.4f, 0.1f),
		new Color(0.5f, 0.5f, 0.5f),
	};

	// 選択中のステージ
	public MapData.AreaStageInfo stageInfo;
	public List<int> divers;
	public int friendIndex;

	// 特殊ステージ
	public int SpecialStageType;				// StageType
	public TermStageType TermStageType;
	public int ScheduleMasterID;
	public int EventMasterID;
	public int EventStageID;
	public string EventStageName;
	public string EventTitle;
	public string EventSubTitle;
	public int EventClearCount;
	public RankingType SpecialRankingType;
	public int SpecialRankingAttribution;
	public int rankingType;
	public int CooperatorEnable;
	public long RankingStartAt;
	public long RankingEndAt;
	public bool ScoreRankingFlag;
	public bool PointRankingFlag;
	public bool PointRewardFlag;
	public bool isResult;
	public int RewardTab;
	public int ScoreRankingStageNo;

	// バトル
	public bool GameContinueEnable = true;
	public int GameContinueCount;
	public bool GameCleard;
	public int ExtraDropInfo;
	public List<int> dropBoxs = new List<int>();
	public List<int> dropBoxsImage = new List<int>();
	public List<int> getElement = new List<int>();
	public bool? isTutorialSkip;

	// リザルトへ渡すスコア
	public Dictionary<GameFieldPuzzleScoreManager.SCORE_TYPE, long> PuzzleScore;
	public Dictionary<GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE, long> PuzzleScoreBonus;
	public bool isStageNewCoefficient;
	public bool isScoreOn;

	// メニュー
	public int toMenuScreen;
	public int UnlockedStageNo;
	public int UnlockedAreaID;
	public int UnlockedGoddesID;
	public bool UnlockedEvent;
	public bool IsAllStageClear;
	public bool isEventRecollectionFlag;
	public bool isShowScenario;
	public bool loginDayChange;
	public string gachaWebID;
	public int shopHeaderTab;
	public bool isFinishedGallerexBankInit;
	public int overrideAPICount;

	void Awake()
	{
		// A duplicate from a later scene destroys its own object, so values set earlier survive.
		if (this != Instance) {
			Destroy(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject);
	}

	public Color getElementColor(int element)
	{
		return ElementColors[element];
	}

	public Color getGaugeColor(int element)
	{
		return ElementGaugeColors[element];
	}

	public Color getElementDarkColor(int element)
	{
		return ElementDarkColors[element];
	}

	// エリアの女神のかけら
	public int getPieceId(int areaId)
	{
		MapData.Area area;
		if (SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets.TryGetValue(areaId, out area)) {
			return area.goddessId;
		}
		// An area missing from the map data gives 0.
		return 0;
	}

	// セーブデータで選択中のステージを選ぶ
	public void SetupStageInfo()
	{
		MapData.AreaStageInfo info;
		// An id missing from the map data leaves the previous stageInfo in place rather than
		// clearing it.
		if (SingletonMonoBehaviour<RootController>.Instance.mapData.AreaStageInfoSets.TryGetValue(SaveData.SelectStageId, out info)) {
			stageInfo = info;
		}
	}

	// 特殊ステージの選択を解除する
	public void ClearStageInfo()
	{
		// SpecialStageType, TermStageType and the event title fields keep their values; only the
		// stage, the three ids and the stage name reset.
		stageInfo = null;
		ScheduleMasterID = 0;
		EventMasterID = 0;
		EventStageID = 0;
		EventStageName = null;
	}

	// クエスト画面へ戻る時の選択先
	public void SetReturnTargetQuest(int masterId, int stageId, StageType stageType, TermStageType termStageType)
	{
		// Schedule master id 0 is stored when none is given.
		SetReturnTargetQuest(0, masterId, stageId, stageType, termStageType);
	}

	public void SetReturnTargetQuest(int scheduleMasterId, int masterId, int stageId, StageType stageType, TermStageType termStageType)
	{
		ScheduleMasterID = scheduleMasterId;
		EventMasterID = masterId;
		EventStageID = stageId;
		// This also sets the stage type that GameSystem.Result later reads to pick its result
		// request.
		SpecialStageType = (int)stageType;
		TermStageType = termStageType;
	}
}
