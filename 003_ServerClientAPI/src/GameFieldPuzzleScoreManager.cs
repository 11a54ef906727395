/*
 * Keeps the running puzzle score for one game field, split into base categories (puzzleScore) and
 * bonus categories (puzzleScoreBonus). Initialize must run before anything else, because it
 * creates both dictionaries, the score calculator and the log. CalcScore works out each hit's
 * scores through the calculator and queues them. When CalcOneTurnKillCountCount falls to zero or
 * below, CalcScoreEnd folds the queue into the totals, recomputes the bonuses and animates each
 * addition. OnWriteData and OnRestoreData carry base totals and the log through PlayData, while
 * ToServerData and RequestRankingScoreLog send totals and coefficients to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

///<summary>
///ゲーム中のパズルスコア管理
///</summary>
public class GameFieldPuzzleScoreManager : GameFieldManager<GameFieldPuzzleScoreManager>
{
	/// <summary>
	/// Keys of the base score dictionary; ScoreReset writes a zero for every value here, so indexer
	/// reads on any member are safe afterwards.
	/// </summary>
	public enum SCORE_TYPE
	{
		DAMAGE,
		RARITY,
		ONE_TURN_KILL,
		OVER_DIVE,
		EIGHTEEN,
		ELEMENT,
	}

	/// <summary>
	/// Keys of the bonus dictionary; CalcScoreBonus zeroes all of them before recomputing,
	/// including OVER_DIVE_SKILL_BONUS, which it does not set directly.
	/// </summary>
	public enum SCORE_BONUS_TYPE
	{
		CLEAR_TURN_BONUS,
		HP_BONUS,
		CHAIN_AVERAGE_BONUS,
		EIGHTEEN_COUNT_BONUS,
		SET_EFFECT_BONUS,
		OVER_DIVE_SKILL_BONUS,
	}

	/// <summary>
	/// Null until Initialize runs; holds the accumulated base totals, added to only in CalcScoreEnd
	/// and overwritten on restore.
	/// </summary>
	private Dictionary<SCORE_TYPE, long>		puzzleScore { get; set; }
	private Dictionary<SCORE_BONUS_TYPE, long>	puzzleScoreBonus { get; set; }

	

	public Dictionary<SCORE_TYPE, long> GetPuzzleScore { get { return puzzleScore; } }
	public Dictionary<SCORE_BONUS_TYPE, long> GetPuzzleScoreBonus { get { return puzzleScoreBonus; } }

	/// <summary>
	/// Number of pending kill evaluations for the current turn; reaching zero or below flushes the
	/// queued hit scores.
	/// </summary>
	private int calcOneTurnKillCountCount;
	public int CalcOneTurnKillCountCount
	{
		get { return calcOneTurnKillCountCount; }
		// Setting 0 or -1 both run CalcScoreEnd and then store 0; setting 0 again later just
		// flushes an empty queue.
		set
		{
			calcOneTurnKillCountCount = value;
			if(calcOneTurnKillCountCount <= 0)
			{
				CalcScoreEnd();
				calcOneTurnKillCountCount = 0;
			}
		}
	}

	[SerializeField]
	private PuzzleScoreRoot puzzleScoreRoot;
	[SerializeField]
	private Transform scoreRootTransform;
	[SerializeField]
	private Transform puzzleScoreRootTransform;

	private RankingType rankingType;

	/// <summary>
	/// Chosen once in Initialize; every score formula and coefficient used by this class goes
	/// through it.
	/// </summary>
	private PuzzleScore.Calculator puzzleScoreCalculator;

	/// <summary>
	/// Replaced by Initialize and again by DeserializeScoreLog on restore, so references held
	/// elsewhere may go stale.
	/// </summary>
	public ScoreLog scoreLog;

	public void Initialize(SCAPI_GameStart._CLIENT_COEFFICIENT coefficient)
	{
		puzzleScore = new Dictionary<SCORE_TYPE, long>();
		puzzleScoreBonus = new Dictionary<SCORE_BONUS_TYPE, long>();

		// Needs both dictionaries created just above and puzzleScoreRoot assigned, since it writes
		// every key and resets the UI.
		ScoreReset();

		scoreLog = new ScoreLog();

		var param = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		// Stages other than the score special stage always use the base Calculator; score stages
		// pick a ranking-specific one, falling back to the base for other ranking types.
		if (param.SpecialStageType != SpecialStageManager.SPECIAL_STAGE_SCORE)
		{
			puzzleScoreCalculator = new PuzzleScore.Calculator();
		}
		else
		{
			switch (param.SpecialRankingType)
			{
				case RankingType.EIGHTEEN:
					puzzleScoreCalculator = new PuzzleScore.EighteenRankingCalculator();
					break;
				case RankingType.ELEMENT:
					puzzleScoreCalculator = new PuzzleScore.ElementRankingCalculator();
					break;
				default:
					puzzleScoreCalculator = new PuzzleScore.Calculator();
					break;

			}
		}

		// A missing coefficient becomes a default instance so the flag reads and calculator setup
		// below do not throw.
		if(coefficient == null) {
			coefficient = new SCAPI_GameStart._CLIENT_COEFFICIENT();
		}

		// Only one of the two UI roots is moved to its parent's origin; the new-coefficient flag
		// selects which.
		if (coefficient.isScoreOn)
		{
			if (coefficient.isStageNewCoefficient)
			{
				puzzleScoreRootTransform.localPosition = Vector3.zero;
			}else
			{
				scoreRootTransform.localPosition = Vector3.zero;
			}
		}

		puzzleScoreCalculator.Initialize(coefficient);

		// Reads the leader skill from the diver manager, so that singleton must already be set up.
		puzzleScoreCalculator.SetLeaderSkill(SingletonMonoBehaviour<GameFieldDiverManager>.Instance.leaderSkill);

		// Drops any hit scores still queued from before.
		temporaryPuzzleScore = new List<Dictionary<SCORE_TYPE, long>>();
	}

	public void ScoreReset()
	{
		foreach(SCORE_TYPE key in Enum.GetValues(typeof(SCORE_TYPE)))
		{
			puzzleScore[key] = 0;
		}
		foreach(SCORE_BONUS_TYPE key in Enum.GetValues(typeof(SCORE_BONUS_TYPE)))
		{
			puzzleScoreBonus[key] = 0;
		}
		puzzleScoreRoot.SetScore(default(long));
	}

	public string GetDebugMessage()
	{
		var sb = string.Empty;

		sb += string.Format("基本パズルスコア　　　　　：{0}\n", puzzleScore.Select(d => d.Value).Sum());
		sb += string.Format("　ーダメージスコア　　　　：{0}\n", puzzleScore[SCORE_TYPE.DAMAGE]);
		sb += string.Format("　ーレアリティスコア　　　：{0}\n", puzzleScore[SCORE_TYPE.RARITY]);
		sb += string.Format("　ーオーバーダイブスコア　：{0}\n", puzzleScore[SCORE_TYPE.OVER_DIVE]);
		sb += string.Format("　ー１ターンキルスコア　　：{0}\n", puzzleScore[SCORE_TYPE.ONE_TURN_KILL]);
		sb += string.Format("　ー１８発動中スコア　　　：{0}\n", puzzleScore[SCORE_TYPE.EIGHTEEN]);
		sb += string.Format("　ー属性ボーナススコア　　：{0}\n", puzzleScore[SCORE_TYPE.ELEMENT]);
		sb += string.Empty;
		sb += string.Format("パズルスコアボーナス　　　　：{0}\n", puzzleScoreBonus.Select(d => d.Value).Sum());
		sb += string.Format("　ークリアターン数ボーナス　：{0}\n", puzzleScoreBonus[SCORE_BONUS_TYPE.CLEAR_TURN_BONUS]);
		sb += string.Format("　ー残りＨＰボーナス　　　　：{0}\n", puzzleScoreBonus[SCORE_BONUS_TYPE.HP_BONUS]);
		sb += string.Format("　ー平均チェインボーナス　　：{0}\n", puzzleScoreBonus[SCORE_BONUS_TYPE.CHAIN_AVERAGE_BONUS]);
		sb += string.Format("　ー１８発動回数ボーナス　　：{0}\n", puzzleScoreBonus[SCORE_BONUS_TYPE.EIGHTEEN_COUNT_BONUS]);
		sb += string.Format("　ーセット効果ボーナス　　　：{0}\n", puzzleScoreBonus[SCORE_BONUS_TYPE.SET_EFFECT_BONUS]);

		return sb;
	}


	/// <summary>
	/// Per-hit score dictionaries from CalcScore waiting for CalcScoreEnd to add them to the
	/// totals.
	/// </summary>
	private List<Dictionary<SCORE_TYPE, long>> temporaryPuzzleScore = new List<Dictionary<SCORE_TYPE, long>>();


	/// <summary>
	/// パズルスコアの計算
	/// </summary>
	/// <param name="info">DamageInfo</param>
	public Dictionary<SCORE_TYPE, long> CalcScore(CheckedLong damage, int subDamage, EnemyManager.DamageInfo info, EnemyObject enemyObject)
	{
		// When either aggregation check fails this empty dictionary is returned and not queued, so
		// callers must not index it.
		Dictionary<SCORE_TYPE, long> result = new Dictionary<SCORE_TYPE, long>();

		if (!puzzleScoreCalculator.CanAggregate())
		{
			return result;
		}

		if (!puzzleScoreCalculator.CanAggregate(info.dmg_element))
		{
			return result;
		}

		// Hit points are read at the time of the call and passed to the over-kill formula along
		// with the full damage.
		CheckedInt hp = enemyObject.Hitpoint;

		CheckedInt maxHp = enemyObject.MaxHitpoint;
		CheckedLong normalScore = 0;
		CheckedLong overKillScore = 0;

		// Normal score uses subDamage, while over-kill uses the full damage against current and
		// max HP; the calculator combines the two into the damage score.
		normalScore = puzzleScoreCalculator.CalcNormalScore(subDamage);

		overKillScore = puzzleScoreCalculator.CalcOverKillScore(damage, hp, maxHp);
		CheckedLong damageScore = puzzleScoreCalculator.CalcDamageScore(normalScore, overKillScore);

		// ONE_TURN_KILL is left unset here; CalcScoreEnd fills it in on this same dictionary.
		result[SCORE_TYPE.DAMAGE] = damageScore;

		// レアリティスコアの計算
		result[SCORE_TYPE.RARITY] = puzzleScoreCalculator.CalcRarityScore(damageScore);

		// オーバーダイブスコアの計算
		result[SCORE_TYPE.OVER_DIVE] = puzzleScoreCalculator.CalcOverDiveScore(damageScore);

		// 18の発動中スコアの計算
		result[SCORE_TYPE.EIGHTEEN] = puzzleScoreCalculator.CalcEighteenScore(damageScore);

		// 属性ボーナスの計算
		result[SCORE_TYPE.ELEMENT] = puzzleScoreCalculator.CalcElementScore(damageScore);


		// The same instance is queued and returned, so the caller sees the ONE_TURN_KILL value
		// written later by CalcScoreEnd.
		temporaryPuzzleScore.Add(result);

		return result;
	}


	/// <summary>
	/// 1ターンにおけるパズルスコアの終了処理
	/// </summary>
	public void CalcScoreEnd()
	{
		// Each queued hit is handled in order; totals, bonuses and the toast are updated per hit,
		// not once per turn.
		foreach (var score in temporaryPuzzleScore)
		{
			// 一定数以上倒したらボーナス

			score[SCORE_TYPE.ONE_TURN_KILL] = puzzleScoreCalculator.CalcOneTurnKillScore(score[SCORE_TYPE.DAMAGE]);
			// Only positive one-turn-kill scores are logged, under the next turn number
			// (EnemyTotalTurn + 1).
			if (score[SCORE_TYPE.ONE_TURN_KILL] > 0)
			{
				AddPuzzleScoreOneTurnKillLog(SingletonMonoBehaviour<EnemyManager>.Instance.EnemyTotalTurn + 1, score[SCORE_TYPE.ONE_TURN_KILL]);
			}
			// 合計点計算(基本点)

			puzzleScore[SCORE_TYPE.DAMAGE] += score[SCORE_TYPE.DAMAGE];
			puzzleScore[SCORE_TYPE.RARITY] += score[SCORE_TYPE.RARITY];
			puzzleScore[SCORE_TYPE.ONE_TURN_KILL] += score[SCORE_TYPE.ONE_TURN_KILL];
			puzzleScore[SCORE_TYPE.OVER_DIVE] += score[SCORE_TYPE.OVER_DIVE];
			puzzleScore[SCORE_TYPE.EIGHTEEN] += score[SCORE_TYPE.EIGHTEEN];
			puzzleScore[SCORE_TYPE.ELEMENT] += score[SCORE_TYPE.ELEMENT];

			// Bonuses are recomputed from the running base total after each hit, so they always
			// match the latest total.
			CalcScoreBonus();

			
			// Includes the ONE_TURN_KILL value just set, so the toast shows the hit's full
			// contribution.
			var addedScore = score.Select(d => d.Value).Sum();

			// Captured now, not read in the callback; for two queued hits of 100 and 50 on a total
			// of 0, the toasts show 100 and 50, and their callbacks set 100 and 150.
			var totalScore = puzzleScore.Select(d => d.Value).Sum();

			puzzleScoreRoot.Toast(addedScore, () =>
			{
				puzzleScoreRoot.SetScore(totalScore);
			});
		}
		// Replaces the queue instead of clearing it, so dictionaries already handed out are
		// unaffected.
		temporaryPuzzleScore = new List<Dictionary<SCORE_TYPE, long>>();
	}

	///<summary>ボーナス計算</summary>
	public void CalcScoreBonus()
	{
		// Bonuses are rebuilt from zero each call, so the += lines below act as plain assignments.
		foreach (SCORE_BONUS_TYPE key in Enum.GetValues(typeof(SCORE_BONUS_TYPE)))
		{
			puzzleScoreBonus[key] = 0;
		}

		// クリアしたときのボーナス.
		{
			// Every bonus is computed from the base total only; bonus values never feed back into
			// each other.
			var totalScore = puzzleScore.Select(d => d.Value).Sum();

			// ターンスコアボーナス
			puzzleScoreBonus[SCORE_BONUS_TYPE.CLEAR_TURN_BONUS] += puzzleScoreCalculator.CalcClearTurnBonus(totalScore);

			// HPスコアボーナス
			puzzleScoreBonus[SCORE_BONUS_TYPE.HP_BONUS] += puzzleScoreCalculator.CalcHPBonus(totalScore);

			// 平均チェインボーナス
			puzzleScoreBonus[SCORE_BONUS_TYPE.CHAIN_AVERAGE_BONUS] += puzzleScoreCalculator.CalcChainAverageBonus(totalScore);
			
			puzzleScoreBonus[SCORE_BONUS_TYPE.EIGHTEEN_COUNT_BONUS] += puzzleScoreCalculator.CalcEighteenCountBonus(totalScore);

			// セット効果ボーナス
			puzzleScoreBonus[SCORE_BONUS_TYPE.SET_EFFECT_BONUS] += puzzleScoreCalculator.CalcSetEffectBonus(totalScore);

			// オーバーダイブスキルボーナス
			SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.Invoke<ClearBonus_ScoreUp>(0);
		}
	}

	///<summary>PuzzleScoreRootのProjectPositionを有効化</summary>
	public void EnableSlipPosition()
	{
		// Passes straight through to the UI root.
		puzzleScoreRoot.EnableSlipPosition();
	}
	///<summary>PuzzleScoreRootのProjectPositionを無効化</summary>
	public void DisableSlipPosition()
	{
		puzzleScoreRoot.DisableSlipPosition();
	}

	///<summary>新しいスコアを使うか</summary>
	public bool UseNewScore()
	{
		// Selects whether ToServerData fills in detail data.
		return puzzleScoreCalculator.IsStageNewCoefficient;
	}
	///<summary>ゲーム画面にスコアのUIを表示するか</summary>
	public bool IsScoreOn()
	{
		return puzzleScoreCalculator.IsScoreOn;
	}

	/// <summary>
	/// Always true, so every log guard below passes.
	/// </summary>
	public bool IsLogMonitor() { return true; }

	/// <summary>
	/// パズルスコアとパズルスコアボーナスの値をリストにまとめて返す
	/// 主に履歴表示などで使う
	/// </summary>
	/// <returns>基本パズルスコアとパズルスコアボーナスをまとめたリスト</returns>
	public List<long> GetScoreList()
	{
		// Base values come first, then bonus values; after ScoreReset that is six and six entries.
		List<long> list = new List<long>();
		list.AddRange(puzzleScore.Values.ToList());
		list.AddRange(puzzleScoreBonus.Values.ToList());
		return list;
	}

	/// <summary>
	/// 全スコアの値を合計して返す。
	/// </summary>
	/// <returns>全スコアの合計</returns>
	public long GetTotalScore()
	{
		// For base 1000 and bonus 200 this returns 1200; RequestRankingScoreLog sends the same
		// sum.
		var  puzzleScoreSum = puzzleScore.Select(d => d.Value).Sum();

		var bounusSum = puzzleScoreBonus.Select(d => d.Value).Sum();

		return puzzleScoreSum + bounusSum;
	}

	/// <summary>
	/// データロード
	/// </summary>
	public override void OnRestoreData(PlayData data)
	{
		//復帰時は常にSCORE_TYPEが代入済み
		puzzleScore[SCORE_TYPE.DAMAGE] = data.RESUME_INFO.PUZZLE_SCORE_INFO.damageScore;
		// Bonus totals are not read from the save; they keep their current values until
		// CalcScoreBonus next runs.
		puzzleScore[SCORE_TYPE.RARITY] = data.RESUME_INFO.PUZZLE_SCORE_INFO.rarityScore;
		puzzleScore[SCORE_TYPE.ONE_TURN_KILL] = data.RESUME_INFO.PUZZLE_SCORE_INFO.oneTurnScore;
		puzzleScore[SCORE_TYPE.OVER_DIVE] = data.RESUME_INFO.PUZZLE_SCORE_INFO.overDiveScore;
		puzzleScore[SCORE_TYPE.EIGHTEEN] = data.RESUME_INFO.PUZZLE_SCORE_INFO.eighteenScore;
		puzzleScore[SCORE_TYPE.ELEMENT] = data.RESUME_INFO.PUZZLE_SCORE_INFO.elementScore;

		// The UI shows the base sum only, matching what CalcScoreEnd displays.
		puzzleScoreRoot.SetScore(puzzleScore.Select(d => d.Value).Sum());

		// Same UI placement as Initialize, but driven by the saved flags rather than the start
		// coefficient.
		if (data.RESUME_INFO.PUZZLE_SCORE_INFO.isScoreOn)
		{
			if (data.RESUME_INFO.PUZZLE_SCORE_INFO.isStageNewCoefficient)
			{
				puzzleScoreRootTransform.localPosition = Vector3.zero;
			}
			else
			{
				scoreRootTransform.localPosition = Vector3.zero;
			}
		}

		// The log must be restored before PutResumeLog so the Resume entry is appended to it
		// rather than lost.
		DeserializeScoreLog(data);
		PutResumeLog();

		// The calculator restores its own fields last, from the same saved info object.
		puzzleScoreCalculator.OnRestoreData(data.RESUME_INFO.PUZZLE_SCORE_INFO);
	}

	/// <summary>
	/// データセーブ
	/// </summary>
	public override void OnWriteData(PlayData data)
	{
		// A fresh info object replaces any earlier one; bonus totals are not written.
		data.RESUME_INFO.PUZZLE_SCORE_INFO = new PlayData._PUZZLE_SCORE_INFO();

		data.RESUME_INFO.PUZZLE_SCORE_INFO.damageScore = puzzleScore[SCORE_TYPE.DAMAGE];
		data.RESUME_INFO.PUZZLE_SCORE_INFO.rarityScore = puzzleScore[SCORE_TYPE.RARITY];
		data.RESUME_INFO.PUZZLE_SCORE_INFO.oneTurnScore = puzzleScore[SCORE_TYPE.ONE_TURN_KILL];
		data.RESUME_INFO.PUZZLE_SCORE_INFO.overDiveScore = puzzleScore[SCORE_TYPE.OVER_DIVE];
		data.RESUME_INFO.PUZZLE_SCORE_INFO.eighteenScore = puzzleScore[SCORE_TYPE.EIGHTEEN];
		data.RESUME_INFO.PUZZLE_SCORE_INFO.elementScore = puzzleScore[SCORE_TYPE.ELEMENT];

		// The log travels as a JSON string and DeserializeScoreLog reads it back on restore.
		data.RESUME_INFO.PUZZLE_SCORE_INFO.log = scoreLog.JsonSerialize();

		// The calculator adds its own fields into the same info object.
		puzzleScoreCalculator.OnWriteData(data.RESUME_INFO.PUZZLE_SCORE_INFO);
	}

	public ServerClientAPI.ResponseData.GameResult.RES_STAGE_PUZZLE_SCORE_DETAIL_ROOT ToServerData()
	{
		var res = new ServerClientAPI.ResponseData.GameResult.RES_STAGE_PUZZLE_SCORE_DETAIL_ROOT();

		// With the old coefficient, za and zb stay unset on the returned root.
		if (!UseNewScore()) return res;


		res.za = new ServerClientAPI.ResponseData.GameResult.RES_STAGE_PUZZLE_SCORE_DETAIL_SCORE_DATA();

		// za0 is the base sum; note za3 is OVER_DIVE and za4 is ONE_TURN_KILL, unlike the enum
		// order.
		res.za.za0 = puzzleScore.Select(d => d.Value).Sum();
		res.za.za1 = puzzleScore[SCORE_TYPE.DAMAGE];
		res.za.za2 = puzzleScore[SCORE_TYPE.RARITY];
		res.za.za3 = puzzleScore[SCORE_TYPE.OVER_DIVE];
		res.za.za4 = puzzleScore[SCORE_TYPE.ONE_TURN_KILL];
		res.za.za5 = puzzleScore[SCORE_TYPE.EIGHTEEN];
		res.za.za6 = puzzleScore[SCORE_TYPE.ELEMENT];


		res.zb = new ServerClientAPI.ResponseData.GameResult.RES_STAGE_PUZZLE_SCORE_DETAIL_SCORE_BONUS_DATA();

		// zb0 sums every bonus key, including OVER_DIVE_SKILL_BONUS, which the debug text does not
		// list on its own.
		res.zb.zb0 = puzzleScoreBonus.Select(d => d.Value).Sum();
		res.zb.zb1 = puzzleScoreBonus[SCORE_BONUS_TYPE.CLEAR_TURN_BONUS];
		res.zb.zb2 = puzzleScoreBonus[SCORE_BONUS_TYPE.HP_BONUS];
		res.zb.zb3 = puzzleScoreBonus[SCORE_BONUS_TYPE.CHAIN_AVERAGE_BONUS];
		res.zb.zb4 = puzzleScoreBonus[SCORE_BONUS_TYPE.EIGHTEEN_COUNT_BONUS];
		res.zb.zb5 = puzzleScoreBonus[SCORE_BONUS_TYPE.SET_EFFECT_BONUS];
		res.zb.zb6 = puzzleScoreBonus[SCORE_BONUS_TYPE.OVER_DIVE_SKILL_BONUS];

		return res;
	}

	#region そうだろうかログ

	/// <summary>
	/// そうだろうかのログ(パズルスコア)を追加
	/// </summary>
	/// <param name="turn"></param>
	/// <param name="attackType"></param>
	/// <param name="effectKind"></param>
	/// <param name="damage"></param>
	/// <param name="damageOver"></param>
	/// <param name="scoreSum"></param>
	/// <param name="targetEnemyIndex"></param>
	/// <param name="attackDiverIndex"></param>
	public void AddPuzzleScoreLog(int turn, int goddessCount, ATTACK_TYPE attackType, EnemyManager.DamageInfo.EFFECT_KIND effectKind, CheckedLong damage, CheckedLong damageOver, long scoreSum, int targetEnemyIndex, int attackDiverIndex)
	{
		// The guard always passes, since IsLogMonitor returns true.
		if(!IsLogMonitor())	return;

		scoreLog.AddPuzzleScoreLog(turn, goddessCount, attackType, effectKind, damage, damageOver, scoreSum, targetEnemyIndex, attackDiverIndex);
	}

	/// <summary>
	/// そうだろうかのログ(1ターンキルボーナス)を追加
	/// </summary>
	/// <param name="turn"></param>
	/// <param name="score"></param>
	public void AddPuzzleScoreOneTurnKillLog(int turn, long score)
	{
		if (!IsLogMonitor()) return;

		scoreLog.AddPuzzleScoreOneTurnKillLog(turn, score);
	}

	/// <summary>
	/// リザルトからの復帰ログ書き込み
	/// </summary>
	public void PutResumeLog()
	{
		if (!IsLogMonitor()) return;
		// Uses the upcoming turn number, the same numbering as the one-turn-kill log.
		scoreLog.AddLog(SingletonMonoBehaviour<EnemyManager>.Instance.EnemyTotalTurn + 1, "Resume");
	}

	/// <summary>
	/// リトライ時のログ書き込み
	/// </summary>
	public void PutContinueLog()
	{
		if (!IsLogMonitor()) return;
		scoreLog.AddLog(SingletonMonoBehaviour<EnemyManager>.Instance.EnemyTotalTurn + 1, "Continue");
	}

	/// <summary>
	/// プレイデータからログをデシリアライズ
	/// </summary>
	private void DeserializeScoreLog(PlayData data)
	{
		scoreLog = new ScoreLog();
		// Starts from a new ScoreLog so nothing from the current session mixes with the saved
		// entries.
		scoreLog.JsonDeserialize(data.RESUME_INFO.PUZZLE_SCORE_INFO.log);
	}

	/// <summary>
	/// 特殊神拓のランキングのログを送信するリクエストを送る
	/// </summary>
	/// <returns>コルーチン</returns>
	public IEnumerator RequestRankingScoreLog(Action Callback)
	{

		//リクエストパラメータの作成
		Dictionary<string, string> param = new Dictionary<string, string>();

		// All values are sent as strings in a flat form dictionary.
		param.Add("session_id", SingletonMonoBehaviour<ServerClient>.Instance.SESSION_ID.ToString());

		param.Add("stage_type", SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType.ToString());

		//全パズルスコアとボーナス
		param.Add("stage_score", (puzzleScore.Select(d => d.Value).Sum() + puzzleScoreBonus.Select(d => d.Value).Sum()).ToString());

		//係数系
		ScoreLog.StageCoeff coeff = new ScoreLog.StageCoeff();

		// Coefficients are read from the calculator; max_hp comes from the diver manager instead.
		coeff.score_element_bonus_rate = puzzleScoreCalculator.ScoreElementBonusRate.ToString();
		coeff.score_rarity_rate = puzzleScoreCalculator.ScoreRarityRate.ToString();
		coeff.score_over_dive_rate = puzzleScoreCalculator.ScoreOverDiveRate.ToString();
		coeff.clear_turn = puzzleScoreCalculator.ClearTurn.ToString();
		coeff.clear_hp = puzzleScoreCalculator.ClearHP.ToString();
		coeff.max_hp = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.MaxHitpoint.ToString();
		coeff.chain_average = puzzleScoreCalculator.ChainAverage.ToString();
		coeff.goddess_total_count = puzzleScoreCalculator.GoddessTotalCount.ToString();
		coeff.score_bonus_set_effect_rate = puzzleScoreCalculator.ScoreBonusSetEffectRate.ToString();
		coeff.score_bonus_odskill_rate = "0";

		// The predicate always returns true, so this takes the first ClearBonus_ScoreUp skill
		// present, or null when there is none.
		var scoreUpSkill = SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.FirstOrDefaultWithNoProbability<ClearBonus_ScoreUp>((skill) =>
		{
			return true;
		});
		// Overwrites the "0" set above whenever such a skill exists.
		coeff.score_bonus_odskill_rate = scoreUpSkill != null ? scoreUpSkill.skill_parameter.ToString() : "0";
		//ランキング共通のパラメータ
		string start_log_id = string.Empty;

		// Score stages take the log id and ranking type from the ranking start data; the other
		// listed types use the normal start data, and any other type leaves start_log_id empty.
		switch (SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType)
		{
			//選択プレイ
			case SpecialStageManager.SPECIAL_STAGE_TREASURE:
				start_log_id = SCAPI_GameStart.Data.PLAY_LOG_ID.ToString();
				break;
			//自由プレイ
			case SpecialStageManager.SPECIAL_STAGE_FREE:
				start_log_id = SCAPI_GameStart.Data.PLAY_LOG_ID.ToString();
				break;
			//期間内狩り(ボスラッシュ)
			case SpecialStageManager.SPECIAL_STAGE_BOSS:
				start_log_id = SCAPI_GameStart.Data.PLAY_LOG_ID.ToString();
				break;
			//期限付きスコア
			case SpecialStageManager.SPECIAL_STAGE_SCORE:
				start_log_id = SCAPI_GameStartRanking.Data.PLAY_LOG_ID.ToString();
				coeff.ranking_type = SCAPI_GameStartRanking.Data.RANKING_STAGE_PLAY_COEFFICIENT.ranking_type.ToString();
				coeff.ranking_type_attribution = SCAPI_GameStartRanking.Data.RANKING_STAGE_PLAY_COEFFICIENT.ranking_type_attribution.ToString();
				break;
			//チャレンジプレイ
			case SpecialStageManager.SPECIAL_STAGE_CHALLENGE:
				start_log_id = SCAPI_GameStart.Data.PLAY_LOG_ID.ToString();
				break;
		}
		param.Add("start_log_id", start_log_id);
		param.Add("stage_coeff", JsonUtility.ToJson(coeff));
		// The serialized score log is stored on the play log before the whole play log is
		// serialized, compressed and wrapped.
		SingletonMonoBehaviour<GameFieldObject>.Instance.PlayLog.scoreLog = scoreLog.JsonSerialize();
		LogData logData = new LogData();
		logData.logTextData = Compressor.Compress(JsonMapper.ToJson(SingletonMonoBehaviour<GameFieldObject>.Instance.PlayLog));
		param.Add("stage_score_history", JsonMapper.ToJson(logData));

		//リクエスト
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_SCORE_LOG, param);

		// Waits a frame at a time until the server client is idle; the response itself is not
		// checked here.
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			yield return null;
		}

		// Runs once the request has finished, whether or not it succeeded.
		if(Callback != null) Callback();
	}
	#endregion
}
