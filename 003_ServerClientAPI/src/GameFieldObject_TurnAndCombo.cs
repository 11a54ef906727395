/*
 * Runs the puzzle field's frame loop and turn flow as a state machine over GameStatus,
 * GameStatusNext and GameWaitCount. SetNextState parks the field in a wait status for a
 * time-scaled number of frames before it moves on, and the shuffle and continue helpers build on
 * it. Update gates everything on readiness and GameSystem activity, takes touch input only in
 * INPUT, then advances the field. CalcBlockCombo turns the current selection (selList) into combo
 * groups split at MULTI blocks, asks damageManager for an estimate and drives the connect counter
 * UI. Other members set wave and turn labels, handle result, pause and over-dive buttons, send
 * attacks to enemies and expose small accessors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using TapjoyUnity;

public partial class GameFieldObject : SingletonMonoBehaviour<GameFieldObject>
{
	/// <summary>
	/// Runs once per frame while in a shuffle status. Whenever the remaining count is a multiple of
	/// four (checked before the decrement), it rerolls one row, starting from shuffle_row_index,
	/// which nextStatusShuffle resets to 0. Example: a 40-frame wait rerolls on counts 40, 36, …,
	/// 4, so 10 rows, stopping early once FIELD_Y is reached. When the count runs out, it applies
	/// GameStatusNext.
	/// </summary>
	private void ShuffleSeq(bool defaultRate = false){
		if( GameWaitCount % 4 == 0 ){
			int y = shuffle_row_index;
			if( y < GemManager.FIELD_Y ){
				for( int x=0; x < GemManager.FIELD_X; ++x ){
					// Blocks whose current element is in ignoreElemList keep it. Every other block
					// gets a fresh element from get_element, with defaultRate passed through.
					if( ignoreElemList.Contains( GemManager.fieldBlocks[x,y].getElement() ) == false ){
						int elem = GemManager.get_element(defaultRate);
						GemManager.ChangeBlockElementOnly( x, y, (ELEMENT)elem );
					}
				}
				// The index moves on only after a whole row is done. Once it reaches FIELD_Y, the
				// later qualifying counts change nothing, but the countdown still runs.
				++shuffle_row_index;
			}
		}
		//シャッフル終了までのタイマーカウント
		--GameWaitCount;
		if( GameWaitCount <= 0 ){
			// If CheckDeleteBlock returns false, ChangeBlock_One gets one attempt. If that also
			// returns false, the status becomes LOSE_CONTINUE_DISABLE and GameStatusNext is never
			// applied.
			if( GemManager.CheckDeleteBlock() == false ){
				if( GemManager.ChangeBlock_One() == false ){
					GameStatus = GAME_STATUS.LOSE_CONTINUE_DISABLE;
					return;
				}
			}
			GameStatus = GameStatusNext;
		}
	}
	//描画
	private void DrawUpdate(){
		// Rebuilds the connection line every frame from selList. A segment is added only when two
		// consecutive selected blocks both still carry BLOCK_CONNECT and are at most one cell
		// apart on each axis. Example: (2,3)→(3,4) draws a segment, but (2,3)→(4,3) does not. The
		// mask mesh is taken from the line only after EndPoint has finished it.
		GemManager.DrawUpdate();
		
		gemLine.BeginPoint();
		for( int i=1 ; i < selList.Count ; ++i ){
			if( selList[i-1].Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT) && selList[i].Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT) ){
				int x1 = selList[i-1].GetX();
				int y1 = selList[i-1].GetY();
				int x2 = selList[i].GetX();
				int y2 = selList[i].GetY();
				if( Mathf.Abs( x1 - x2 ) <= 1 && Mathf.Abs( y1 - y2 ) <= 1 ){
					gemLine.SetPoint( GemManager.fieldBlocks[x1,y1].position3D, GemManager.fieldBlocks[x2,y2].position3D );
				}
			}
		}
		gemLine.EndPoint();
		gemLineMask.SetMesh( gemLine.GetMesh() );

		// Stage gimmick drawing is skipped while the status is NONE, FIELD_MAKE or
		// BLOCK_START_FIRST.
		switch( GameStatus ){
		case GAME_STATUS.NONE:
		case GAME_STATUS.FIELD_MAKE:
		case GAME_STATUS.BLOCK_START_FIRST:
			break;
		default:
			// ステージギミック更新
			stageGimmickManager.DrawUpdateMoveField();
			break;
		}
	}

	/// <summary>
	/// Starts the shuffle effect and sound, then waits c_shuffle_total_count frames in a shuffle
	/// status, with after_status queued as GameStatusNext for ShuffleSeq to apply. A scene object
	/// named Effect_shuffle with an Animator must exist, because GameObject.Find returns null when
	/// no object has that name.
	/// </summary>
	private void nextStatusShuffle( GAME_STATUS after_status, bool is_skill = false, bool defaultRate = false )
	{
		GameObject o = GameObject.Find("Effect_shuffle");
		Animator anim = o.GetComponent<Animator>();
		anim.SetTrigger( "start" );
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "InGame", (int)InGameSE.SE_SHUFFLE);
		
		SetNextState( after_status, c_shuffle_total_count, (!defaultRate ? GAME_STATUS.SHUFFLE : GAME_STATUS.SHUFFLE_DEFAULT_RATE) );
		shuffle_row_index = 0;
		b_skill_shuffle = is_skill;
	}
	
	/// <summary>
	/// Marks the shuffle as skill-triggered through b_skill_shuffle and returns to INPUT_PRE
	/// afterwards. It does not assign ignoreElemList, so whatever list was last stored stays in
	/// effect.
	/// </summary>
	public void ShuffleBySkill()
	{
		bool is_skill = true;
		bool def = false;
		nextStatusShuffle( GAME_STATUS.INPUT_PRE, is_skill , def);
	}
	
	public void Shuffle( List<ELEMENT> ignoreElementList )
	{
		// The caller's list object itself is stored, not a copy, so changes the caller makes to it
		// during the shuffle affect rows rerolled later.
		ignoreElemList = ignoreElementList;
		nextStatusShuffle( GAME_STATUS.INPUT_PRE );
	}
	
	public void ShuffleDefaultRate( List<ELEMENT> ignoreElementList)
	{
		ignoreElemList = ignoreElementList;
		nextStatusShuffle( GAME_STATUS.INPUT_PRE, false, true );
	}
	
	/// <summary>
	/// Saves and suspends play data unless this is a tower stage with no turns left. After an
	/// 80-frame wait (scaled in SetNextState), it goes to TURN_OVER_CHECK if the stage has a turn
	/// limit that is used up, otherwise to CONTINUE if continuing is enabled, otherwise to
	/// LOSE_CONTINUE_DISABLE.
	/// </summary>
	private void nextStatusContinue()
	{
		// Example: a tower stage with RestTurn() 0 skips the save, while any non-tower stage
		// always saves.
		if(RestTurn() > 0 || SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType != (int)SpecialStageType.TOWER) {
				SingletonMonoBehaviour<GameSystem>.Instance.playData.WriteData();
				SingletonMonoBehaviour<GameSystem>.Instance.playData.Suspend();
			// 操作中, 攻撃終了時のタワー中断対応
		}
		// TurnRule is checked first because RestTurn() also returns 0 on stages where gameTurn is
		// 0.
		if( TurnRule() && RestTurn() <= 0 ){
			SetNextState( GAME_STATUS.TURN_OVER_CHECK, 80, GAME_STATUS.WAIT );		// 80
		}
		else if (SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueEnable ){
			SetNextState( GAME_STATUS.CONTINUE, 80, GAME_STATUS.WAIT );				// 80
		}
		else{
			SetNextState( GAME_STATUS.LOSE_CONTINUE_DISABLE, 80, GAME_STATUS.WAIT );	// 80
		}
	}
	
	/// <summary>
	/// Unlike SetNextState, this switches the status at once and uses c_cutInGoddessTime as given,
	/// without the time-scale multiplier.
	/// </summary>
	private void nextStatusGoddessCutIn( GAME_STATUS next_status )
	{
		GameStatus = next_status;
		GameWaitCount = c_cutInGoddessTime;
	}

	/// <summary>
	/// lastTurn is read before Countdown to decide on GoddessPresent, and read again after it to
	/// decide on disappearance, so both can happen in the same call. The Disappear callback
	/// rebuilds the background mesh and puts the valid bottom index back to 0.
	/// </summary>
	private void GoddessCountdown(){
		if( goddessManager.lastTurn > 0 ){
			diverManager.leaderSkill.Invoke<GoddessPresent>( (s) => s.Present() );
		}
		goddessManager.Countdown();
		// If the goddess skill just disappears, recalculate the number of fields of the goddess bottom
		if( goddessManager.lastTurn <= 0 ){
			goddessManager.Disappear( () => {
				CreateBgMesh();
				SetDefailtValidBottomIndex();
			});
		}
	}
	
	/// <summary>
	/// Expects blockPanelObj to be set, as OpenTrapPopup does, and leaves counter, flag and
	/// reference cleared for the next panel.
	/// </summary>
	private void endBlockPanelObject()
	{
		Destroy( blockPanelObj.gameObject );
		blockPanelObj = null;
		blockPanelCounter = 0;
		blockPanelEnable = false;
	}
	
	/// <summary>
	/// Acts only in INPUT. It clears MARKED on the visible rows (FIELD_Y, not the hidden top rows)
	/// and empties the selection. If a touch is in progress, it cancels it and runs one
	/// UpdateGameField step.
	/// </summary>
	private void selectBlockCancel()
	{
		// 必要な時にキャンセルを出すようにしたので受付状態をチェックしなくてよい、 chainエレメント削除 で使っていたメソッドなので残しておく
		if( GameStatus == GAME_STATUS.INPUT ){
			for( int i=0 ; i < GemManager.FIELD_Y ; ++i ){
				for( int j=0 ; j < GemManager.FIELD_X ; ++j ){
					GemManager.fieldBlocks[j,i].Clear( BlockObject.FIELD_STATUS.MARKED );
				}
			}
			selList.Clear();
			if( InputManager.Touch ){
				InputManager.Cancel();
				UpdateGameField();
			}
		}
	}
	
	// ----------------------------------------
	// public
	// ----------------------------------------
	
	// ----------------------------------------
	private void Update()
	{
		// Exponential moving average of frame time: each frame moves the average 10% toward the
		// current delta. Example: 0.016 averaged with a 0.026 frame gives 0.017.
		_deltaTime += (Time.deltaTime - _deltaTime) * 0.1f;
		// Runs before the readiness checks below, so the test block is repositioned even before
		// StartReady.
		if( MoveBlockTest )
		{
			GemManager.SetPositionBlockObject( posX, posY, MoveBlockPosition, false );
		}
		
		if( StartReady == false ){
			return;
		}
		if( SingletonMonoBehaviour<GameSystem>.Instance.IsActive() == false ){
			return;
		}
		// In any state other than INPUT with GemTouch allowed, the touch is cancelled every frame,
		// so a drag cannot carry over into another state.
		if( GameStatus == GAME_STATUS.INPUT
		 && SingletonMonoBehaviour<GameSystem>.Instance.GemTouch ){
			InputManager.UpdateSelf();
		}
		else{
			InputManager.Cancel();
		}
		// The field advances when no event is running or the event is an in-game one. Otherwise
		// only the diver manager updates, and only when it exists.
		if( SingletonMonoBehaviour<GameSystem>.Instance.IsEvent() == false ||
			SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent == true ){
			UpdateGameField();
		}else if( SingletonMonoBehaviour<GameSystem>.Instance.IsEvent() && diverManager.diver_manager != null){
			diverManager.diver_manager.update();
		}
	}
	
	// 結んだ個数、エレメント数を算出する
	private void calcBlockComboCheck( BlockObject selLatest )
	{
		for( int ix = 0; ix < GemManager.FIELD_X; ++ix ){
			for( int iy = 0; iy < GemManager.FIELD_Y + GemManager.TOP_HIDDEN_Y; ++iy ){
				BlockObject bo = GemManager.fieldBlocks[ix,iy];
				if( bo.element == ELEMENT.MULTI ){
					// A MULTI block whose specialPow is above the default keeps its combo label
					// even when disconnected. Only MULTI blocks at or below the default lose it.
					if( bo.specialPow > ComboCtx.ComboDefaultPow ){ // マルチレベルが最小倍率以下は表示をOFF // インスペクターで入れて楽をしましょう 
					} else if( bo.Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT) == false && bo.combo_number != null ){
						Destroy( bo.combo_number );
						bo.combo_number = null;
					}
				} else {
					// 結んだ状態が解除されたら
					if( bo.Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT) == false && bo.combo_number != null ){
						Destroy( bo.combo_number );
						bo.combo_number = null;
					}
					// 結んでいる状態で最後に結んだ物以外のカウンターは切る
					if( selLatest != bo && bo.connect_number != null ){
						Destroy( bo.connect_number );
						bo.connect_number = null;
					}
				}
			}
		}
	}

	// 結んだ個数、エレメント数を算出する
	public void CalcBlockCombo()
	{
		// Rebuilds ComboCtx from selList on every call. An empty selection clears labels, the
		// charge estimate and the ComboRate check, then returns.
		ComboCtx.Reset();
		
		if( selList.Count <= 0 ){
			calcBlockComboCheck( null );
			diverManager.diver_manager.ClearChargePointEstimate( false );
			diverManager.leaderSkill.Invoke<ComboRate>( (s) => s.ResetComboCheck() );
			return;
		}
		
		// LifeAttack()で参照する可能性があるため
		bool is_multi = false;
		// マルチ倍率
		int multi_power = 0;
		
		// 繋いでる奴の個数を調べる、かたまり毎に算出、後で出来るだけ使いまわす
		ComboInfo ci = new ComboInfo();
		
		// スキルの時は特別
		if( b_used_skill )
		{
			// With a skill, the whole selection becomes one NONE group counting every block, void
			// or not. The method returns before the damage estimate, the UI update and
			// ComboRate.ComboCheck.
			ci.element = ELEMENT.NONE;
			ci.num = selList.Count;
			
			foreach( BlockObject bo in selList )
			{
				ci.blocks.Add( bo );
			}
			ComboCtx.ComboInfoList.Add( ci );
			return;
		}
		else
		{
			// Splitting example: R,R,M(pow 3),R,R with nothing covered gives group 1 {R, num 2}.
			// The second group starts with M in its blocks, has multi_level 3, and ends as element
			// R with num 2, because each later non-MULTI block overwrites elem. multi_power is 3.
			// A selection that starts with M first adds an empty group whose element is MULTI.
			ELEMENT elem = selList[0].element;

			foreach( BlockObject bo in selList )
			{
				if( bo.element == ELEMENT.MULTI ){
					is_multi = true;
					// シュービル泡の影響を受ける部分(消した時に影響を受けるもの)は被覆されていないか確認して処理
					if( enemy_atk_manager.IsVoidField(bo.GetX(),bo.GetY()) == false ){
						multi_power += bo.specialPow;
					}
					// マルチがあったら分ける(マルチもブロックの本数に含みます)
					ci.element = elem;
					ComboCtx.ComboInfoList.Add( ci );
					// 次のブロック用に作り直す
					ci = new ComboInfo();
					ci.blocks.Add( bo );
					// シュービル泡の影響を受ける部分(消した時に影響を受けるもの)は被覆されていないか確認して処理
					// 被覆中のものはマルチをセットしない(=マルチレベルはデフォルトになる)
					if( enemy_atk_manager.IsVoidField(bo.GetX(),bo.GetY()) == false ){
						ci.multi_level = bo.specialPow;
					}
					// ここでリセットしてるのは一個でもマルチを挟んだならELEMENT.NONEを渡さないといけないため
					elem = ELEMENT.NONE;
					// マルチ倍率表示　最小倍率は表示をOFF // インスペクターで入れて楽をしましょう (1以上)
					if( bo.combo_number == null && bo.specialPow - ComboCtx.ComboDefaultPow > 0 ){
						GameObject go = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, EffectManager.PfEffect[(int)GameFieldEffectManager.EFFECT_ID.COMBO] );
						MenuUtil.SetLayer( go, EffectManager.PfEffect[(int)GameFieldEffectManager.EFFECT_ID.COMBO].layer );
						MenuUtil.SetTrigger( go, null, "start" );
						MenuUtil.LabelText( go, "combo_num", string.Empty, false );
						go.transform.localPosition = (Vector3)gp.getLocalPosition( bo.GetX(), bo.GetY() );
						bo.combo_number = go;
					}
				}
				else{
					// シュービル泡の影響を受ける部分(消した時に影響を受けるもの)は被覆されていないか確認して処理
					if( enemy_atk_manager.IsVoidField(bo.GetX(),bo.GetY()) == false ){
						++ci.num;
					}
					ci.blocks.Add( bo );
					elem = bo.element;
				}
			}
			ci.element = elem;
			ComboCtx.ComboInfoList.Add( ci );
		}

		// Both values start at zero and are filled by reference. dam is the estimated damage and
		// cur becomes HealPointEstimate.
		CheckedLong dam = (CheckedLong)CheckedLong.Zero;
		CheckedLong cur = (CheckedLong)CheckedLong.Zero;
		damageManager.CalcEstimateComboDamage( ComboCtx, ref dam, ref cur );
		if( b_used_skill && ( diverManager.skillBlockDeleteDiver != null ) ){
			SetSkillFaceIcon( diverManager.diver_manager.DiverIndex(diverManager.skillBlockDeleteDiver) );
		}
		diverManager.diver_manager.HealPointEstimate = cur;
		
		// コンボ数表示
		float num = 1.0f + multi_power * SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo;
		if( count_connect != null && GameStatus == GAME_STATUS.INPUT )
		{
			if( is_multi )
			{
				// get_multi lights only when some uncovered MULTI block added power. Targeting all
				// enemies is shown only with a MULTI in the chain and a positive damage estimate.
				if( multi_power > 0 ){
					m_AnimatorCountConnect.SetBool( "get_multi", true );
				} else {
					m_AnimatorCountConnect.SetBool( "get_multi", false );
				}
				enemy_manager.SelectTargetAll( (dam > CheckedLong.Zero) ? true : false );
			}
			else
			{
				m_AnimatorCountConnect.SetBool( "get_multi", false );
				enemy_manager.SelectTargetAll( false );
			}

			int connectNum = selList.Count;
			// Labels and gauges are rebuilt only when the selection length differs from the cached
			// count_connect_num. Swapping blocks without changing the count keeps the old labels.
			bool is_connect_num_change = ( count_connect_num != connectNum ) ? true : false;
			count_connect_num = connectNum;
			if( is_connect_num_change )
			{
				BlockObject bo = selList[selList.Count-1];
				MenuUtil.LabelText( count_connect, "Label_count", connectNum.ToString(), false );
				
				// Both values zero leaves the total blank. Both non-zero shows heal in green if
				// the last block is LIFE, otherwise damage in white. With only one value non-zero,
				// that one is shown. "n0" adds digit grouping without decimals.
				if( dam == CheckedLong.Zero && cur == CheckedLong.Zero ){
					MenuUtil.LabelText( count_connect, "Label_total", string.Empty, false );
				}
				else if( dam != CheckedLong.Zero && cur != CheckedLong.Zero ){
					if( bo.element == ELEMENT.LIFE ){
						MenuUtil.LabelTextColor( count_connect, "Label_total", cur.ToString("n0"), new Color( 0.0f, 1.0f, 0.0f ) );
					} else {
						MenuUtil.LabelTextColor( count_connect, "Label_total", dam.ToString("n0"), new Color( 1.0f, 1.0f, 1.0f ) );
					}
				}
				else if( dam != CheckedLong.Zero ){
					MenuUtil.LabelTextColor( count_connect, "Label_total", dam.ToString("n0"), new Color( 1.0f, 1.0f, 1.0f ) );
				}
				else {
					MenuUtil.LabelTextColor( count_connect, "Label_total", cur.ToString("n0"), new Color( 0.0f, 1.0f, 0.0f ) );
				}
				
				if( ComboCtx.ComboInfoList.Count > 0 ){
					if( multi_power != 0 ){
						MenuUtil.LabelText( count_connect, "Combo/Label_Combo", "x"+num.ToString("f1"), false );
					} else {
						MenuUtil.LabelText( count_connect, "Combo/Label_Combo", string.Empty, false );
					}
				} else {
					MenuUtil.LabelText( count_connect, "Combo/Label_Combo", string.Empty, false );
				}
				
				m_AnimatorCountConnect.SetInteger( "get_gem", count_connect_num );
				m_AnimatorFrameGauge.SetInteger( "gem_count", count_connect_num );
				// Each selected block colours two gauge widgets, 2i and 2i+1 (3 blocks colour
				// 0–5). Above MAX_FRAME_GAUGE_CONNECT_NUM no widget is recoloured, so
				// frame_gauge_w needs twice that many entries.
				if( count_connect_num <= MAX_FRAME_GAUGE_CONNECT_NUM )
				{
					for(int i=0; i < count_connect_num; i++)
					{
						Color serColor = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementGaugeColors[(int)selList[i].element];
						
						frame_gauge_w[(i*2)+0].color = serColor;
						frame_gauge_w[(i*2)+1].color = serColor;
					}
				}
			}
		}
		
		diverManager.leaderSkill.Invoke<ComboRate>( (s) => s.ComboCheck() );
	}
	
	// お祈り、ターン非消費のスキルで使われるプロパティ
	private bool isNotCountTurn()
	{
		// True when a goddess skip-attack request is pending or a skill was used this turn.
		return goddessManager.skipEnemyAttackReq || b_used_skill;
	}
	
	// 次の敵の攻撃をスキップさせるプロパティ 現状ターン非消費スキルよりタイミング遅い
	private bool isSkipEnemyAttack()
	{
		return goddessManager.skipEnemyAttackReq;
	}
	
	//  判定をスキルで使うときのプロパティ
	public bool isSkillTurn(){
		return b_used_skill;
	}
	
	/// <summary>
	/// A gameTurn of 0 or less means no turn limit. RestTurn subtracts the turns enemies have taken
	/// and clamps at 0. Example: 20 turns with 23 taken gives 0.
	/// </summary>
	private bool TurnRule()
	{
		int turn = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info.gameTurn;
		return( turn > 0 ) ? true : false;
	}
	
	private int RestTurn()
	{
		int turn = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info.gameTurn;
		return Mathf.Max( turn - enemy_manager.EnemyTotalTurn, 0 );
	}


	/// <summary>
	/// Only shows the turn root; nothing here hides it on stages without a turn limit.
	/// </summary>
	private void SetTurn()
	{
		if( TurnRule() ){
			waveTurnRoot.SetActive( true );
			MenuUtil.LabelText( wave_turn_num, null, RestTurn().ToString(), false );
		}
	}
	
	/// <summary>
	/// Returns true only for an extra wave, which plays the treasure-chance animation and skips the
	/// next-wave sound. Boss and normal waves play their animation and the sound, then return
	/// false.
	/// </summary>
	private bool SetWave( int count, int countMax, bool isBoss, bool extra )
	{
		SetTurn();
		
		waveRoot.SetActive( true );
		MenuUtil.LabelText( battleNum, null, String.Format( "{0}/{1}", count, countMax ), false );
		battleTextManager.SetWaveCountLabel( count, countMax );
		if( extra )
		{
			battleTextManager.StartTeasureChanceAnimation();
			return true;
		} else if( isBoss ) {
			battleTextManager.StartBossAnimation();
		}
		else
		{
			battleTextManager.StartWaveAnimation();
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "InGame", (int)InGameSE.SE_NEXT );
		
		return false;
	}
	
	/// <summary>
	/// param 0 is checked for debug flags: GAME_CLEAR in INPUT jumps to WIN, and ENEMY_BREAK sets
	/// enemy life 1, charges diver 0 to 100 and marks ComboCtx.All before jumping to
	/// BLOCK_ATTACK_NOW. param 1 exits and param 2 goes to the result. The END_WAIT guards make
	/// repeated presses act once.
	/// </summary>
	private void ButtonCallback( int idx, int param )
	{
		if( param == 0 ){
			if( SaveData.TestDebugFlag(SaveData.DEBUG_FLAG.GAME_CLEAR) && GameStatus == GAME_STATUS.INPUT )
			{
				GameStatus = GAME_STATUS.WIN;
				return;
			}

			
			if( SaveData.TestDebugFlag(SaveData.DEBUG_FLAG.ENEMY_BREAK) )
			{
				enemy_manager.DebugEnemyLife(1);
				diverManager.diver_manager.Diver(0).ChargePoint = (CheckedLong)100L;
				ComboCtx.All = true;
				GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
				return;
			}
		}
		
		if( GameStatus == GAME_STATUS.END && param == 0 ){
			return;
		}
		// A stage number of 0 or less is forced to 1, with an unlock event, a menu target of 0 and
		// a tutorial update request, before any exit or result runs.
		if( SaveData.SelectStageNo <= 0 ){
			// タイトルからでは行けないようになってるが強制的にゲームに行った場合の救済
			SaveData.SelectStageNo = 1;
			SingletonMonoBehaviour<EventManager>.Instance.Request( "unlock_stg", 1, 0 );
			SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 0;
			SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.TUTORIAL_UPDATE );
		}
		if( param == 0 ){
		}
		else if( param == 1 )
		// 勝ち or 素材合成へ
		{
			if( GameStatus != GAME_STATUS.END_WAIT )
			{
				if( SCAPI_Analystycs.enable )
				{
					Tapjoy.TrackEvent( "Play", "Clear", SaveData.SelectStageNo );
				}
				SingletonMonoBehaviour<GameSystem>.Instance.Exit();
				GameStatus = GAME_STATUS.END_WAIT;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		}
		else if( param == 2 )
		// リザルトへ
		{
			if( GameStatus != GAME_STATUS.END_WAIT )
			{
				// canContinueRec is set only when scoring is on. The new score is the sum of all
				// puzzle score values plus all bonus values. When scoring is on without the new
				// score, the existing score is left as it is; when scoring is off it is set to 0.
				if( SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.IsScoreOn() ){
					canContinueRec = true;
					
					// スコア
					if( SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.UseNewScore() )
					{
						SingletonMonoBehaviour<GameSystem>.Instance.playScore.ScoreInfo.score = 
							(ObscuredLong)(
								SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.GetPuzzleScore.Select(d => d.Value)
								.Sum()+
								SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.GetPuzzleScoreBonus.Select(d => d.Value)
								.Sum()
							);
					}
				}
				else
				{
					SingletonMonoBehaviour<GameSystem>.Instance.playScore.ScoreInfo.score = 0;
				}
				if( SCAPI_Analystycs.enable )
				{
					Tapjoy.TrackEvent( "Play", "Clear", SaveData.SelectStageNo );
				}
				AdjustSDKManager.TrackEvent_ClearPuzzle( (StageType)SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType );
				// With log monitoring on, Result runs only in the callback after the ranking log
				// coroutine finishes, but END_WAIT is set right away so further presses are
				// ignored.
				if( SingletonMonoBehaviour<GameSystem>.Instance.playScore.IsLogMonitor() )
				{
					if( SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.UseNewScore() ){
						StartCoroutine( SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.RequestRankingScoreLog(()=>{
							SingletonMonoBehaviour<GameSystem>.Instance.Result();
						}));
					}else{
						StartCoroutine( SingletonMonoBehaviour<GameSystem>.Instance.playScore.RequestRankingScoreLog(()=>{
							SingletonMonoBehaviour<GameSystem>.Instance.Result();
						}));
					}
				}
				else
				{
					SingletonMonoBehaviour<GameSystem>.Instance.Result();
				}
				GameStatus = GAME_STATUS.END_WAIT;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		}
	}
	
	// ----------------------------------------
	public void SetEvent( callbackEvent cbe, int param, int delayCount, bool seqStop = true, GAME_STATUS state = GAME_STATUS.NONE )
	{
		// A positive delay queues a GameFieldEvent carrying the delay, callback, param, seqStop
		// and state. A delay of 0 or less calls the callback immediately and ignores seqStop and
		// state.
		if( delayCount > 0 ){
			GameFieldEvent gfe = new GameFieldEvent();
			gfe.delayCount = delayCount;
			gfe.callBack = cbe;
			gfe.param = param;
			gfe.seqStop = seqStop;
			gfe.eventEvaluateState = state;
			gameEvent.Add( gfe );
		}
		else{
			cbe( param );
		}
	}
	
	public int GetValidBottomIndex()
	{
		return valid_bottom_index;
	}
	
	public void SetValidBottomIndex( int index )
	{
		valid_bottom_index = index;
	}
	
	/// <summary>
	/// 0 is the default and SetGoddessValidBottomIndex uses 1. GoddessCountdown returns the index
	/// to 0 when the goddess disappears.
	/// </summary>
	public void SetDefailtValidBottomIndex()
	{
		valid_bottom_index = 0;
	}
	
	public void SetGoddessValidBottomIndex()
	{
		valid_bottom_index = 1;
	}
	
	public void NotifyDeadGoddess( int target_index )
	{
		// 女神スキルへ死んだことを通知
		if( goddessManager.goddessSkill != null ){
			goddessManager.goddessSkill.EnemyDead( target_index );
		}
	}
	
	public void UpdateDiagram()
	{
		// The ATB diagram shows unless HIDE_ATB is set. UpdateGemRate follows the same rule with
		// HIDE_GEM_RATE.
		bool flag = !SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB);
		diagram.SetActive( flag );
	}

	public void UpdateGemRate()
	{
		bool flag = !SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_GEM_RATE);
		gemRate.SetActive( flag );
	}
	
	public void SetSkillSETag( string tag )
	{
		diverManager.skillSETag = tag;
	}
	
	/// <summary>
	/// CalcBlockCombo passes the index of skillBlockDeleteDiver. The skill diver's element is set
	/// after one Begin/End pair and closed with a second End.
	/// </summary>
	public void SetSkillFaceIcon( int diverIndex )
	{
		diverManager.diver_manager.BeginDiversActiveElement();
		diverManager.diver_manager.EndDiversActiveElement();
		diverManager.diver_manager.SetDiverSkillActiveElement( diverIndex );
		diverManager.diver_manager.EndDiversActiveElement();
	}
	
	public void SetBlockStatusBottom( int x, BlockObject.BLOCK_STATUS status )
	{
		// fieldの一番下から3番目までのゲージ切りのブロックは管理しないように
		if( GemManager.bottomBlockStatus[x] != BlockObject.BLOCK_STATUS.SANDGLASS ){
			GemManager.bottomBlockStatus[x] = status;
		}
	}
	
	/// <summary>
	/// Works only in INPUT with no event running. The popup callbacks handle quit (reset events,
	/// LOSE), resume (INPUT) and over-dive. The over-dive callback sets INPUT first because
	/// OnClickOverDiveSkillButton returns in any other status. POPUP_UI keeps Update cancelling
	/// touches while the popup is open.
	/// </summary>
	private void PauseButtonCallback()
	{
		if( SingletonMonoBehaviour<GameSystem>.Instance.IsEvent() ||
			SingletonMonoBehaviour<EventManager>.Instance.IsGameEvent() ||
			GameStatus != GAME_STATUS.INPUT
		)
		{
			return;
		}
		selectBlockCancel();
		uiManager.OpenPopupPause( 
			new EventDelegate.Callback( ()=>{
				SingletonMonoBehaviour<EventManager>.Instance.Reset();
				GameStatus = GAME_STATUS.LOSE;
			} ), 
			new EventDelegate.Callback( ()=>{
				GameStatus = GAME_STATUS.INPUT;
			} ),
			new EventDelegate.Callback( ()=>{
				GameStatus = GAME_STATUS.INPUT;
				SingletonMonoBehaviour<GameSystem>.Instance.field.OnClickOverDiveSkillButton();
			} )
		);
		GameStatus = GAME_STATUS.POPUP_UI;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
	//オーバーダイブスキル画面ボタン（ポーズボタンの上にあるボタン）
	public void OnClickOverDiveSkillButton()
	{
		if( SingletonMonoBehaviour<GameSystem>.Instance.IsEvent() ||
			SingletonMonoBehaviour<EventManager>.Instance.IsGameEvent() ||
			GameStatus != GAME_STATUS.INPUT
		)
		{
			return;
		}
		selectBlockCancel();
		// The popup is cast to PopupInGameOverDiveSkill and filled with odSkillManager's skill
		// list. Closing it returns the status to INPUT.
		PopupInGameOverDiveSkill skillWindow = uiManager.OpenPopupOverDiveSkillList(
			new EventDelegate.Callback(()=>{
			GameStatus = GAME_STATUS.INPUT;
			}) ) as PopupInGameOverDiveSkill ;
		skillWindow.Setup( odSkillManager.overDiveSkillList );
		GameStatus = GAME_STATUS.POPUP_UI;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
	
	private void OnApplicationPause(bool pauseStatus) {
		// 操作中に中断した場合は強制終了
		if (pauseStatus && (GameStatus == GAME_STATUS.INPUT)) {
			InputSequenceCancel();
		}
	}
	
	// ソフトキー終了対応ｘ
	private void OnApplicationQuit() {
		// データ保存しないとき(ゲームオーバー時は繰り返しなので保存する)
		if( !savePlayData ){
			// クリア
			SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData(true);
		}
	}
	
	public void CalcDamageAnyElement( bool isOn )
	{
		b_calc_damage_any = isOn;
	}
	
	public bool IsCalcDamageAnyElement()
	{
		return b_calc_damage_any;
	}
	
	/// <summary>
	/// setGoddess 0 gives NONE. Otherwise attribution 1–5 maps to WHITE, RED, BLUE, GREEN and
	/// PURPLE, 99 maps to MULTI, and any other value falls back to RED.
	/// </summary>
	public static ELEMENT GetNowSetGoddessElement()
	{
		if (SaveData.Data.setGoddess == 0) {
			return ELEMENT.NONE;
		}
		switch (SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[SaveData.Data.setGoddess].attribution) {
		case 1: return ELEMENT.WHITE;
		case 2: return ELEMENT.RED;
		case 3: return ELEMENT.BLUE;
		case 4: return ELEMENT.GREEN;
		case 5: return ELEMENT.PURPLE;
		case 99: return ELEMENT.MULTI;
		default: return ELEMENT.RED;
		}
	}
	
	public void AddPlayerCondition( DiverManager.PlayerCondition condition )
	{
		diverManager.diver_manager.AddPlayerCondition(condition);
	}
	
	public void RemovePlayerCondition( DiverManager.PlayerCondition condition )
	{
		diverManager.diver_manager.RemovePlayerCondition(condition);
	}
	
	public float GetEighteenFlashTime()
	{
		// Starts at 1.0 and drops 0.02 for each continuity past the first. Example:
		// continuityCount 6 gives 0.9. There is no clamp, so counts above 51 give negative times.
		return 1.0f - (goddessManager.continuityCount - 1) * 0.02f;
	}
	
	public int GetGoddessTurnCount()
	{
		return goddessManager.lastTurn;
	}

	/// <summary>
	/// Ignored outside INPUT. It adds the trap panel under the centre anchor, keeps it in
	/// blockPanelObj for endBlockPanelObject to destroy, and holds the field in BLOCK_POPUP.
	/// </summary>
	public void OpenTrapPopup( TrapUtil.TRAP_TYPE type )
	{
		if( GameStatus != GAME_STATUS.INPUT ){
			return;
		}

		GameObject go = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Anchor_Center, blockPanel[(int)BLOCK_PANEL_TYPE.TRAP] );
		MenuUtil.SetLayer( go, blockPanel[(int)BLOCK_PANEL_TYPE.TRAP].layer );
		blockPanelObj = go.GetComponent<BlockPanelObject>();
		blockPanelObj.SetBlockInfo( type );
		GameStatus = GAME_STATUS.BLOCK_POPUP;
	}

	public int GetGoddessTurn()
	{
		// GODDESS_MAX_TURN plus num from every GoddessTurnPlus leader skill. Example: a base of 5
		// with two skills of 1 gives 7.
		int goddessTurn = GODDESS_MAX_TURN;
		List<GoddessTurnPlus> gtp = diverManager.leaderSkill.ToBehave<GoddessTurnPlus>();
		for(int i = 0; i < gtp.Count; ++i)
		{
			goddessTurn += gtp[i].num;
		}
		return goddessTurn;
	}

	private void SetNextState( GAME_STATUS nextState, int delayCount = -1, GAME_STATUS waitStatus = GAME_STATUS.WAIT )
	{
		// A delay of 0 or more switches to waitStatus now and queues nextState after the delay
		// scaled by getMulBaseTime and truncated. Example: 80 with 0.5 gives 40. Even a delay of 0
		// passes through the wait status. A negative delay (the default −1) switches immediately.
		if( 0 <= delayCount ){
			GameStatus = waitStatus;
			GameStatusNext = nextState;
			GameWaitCount = delayCount;
			GameWaitCount = (int)(delayCount * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulBaseTime());
		}else{
			GameStatus = nextState;
			GameWaitCount = 0;
		}
	}
	
	private void AttackEnemy( int diverIndex, ELEMENT diverElement, CheckedLong damage, bool isAttackAll, ATTACK_TYPE atttackType, bool isMainElement = true)
	{
		DiverObject diver = diverManager.diver_manager.Diver( diverIndex );
		
		// The maneuver gear effect plays once per diver, for NORMAL attacks by submarine-race
		// divers not listed under IgnoreManeuverGearEffect. The diver is recorded in
		// maneuverGearEffectUsedDiver, so later attacks skip it.
		if( atttackType == ATTACK_TYPE.NORMAL && maneuverGearEffectUsedDiver.Contains(diver) == false &&
		 	diver.raceType == (int)RACETYPE.SUBMARINE && SingletonMonoBehaviour<RootController>.Instance.gameSystemData.GetSpecificDivers("IgnoreManeuverGearEffect").Contains(diver.DiverID) == false )
		{
			maneuverGearEffectUsedDiver.Add( diver );
			NGUITools.AddChild( diver.GetFaceIconObject(), Resources.Load<GameObject>("INGame/ManeuverGear") );
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("injection",true);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("anchor",true);
		}
		
		// Single-target mode uses the enemy estimated for this element and damage. An attack-all
		// flag or an active attack-all buff hits every living enemy instead.
		if( isAttackAll == false && diver.buffAtkAllTurnLeft <= 0 )
		{
			int target = enemy_manager.GetTargetEnemyEstimate( diverElement, damage );
			enemy_manager.SetHitDamageStart( target, damage, EnemyManager.DamageInfo.EFFECT_KIND.NORMAL, diverElement, atttackType );
			CreateEffectToEnemy( diverIndex, target, damage, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, diverElement );
			
			SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.CalcOneTurnKillCountCount += 1;
		}
		else
		{
			List<int> list = enemy_manager.GetEnemyAliveList();
			EnemyManager.DamageInfo.EFFECT_KIND ef_kind = EnemyManager.DamageInfo.EFFECT_KIND.ALL;
			foreach( int target in list )
			{
					enemy_manager.SetHitDamageStart( target, damage, ef_kind, diverElement, atttackType );
					CreateEffectToEnemy( diverIndex, target, damage, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, diverElement );
					// Only the first enemy hit gets the ALL effect kind, so the all-hit effect
					// plays once. The turn counter rises once per enemy hit.
					ef_kind = EnemyManager.DamageInfo.EFFECT_KIND.NONE;
					
					SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.CalcOneTurnKillCountCount += 1;
			}
		}
	}
	
	private void AttackEnemyGoddess( ELEMENT goddessElement, int damage )
	{
		// With an AddAttack behaviour, every living enemy with Hitpoint above 0 is hit with the
		// fixed value −1L, while the effect shows the real damage. Without it, one estimated
		// target is hit with the damage, if still alive.
		AddAttack addAttack = goddessManager.goddessSkill.ToBehave<AddAttack>();
		if( addAttack != null )
		{
			List<int> list = enemy_manager.GetEnemyAliveList();
			EnemyManager.DamageInfo.EFFECT_KIND ef_kind = EnemyManager.DamageInfo.EFFECT_KIND.ALL;
			foreach( int target in list )
			{
				if( 0 < enemy_manager.enemy_list[target].Hitpoint ){
					enemy_manager.SetHitDamageStart( target, (CheckedLong)(-1L), ef_kind, goddessElement, ATTACK_TYPE.GODDESS );
					CreateEffectToEnemy( 3, 1, target, (CheckedLong)damage,  GameFieldEffectManager.EFFECT_ID.PTCL_A, ELEMENT.WHITE );
					ef_kind = EnemyManager.DamageInfo.EFFECT_KIND.NONE;
				}
			}
		}
		else
		{
			int target = enemy_manager.GetTargetEnemyEstimate( goddessElement, (CheckedLong)damage );
			if( 0 < enemy_manager.enemy_list[target].Hitpoint ){
				enemy_manager.SetHitDamageStart( target, (CheckedLong)damage, EnemyManager.DamageInfo.EFFECT_KIND.NORMAL, goddessElement, ATTACK_TYPE.GODDESS );
				// Elements that ElementUtil.IsNone reports are passed to the effect as
				// ELEMENT.NONE; other elements pass through unchanged.
				goddessElement = ElementUtil.IsNone(goddessElement) ? ELEMENT.NONE : goddessElement;
				CreateEffectToEnemy( 3, 1, target, (CheckedLong)damage,  GameFieldEffectManager.EFFECT_ID.BLOCK_TO_DIVER, goddessElement );
			}
		}
	}
}
