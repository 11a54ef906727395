/*
 * Keeps the running score of a stage and drives its on-screen display. Damage calls queue score
 * entries with a provisional value, and AddTurn later fixes them: CalcScore applies the overkill
 * bonus and the rate multipliers, and AddScores adds the result to ScoreInfo and to the current
 * wave. UpdateScore runs each frame, plays a floating "+N" popup for the entry at the head of the
 * queue and refreshes the label. InitScore must run first, and while the score_root object is
 * absent most public methods do nothing. At stage clear, MakeSrvScore turns ScoreInfo and its
 * waves into the server result, and RequestRankingScoreLog sends the serialized log.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;
using ServerClientAPI.ResponseData;

public class PlayScore
{
	// スコア情報
	[System.NonSerialized]
	public SCORE_INFO	ScoreInfo		= new SCORE_INFO();
	// スコア情報サーバー
	[System.NonSerialized]
	public ServerClientAPI.ResponseData.GameResult.RES_STAGE_SCORE	SRV_SCORE		= new ServerClientAPI.ResponseData.GameResult.RES_STAGE_SCORE();
	// スコア用リスト
	private List<ScoreBase.ScorePointData> scorePointDataList;
	/// <summary>
	/// Filled by AddDamageLog and emptied only when AddScores writes the log entries.
	/// </summary>
	private List<ScoreBase.ScorePointData> damageLogDataList;
	// UI関連
	private GameObject	score_root_obj;
	private GameObject	score_add_rc_obj;
	private UILabel		score_value_label;
	private UILabel		m_magnificationLabel;

	private long		score_value;
	/// <summary>
	/// Last value written to the label, so the label is only reformatted when score_value changes.
	/// </summary>
	private long		score_value_prev;

	private ScoreBase		m_scoreBase = null;
	private ScoreLog		m_ScoreLog = null;

	/// <summary>
	/// Must run before any other method. The "score_value" object is dereferenced directly, so it
	/// must exist. A missing "score_root" leaves score_root_obj null, which turns the scoring
	/// methods into no-ops.
	/// </summary>
	public void InitScore ()
	{
		ScoreInfo = new SCORE_INFO();

		m_ScoreLog = new ScoreLog();

		scorePointDataList = new List<ScoreBase.ScorePointData>();
		damageLogDataList = new List<ScoreBase.ScorePointData>();

		score_root_obj = GameObject.Find( "score_root" );

		score_add_rc_obj = Resources.Load( "INGame/score_add_value" ) as GameObject;

		score_value_label = GameObject.Find( "score_value" ).GetComponent<UILabel>();
		score_value = 0L;
		score_value_prev = 0L;
		score_value_label.text = "0";

		// Runs after score_root_obj is found, because the eighteen variant looks up a child of it.
		SetDatas();
	}

	/// <summary>
	/// ScoreInfo.log must already hold the saved log. The displayed value is resynced from
	/// ScoreInfo.score, and since score_value_prev is not reset, the next UpdateScore redraws the
	/// label.
	/// </summary>
	public void Restore()
	{
		SingletonMonoBehaviour<GameSystem>.Instance.playScore.DeserializeScoreLog();
		SingletonMonoBehaviour<GameSystem>.Instance.playScore.PutResumeLog();

		score_value = (long)ScoreInfo.score;
	}

	void SetDatas()
	{
		GlobalParamObject globalParamObject = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		// Stage type 3 picks a ranking variant by SpecialRankingType; every other type uses the
		// base rules. m_scoreBase is used right after the switch, so for type 3 the ranking type
		// has to be one of the two cases.
		if( globalParamObject.SpecialStageType != 3 )
		{
			m_scoreBase = new ScoreBase();
		}
		else
		{
			switch( globalParamObject.SpecialRankingType )
			{
				case RankingType.EIGHTEEN:
				{
					m_scoreBase = new ScoreEighteen();

					Transform trans = score_root_obj.transform.Find( "score_magnification" );
					trans.gameObject.SetActive( true );
					m_magnificationLabel = trans.GetComponent<UILabel>();
					m_magnificationLabel.gameObject.SetActive( true );
					// 18倍は表示だけする
					m_magnificationLabel.enabled = false;
					break;
				}
				case RankingType.ELEMENT:
				{
					m_scoreBase = new ScoreElement();
					// やることがなかった・・・
					break;
				}
			}
		}
		m_scoreBase.SetDatas();
		m_scoreBase.SetPartyRarity( ScoreInfo );
	}

	/// <summary>
	/// Returns its input unchanged; every score value still passes through it.
	/// </summary>
	public static long round_score( long score )
	{
		return score;
	}

	/// <summary>
	/// スコア確定処理
	/// </summary>
	/// <param name="isOneTurnKill">ワンターンキルかどうか</param>
	void ScoreFixed( bool isOneTurnKill )
	{
		// Fixed entries are skipped, so each entry adds to the totals at most once.
		foreach( ScoreBase.ScorePointData data in scorePointDataList )
		{
			// 確定済みのものは除外する
			if( data.isFixed == true ) continue;

			// The provisional score is replaced by the final score that was credited.
			data.score = AddScores( data, isOneTurnKill );
			// 加算フラグを立てる
			data.isFixed = true;
		}

		// Sorts ascending, so UpdateScore pops up smaller scores first; already-fixed entries
		// still on the list are reordered as well.
		scorePointDataList = scorePointDataList.OrderBy(_score => (long)_score.score ).ToList();
	}

	/// <summary>
	/// スコア加算
	/// </summary>
	/// <param name="Data">スコア用</param>
	/// <param name="IsOneTurnKill">ワンターンキルかどうか</param>
	long AddScores( ScoreBase.ScorePointData Data, bool IsOneTurnKill, bool PutLog = true )
	{
		// Returns 0 and credits nothing when the UI root is missing.
		if( score_root_obj == null ) return 0;

		long score_point = CalcScore( Data, IsOneTurnKill );

		SCORE_INFO info = ScoreInfo;
		// SCORE_INFO is a class, so this updates ScoreInfo itself.
		info.score += score_point;

		//統計作成
		if( PutLog && IsLogMonitor() )
		{
			int inGoddness = 0;
			// 0 means outside the goddess phase; otherwise it is the continue count plus one, so
			// the first phase logs as 1.
			if ( SingletonMonoBehaviour<GameSystem>.Instance.field.InGameGoddess () ) {
				inGoddness = SingletonMonoBehaviour<GameSystem>.Instance.field.goddessContinueCount + 1;
			}
			m_ScoreLog.AddScoreLog( ScoreInfo.turn, inGoddness, Data.attackType, (CheckedLong)(long)Data.damage, score_point );
			
			//統計作成
			foreach( ScoreBase.ScorePointData damageData in damageLogDataList )
			{
				m_ScoreLog.AddDamageLog( ScoreInfo.turn, damageData.attackType, (CheckedLong)(long)damageData.damage, (CheckedLong)(long)damageData.overDamage );
			}
			// Pending damage entries are written once, alongside the first score entry logged
			// after them.
			damageLogDataList.Clear();
		}

		// The score goes to the most recently added wave.
		WAVE_INFO wave = getWave();
		if( wave != null )
		{
			wave.score += score_point;
		}

		return score_point;
	}

	/// <summary>
	/// Worked example: provisional score 1000, overDamage 500, maxHp 1000, overkill pow 2, max 1
	/// and PtRarityRate 1 give a bonus of min(0.5², 1) = 0.25 and an over_score of 250. That makes
	/// 1250, which is then scaled by GetOriginalRate, by the calculate rate, by the one-turn-kill,
	/// leader and goddess rates, and truncated.
	/// </summary>
	long CalcScore( ScoreBase.ScorePointData Data, bool IsOneTurnKill )
	{

		long dmg_score = Data.score;

		float rate = m_scoreBase.GetCalculateRate();

		// 倒した際のオーバーキルボーナス
		if( Data.overDamage > 0 && Data.maxHp > 0 )
		{
			// Float division of the excess damage by max HP, raised to the power and capped at the
			// maximum.
			float bonus = Mathf.Min( Mathf.Pow( (float)(long)Data.overDamage / (int)Data.maxHp, m_scoreBase.score_over_kill_pow ), m_scoreBase.score_over_kill_max );

			long over_score = (long)( (double)bonus * (int)Data.maxHp * ScoreInfo.PtRarityRate );
			over_score = round_score( over_score );

			dmg_score += over_score;
		}
		dmg_score = round_score( (long)( (double)dmg_score * (float)m_scoreBase.GetOriginalRate( Data ) ) );

		// ワンターンキルしていたら倍率up
		if( IsOneTurnKill )
		{
			rate *= m_scoreBase.score_rate_1tkill;
		}
		// リーダー効果
		rate *= SingletonMonoBehaviour<GameFieldDiverManager>.Instance.leaderSkill.InvokeGetRate<ScoreSpRate>( s => s.ScoreRate() );
		if ( SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == 3)
		{
			GoddessSkill goddess = SingletonMonoBehaviour<GameSystem>.Instance.field.GoddessSkill;
			// The goddess rate only applies on stage type 3 after the goddess skill has executed,
			// and only if it has the score-up behaviour.
			if ( goddess != null && SingletonMonoBehaviour<GameSystem>.Instance.field.GoddessSkillExecuted )
			{
				DreamMastersScoreUp godessMS = goddess.ToBehave<DreamMastersScoreUp>();
				if( godessMS != null )
				{
					rate *= godessMS.GetRate();
				}
			}
		}

		// The product is taken in float and truncated toward zero, so very large scores lose low
		// digits.
		return (long)( dmg_score * rate );
	}

	/// <summary>
	/// Zero or negative amounts show no popup and leave score_value unchanged.
	/// </summary>
	void AddScoreAnim( long addScore )
	{
		score_value_label.ResizeCollider();
		if( 0 >= addScore ) return;

		GameObject obj = NGUITools.AddChild( score_value_label.gameObject, score_add_rc_obj );

		float moveX = 0.0f;
		float scale = 0.0f;
		int colorType = 0;

		// Tiers: 2,500,000 gets scale 2, an offset of 80 and a yellow ghost label; anything under
		// 100,000 gets scale 1 and no ghost text.
		if( 10000000 <= addScore )	{ moveX = 120; scale = 3; colorType = 3; }
		else if( 1000000 <= addScore )	{ moveX = 80; scale = 2; colorType = 2; }
		else if( 100000 <= addScore )	{ moveX = 60; scale = 1.5f; colorType = 1; }
		else				{ moveX = 50; scale = 1.0f; }

		string str = "+" + addScore.ToString("#,0");

		Transform t = obj.transform;
		TweenScale tween = t.Find( "add_value" ).GetComponent<TweenScale>();
		tween.to = new Vector3( scale, scale, 1.0f );

		// Placed to the right of the label's current width.
		t.localPosition = new Vector2( score_value_label.width + moveX, -50 );
		MenuUtil.LabelText( obj, "add_value", str );

		if( 0 != colorType )
		{
			UIWidget widget = t.Find( "add_value/add_value_ghost" ).GetComponent<UIWidget>();
			switch( colorType )
			{
				case 1:	widget.color = new Color( 1.0f, 1.0f, 1.0f, widget.color.a ); break;
				case 2:	widget.color = new Color( 1.0f, 1.0f, 0.0f, widget.color.a ); break;
				case 3:	widget.color = new Color( 1.0f, 0x1e / 255.0f, 0x1e / 255.0f, widget.color.a ); break;
			}
			MenuUtil.LabelText( obj, "add_value/add_value_ghost", str );
		}
		else
		{
			MenuUtil.LabelText( obj, "add_value/add_value_ghost", "" );
		}

		// The label catches up on the next UpdateScore.
		score_value += addScore;
	}
	/// <summary>
	/// WAVE追加
	/// </summary>
	/// <param name="index">ステージ進捗番号</param>
	void addWave( int index )
	{
		foreach( WAVE_INFO wave in ScoreInfo.WAVE_INFO )
		{
			if( wave.no == index ) return;
		}
		WAVE_INFO info = new WAVE_INFO();
		info.no = index;

		ScoreInfo.WAVE_INFO.Add( info );
	}
	/// <summary>
	/// The last added wave counts as the current one; null before any wave.
	/// </summary>
	WAVE_INFO getWave()
	{
		int count = ScoreInfo.WAVE_INFO.Count;
		if( count <= 0 ) return null;

		//last wave
		return ScoreInfo.WAVE_INFO[count - 1];
	}
	WAVE_INFO getWave( int index )
	{
		foreach( WAVE_INFO wave in ScoreInfo.WAVE_INFO )
		{
			if( wave.no == index ) return wave;
		}
		return null;
	}

	//いろいろ
	public void WaveStart( int index, bool extra )
	{
		// Extra waves are not recorded. While bExtraWave is set, the damage, turn and eighteen
		// methods return early, so nothing scores or counts.
		if( score_root_obj == null ) return;

		ScoreInfo.bExtraWave = extra;

		// オトモ無効演出はWAVE情報を追加しないようにする
		if( !ScoreInfo.bExtraWave )
		{
			this.addWave( index );
		}
	}

	/// <summary>
	/// スコアアップデート
	/// </summary>
	public void UpdateScore()
	{
		// 加算スコアの表示
		if( 0 < scorePointDataList.Count )
		{
			// Only the head entry animates. An unfixed head blocks every entry behind it until
			// AddTurn fixes it.
			ScoreBase.ScorePointData pointData = scorePointDataList[0];
			if( pointData.isFixed == true )
			{
				// 最初の1回目だけスコアを表示する
				if( pointData.showCount <= 0 )
				{
					AddScoreAnim( pointData.score );
				}
				// 46フレーム目にリストから削除する( 表示消え分のラグもあるので実質40フレーム目 )
				else if( pointData.showCount >= 45 )
				{
					// Removed at showCount 45, so each entry holds the head for 46 calls; the
					// increment below still runs on the removed object.
					scorePointDataList.Remove( pointData );
				}
				++pointData.showCount;
			}
		}
		
		if( score_value_prev != score_value )
		{
			score_value_label.text = score_value.ToString("#,0");
			score_value_prev = score_value;
		}
	}

	//消したジェム数加算
	public void DeleteGem( int num, int chNum, bool bAtk )
	{
	}

	//一連結につながったジェム数
	public void AddChain( int num )
	{
	}
	//コンボ
	public void AddCombo()
	{
	}

	//ダメージによる加算
	public void DamageScoreBonus( int dmg, CheckedLong now_dmg, int maxHp, ELEMENT damageElement, ATTACK_TYPE AttackType )
	{
		// Example: with dmg 800 and now_dmg 1000, overDamage is 200; when now_dmg is less than or
		// equal to dmg, it is 0.
		if( score_root_obj == null ) return;
		if( ScoreInfo.bExtraWave ) return;

		ScoreBase.ScorePointData data = new ScoreBase.ScorePointData();
		data.damage = dmg;
		CheckedLong overDamageBuff = now_dmg - (CheckedLong)(long)dmg;
		data.overDamage = overDamageBuff > CheckedLong.Zero ? (long)overDamageBuff : 0L;
		data.maxHp = maxHp;
		data.element = damageElement;
		data.attackType = AttackType;
		data.showCount = 0;

		// The variant may reject the entry before the damage check.
		if( !m_scoreBase.CanAggregate( data ) ) return;
		if( data.damage <= 0 ) return;

		// Example: damage 800 at PtRarityRate 1.5 gives 1200. A rate of 0 gives 0, which the
		// minimum below raises to 1.
		data.score = round_score( (long)( data.damage * ScoreInfo.PtRarityRate ) );
		//最低保障
		if( data.score <= 0 ) data.score = 1;

		scorePointDataList.Add( data );

		WAVE_INFO waveInfo = getWave();
		if( waveInfo != null )
		{
			// Normal attacks and all other attack types build separate wave totals.
			if( AttackType == ATTACK_TYPE.NORMAL )
			{
				waveInfo.dmg += dmg;
				CheckedLong dmg2 = (long)waveInfo.now_dmg + now_dmg;
				waveInfo.now_dmg = (long)dmg2;
			}
			else
			{
				waveInfo.skill_dmg += dmg;
				CheckedLong dmg2 = (long)waveInfo.skill_now_dmg + now_dmg;
				waveInfo.skill_now_dmg = (long)dmg2;
			}
		}
	}

	/// <summary>
	/// Records damage for the statistics log only; it adds no score.
	/// </summary>
	public void AddDamageLog( int dmg, CheckedLong now_dmg, int maxHp, ELEMENT damageElement, ATTACK_TYPE AttackType )
	{
		if( score_root_obj == null ) return;
		if (ScoreInfo.bExtraWave) return;
		
		ScoreBase.ScorePointData data = new ScoreBase.ScorePointData();
		data.damage = dmg;
		CheckedLong overDamageBuff = now_dmg - (CheckedLong)(long)dmg;
		data.overDamage = overDamageBuff > CheckedLong.Zero ? (long)overDamageBuff : 0L;
		data.maxHp = maxHp;
		data.element = damageElement;
		data.attackType = AttackType;
		data.showCount = 0;
		//統計作成
		damageLogDataList.Add( data );
	}

	//毒ダメによる加算
	public void EnemyPoisonBonus( int score, int damage )
	{
		if( score_root_obj == null ) return;
		if( ScoreInfo.bExtraWave ) return;

		if( score == 0 ) return;
		// Passes null because no damage data exists for this event.
		if( !m_scoreBase.CanAggregate( null ) ) return;

		ScoreBase.ScorePointData data = new ScoreBase.ScorePointData();
		data.isFixed = true;
		data.score = (long)score;
		data.damage = (long)damage;
		data.attackType = ATTACK_TYPE.SKILL;
		scorePointDataList.Add( data );
	}

	//ブレイク
	public void EnemyBreakBonus( EnemiesData.CATEGORY category, int hp )
	{
	}
	//18倍加算
	public void Add18()
	{
		if( score_root_obj == null ) return;
		if( ScoreInfo.bExtraWave ) return;

		// Counts every trigger, while the wave only stores a 0/1 flag.
		ScoreInfo.count18++;
		
		WAVE_INFO wave = getWave();
		if( wave != null ) wave.b18 = 1;

		SetEighteenAnimation();
	}

	/// <summary>
	/// 18倍モードのオン/オフ
	/// </summary>
	/// <param name="bEnable">オンオフ</param>
	public void Enable18( bool bEnable )
	{
		// The variant's flag is always updated; the label only changes when the eighteen variant
		// created it.
		m_scoreBase.b18 = bEnable;

		if( m_magnificationLabel != null )
		{
			m_magnificationLabel.enabled = m_scoreBase.b18;
			if( m_scoreBase.b18 )
			{
				SetEighteenAnimation();
				// The rate is inserted into the message with one decimal.
				m_magnificationLabel.text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "special_ranking_eighteen_magnification" ), m_scoreBase.score_rate_18.ToString("F1") );
			}
		}
	}

	/// <summary>
	/// 18倍時の演出処理
	/// </summary>
	private void SetEighteenAnimation()
	{
		if( m_magnificationLabel == null ) return;

		// Restarts the label's alpha tween, with a duration that matches the field's flash time.
		TweenAlpha tween = m_magnificationLabel.GetComponent<TweenAlpha>();
		tween.duration = SingletonMonoBehaviour<GameSystem>.Instance.field.GetEighteenFlashTime();
		tween.ResetToBeginning();
	}

	//ターンアップ
	public void AddTurn()
	{
		// Turns are not counted during extra waves or without the UI root.
		if( score_root_obj == null ) return;
		if( ScoreInfo.bExtraWave ) return;

		ScoreInfo.turn++;

		bool is1Turn = false;
		WAVE_INFO waveInfo = getWave();
		if( waveInfo != null ) waveInfo.turn++;

		//敵が生きていなかったのでワンターンキル演出フラグを立てます
		//ターンカウントがイってなければ＝ワンターンキル
		EnemyManager enemyManager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		// Counts as a one-turn kill when no enemy is alive and EnemyWaveCountLocal is 0. The flag
		// then applies to every entry fixed below.
		if( !enemyManager.CheckEnemyAlive() && enemyManager.EnemyWaveCountLocal == 0 )
		{
			is1Turn = true;
			if( waveInfo != null ) waveInfo.b1Turn = 1;
		}
		ScoreFixed( is1Turn );

	}
	//ターン情報
	public int GetTurn() { return ScoreInfo.turn; }

	//コンティニュー
	public void Continue()
	{
		// Clears score totals but keeps the turn counts, the wave turns and the queued entries.
		if( score_root_obj == null ) return;

		ScoreInfo.score = 0;
		score_value = 0;

		m_ScoreLog.AddLog( ScoreInfo.turn, "Continue" );

		foreach( var wave in ScoreInfo.WAVE_INFO )
		{
			wave.score = 0;
		}
	}

	/// <summary>
	/// サーバー保存パラメータ作成
	/// </summary>
	public void MakeSrvScore()
	{
		// CalcScoreBonus runs first so that the puzzle score and bonus read below are current.
		GameFieldPuzzleScoreManager scoreManager = SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance;
		scoreManager.CalcScoreBonus();

		ObscuredLong score = ScoreInfo.score;
		long puzzleScore = 0;
		// With new scoring, the score becomes the sum of the puzzle values plus the sum of the
		// bonus values, and e carries the bonus sum alone; otherwise e is 0.
		if( scoreManager.UseNewScore() )
		{
			// パズルスコアの計算
			var puzzle = scoreManager.GetPuzzleScore;
			var bonus = scoreManager.GetPuzzleScoreBonus;
			puzzleScore = bonus.Select(d => d.Value).Sum();
			score = puzzle.Select(d => d.Value).Sum() + puzzleScore;
		}
		// Before the tutorial ends, the reported score is always 0.
		if( !SaveData.Data.bTutorialEnd )
		{
			score = 0;
		}
		SRV_SCORE = new ServerClientAPI.ResponseData.GameResult.RES_STAGE_SCORE();
		SRV_SCORE.a = score;
		SRV_SCORE.b = 0;
		SRV_SCORE.c = ScoreInfo.WAVE_INFO.Count;
		SRV_SCORE.d = new List<ServerClientAPI.ResponseData.GameResult.RES_STAGE_SCORE_PHASE>();
		// Example: waves numbered 0 and 1 with 3 and 2 turns give c = 2, b = 5 and phases d1 = 1
		// and 2. b sums the wave turns, not ScoreInfo.turn.
		foreach( var wave in ScoreInfo.WAVE_INFO )
		{
			ServerClientAPI.ResponseData.GameResult.RES_STAGE_SCORE_PHASE data = new ServerClientAPI.ResponseData.GameResult.RES_STAGE_SCORE_PHASE();
			data.d1 = wave.no + 1;
			data.d2 = wave.score;
			SRV_SCORE.b += wave.turn;
			SRV_SCORE.d.Add( data );
		}
		SRV_SCORE.e = puzzleScore;
		SRV_SCORE.z = scoreManager.ToServerData();
	}

	/// <summary>
	/// クリア時のボーナス処理
	/// </summary>
	public void ClearBonus()
	{
		// Builds the server result, then copies the puzzle score state into GlobalParamObject.
		if( score_root_obj == null ) return;

		//サーバー処理用パラメータ作成
		MakeSrvScore();

		SingletonMonoBehaviour<GlobalParamObject>.Instance.PuzzleScore = SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.GetPuzzleScore;
		SingletonMonoBehaviour<GlobalParamObject>.Instance.PuzzleScoreBonus = SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.GetPuzzleScoreBonus;
		SingletonMonoBehaviour<GlobalParamObject>.Instance.isStageNewCoefficient = SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.UseNewScore();
		SingletonMonoBehaviour<GlobalParamObject>.Instance.isScoreOn = SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.IsScoreOn();
	}

	public void SerializeScoreLog()
	{
		// Stores the log as JSON in ScoreInfo so it is kept with the score state.
		this.ScoreInfo.log = m_ScoreLog.JsonSerialize();
	}

	public void DeserializeScoreLog()
	{
		// Replaces the current log with the one parsed from ScoreInfo.log.
		m_ScoreLog = new ScoreLog();
		m_ScoreLog.JsonDeserialize( this.ScoreInfo.log );
	}

	public bool IsLogMonitor()
	{
		// Types 0–2 and 4 read the normal game-start flag and type 3 reads the ranking one; any
		// other type stays 0, so logging is off.
		int SchData = 0;
		switch( SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType )
		{
			case 0:		SchData = SCAPI_GameStart.Data.CLIENT_MONITOR; break;
			case 1:		SchData = SCAPI_GameStart.Data.CLIENT_MONITOR; break;
			case 2:		SchData = SCAPI_GameStart.Data.CLIENT_MONITOR; break;
			case 3:		SchData = SCAPI_GameStartRanking.Data.CLIENT_MONITOR; break;
			case 4:		SchData = SCAPI_GameStart.Data.CLIENT_MONITOR; break;
			default:
				break;
		}
		
		return (SchData > 0);
	}

	public void PutResumeLog()
	{
		if( IsLogMonitor() )
		{
			m_ScoreLog.AddLog( ScoreInfo.turn, "Resume" );
		}
	}

	/// <summary>
	/// The log is serialized first so that PlayLog carries it in the request. The coroutine then
	/// polls IsBusy once per frame and calls Callback whether or not the request succeeded.
	/// </summary>
	public IEnumerator RequestRankingScoreLog( System.Action Callback )
	{
		Dictionary< string, string > param = new Dictionary<string, string>();
		param.Add( "session_id", SingletonMonoBehaviour<ServerClient>.Instance.SESSION_ID.ToString() );
		param.Add( "stage_type", SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType.ToString() );
		param.Add( "stage_score", ScoreInfo.score.ToString() );
		if( SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == 3 )
		{
			param.Add( "start_log_id", SCAPI_GameStartRanking.Data.PLAY_LOG_ID.ToString() );
			param.Add( "stage_coeff", JsonMapper.ToJson( m_scoreBase.GetRankingDatas() ) );
		}
		else
		{
			param.Add( "start_log_id", SCAPI_GameStart.Data.PLAY_LOG_ID.ToString() );
			param.Add( "stage_coeff", JsonMapper.ToJson( m_scoreBase.GetNormalDatas() ) );
		}
		SingletonMonoBehaviour<GameSystem>.Instance.playScore.SerializeScoreLog();
		SingletonMonoBehaviour<GameFieldObject>.Instance.PlayLog.scoreLog = ScoreInfo.log;
		param.Add( "stage_score_history", JsonMapper.ToJson( SingletonMonoBehaviour<GameFieldObject>.Instance.PlayLog ) );

		SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.SPECIAL_RANKING_SCORE_LOG, param );

		while( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() )
		{
			yield return null;
		}
		if( Callback != null )
		{
			Callback();
		}
	}


	/**
	 * WAVE情報 
	 */
	public class WAVE_INFO
	{
		public WAVE_INFO()
		{
		}

		/// <summary>
		/// Copies every field, producing a separate wave record.
		/// </summary>
		public WAVE_INFO( WAVE_INFO info )
		{
			this.no					= info.no;
			this.turn				= info.turn;
			this.score				= info.score;

			this.skill_now_dmg		= info.skill_now_dmg;
			this.skill_dmg			= info.skill_dmg;
			this.now_dmg			= info.now_dmg;
			this.dmg				= info.dmg;

			this.b18				= info.b18;
			this.b1Turn				= info.b1Turn;
		}

		public ObscuredInt			no			= 0;

		public ObscuredLong			score		= 0L;

		public ObscuredInt			turn		= 0;

		public ObscuredLong			skill_now_dmg		= 0L;
		public ObscuredInt			skill_dmg			= 0;
		public ObscuredLong			now_dmg				= 0L;
		public ObscuredInt			dmg					= 0;

		/// <summary>
		/// b18 and b1Turn are set to 1 as flags for an eighteen trigger and a one-turn kill.
		/// </summary>
		public ObscuredInt			b18			= 0;
		public ObscuredInt			b1Turn		= 0;
	}
	/**
	 * スコア情報 
	 */
	public class SCORE_INFO
	{
		public SCORE_INFO()
		{
		}

		/// <summary>
		/// Each wave is copied into a new WAVE_INFO, so the copy shares no wave objects with the
		/// source.
		/// </summary>
		public SCORE_INFO( SCORE_INFO info )
		{
			this.score		= info.score;
			this.turn		= info.turn;

			this.fdID		= info.fdID;
			this.fdLevel	= info.fdLevel;
			this.fdSLevel	= info.fdSLevel;

			this.count18	= info.count18;

			this.PtRarityRate = info.PtRarityRate;

			this.bExtraWave	= info.bExtraWave;

			this.log			= info.log;

			foreach( var wave in info.WAVE_INFO )
			{
				this.WAVE_INFO.Add( new WAVE_INFO( wave ) );
			}
		}

		public ObscuredLong		score			= 0L;
		public ObscuredInt		turn			= 0;

		public ObscuredInt		fdID		= 0;
		public ObscuredInt		fdLevel		= 0;
		public ObscuredInt		fdSLevel	= 0;

		public ObscuredInt		count18		= 0;

		/// <summary>
		/// Multiplies raw damage for the provisional score and the overkill bonus.
		/// </summary>
		public ObscuredDouble	PtRarityRate	= 0.0;

		public ObscuredBool		bExtraWave		= false;

		public List< WAVE_INFO >	WAVE_INFO = new List< WAVE_INFO >();	
		public string				log			= string.Empty;
	}
}
