/*
 * Computes the parts of a puzzle score. Raw damage times a leader-skill rate, plus any overkill,
 * gives a damage score. Each other component multiplies a base score by one coefficient. The
 * coefficients start at the field defaults and are replaced as a set by Initialize from game-start
 * data or by OnRestoreData from saved play data; OnWriteData copies the same set back out. The
 * clear-turn, HP, chain and goddess-count bonuses read live singletons and cache what they read,
 * so their getters only reflect a Calc call already made. The CanAggregate pair returns true here,
 * and subclasses override it to filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleScore
{
 public class Calculator
 {
  private bool isStageNewCoefficient = true;
  
  private bool isScoreOn;
  
  /// <summary>
  /// Multiplier on raw damage in CalcNormalScore. It stays 1 until SetLeaderSkill runs, and it is
  /// not part of the set copied by Initialize, OnRestoreData or OnWriteData.
  /// </summary>
  private float leaderSkillRate = 1;
  
  /// <summary>
  /// Exponent and cap for the overkill curve in CalcOverKillScore. With 0.2 and 2.0 the cap is
  /// reached only once excess damage is 32 times max HP, since 32^0.2 = 2.
  /// </summary>
  private float score_over_kill_pow = 0.2f;
  private float score_over_kill_max = 2.0f;
  private float score_1turn_kill_bonus_rate = 2.5f;
  /// <summary>
  /// Multiplier for CalcEighteenScore, indexed by GameFieldGoddessManager.continuityCount. The
  /// default holds 18 equal entries of 2.7.
  /// </summary>
  private List<float> score_18_bonus_rate_list = new List<float>(){ 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f };
  private float score_element_bonus_rate = 4f;
  private float score_rarity_rate = 1f;
  private float score_over_dive_rate = 1f;
  
  /// <summary>
  /// Turn target for CalcClearTurnBonus: clearing in fewer turns gives a positive rate, and more
  /// turns gives zero.
  /// </summary>
  private int score_bonus_clear_turn = 18;
  private float score_bonus_clear_turn_rate = 1f;
  
  /// <summary>
  /// CalcHPBonus uses the max rate at full HP; below that it uses hp_rate scaled by the fraction of
  /// HP left.
  /// </summary>
  private float score_bonus_hp_max_rate = 2f;
  private float score_bonus_hp_rate = 1f;
  
  /// <summary>
  /// CalcChainAverageBonus rate is this rate times the chain average raised to this power.
  /// </summary>
  private float score_bonus_chain_average_rate = 0.1f;
  private float score_bonus_chain_average_pow = 1.2f;
  
  /// <summary>
  /// CalcEighteenCountBonus rate is this rate times the goddess total count raised to this power.
  /// </summary>
  private float score_bonus_18_pow = 1.2f;
  private float score_bonus_18_rate = 0.1f;
  
  /// <summary>
  /// Read as a percentage in CalcSetEffectBonus, so the default 1 adds 1% of the base score.
  /// </summary>
  private float score_bonus_set_effect_rate = 1;
  
  /// <summary>
  /// Cached by the bonus methods each time they run and exposed through the getters below.
  /// </summary>
  private int clearTurn;
  private int clearHP;
  
  private float chainAverage;
  private int goddessTotalCount;
  
  public float ScoreElementBonusRate {
   get { return this.score_element_bonus_rate; }
  }
  
  public float ScoreRarityRate {
   get { return this.score_rarity_rate; }
  }
  
  public float ScoreOverDiveRate {
   get { return this.score_over_dive_rate; }
  }
  
  public float ScoreBonusSetEffectRate {
   get { return this.score_bonus_set_effect_rate; }
  }
  
  public bool IsStageNewCoefficient {
   get { return this.isStageNewCoefficient; }
  }
  
  public bool IsScoreOn {
   get { return this.isScoreOn; }
  }
  
  public int ClearTurn {
   get { return this.clearTurn; }
  }
  
  public int ClearHP {
   get { return this.clearHP; }
  }
  
  public float ChainAverage {
   get { return this.chainAverage; }
  }
  
  public int GoddessTotalCount {
   get { return this.goddessTotalCount; }
  }
  
  /// <summary>パズルスコア係数皇帝の初期化</summary>
  /// <param name='CLIENT_COEFFICIENT'>
  /// ゲームスタートの是数
  /// </param>
  public void Initialize( SCAPI_GameStart._CLIENT_COEFFICIENT CLIENT_COEFFICIENT)
  {
   // Overwrites every coefficient with the game-start values; leaderSkillRate is left as it was.
   this.isStageNewCoefficient = CLIENT_COEFFICIENT.isStageNewCoefficient;
   this.isScoreOn = CLIENT_COEFFICIENT.isScoreOn;
   this.score_over_kill_pow = CLIENT_COEFFICIENT.score_over_kill_pow;
   this.score_over_kill_max = CLIENT_COEFFICIENT.score_over_kill_max;
   this.score_1turn_kill_bonus_rate = CLIENT_COEFFICIENT.score_1turn_kill_bonus_rate;
   this.score_18_bonus_rate_list = CLIENT_COEFFICIENT.score_18_bonus_rate_list;
   this.score_element_bonus_rate = CLIENT_COEFFICIENT.score_element_bonus_rate;
   this.score_bonus_clear_turn = CLIENT_COEFFICIENT.score_bonus_clear_turn;
   this.score_bonus_clear_turn_rate = CLIENT_COEFFICIENT.score_bonus_clear_turn_rate;
   this.score_bonus_hp_max_rate = CLIENT_COEFFICIENT.score_bonus_hp_max_rate;
   this.score_bonus_hp_rate = CLIENT_COEFFICIENT.score_bonus_hp_rate;
   this.score_bonus_chain_average_rate = CLIENT_COEFFICIENT.score_bonus_chain_average_rate;
   this.score_bonus_chain_average_pow = CLIENT_COEFFICIENT.score_bonus_chain_average_pow;
   this.score_bonus_18_pow = CLIENT_COEFFICIENT.score_bonus_18_pow;
   this.score_bonus_18_rate = CLIENT_COEFFICIENT.score_bonus_18_rate;
   this.score_rarity_rate = CLIENT_COEFFICIENT.score_rarity_rate;
   this.score_over_dive_rate = CLIENT_COEFFICIENT.score_over_dive_rate;
   this.score_bonus_set_effect_rate = CLIENT_COEFFICIENT.score_bonus_set_effect_rate;
  }
  
  /// <summary>リーダースキル上昇値のステータスをセット</summary>
  /// <param name='leaderSkill'>
  /// リーダースキルのステータス
  /// </param>
  public void SetLeaderSkill( LeaderSkill leaderSkill )
  {
   // Takes the rate LeaderSkill.InvokeGetRate produces from the ScoreRate of its ScoreSpRate
   // entries.
   this.leaderSkillRate = leaderSkill.InvokeGetRate<ScoreSpRate>((s) => {
    return s.ScoreRate();
   });
   this.OutputDebug( string.Format("スコア上昇スキルのセット : {0}", this.leaderSkillRate));
  }
  
  /// <summary>集計オブジェクトか確認する</summary>
  /// <returns>
  /// true：集計可 false：集計不可
  /// </returns>
  public virtual bool CanAggregate()
  {
   // The base calculator takes part in every aggregation; subclasses override this to filter.
   return true;
  }
  
  /// <summary>集計オブジェクトか確認する(引数つき)</summary>
  /// <param name='element'>
  /// 属性
  /// </param>
  /// <returns>
  /// true：集計可 false：集計不可
  /// </returns>
  public virtual bool CanAggregate(ELEMENT element)
  {
   // Also true for any element unless a subclass overrides it.
   return true;
  }
  
  /// <summary>通常スコアの計算処理</summary>
  /// <param name='damage'>
  /// ダメージ
  /// </param>
  public virtual CheckedLong CalcNormalScore(int damage)
  {
   CheckedLong score = CheckedLong.Zero;
   // Raw damage times the leader-skill rate; for example, 1200 damage at a rate of 1.5 gives 1800.
   score = (CheckedLong)damage * this.leaderSkillRate;
   
   this.OutputDebug( string.Format("通常スコア : {0} | ダメージ({1} * スコア上昇スキル({2})", score, damage, this.leaderSkillRate ) );
   return score;
  }
  
  /// <summary>オーバーキルダメージの計算</summary>
  /// <param name='damage'>
  /// ダメージ
  /// </param>
  /// <param name='enemyCurrentHp'>
  /// 敵の現在のHP
  /// </param>
  /// <param name='enemyMaxHp'>
  /// 敵の最大HP
  /// </param>
  public virtual long CalcOverKillScore(CheckedLong damage, int enemyCurrentHp, int enemyMaxHp)
  {
   CheckedLong score = CheckedLong.Zero;
   // Negative when the hit exceeds the enemy's current HP, and its magnitude is then the excess
   // damage.
   CheckedLong overKillDamage = (long)enemyCurrentHp - damage;
   // Without excess damage the overkill score stays zero.
   if( overKillDamage < CheckedLong.Zero)
   {
    float over = Mathf.Abs((long)overKillDamage);
    // Example: current HP 100, damage 500 and max HP 1000 give an excess of 400 and a ratio of
    // 0.4. Then 0.4^0.2 is about 0.83, so the score is about 830.
    float powerd = Mathf.Pow(over / enemyMaxHp, score_over_kill_pow);
    
    // Limits the score to score_over_kill_max times the enemy's max HP.
    powerd = Mathf.Min(powerd, score_over_kill_max);
    
    score = (CheckedLong)enemyMaxHp * powerd;
    
    this.OutputDebug( string.Format("オーバーキルスコア : {0} | (超過ダメ({1}) / 最大HP({2}) ^ score_over_kill_pow({3})) * 最大HP({2})", score, over, enemyMaxHp, score_over_kill_pow ) );
   }
   
   // Returned as a plain long for the caller to pass into CalcDamageScore with the normal score.
   return (long)score;
  }
  
  /// <summary>ダメージスコアの計算</summary>
  /// <param name='normalScore'>
  /// 通常スコア
  /// </param>
  /// <param name='overKillScore'>
  /// オーバーキルスコア
  /// </param>
  public virtual CheckedLong CalcDamageScore(CheckedLong normalScore, CheckedLong overKillScore)
  {
   return normalScore + overKillScore;
  }
  
  /// <summary>レアリティスコアの計算</summary>
  /// <param name='baseScore'>
  /// ダメージスコア
  /// </param>
  public virtual CheckedLong CalcRarityScore(long baseScore)
  {
   CheckedLong score = CheckedLong.Zero;
   // A straight multiple of the damage score; the default rate of 1 leaves it unchanged.
   score = (CheckedLong)baseScore * this.score_rarity_rate;
   
   this.OutputDebug( string.Format("レアリティスコア : {2} | ダメージスコア({0}) * レアリティ係数({1})", baseScore, this.score_rarity_rate, score ) );
   
   return score;
  }
  
  /// <summary>1ターンキルスコアの計算</summary>
  /// <param name='baseScore'>
  /// ダメージスコア
  /// </param>
  public virtual CheckedLong CalcOneTurnKillScore(long baseScore)
  {
   CheckedLong score = CheckedLong.Zero;
   // Pays out only when no enemy is alive and the enemy manager's local wave counter is still 0;
   // otherwise the result is zero.
   if(!SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_manager.CheckEnemyAlive())
   {
    if(SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_manager.EnemyWaveCountLocal == 0)
    {
     score = (CheckedLong)baseScore * this.score_1turn_kill_bonus_rate;
     this.OutputDebug( string.Format("１ターンキルスコア : {2} | ダメージスコア({0}) * １ターンキル係数({1})", baseScore, this.score_1turn_kill_bonus_rate, score ) );
    }
   }
   
   return score;
  }
  
  /// <summary>オーバーダイブスコアの計算</summary>
  /// <param name='baseScore'>
  /// ダメージスコア
  /// </param>
  public virtual CheckedLong CalcOverDiveScore(long baseScore)
  {
   CheckedLong score = CheckedLong.Zero;
   
   // A straight multiple of the damage score by the overdive coefficient.
   score = (CheckedLong)baseScore * this.score_over_dive_rate;
   
   this.OutputDebug( string.Format("オーバーダイブスコア : {2} | ダメージスコア({0}) * オーバーダイブ係数({1})", baseScore, this.score_over_dive_rate, score ) );

   return score;
  }
  
  /// <summary>１８スコアの計算</summary>
  /// <param name='baseScore'>
  /// ダメージスコア
  /// </param>
  public virtual CheckedLong CalcEighteenScore(long baseScore)
  {
   CheckedLong score = CheckedLong.Zero;
   
   GameFieldGoddessManager m = SingletonMonoBehaviour<GameFieldGoddessManager>.Instance;
   
   // With no goddess present this component is zero. Otherwise the multiplier is picked from
   // score_18_bonus_rate_list by the current continuity count.
   if(m.goddessExist)
   {
    score = (CheckedLong)baseScore * this.score_18_bonus_rate_list[m.continuityCount];
    this.OutputDebug( string.Format("１８発動中スコア : {2} | ダメージスコア({0}) * １８発動中係数({1})", baseScore, this.score_18_bonus_rate_list[m.continuityCount], score ) );
   }
   
   return score;
  }
  
  /// <summary>属性スコアの計算</summary>
  /// <param name='baseScore'>
  /// ダメージスコア
  /// </param>
  public virtual CheckedLong CalcElementScore(long baseScore)
  {
   CheckedLong score = CheckedLong.Zero;
   
   // A straight multiple of the damage score; the default element coefficient is 4.
   score = (CheckedLong)baseScore * this.score_element_bonus_rate;
   this.OutputDebug( string.Format("属性スコア : {2} | ダメージスコア({0}) * 属性スコア係数({1})", baseScore, this.score_element_bonus_rate, score ) );
   
   return score;
  }
  
  /// <summary>ターンボーナスの計算</summary>
  /// <param name='baseScore'>
  /// スコア
  /// </param>
  public virtual CheckedLong CalcClearTurnBonus(long baseScore)
  {
   // The number of wave sets in the map is subtracted from the turn target to form the denominator
   // of the rate.
   int MapSets = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets.Count();
   this.clearTurn = SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_manager.EnemyTotalTurn;
   // Example: a target of 18, 3 wave sets and 8 turns taken give (18-8)/(18-3), about 0.67 times
   // score_bonus_clear_turn_rate.
   float scoreRate = this.score_bonus_clear_turn_rate * ((float)(this.score_bonus_clear_turn - clearTurn)/(this.score_bonus_clear_turn - MapSets));
   
   CheckedLong rawScore = CheckedLong.Zero;
   
   rawScore = (CheckedLong)baseScore * scoreRate;
   
   // Taking more turns than the target makes the rate negative, so the result is clamped to zero.
   if( rawScore < CheckedLong.Zero)
   {
    rawScore = CheckedLong.Zero;
   }
   
   return rawScore;
  }
  
  /// <summary>残りHPボーナスの計算</summary>
  /// <param name='baseScore'>
  /// スコア
  /// </param>
  public virtual CheckedLong CalcHPBonus(long baseScore)
  {
   this.clearHP = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint;
   int MaxHP = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.MaxHitpoint;
   float scoreRate = this.score_bonus_hp_max_rate;
   
   // For example, 50 of 200 HP with an hp_rate of 1 gives a rate of 0.25. At or above max HP the
   // fixed max rate applies instead.
   if(this.clearHP < MaxHP)
   {
    scoreRate = (float)this.clearHP / MaxHP * this.score_bonus_hp_rate;
   }
   
   CheckedLong rawScore = CheckedLong.Zero;
   
   rawScore = (CheckedLong)baseScore * scoreRate;
   
   return rawScore;
  }
  
  /// <summary>コンボ数ボーナスの計算</summary>
  /// <param name='baseScore'>
  /// スコア
  /// </param>
  public virtual CheckedLong CalcChainAverageBonus(long baseScore)
  {
   // With no recorded entries the bonus is zero, and chainAverage keeps its previous value.
   if( SingletonMonoBehaviour<GameFieldGemManager>.Instance.deleteGemCount.Count == 0)
    return 0L;
   
   this.chainAverage = (float)SingletonMonoBehaviour<GameFieldGemManager>.Instance.deleteGemCount.Select((s) => {
    return s;
   }).Average();
   
   // Example: an average of 4 with rate 0.1 and power 1.2 gives 0.1 * 4^1.2, about 0.53.
   float scoreRate = this.score_bonus_chain_average_rate * Mathf.Pow((float)this.chainAverage, this.score_bonus_chain_average_pow);

   CheckedLong score = CheckedLong.Zero;

   score = (CheckedLong)baseScore * scoreRate;

   return score;  
  }
  
  /// <summary>女神カウントの計算</summary>
  /// <param name='baseScore'>
  /// スコア
  /// </param>
  public virtual CheckedLong CalcEighteenCountBonus(long baseScore)
  {   
   this.goddessTotalCount = SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.totalCount;
   
   // A total of 0 gives a zero rate. A total of 10 with the defaults gives 0.1 * 10^1.2, about
   // 1.58.
   float scoreRate = this.score_bonus_18_rate * Mathf.Pow( (float)this.goddessTotalCount, this.score_bonus_18_pow);

   CheckedLong score = CheckedLong.Zero;

   score = (CheckedLong)baseScore * scoreRate;

   return score; 
  }
  
  /// <summary>演出ボーナスの計算</summary>
  /// <param name='baseScore'>
  /// スコア
  /// </param>
  public virtual CheckedLong CalcSetEffectBonus( long baseScore )
  {
   CheckedLong score = CheckedLong.Zero;
   
   // The rate is divided by 100, so a base score of 5000 with a rate of 1 adds 50.
   score = (CheckedLong)baseScore * (this.score_bonus_set_effect_rate / 100f);
   
   return score;
  }

  /// <summary>パズルスコアdetーのリストア</summary>
  /// <param name='PUZZLE_SCORE_INFO'>
  /// パロデータ
  /// </param>
  public void OnRestoreData(PlayData._PUZZLE_SCORE_INFO PUZZLE_SCORE_INFO)
  {
   // Reinstates the same coefficient set that OnWriteData saves, so a resumed session calculates
   // with the values it started with.
   this.isStageNewCoefficient = PUZZLE_SCORE_INFO.isStageNewCoefficient;
   this.isScoreOn = PUZZLE_SCORE_INFO.isScoreOn;
   this.score_over_kill_pow = PUZZLE_SCORE_INFO.score_over_kill_pow;
   this.score_over_kill_max = PUZZLE_SCORE_INFO.score_over_kill_max;
   this.score_1turn_kill_bonus_rate = PUZZLE_SCORE_INFO.score_1turn_kill_bonus_rate;
   this.score_18_bonus_rate_list = PUZZLE_SCORE_INFO.score_18_bonus_rate_list;
   this.score_element_bonus_rate = PUZZLE_SCORE_INFO.score_element_bonus_rate;
   this.score_rarity_rate = PUZZLE_SCORE_INFO.score_rarity_rate;
   this.score_over_dive_rate = PUZZLE_SCORE_INFO.score_over_dive_rate;
   this.score_bonus_clear_turn = PUZZLE_SCORE_INFO.score_bonus_clear_turn;
   this.score_bonus_clear_turn_rate = PUZZLE_SCORE_INFO.score_bonus_clear_turn_rate;
   this.score_bonus_hp_max_rate = PUZZLE_SCORE_INFO.score_bonus_hp_max_rate;
   this.score_bonus_hp_rate = PUZZLE_SCORE_INFO.score_bonus_hp_rate;
   this.score_bonus_chain_average_rate = PUZZLE_SCORE_INFO.score_bonus_chain_average_rate;
   this.score_bonus_chain_average_pow = PUZZLE_SCORE_INFO.score_bonus_chain_average_pow;
   this.score_bonus_18_pow = PUZZLE_SCORE_INFO.score_bonus_18_pow;
   this.score_bonus_18_rate = PUZZLE_SCORE_INFO.score_bonus_18_rate;
   this.score_bonus_set_effect_rate = PUZZLE_SCORE_INFO.score_bonus_set_effect_rate;
  }
  
  /// <summary>パズルスコアデータの書き出し</summary>
  /// <param name='PUZZLE_SCORE_INFO'>
  /// パズルデータ
  /// </param>
  public void OnWriteData(PlayData._PUZZLE_SCORE_INFO PUZZLE_SCORE_INFO)
  {
   // Writes the same fields that OnRestoreData reads back; cached results and leaderSkillRate are
   // not included.
   PUZZLE_SCORE_INFO.isStageNewCoefficient = this.isStageNewCoefficient;
   PUZZLE_SCORE_INFO.isScoreOn = this.isScoreOn;
   PUZZLE_SCORE_INFO.score_over_kill_pow = this.score_over_kill_pow;
   PUZZLE_SCORE_INFO.score_over_kill_max = this.score_over_kill_max;
   PUZZLE_SCORE_INFO.score_1turn_kill_bonus_rate = this.score_1turn_kill_bonus_rate;
   PUZZLE_SCORE_INFO.score_18_bonus_rate_list = this.score_18_bonus_rate_list;
   PUZZLE_SCORE_INFO.score_element_bonus_rate = this.score_element_bonus_rate;
   PUZZLE_SCORE_INFO.score_rarity_rate = this.score_rarity_rate;
   PUZZLE_SCORE_INFO.score_over_dive_rate = this.score_over_dive_rate;
   PUZZLE_SCORE_INFO.score_bonus_clear_turn = this.score_bonus_clear_turn;
   PUZZLE_SCORE_INFO.score_bonus_clear_turn_rate = this.score_bonus_clear_turn_rate;
   PUZZLE_SCORE_INFO.score_bonus_hp_max_rate = this.score_bonus_hp_max_rate;
   PUZZLE_SCORE_INFO.score_bonus_hp_rate = this.score_bonus_hp_rate;
   PUZZLE_SCORE_INFO.score_bonus_chain_average_rate = this.score_bonus_chain_average_rate;
   PUZZLE_SCORE_INFO.score_bonus_chain_average_pow = this.score_bonus_chain_average_pow;
   PUZZLE_SCORE_INFO.score_bonus_18_pow = this.score_bonus_18_pow;
   PUZZLE_SCORE_INFO.score_bonus_18_rate = this.score_bonus_18_rate;
   PUZZLE_SCORE_INFO.score_bonus_set_effect_rate = this.score_bonus_set_effect_rate;
  }
  
  private void OutputDebug(string s)
  {
  }
 }
}
