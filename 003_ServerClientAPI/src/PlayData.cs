/*
 * Saves a battle in progress so it can be resumed later, and loads it back. The write methods copy
 * state from the game's singletons into the shared RESUME_INFO object: stage selection, party,
 * random seeds, enemies, divers, board blocks, markers and each enemy-attack handler's list.
 * Suspend turns that object into JSON with LitJson, puts a checksum in front, encrypts it with
 * DCrypt and writes it to a persistent file. Resume reads the file back, checks it, rebuilds
 * RESUME_INFO and applies the pre-battle selection through RestoreDataFirst; RestoreData later
 * pushes the in-battle state into the live field. The ResumeData flag decides whether Suspend
 * writes anything: WriteEventResumeData and WriteData set it, while WriteDataFirst and ClearData
 * clear it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;

using UnityEngine;

public partial class PlayData {

	/// <summary>
	/// Number of hash characters stored at the start of the decrypted file text. Resume and
	/// IsExistData split that many characters off and compare them with a fresh hash of the rest,
	/// so a change here makes existing files fail the check.
	/// </summary>
	private const int checksum_length = 10;
	
	/// <summary>
	/// The one snapshot shared by every method here. Write methods recreate it when it is null, and
	/// ClearData sets it to null. Resume and IsExistData(true) replace it with the loaded copy. The
	/// restore methods use it without a null check, so one of those loaders, or a write, must run
	/// first.
	/// </summary>
	public _RESUME_INFO RESUME_INFO = new _RESUME_INFO();
	/// <summary>
	/// Gate for Suspend: nothing is written to disk unless a write method has marked the in-memory
	/// snapshot as worth saving since the last WriteDataFirst or ClearData.
	/// </summary>
	private bool ResumeData = false;
	
	/// <summary>
	/// プレイデータファイルの場所
	/// </summary>
	/// <value>The play data path.</value>
	private string PlayDataPath {
		// Every file operation here goes through this path, so the save, load, existence check and
		// delete all refer to the same single file.
		get {
			string filename = "/PlayData.dat";
			return ApplicationPath.PersistentPathPreferInternal(filename);
		}
	}
	
	/// <summary>
	/// イベント参加時の復帰データを書き込む
	/// </summary>
	public void WriteEventResumeData() {
		// Records only what is needed to re-enter an event stage: the stage and ranking selection,
		// friend and party, the game-start server response and the current random seed. Board and
		// enemy state are not captured. Setting ResumeData lets Suspend save even before any
		// battle snapshot exists.
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
	
		if(RESUME_INFO == null) {
			RESUME_INFO = new _RESUME_INFO();
		}

		RESUME_INFO.SpecialStageType = gp.SpecialStageType;
		RESUME_INFO.TermStageType = gp.TermStageType;
		RESUME_INFO.EventMasterID = gp.EventMasterID;
		RESUME_INFO.EventStageID = gp.EventStageID;
		RESUME_INFO.EventClearCount = gp.EventClearCount;
		RESUME_INFO.SpecialRankingType = (int)gp.SpecialRankingType;
		RESUME_INFO.SpecialRankingAttribution = gp.SpecialRankingAttribution;
		RESUME_INFO.EventStageName = gp.EventStageName;
		RESUME_INFO.EventStageID = gp.EventStageID;
		RESUME_INFO.EventMasterID = gp.EventMasterID;
		RESUME_INFO.StageInfo = gp.stageInfo;
		RESUME_INFO.FriendIndex = gp.friendIndex;
		RESUME_INFO.Divers = gp.divers;
		RESUME_INFO.GameContinueEnable = gp.GameContinueEnable;
		
		// Only one of the two start responses is kept, picked by stage type: ranking stages keep
		// GameStartRanking, all others keep GameStart. Every restore method tests SpecialStageType
		// the same way, so the field that was not written is never read back.
		if(gp.SpecialStageType != GlobalParamObject.SPECIAL_STAGE_TYPE_RANKING) {
			RESUME_INFO.GameStart = SCAPI_GameStart.Data;
		} else {
			RESUME_INFO.GameStartRanking = SCAPI_GameStartRanking.Data;
		}
		// Storing the seed means that restoring it replays the same random sequence from this
		// point on.
		RESUME_INFO.RandomSeed = UnityEngine.Random.seed;

		ResumeData = true;
	}

	/// <summary>
	/// バトル開始直後のプレイデータを書き込む
	/// </summary>
	public void WriteDataFirst() {
	    // Marks the start of a battle. RandomSeedFirst and the drop-box list are what
	    // RestoreDataFirst later applies, kept apart from RandomSeed, which WriteData overwrites
	    // mid-battle. ResumeData is cleared, so a Suspend right after this call writes nothing
	    // until WriteData or WriteEventResumeData runs again; the fields already in RESUME_INFO
	    // stay in memory.
	    if(RESUME_INFO == null) {
		    RESUME_INFO = new _RESUME_INFO();
	    }
		RESUME_INFO.RandomSeedFirst = UnityEngine.Random.seed;
		RESUME_INFO.dropBoxs = SingletonMonoBehaviour<GlobalParamObject>.Instance.dropBoxs;
		
		ResumeData = false;
	}
	
	/// <summary>
	/// ダイアログを閉じた時(戦闘中からホーム画面に戻る時)の復帰データを書き込む
	/// 書き込む内容は全ではなく、戦闘途中から表示できるように必要な情報だけ
	/// </summary>
	public void WriteData() {
		// Captures the full mid-battle state. RestoreData reads these fields back in a matching
		// order, and several lists are matched by index, so the order of enemies, divers and
		// blocks here must stay the same as what RestoreData expects.
		EnemyManager		em	= SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		EnemyAttackManager	eam	= SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager;
		DiverManager		dm	= SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		GameFieldObject		go	= SingletonMonoBehaviour<GameSystem>.Instance.field;

		if(RESUME_INFO == null) {
			RESUME_INFO = new _RESUME_INFO();
		}		

		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		RESUME_INFO.SpecialStageType = gp.SpecialStageType;
		RESUME_INFO.TermStageType = gp.TermStageType;
		RESUME_INFO.EventMasterID = gp.EventMasterID;
		RESUME_INFO.EventStageID = gp.EventStageID;
	    RESUME_INFO.EventClearCount = gp.EventClearCount;
	    // These three ranking and reward flags are captured only here, not in
	    // WriteEventResumeData, and only RestoreData applies them.
	    RESUME_INFO.scoreRankingFlag = gp.ScoreRankingFlag;
	    RESUME_INFO.pointRankingFlag = gp.PointRankingFlag;
	    RESUME_INFO.pointRewardFlag = gp.PointRewardFlag;
		RESUME_INFO.SpecialRankingType = (int)gp.SpecialRankingType;
		RESUME_INFO.SpecialRankingAttribution = gp.SpecialRankingAttribution;
		RESUME_INFO.EventStageName = gp.EventStageName;
		RESUME_INFO.EventStageID = gp.EventStageID;
		RESUME_INFO.EventMasterID = gp.EventMasterID;
		RESUME_INFO.StageInfo = gp.stageInfo;
		RESUME_INFO.FriendIndex = gp.friendIndex;
		RESUME_INFO.Divers = gp.divers;
		RESUME_INFO.GameContinueEnable = gp.GameContinueEnable;
		
		if(gp.SpecialStageType != GlobalParamObject.SPECIAL_STAGE_TYPE_RANKING) {
			RESUME_INFO.GameStart = SCAPI_GameStart.Data;
		} else {
			RESUME_INFO.GameStartRanking = SCAPI_GameStartRanking.Data;
		}
		// This is the seed at the moment of leaving the battle; RestoreData restores it, while
		// RestoreDataFirst uses RandomSeedFirst instead.
		RESUME_INFO.RandomSeed = UnityEngine.Random.seed;
		
		RESUME_INFO.blockUID = SingletonMonoBehaviour<GameFieldGemManager>.Instance.blockUID;
		
		RESUME_INFO.dropBoxIndex = SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxIndex;

		RESUME_INFO.playBgmID_Now = go.playBgmID_Now;
		RESUME_INFO.playBgmID_Prev = go.playBgmID_Prev;
		RESUME_INFO.playBgmID_Req = go.playBgmID_Req;
		RESUME_INFO.Hitpoint = dm.Hitpoint;
		RESUME_INFO.ExtraDropInfo = gp.ExtraDropInfo;

		// The enemy manager's GUID counter is saved so that RestoreData can hand it back with
		// setGUID, and enemies created after resuming continue from the same counter.
		RESUME_INFO.enemyUID = em.getGUID();
		RESUME_INFO.EnemyWaveCount = em.EnemyWaveCount;
		RESUME_INFO.EnemyWaveCountMax = em.EnemyWaveCountMax;
		RESUME_INFO.EnemyWaveCountMaxDisp = em.EnemyWaveCountMaxDisp;
		RESUME_INFO.EnemyWaveCountLocal = em.EnemyWaveCountLocal;
		RESUME_INFO.EnemyTotalTurn = em.EnemyTotalTurn;
		RESUME_INFO.EnemyDropFlag = em.EnemyDropFlag;
		RESUME_INFO.EnemyDropIndexWaveStart = em.EnemyDropIndexWaveStart;

		SingletonMonoBehaviour<GameSystem>.Instance.playScore.SerializeScoreLog();
		
		RESUME_INFO.SCORE_INFO_CLONE = new _SCORE_INFO_CLONE(
			SingletonMonoBehaviour<GameSystem>.Instance.playScore.ScoreInfo
		);

		// puzzle
		SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.OnWriteData(this);
		
		//enemy
		RESUME_INFO.ENEMY_INFO = new List<_ENEMY_INFO>();
		// One entry per live enemy, in enemy_list order; RestoreData pairs entries with the
		// rebuilt enemy list by position.
		foreach(EnemyObject eo in em.enemy_list) {
			_ENEMY_INFO enemy = new _ENEMY_INFO();
			enemy.GUID				= eo.GUID;
			enemy.MaxHitpoint		= eo.MaxHitpoint;
			enemy.Hitpoint			= eo.Hitpoint;
			enemy.Element			= (int)eo.Element;
			enemy.ImageID			= eo.ImageID;
			enemy.blockMarkerGUID = eo.blockMarkerGUID;
			enemy.ActionCount = eo.ActionCount;
			enemy.ScorePoint		= eo.ScorePoint;
			
			// Poison values are copied only while turns remain. Otherwise they stay 0, and
			// RestoreData's matching 0 < poisonTurnLeft check then skips both the values and the
			// poison effect.
			if(0 < eo.poisonTurnLeft) {
				enemy.poisonTurnLeft = eo.poisonTurnLeft;
				enemy.poisonRate = eo.poisonRate;
				enemy.poisonDmg = eo.poisonDmg;
			}

			RESUME_INFO.ENEMY_INFO.Add(enemy);
		}
		RESUME_INFO.DEF_DATA = em.WriteDefTargetData();
		RESUME_INFO.INVALID_SHIELD = em.WriteInvalidShieldData();

		//diver
		RESUME_INFO.DIVER_INFO = new List<_DIVER_INFO>();
		// One entry per diver index. A diver without a skill is stored with gauge 0 and null
		// SkillInfo, and RestoreData leaves the skill untouched for a diver whose skill is null.
		for(int i=0; i<dm.GetDiverNum(); i++) {
			DiverObject div = dm.Diver(i);
			_DIVER_INFO diver = new _DIVER_INFO();

            if (div.skill != null) {
                diver.SkillGauge = div.skill.SkillGauge;
                diver.SkillInfo = div.skill.Resume();
            } else {
                diver.SkillGauge = 0;
                diver.SkillInfo = null;
            }
			diver.buffAtkDmg			= div.buffAtkDmg;
			diver.buffAtkRate			= div.buffAtkRate;
			diver.buffAtkTurnLeft		= div.buffAtkTurnLeft;
			diver.buffAtkAllTurnLeft	= div.buffAtkAllTurnLeft;
			diver.buffHealRate		= div.buffHealRate;
			diver.buffHealTurnLeft	= div.buffHealTurnLeft;
			diver.autoExecGameStartSkillUsed = div.autoExecGameStartSkillUsed;
			diver.currentTurnInSkillUsed = div.currentTurnInSkillUsed;
			// The status is stored as an int; on restore only the EXCLUDE value is acted on.
			diver.DiverStatus = (int)div.Status;
			RESUME_INFO.DIVER_INFO.Add(diver);
		}
		RESUME_INFO.dropBoxGetNameList = SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxGetNameList;

		//	敵の攻撃情報を書き込む ///////////////////////////////
		//ブロック爆弾
		EnemyAttackBlockBomb eabb = eam.eatkLists[(int)EnemyAttackManager.EAID.EA_BOMB] as EnemyAttackBlockBomb;
		// Each handler is looked up in eatkLists by its EAID index and cast with as. Every call
		// builds a new list, so entries from an earlier WriteData never pile up. Each entry goes
		// through its type's constructor that takes an existing entry.
		RESUME_INFO.EA_BOMB_INFO = new List<EnemyAttackBlockBomb.bombInfo>();
		foreach(EnemyAttackBlockBomb.bombInfo bombInfo in eabb.bombList) {
			var bmb = new EnemyAttackBlockBomb.bombInfo(bombInfo);
			RESUME_INFO.EA_BOMB_INFO.Add(bmb);
		}
		//ブロック大爆弾
		EnemyAttackBlockBigBomb eabbb = eam.eatkLists[(int)EnemyAttackManager.EAID.EA_BIGBOMB] as EnemyAttackBlockBigBomb;
		RESUME_INFO.EA_BBOMB_INFO = new List<EnemyAttackBlockBomb.bombInfo>();
		foreach(EnemyAttackBlockBomb.bombInfo bombInfo in eabbb.bombList) {
			RESUME_INFO.EA_BBOMB_INFO.Add(new EnemyAttackBlockBomb.bombInfo(bombInfo));
		}
		//炎の吐息
		EnemyAttackWitchBreathe eawb = eam.eatkLists[(int)EnemyAttackManager.EAID.EA_FIREBOMB] as EnemyAttackWitchBreathe;
		RESUME_INFO.EA_FBOMB_INFO = new List<EnemyAttackWitchBreathe.WitchBreatheItemObject>();
		foreach(EnemyAttackWitchBreathe.WitchBreatheItemObject itemInfo in eawb.wbList) {
			RESUME_INFO.EA_FBOMB_INFO.Add(new EnemyAttackWitchBreathe.WitchBreatheItemObject(itemInfo));
		}
		//スライム魅惑
		EnemyAttackCharm			eachm	= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_CHARM] as EnemyAttackCharm;
		RESUME_INFO.EA_CHARM_INFO = new List<EnemyAttackDiverStatusChange.BadStatusInfo>();
		foreach(EnemyAttackDiverStatusChange.BadStatusInfo iBad in eachm.badStatusList) {
			RESUME_INFO.EA_CHARM_INFO.Add(new EnemyAttackDiverStatusChange.BadStatusInfo(iBad));
		}
		//催眠
		EnemyAttackHypnosis			eah = eam.eatkLists[(int)EnemyAttackManager.EAID.EA_HYPNOSIS] as EnemyAttackHypnosis;
		RESUME_INFO.EA_HYPNOSIS_INFO = new List<EnemyAttackDiverStatusChange.BadStatusInfo>();
		foreach(EnemyAttackDiverStatusChange.BadStatusInfo iBad in eah.badStatusList) {
			RESUME_INFO.EA_HYPNOSIS_INFO.Add(new EnemyAttackDiverStatusChange.BadStatusInfo(iBad));
		}
		//重量
		EnemyAttackHeavy			eahy	= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_HEAVY] as EnemyAttackHeavy;
		RESUME_INFO.EA_HEAVY_INFO = new List<EnemyAttackHeavy.HeavyObject>();
		foreach(EnemyAttackHeavy.HeavyObject info in eahy.heavyList) {
			RESUME_INFO.EA_HEAVY_INFO.Add(new EnemyAttackHeavy.HeavyObject(info));
		}
		//脆さ
		EnemyAttackWeak				eaw		= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_WEAK] as EnemyAttackWeak;
		RESUME_INFO.EA_WEAK_INFO = new List<EnemyAttackWeak.weakInfo>();
		foreach(EnemyAttackWeak.weakInfo info in eaw.weakList) {
			RESUME_INFO.EA_WEAK_INFO.Add(new EnemyAttackWeak.weakInfo(info));
		}
		//虚無情報
		EnemyAttackVoid				eav		= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_VOID] as EnemyAttackVoid;
		RESUME_INFO.EA_VOID_INFO = new List<EnemyAttackVoid.voidInfo>();
		foreach(EnemyAttackVoid.voidInfo info in eav.voidList) {
			RESUME_INFO.EA_VOID_INFO.Add(new EnemyAttackVoid.voidInfo(info));
		}
		//毒
		EnemyAttackPoison			eap		= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_POISON] as EnemyAttackPoison;
		RESUME_INFO.EA_POISON_INFO = new List<EnemyAttackPoison.poisonInfo>();
		foreach(EnemyAttackPoison.poisonInfo info in eap.poisonList) {
			RESUME_INFO.EA_POISON_INFO.Add(new EnemyAttackPoison.poisonInfo(info));
		}
		// The moving-bomb handler follows the same pattern: a new list, rebuilt from its bombList
		// on each call.
		EnemyAttackMovingBomb eam_mbomb				= (eam.eatkLists[(int)EnemyAttackManager.EAID.EA_MOVING_BOMB] as EnemyAttackMovingBomb);
		RESUME_INFO.EA_MBOMB_INFO = new List<EnemyAttackMovingBomb.BombInfo>();
		foreach(EnemyAttackMovingBomb.BombInfo iMBomb in eam_mbomb.bombList) {
			RESUME_INFO.EA_MBOMB_INFO.Add(new EnemyAttackMovingBomb.BombInfo(iMBomb));
		}
		//メテオ
		EnemyAttackMeteo			eam_meteo		= (eam.eatkLists[(int)EnemyAttackManager.EAID.EA_METEO] as EnemyAttackMeteo);
		RESUME_INFO.EA_METEO_INFO = new List<EnemyAttackMeteo.MeteoItemObject>();
		foreach(EnemyAttackMeteo.MeteoItemObject iMeteo in eam_meteo.meteoList) {
			RESUME_INFO.EA_METEO_INFO.Add(new EnemyAttackMeteo.MeteoItemObject(iMeteo));
		}
		//カウンター攻撃
		EnemyAttackCounterAttack eam_counteratk		= (eam.eatkLists[(int)EnemyAttackManager.EAID.EA_COUNTER_ATTACK] as EnemyAttackCounterAttack);
		RESUME_INFO.EA_COUNTER_ATTACK_INFO = new List<EnemyAttackCounterAttack.CounterAttackInfo>();
		foreach(EnemyAttackCounterAttack.CounterAttackInfo iCounterAtk in eam_counteratk.counterList) {
			RESUME_INFO.EA_COUNTER_ATTACK_INFO.Add(new EnemyAttackCounterAttack.CounterAttackInfo(iCounterAtk));
		}
		// ランダムボックス
		EnemyAttackRandomBox eam_randombox		= (eam.eatkLists[(int)EnemyAttackManager.EAID.EA_RANDOM_BOX] as EnemyAttackRandomBox);
		RESUME_INFO.EA_RANDOM_BOX_INFO = new List<EnemyAttackRandomBox.RandomBoxInfo>();
		foreach (EnemyAttackRandomBox.RandomBoxInfo iRandomBox in eam_randombox.randomBoxList) {
			RESUME_INFO.EA_RANDOM_BOX_INFO.Add(new EnemyAttackRandomBox.RandomBoxInfo(iRandomBox));
		}
		// 汎用バフ
		List<EnemyAttackTurnStrength> aEAStrength = eam.eatkLists.Where(
            (KeyValuePair<int, EnemyAttack> kvp) => { return kvp.Value is EnemyAttackTurnStrength; }
        ).Select(
            (KeyValuePair<int, EnemyAttack> kvp) => { return kvp.Value as EnemyAttackTurnStrength; }
        ).ToList();
		// One inner list per handler in eatkLists that is an EnemyAttackTurnStrength, in the order
		// eatkLists enumerates them. The handler's own EnableBuffList object is added rather than
		// a rebuilt list. RestoreData hands the lists back by position, so both sides must
		// enumerate the handlers in the same order.
		RESUME_INFO.EA_BUFF_INFO = new List<List<EnemyAttackTurnStrength.BuffInfo>>();
		foreach(EnemyAttackTurnStrength iAtk in aEAStrength) {
			RESUME_INFO.EA_BUFF_INFO.Add(iAtk.EnableBuffList);
		}
		// 場バフ状態
		RESUME_INFO.FIELD_BUFF_INFO = SingletonMonoBehaviour<GameFieldFieldBuffManager>.Instance.Suspend();
		// 場ギミック
		SingletonMonoBehaviour<GameFieldStageGimmickManager>.Instance.OnWriteData(this);
		// SealTurn is refreshed only while the seal condition is active. Otherwise it keeps
		// whatever RESUME_INFO already held (0 for a new instance), and RestoreData assigns it in
		// every case.
		if(dm.IsCondition(DiverManager.PlayerCondition.SealGoddess)) {
			EnemyAttackSealGoddess		eag_sg	= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_SEAL_GODDESS] as EnemyAttackSealGoddess;
			RESUME_INFO.SealTurn = eag_sg.SealTurn;
		}
		 
		//盤面の女神
		SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.OnWriteData(this);
		
		//puzzle
		RESUME_INFO.PUZZLE_INFO = new _PUZZLE_INFO();
		// PUZZLE_INFO is replaced with a new instance just before this call, so whatever it holds
		// afterwards was either set here or left at the defaults.
		SingletonMonoBehaviour<GameFieldGemManager>.Instance.OnWriteData(this);
		
		//BLOCK
		RESUME_INFO.BLOCK_INFO = new List<_BLOCK_INFO>();
		// The board is flattened row by row: cell (x, y) goes to index x + y * FIELD_W. For
		// example, if FIELD_W were 6, cell (2, 3) would be entry 2 + 18 = 20. The list always ends
		// with FIELD_W * FIELD_H2 entries, which RestoreData indexes with the same formula.
		for(int y=0; y<global.FIELD_H2; y++) {
			for(int x=0; x<global.FIELD_W; x++) {
				BlockObject bo = go.GemManager.fieldBlocks[x, y];
				_BLOCK_INFO block = new _BLOCK_INFO();
				block.element		= bo.element;
				block.stat			= bo.stat;
				block.dir			= bo.dir;
				block.uid			= bo.uid;
				block.hit_count		= bo.hit_count;
				block.hit_turn		= bo.hit_turn;
				block.enemy_guid	= bo.enemy_guid;
				block.enemy_power	= bo.enemy_power;
				block.enemy_element = bo.enemy_element;
				block.specialPow	= bo.specialPow;
				block.powerGem		= bo.powerGem;
				RESUME_INFO.BLOCK_INFO.Add(block);
			}
		}

		// マーカー
		RESUME_INFO.BLOCK_MARK = new List<_BLOCK_MARK>();
		// Markers are copied field by field into _BLOCK_MARK; RestoreData turns them back into
		// BlockMarker.Mark objects and then calls blockMarker.Restore.
		foreach (var mark in em.blockMarker.markerList) {
			var m = new _BLOCK_MARK();
			m.x = mark.x;
			m.y = mark.y;
			m.uid = mark.uid;
			m.guid = mark.guid;
			m.direct = mark.direct;
			m.mark = mark.mark;
			m.removeCount = mark.removeCount;
			RESUME_INFO.BLOCK_MARK.Add(m);
		}

		//スキルチケット最大値（中断時はゼロ）
		RESUME_INFO.skill_charge_ticket_limit_count = SingletonMonoBehaviour<GameSystem>.Instance.skill_charge_ticket_limit_count;
		RESUME_INFO.skill_all_charge_ticket_limit_count = SingletonMonoBehaviour<GameSystem>.Instance.skill_all_charge_ticket_limit_count;

		// BIパラメータ
		SingletonMonoBehaviour<GameFieldDataAggregationManager>.Instance.OnWriteData(this);
		
		// The play log object is stored as a reference, and Suspend serializes it together with
		// everything else.
		RESUME_INFO.playLog = SingletonMonoBehaviour<GameFieldObject>.Instance.PlayLog;

		// The snapshot is now complete, so the next Suspend will write it to disk.
		ResumeData = true;
	}

	/// <summary>
	/// イベント参加時の復帰データを読み込む
	/// </summary>
	public void RestoreEventResumeData() {
		// Puts back only the stage type, term type, stage info, start response and seed. Event
		// IDs, party and friend fields stay as they are in GlobalParamObject. RESUME_INFO must
		// already be loaded, or this call throws.
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		
		gp.SpecialStageType = RESUME_INFO.SpecialStageType;
		gp.TermStageType = RESUME_INFO.TermStageType;
		gp.stageInfo = RESUME_INFO.StageInfo;
		
		if(gp.SpecialStageType != GlobalParamObject.SPECIAL_STAGE_TYPE_RANKING) {
			SCAPI_GameStart.Data = RESUME_INFO.GameStart;
		} else {
			SCAPI_GameStartRanking.Data = RESUME_INFO.GameStartRanking;
		}
		
		// Reseeding Unity's global generator makes random draws after resuming continue from the
		// captured point.
		UnityEngine.Random.seed = RESUME_INFO.RandomSeed;
	}

	/// <summary>
	/// バトル開始直後のプレイデータを読み込む
	/// </summary>
	void RestoreDataFirst() {
		// Runs inside Resume right after deserialization, before any battle objects exist. It
		// restores the selection and party, the drop boxes and RandomSeedFirst, so the battle can
		// be set up again from its start-of-battle values.
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;		

		gp.SpecialStageType = RESUME_INFO.SpecialStageType;
		gp.TermStageType = RESUME_INFO.TermStageType;
		gp.EventMasterID = RESUME_INFO.EventMasterID;
		gp.EventStageID = RESUME_INFO.EventStageID;
	    gp.EventClearCount = RESUME_INFO.EventClearCount;
	    gp.SpecialRankingType = (RankingType)RESUME_INFO.SpecialRankingType;
	    gp.SpecialRankingAttribution = RESUME_INFO.SpecialRankingAttribution;
		gp.EventStageName = RESUME_INFO.EventStageName;
		gp.stageInfo = RESUME_INFO.StageInfo;
		// A story stage is selected again as the quest map selected it: a battle's end reads 0 as
		// the tutorial's.
		SaveData.StageInfo stage = SaveData.Stage(gp.stageInfo.stageId);
		// When SaveData.Stage finds no stage for the saved id, the current selection is left as it
		// was.
		if(stage != null) {
			SaveData.SelectStageNo = stage.StageNo;
			SaveData.SelectStageId = stage.StageId;
		}
		gp.friendIndex = RESUME_INFO.FriendIndex;
		gp.divers = RESUME_INFO.Divers;
		
		// A snapshot written before WriteDataFirst has a null dropBoxs; in that case the current
		// gp.dropBoxs is kept instead of being cleared.
		if(RESUME_INFO.dropBoxs != null) {
			gp.dropBoxs = RESUME_INFO.dropBoxs;
		}
		
		UnityEngine.Random.seed = RESUME_INFO.RandomSeedFirst;
		gp.ExtraDropInfo = RESUME_INFO.ExtraDropInfo;

		if(gp.SpecialStageType != GlobalParamObject.SPECIAL_STAGE_TYPE_RANKING) {
			SCAPI_GameStart.Data = RESUME_INFO.GameStart;
		} else {
			SCAPI_GameStartRanking.Data = RESUME_INFO.GameStartRanking;
		}
	}
	
	/// <summary>
	/// ダイアログを閉じた時(戦闘中からホーム画面に戻る時)の復帰データを読み込む
	/// </summary>
	public void RestoreData() {
		// Pushes the saved mid-battle state into the live battle. It needs the battle singletons
		// to exist and RESUME_INFO to be loaded. Enemies are rebuilt before divers, blocks before
		// markers and the block-based attacks, and attack lists are assigned before eam.Restore;
		// later steps act on what earlier steps placed.
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;		
		EnemyManager em = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		EnemyAttackManager	eam	= SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager;
		DiverManager dm = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		GameFieldObject go = SingletonMonoBehaviour<GameSystem>.Instance.field;

		gp.SpecialStageType = RESUME_INFO.SpecialStageType;
		gp.TermStageType = RESUME_INFO.TermStageType;
		gp.EventStageName = RESUME_INFO.EventStageName;
		gp.EventStageID = RESUME_INFO.EventStageID;
		gp.EventMasterID = RESUME_INFO.EventMasterID;
		gp.stageInfo = RESUME_INFO.StageInfo;
		gp.friendIndex = RESUME_INFO.FriendIndex;
		gp.divers = RESUME_INFO.Divers;
		gp.GameContinueEnable = RESUME_INFO.GameContinueEnable;
		gp.ScoreRankingFlag = RESUME_INFO.scoreRankingFlag;
		gp.PointRankingFlag = RESUME_INFO.pointRankingFlag;
		gp.PointRewardFlag = RESUME_INFO.pointRewardFlag;

		UnityEngine.Random.seed = RESUME_INFO.RandomSeed;

		SingletonMonoBehaviour<GameFieldGemManager>.Instance.blockUID = RESUME_INFO.blockUID;

		SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxIndex = RESUME_INFO.dropBoxIndex;

		go.playBgmID_Now = RESUME_INFO.playBgmID_Now;
		go.playBgmID_Prev = RESUME_INFO.playBgmID_Prev;
		go.playBgmID_Req = RESUME_INFO.playBgmID_Req;
		// Setting both the real and the displayed hit points means the HP bar starts at the
		// restored value and does not animate toward it.
		dm.Hitpoint = dm.DispHitpoint = RESUME_INFO.Hitpoint;

		// A missing score clone (for example, a snapshot from WriteEventResumeData only) leaves
		// the score untouched.
		if(RESUME_INFO.SCORE_INFO_CLONE != null) {
			RESUME_INFO.SCORE_INFO_CLONE.Restore();
			SingletonMonoBehaviour<GameSystem>.Instance.playScore.Restore();
		}
		
		//enemy
		em.setGUID(RESUME_INFO.enemyUID);
		em.EnemyWaveCount = RESUME_INFO.EnemyWaveCount;
		em.EnemyWaveCountMax = RESUME_INFO.EnemyWaveCountMax;
		em.EnemyWaveCountMaxDisp = RESUME_INFO.EnemyWaveCountMaxDisp;
		em.EnemyWaveCountLocal = RESUME_INFO.EnemyWaveCountLocal;
		em.EnemyTotalTurn = RESUME_INFO.EnemyTotalTurn;
		em.EnemyDropFlag = RESUME_INFO.EnemyDropFlag;
		em.EnemyDropIndex = RESUME_INFO.EnemyDropIndexWaveStart;

		// SetEnemy runs after the wave counters and drop index are assigned; its enemies are then
		// overwritten with the saved values by index.
		em.SetEnemy();
		int enemy_death_num = 0;
		// The loop stops at the shorter of the two lists. For example, with 3 live enemies and 2
		// saved entries, the third enemy keeps what SetEnemy gave it.
		for(int i=0; i<em.enemy_list.Count; i++) {
			if(i >= RESUME_INFO.ENEMY_INFO.Count) {
				break;
			}
			EnemyObject eo = em.enemy_list[i];
			_ENEMY_INFO en = RESUME_INFO.ENEMY_INFO[i];
			eo.GUID				= en.GUID;
			eo.MaxHitpoint		= en.MaxHitpoint;
			eo.Hitpoint			= en.Hitpoint;
			// An ImageID of 0 or less keeps whatever image SetEnemy already loaded.
			if(en.ImageID > 0) {
				eo.enemy_disp.Load(en.ImageID);
			}
			eo.Element			= ElementUtil.element(en.Element);
			eo.blockMarkerGUID	= en.blockMarkerGUID;
			eo.ScorePoint		= en.ScorePoint;
			if(0 < en.poisonTurnLeft) {
				eo.poisonTurnLeft = en.poisonTurnLeft;
				eo.poisonRate = en.poisonRate;
				eo.poisonDmg = en.poisonDmg;
				eo.enemy_disp.StartPoisonEffect();
			}

			// After its action position is set, an enemy with no HP left has DropID set to -1
			// before Death, so it dies again without awarding a drop.
			eo.SkipActionInfo(en.ActionCount);
			if(eo.Hitpoint <= 0) {
				++enemy_death_num;
				eo.DropID = -1;
				eo.Death();
			}
		}

		//ドロップボックスのリストを削除
		int count = RESUME_INFO.dropBoxGetNameList.Count;
		// The treasure manager now holds the saved list object itself. count was read from that
		// same list before the loop, and the loop removes entries from the end that sit at index
		// count or above; SetGetDropBox then runs on the result.
		SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxGetNameList = RESUME_INFO.dropBoxGetNameList;
		for(int i = SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxGetNameList.Count -1; i >= 0; i--) {
			if(i >= count) {
				SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxGetNameList.RemoveAt(i);
			}
		}
		SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.SetGetDropBox();

		//diver
		for(int i=0; i<dm.GetDiverNum(); i++) {
			// Same index pairing as for enemies: saved divers beyond the live count are ignored,
			// and live divers beyond the saved count keep their state.
			if(i >= RESUME_INFO.DIVER_INFO.Count) {
				break;
			}
			DiverObject div = dm.Diver(i);
			_DIVER_INFO diver = RESUME_INFO.DIVER_INFO[i];
            if (div.skill != null) {
			    div.skill.SkillGauge = diver.SkillGauge;
			    div.skill.Suspend(diver.SkillInfo);
            }
			div.buffAtkDmg = diver.buffAtkDmg;
			div.buffAtkRate = diver.buffAtkRate;
			div.buffAtkTurnLeft = diver.buffAtkTurnLeft;
			div.buffAtkAllTurnLeft = diver.buffAtkAllTurnLeft;
			div.buffHealRate = diver.buffHealRate;
			div.buffHealTurnLeft = diver.buffHealTurnLeft;
			// Buff effects are shown again only for buffs with turns remaining, so a diver whose
			// buffs expired shows no effect.
			if(0 < div.buffAtkTurnLeft) {
				div.SetAtkBuffEffect(div.buffAtkTurnLeft, true);
			}
			if(0 < div.buffAtkAllTurnLeft) {
				div.SetAtkAllBuffEffect(div.buffAtkAllTurnLeft, true);
			}
			if(0 < div.buffHealTurnLeft) {
				div.SetHealBuffEffect(div.buffHealTurnLeft, true);
			}
			div.currentTurnInSkillUsed = diver.currentTurnInSkillUsed;
			div.autoExecGameStartSkillUsed = diver.autoExecGameStartSkillUsed;
			// Of all the saved statuses, only EXCLUDE is applied again here.
			if(diver.DiverStatus == (int)DiverObject.STATUS.EXCLUDE) {
				div.SetStatusExclude(true);
			}
		}

		//puzzleScore
		SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.OnRestoreData(this);

		//BLOCK
		{
			for(int y=0; y<global.FIELD_H2; y++) {
				for(int x=0; x<global.FIELD_W; x++) {
					BlockObject bo = go.GemManager.fieldBlocks[x, y];
					// This reads with the same row-major formula WriteData used. A BLOCK_INFO
					// shorter than FIELD_W * FIELD_H2 throws on indexing.
					_BLOCK_INFO block = RESUME_INFO.BLOCK_INFO[x + y * global.FIELD_W];
					// The block object is rebuilt only for elements that pass IsLessMulti, with
					// the percent flag true whenever specialPow is above 0. Position is always
					// refreshed. SetPowerUpGemEffect runs after every field has been copied into
					// bo, so it gets the restored values.
					if(ElementUtil.IsLessMulti(block.element)) {
						bool percent = (0 < block.specialPow);
						go.GemManager.UpdateBlockObject(x, y, (int)block.element, percent);
					}
					go.GemManager.UpdateBlockPosition(x, y);
					bo.element		= block.element;
					bo.stat			= block.stat;
					bo.dir			= block.dir;
					bo.uid			= block.uid;
					bo.hit_count	= block.hit_count;
					bo.hit_turn		= block.hit_turn;
					bo.enemy_guid	= block.enemy_guid;
					bo.enemy_power	= block.enemy_power;
					bo.specialPow	= block.specialPow;
					bo.powerGem		= block.powerGem;
					bo.enemy_element = block.enemy_element;
					
					go.GemManager.SetPowerUpGemEffect(x, y, bo, true);
				}
			}
		}

		// Saved markers are added to markerList, and this code does not clear the list first;
		// blockMarker.Restore runs once all markers are in.
		foreach (var mark in RESUME_INFO.BLOCK_MARK) {
			var m = new BlockMarker.Mark();
			m.x = mark.x;
			m.y = mark.y;
			m.uid = mark.uid;
			m.guid = mark.guid;
			m.direct = mark.direct;
			m.mark = mark.mark;
			m.removeCount = mark.removeCount;
			em.blockMarker.markerList.Add(m);
		}
		em.blockMarker.Restore();
		
		// This second pass runs only after the whole board is restored. Each locked block goes to
		// exactly one handler. If hit_count is above 0 it is a lock; otherwise it is a guard, then
		// a power-up, if that status bit is set. A locked block with hit_count 0 and neither bit
		// set gets no handler.
		for(int y=0; y<global.FIELD_H2; y++) {
			for(int x=0; x<global.FIELD_W; x++) {
				BlockObject bo = go.GemManager.fieldBlocks[x, y];

				if(bo.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK)) {
					if(0 < bo.hit_count) {
						eam.eatkLists[(int)EnemyAttackManager.EAID.EA_BLOCK_LOCK].Restore(bo, x, y);
					} else if(bo.Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD)) {
						eam.eatkLists[(int)EnemyAttackManager.EAID.EA_BLOCK_GUARD].Restore(bo, x, y);
					} else if(bo.Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP)) {
						eam.eatkLists[(int)EnemyAttackManager.EAID.EA_BLOCK_POWER_UP].Restore(bo, x, y);
					}
				}
			}
		}

		//	敵の攻撃情報を読み込む ////////////////////////
		//ブロック爆弾
		if(RESUME_INFO.EA_BOMB_INFO != null) {
			// Each attack list is assigned only when present in the file, so a missing key leaves
			// the handler's current list. The saved list object itself becomes the handler's list.
			EnemyAttackBlockBomb eabb = eam.eatkLists[(int)EnemyAttackManager.EAID.EA_BOMB] as EnemyAttackBlockBomb;
			eabb.bombList = RESUME_INFO.EA_BOMB_INFO;
		}
		//プロック大爆弾
		if(RESUME_INFO.EA_BBOMB_INFO != null) {
			EnemyAttackBlockBigBomb eabbb = eam.eatkLists[(int)EnemyAttackManager.EAID.EA_BIGBOMB] as EnemyAttackBlockBigBomb;
			eabbb.bombList = RESUME_INFO.EA_BBOMB_INFO;
		}
		//炎の吐息
		if(RESUME_INFO.EA_FBOMB_INFO != null) {
			EnemyAttackWitchBreathe eawb = eam.eatkLists[(int)EnemyAttackManager.EAID.EA_FIREBOMB] as EnemyAttackWitchBreathe;
			eawb.wbList = RESUME_INFO.EA_FBOMB_INFO;
		}
		//スライム魅惑
		if(RESUME_INFO.EA_CHARM_INFO != null) {
			EnemyAttackCharm			eachm	= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_CHARM] as EnemyAttackCharm;
			eachm.badStatusList = RESUME_INFO.EA_CHARM_INFO;
		}
		//催眠
		if(RESUME_INFO.EA_HYPNOSIS_INFO != null) {
			EnemyAttackHypnosis			eah = eam.eatkLists[(int)EnemyAttackManager.EAID.EA_HYPNOSIS] as EnemyAttackHypnosis;
			eah.badStatusList = RESUME_INFO.EA_HYPNOSIS_INFO;
		}
		//重量
		if(RESUME_INFO.EA_HEAVY_INFO != null) {
			EnemyAttackHeavy			eahy	= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_HEAVY] as EnemyAttackHeavy;
			eahy.heavyList = RESUME_INFO.EA_HEAVY_INFO;
		}
		//脆さ
		if(RESUME_INFO.EA_WEAK_INFO != null) {
			EnemyAttackWeak				eaw		= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_WEAK] as EnemyAttackWeak;
			eaw.weakList = RESUME_INFO.EA_WEAK_INFO;
		}
		//虚無情報
		if(RESUME_INFO.EA_VOID_INFO != null) {
			EnemyAttackVoid				eav		= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_VOID] as EnemyAttackVoid;
			eav.voidList = RESUME_INFO.EA_VOID_INFO;
		}
		//毒
		if(RESUME_INFO.EA_POISON_INFO != null) {
			EnemyAttackPoison			eap		= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_POISON] as EnemyAttackPoison;
			eap.poisonList = RESUME_INFO.EA_POISON_INFO;
		}
		//動く爆弾
		if(RESUME_INFO.EA_MBOMB_INFO != null) {
			EnemyAttackMovingBomb eam_mbomb				= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_MOVING_BOMB] as EnemyAttackMovingBomb;
			eam_mbomb.bombList = RESUME_INFO.EA_MBOMB_INFO;
		}
		//メテオ
		if(RESUME_INFO.EA_METEO_INFO != null) {
			EnemyAttackMeteo			eam_meteo		= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_METEO] as EnemyAttackMeteo;
			eam_meteo.meteoList = RESUME_INFO.EA_METEO_INFO;
		}
		//カウンター攻撃
		if(RESUME_INFO.EA_COUNTER_ATTACK_INFO != null) {
			EnemyAttackCounterAttack	eam_counteratk	= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_COUNTER_ATTACK] as EnemyAttackCounterAttack;
			eam_counteratk.counterList = RESUME_INFO.EA_COUNTER_ATTACK_INFO;
		}
		// セールゴッデス汚染発動猶予ターン数
		EnemyAttackSealGoddess		eag_sg	= eam.eatkLists[(int)EnemyAttackManager.EAID.EA_SEAL_GODDESS] as EnemyAttackSealGoddess;
		// Assigned with no condition: when the seal condition was not active at save time, this
		// writes back the stored or default value, 0 for a new snapshot.
		eag_sg.SealTurn = RESUME_INFO.SealTurn;
		
		// ランダムボックス
		if(RESUME_INFO.EA_RANDOM_BOX_INFO != null) {
			EnemyAttackRandomBox eam_randombox = eam.eatkLists[(int)EnemyAttackManager.EAID.EA_RANDOM_BOX] as EnemyAttackRandomBox;
			eam_randombox.randomBoxList = RESUME_INFO.EA_RANDOM_BOX_INFO;
		}
		// 汎用バフ
		if(RESUME_INFO.EA_BUFF_INFO != null) {
			// Saved lists are handed out by position over the TurnStrength handlers in enumeration
			// order. More saved lists than handlers throws an index error; extra handlers keep
			// their own lists.
			List<EnemyAttackTurnStrength> aEAStrength = eam.eatkLists.Where(
                (KeyValuePair<int, EnemyAttack> kvp) => { return kvp.Value is EnemyAttackTurnStrength; }
            ).Select(
                (KeyValuePair<int, EnemyAttack> kvp) => { return kvp.Value as EnemyAttackTurnStrength; }
            ).ToList();
			for(int i = 0 ; i < RESUME_INFO.EA_BUFF_INFO.Count ; i++) {
				aEAStrength[i].EnableBuffList = RESUME_INFO.EA_BUFF_INFO[i];
			}
		}

		// Runs once every attack list above has been replaced, so the attack manager acts on the
		// restored lists.
		eam.Restore(); // 読み込みを反映させる

		// 場ギミック
		SingletonMonoBehaviour<GameFieldStageGimmickManager>.Instance.OnRestoreData(this);
 		
 		//地面を再生成させる(女神の祝福で作られた領域は消える)
		go.CreateBgMesh();
 		
		//女神
		SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.OnRestoreData(this);
 		
		//ブロック強化の状態により念元素を再取得し盤面再反映
		SingletonMonoBehaviour<GameFieldGemManager>.Instance.OnRestoreData(this);
		
		//スキルチケット最大値(中断時は0なのでスキルチケット取得数もリセットされる)
		SingletonMonoBehaviour<GameSystem>.Instance.skill_charge_ticket_limit_count = RESUME_INFO.skill_charge_ticket_limit_count;
		// Together with the line above, this writes back both ticket limits captured in WriteData.
		SingletonMonoBehaviour<GameSystem>.Instance.skill_all_charge_ticket_limit_count = RESUME_INFO.skill_all_charge_ticket_limit_count;

		// 場バフ状態
		if(RESUME_INFO.FIELD_BUFF_INFO != null) {
			// Field buffs are resumed only when the snapshot has them, which WriteData always sets
			// from the buff manager's Suspend result.
			SingletonMonoBehaviour<GameFieldFieldBuffManager>.Instance.Resume(RESUME_INFO.FIELD_BUFF_INFO);
		}

		// 行動不能データ
		em.RestoreDefTarget(RESUME_INFO.DEF_DATA);
		// DEF_DATA and INVALID_SHIELD are given back to the same enemy manager that produced them
		// in WriteData.
		em.RestoreInvalidShieldData(RESUME_INFO.INVALID_SHIELD);

		//BIパラメータ
		SingletonMonoBehaviour<GameFieldDataAggregationManager>.Instance.OnRestoreData(this);

		// Reattaches the saved play log last, after every other restore step has run.
		SingletonMonoBehaviour<GameFieldObject>.Instance.PlayLog = RESUME_INFO.playLog;
	}
	
	/// <summary>
	/// 中断するときに復帰データをファイルに書き込み
	/// </summary>
	public void Suspend() {
		// Three early exits: the snapshot is not marked for saving, the tutorial is not finished,
		// or there is no snapshot. In each case any file already on disk is left as it is.
		if(!ResumeData) {
			return;
		}
		if(!SaveData.Data.bTutorialEnd) {
			return;
		}

		if(RESUME_INFO == null) {
			return;
		}
		// Server time is stored so that IsExistData(true) can later discard files that are 7 or
		// more days old.
		RESUME_INFO.playTime = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;

		string dir = PlayDataPath;

		// version and appVersion are written on every save; no code in this file reads them back.
		RESUME_INFO.version = 1;
		RESUME_INFO.appVersion = ServerClient.AppVersion;

		// LitJson's JsonMapper does not handle float by default, so floats are written as doubles.
		// Resume and IsExistData register the matching double-to-float importer before reading.
		JsonMapper.RegisterExporter<float>((obj, writer) => writer.Write(Convert.ToDouble(obj)));
		string text = JsonMapper.ToJson(RESUME_INFO);

		// The hash is computed over the JSON alone, with checksum_length passed in, and then
		// placed in front of it. The whole string, prefix included, is then encrypted with DCrypt.
		string checksum = SingletonMonoBehaviour<ServerClient>.Instance.MD5Hash(text, checksum_length);
		text = checksum + text;

		text = DCrypt.Encrypt(text, "KEY_PLACEHOLDER_");
		// Write errors are swallowed. The log line below is printed whether or not the file was
		// written.
		try {
			StreamWriter sw = new StreamWriter(dir);
			sw.Write(text);
			sw.Close();
			sw.Dispose();
		} catch(Exception) {
		}

		Debug.Log("[Resume]Write Play Data: " + dir);
	}
	
	/// <summary>
	/// ファイルから復帰データを読み込む
	/// </summary>
	/// <returns>読み込みが成功した場合はtrue</returns>
	public bool Resume() {
		// Returns false when there is no file, the decrypted text is too short, the checksum does
		// not match, or parsing or RestoreDataFirst throws. RESUME_INFO is replaced only after
		// parsing succeeds.
		string dir = PlayDataPath;

		if(File.Exists(dir)) {
			Debug.Log("[Resume]Read Play Data: " + dir);

			StreamReader sr = new StreamReader(dir);

			string text = sr.ReadToEnd();
			sr.Close();
			sr.Dispose();

			text = DCrypt.Decrypt(text, "KEY_PLACEHOLDER_");
			// Any trailing NUL characters left after decryption are removed before the text is
			// split, so they are not hashed or parsed.
			text = text.TrimEnd(new char[]{'\0'});
			// Too short to hold even the checksum. Text of exactly 10 characters passes and leaves
			// an empty JSON part, which the checksum comparison then judges.
			if(text.Length < checksum_length) {
				return false;
			}
			string checksum = text.Substring(0, checksum_length);
			text = text.Substring(checksum_length);
			string md5 = SingletonMonoBehaviour<ServerClient>.Instance.MD5Hash(text, checksum_length);
			if(checksum != md5) {
				Debug.LogError("[Resume]Play Data checksum mismatch: " + dir);
				return false;
			}

			try {
				JsonMapper.RegisterImporter<double, float>((double input) => Convert.ToSingle(input));
				RESUME_INFO = JsonMapper.ToObject<_RESUME_INFO>(text);
				// If RestoreDataFirst throws, RESUME_INFO has already been replaced with the
				// loaded object even though false is returned.
				RestoreDataFirst();
			} catch(Exception e) {
				Debug.LogError(e);
				return false;
			}
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// データをクリアする
	/// </summary>
	public void ClearData(bool bFile = false) {
		// The in-memory snapshot and the save flag are always cleared; the file is deleted only
		// when bFile is true. The saved resume event and its title are cleared in every case.
		string dir = PlayDataPath;

		RESUME_INFO = null;
		if(bFile && File.Exists(dir)) {
			File.Delete(dir);
		}

		ResumeData = false;
		
		SaveData.Data.resumeEvent = string.Empty;	//復帰に使われるイベントをクリア
		SaveData.Data.eventTitle = string.Empty;
	}
	
	/// <summary>
	/// データの有無
	/// </summary>
	/// <returns></returns>
	public bool IsExistData(bool checkTime = false) {
		// Without checkTime, only the file's existence is checked. With checkTime, it decrypts and
		// checks the file like Resume. Any failure, including a Substring exception on text
		// shorter than checksum_length, deletes the file and returns false. On success the loaded
		// data goes into RESUME_INFO, but RestoreDataFirst is not called.
		string dir = PlayDataPath;
		
		if(File.Exists(dir)) {
			if(checkTime) {
				string text = null;
				try {
					StreamReader sr = new StreamReader(dir);
					text = sr.ReadToEnd();
					sr.Close();
					sr.Dispose();
					text = DCrypt.Decrypt(text, "KEY_PLACEHOLDER_");
					text = text.TrimEnd(new char[]{'\0'});
					string checksum = text.Substring(0, checksum_length);
					text = text.Substring(checksum_length);
					string md5	 = SingletonMonoBehaviour<ServerClient>.Instance.MD5Hash(text, checksum_length);
					if(checksum != md5) {
						text = null; // チェックサムと一致しない場合はnullを入れて強制読み込み失敗状態に
					}
				} catch(Exception) {
					text = null;
				}
				
				_RESUME_INFO info = null;
				try {
					JsonMapper.RegisterImporter<double, float>((double input) => Convert.ToSingle(input));
					if(text != null) {
						info = JsonMapper.ToObject<_RESUME_INFO>(text);
					}
				} catch(Exception) {
					info = null;
				}
				if(info == null) {
					//読み込み失敗状態ならファイルを消して強制終了
					try {
						File.Delete(dir);
					} catch(Exception) {
					}
					return false;
				}
				
				// The file is discarded when the whole-day count of the span since playTime is 7
				// or more. For example, 7 days and 0 hours gives Days = 7 and the file is deleted,
				// while 6 days and 23 hours gives 6 and the file is kept.
				if(SingletonMonoBehaviour<ServerClient>.Instance.GetTimeSpan(info.playTime).Days >= 7) {
					try {
						File.Delete(dir);
					} catch(Exception) {
					}
					return false;
				}

				// Reaching this line means the file decrypted, matched its checksum, parsed and
				// was fresh enough, so it becomes the current snapshot.
				RESUME_INFO = info;
			}
			return true;
		}
		
		return false;
	}

	//---------------- class ---------------------//
	public class _BLOCK_MARK  {
		/// <summary>
		/// A plain-field copy of one BlockMarker.Mark, so LitJson can serialize it; WriteData and
		/// RestoreData copy the same seven fields both ways.
		/// </summary>
		public int x;
		public int y;
		public int uid;
		public int guid;
		public int removeCount;
		public bool direct;
		public bool mark;
	}
	
	public class _BLOCK_INFO {
		/// <summary>
		/// One board cell. WriteData stores cells row by row at index x + y * FIELD_W.
		/// </summary>
		public ELEMENT element;
		public BlockObject.BLOCK_STATUS stat;
		public int dir;
		public int uid;
		public int enemy_guid;
		public int enemy_power;
		public ELEMENT enemy_element;
		public int hit_count;
		public int hit_turn;
		public int specialPow;
		public int powerGem;
	}
	
	public class _ENEMY_INFO {
	    /// <summary>
	    /// poisonTurnLeft, poisonDmg and poisonRate are nonzero only for an enemy that was poisoned
	    /// when WriteData ran.
	    /// </summary>
	    public int GUID;
	    public int MaxHitpoint;
	    public int Hitpoint;
	    public int Element;
	    public int ImageID;
	    public int blockMarkerGUID;
	    public int ActionCount;
	    public int ScorePoint;
	    public int poisonTurnLeft;
	    public int poisonDmg;
	    public int poisonRate;
	}
	
	public class _DIVER_INFO {
	    /// <summary>
	    /// Per-diver battle state, matched to divers by index on restore. SkillGauge is 0 and
	    /// SkillInfo is null for a diver without a skill.
	    /// </summary>
	    public int SkillGauge;
	    /// <summary>
	    /// スキルが発動したここから何ターン経過したかを記録するフラグ
	    /// </summary>
	    public bool currentTurnInSkillUsed;
	    public bool autoExecGameStartSkillUsed;
	    public int buffAtkDmg;
	    /// <summary>
	    /// Both rate fields start at 100 rather than 0 in a new instance.
	    /// </summary>
	    public int buffAtkRate = 100;
	    public int buffAtkTurnLeft;
	    public int buffAtkAllTurnLeft;
	    public int buffHealRate = 100;
	    public int buffHealTurnLeft;
	    public int DiverStatus;

        public Skill.INFO SkillInfo;
	}
	
	public class _GODDESS_INFO {
		/// <summary>
		/// Stored in RESUME_INFO.GODDESS_INFO; this file never assigns it, and the goddess manager
		/// receives the PlayData object through OnWriteData and OnRestoreData. skillIndex holds two
		/// entries.
		/// </summary>
		public bool skillStarted;
	    public bool skillOneShot;
	    public int[] skillIndex = new int[2];
	    public List<int> targetIndex;
	    public int goddessCount;
	    public bool goddessExist;
	    public bool goddessStart;
	    public bool skipEnemyAttackReq;
	    public bool addAttackReq;
	    public List<BlockObject.BLOCK_STATUS> bottomBlockStatus;
	    public int continueCount;
	    public int totalCount;
	}
	
	public class _PUZZLE_INFO {
		/// <summary>
		/// WriteData creates a new instance of this before calling the gem manager's OnWriteData,
		/// and RestoreData passes the same PlayData to the gem manager's OnRestoreData.
		/// </summary>
		public int colorDropUpSurplusTurn;
	    public int colorDropUpSurplusMaxTurn;
	    public bool colorDropRateIsUp;
	    public List<double> colorDropUpRateData;
	    public List<ELEMENT> colorDropUpResultElementList;
	    public List<ELEMENT> colorDropUpTargetElementList;
	}
	
	public class _PUZZLE_SCORE_INFO {
	    /// <summary>
	    /// Kept in RESUME_INFO.PUZZLE_SCORE_INFO, which this file does not assign itself. Its float
	    /// fields go through the float-as-double exporter and importer when saved and loaded.
	    /// </summary>
	    public long damageScore;
	    public long rarityScore;
	    public long oneTurnScore;
	    public long overDiveScore;
	    public long eighteenScore;
	    public long elementScore;

	    public float score_over_kill_pow;
	    public float score_over_kill_max;
	    public float score_1turn_kill_bonus_rate;
		public List<float> score_18_bonus_rate_list;
		public float score_element_bonus_rate;
	    public float score_rarity_rate;
	    public float score_over_dive_rate;
	    public int score_bonus_clear_turn;
	    public float score_bonus_clear_turn_rate;
	    public float score_bonus_hp_max_rate;
	    public float score_bonus_hp_rate;
	    public float score_bonus_chain_average_rate;
	    public float score_bonus_chain_average_pow;
	    public float score_bonus_18_pow;
	    public float score_bonus_18_rate;
		public float score_bonus_set_effect_rate;
	    public bool isStageNewCoefficient;
	    public bool isScoreOn;

	    public string log = string.Empty;	//ログ
	}

	public class _RESUME_INFO {
		/// <summary>
		/// Root of the saved JSON. Suspend overwrites version and playTime before each save, so the
		/// initial values remain only in a snapshot that is never saved.
		/// </summary>
		public int version = 1;
		public long playTime = 1;
		public int appVersion;

		public int SpecialStageType;
		public TermStageType TermStageType;
		public int EventMasterID;
		public int EventStageID;
	    public int EventClearCount;
		public int SpecialRankingType;
		public int SpecialRankingAttribution;
		public string EventStageName;
		public MapData.AreaStageInfo StageInfo;
		
		public SCAPI_GameStart.GameStart GameStart;
		public SCAPI_GameStartRanking.GameStartRanking GameStartRanking;
		public List<int> Divers;
		public int FriendIndex;
		public bool GameContinueEnable = true;
		public int RandomSeedFirst;
		public int RandomSeed;
		public int blockUID;
		public int Hitpoint;
		public int ExtraDropInfo;
		
		public int playBgmID_Now;
		public int playBgmID_Prev;
		public int playBgmID_Req;

		/// <summary>
		/// Holds FIELD_W * FIELD_H2 cells in row-major order when written by WriteData.
		/// </summary>
		public List<_BLOCK_INFO> BLOCK_INFO;
		
		public int enemyUID;
		public int EnemyWaveCount;
		public int EnemyWaveCountMax;
		public int EnemyWaveCountMaxDisp;
		public int EnemyWaveCountLocal;
		public int EnemyTotalTurn;
		public List<int> EnemyDropFlag;
		public int EnemyDropIndexWaveStart;
		public List<_ENEMY_INFO> ENEMY_INFO;
		
		public List<_DIVER_INFO> DIVER_INFO;
		
		public List<int> dropBoxs;
		public int dropBoxIndex;
		public List<string> dropBoxGetNameList;

		public List<_BLOCK_MARK> BLOCK_MARK; // 描く対象
		public _GODDESS_INFO GODDESS_INFO;
		public _PUZZLE_INFO PUZZLE_INFO;
		
	    public List<EnemyAttackBlockBomb.bombInfo>							EA_BOMB_INFO;
	    public List<EnemyAttackBlockBomb.bombInfo>							EA_BBOMB_INFO;
	    public List<EnemyAttackWitchBreathe.WitchBreatheItemObject>			EA_FBOMB_INFO;
	    public List<EnemyAttackDiverStatusChange.BadStatusInfo>				EA_CHARM_INFO;
	    public List<EnemyAttackDiverStatusChange.BadStatusInfo>				EA_HYPNOSIS_INFO;
	    public List<EnemyAttackHeavy.HeavyObject>							EA_HEAVY_INFO;
	    public List<EnemyAttackWeak.weakInfo>								EA_WEAK_INFO;
	    public List<EnemyAttackVoid.voidInfo>								EA_VOID_INFO;
	    public List<EnemyAttackPoison.poisonInfo>							EA_POISON_INFO;
	    public List<EnemyAttackMovingBomb.BombInfo>							EA_MBOMB_INFO;
	    public List<EnemyAttackMeteo.MeteoItemObject>						EA_METEO_INFO;
	    public List<EnemyAttackCounterAttack.CounterAttackInfo>				EA_COUNTER_ATTACK_INFO;
		public int															SealTurn;
		public List<EnemyAttackRandomBox.RandomBoxInfo>						EA_RANDOM_BOX_INFO;
		/// <summary>
		/// Positional: entry i belongs to the i-th TurnStrength handler in eatkLists enumeration
		/// order.
		/// </summary>
		public List<List<EnemyAttackTurnStrength.BuffInfo>>					EA_BUFF_INFO;
		public List<FieldBuff.SuspendData>									FIELD_BUFF_INFO;

		public List<Cannons.Cannon> SG_CANNON_INFO;
		public List<BlackHole.BlackHoleInfo> SG_BLACKHOLE_INFO;

		/// <summary>
		/// Whatever em.WriteDefTargetData produced, handed back unchanged to em.RestoreDefTarget.
		/// </summary>
		public List<int[]> DEF_DATA;
		public List<int> INVALID_SHIELD;

		public _SCORE_INFO_CLONE 							SCORE_INFO_CLONE;
	    public PlayData._PUZZLE_SCORE_INFO					PUZZLE_SCORE_INFO;
	    
	    public int skill_charge_ticket_limit_count;
	    public int skill_all_charge_ticket_limit_count;
		
		/// <summary>
		/// Not assigned anywhere in this file; it is serialized with the rest of the snapshot.
		/// </summary>
		public string ScoreLog;
	    public bool scoreRankingFlag;
	    public bool pointRankingFlag;
	    public bool pointRewardFlag;
	    public PuzzleAggregateData puzzleAggregationData;
		public SYVERIO.Log.PlayLog playLog;
	}
}
