/*
 * Advances the puzzle battle by one step on each call, as a state machine keyed on GameStatus.
 * Each call first ticks the opening mask, runs queued events whose evaluate state matches, and
 * updates divers and score. It then stops at drawing while any sequence stop is active. Otherwise
 * one switch case handles the current state: field setup, wave intro with BGM changes, touch input
 * and chaining, combo deletion that charges divers, attacks, the enemy phase, turn bookkeeping,
 * goddess and diver skills, and the lose/continue popups. Most cases hand off through SetNextState
 * with a wait state, and popup cases park in POPUP_UI or a *_WAIT state until a callback assigns
 * GameStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public partial class GameFieldObject : SingletonMonoBehaviour<GameFieldObject> {
	/// <summary>
	/// Meant to be called repeatedly, since its countdowns (FirstDrawCount, each event's
	/// delayCount, GameWaitCount, waitBGM_Count) drop by one per call in the state that owns them,
	/// so every wait here is measured in calls of this method.
	/// </summary>
	private void UpdateGameField() {
		#region UpdateGameField
		// FirstDrawCount drops once per call and the "FirstMask" object is hidden when it reaches
		// zero or below: a start value of 3 keeps the mask for two calls and hides it on the
		// third, after which the counter stays at 0 and this block is skipped.
		if( FirstDrawCount > 0 ) {
			if( --FirstDrawCount <= 0 ) {
				var obj = GameObject.Find( "FirstMask" );
				if( obj != null ) {
					obj.SetActive( false );
				}
			}
		}

		{
			// Set when any due event asks for a sequence stop or the goddess manager reports one;
			// it blocks the whole state switch for this call.
			bool seq_stop = false;
			// Walks the list backwards so that removing the current entry cannot shift the indices
			// still to be visited.
			for( int i = gameEvent.Count - 1 ; i >= 0 ; i-- ) {

				// An event only ticks while GameStatus equals its eventEvaluateState, or on every
				// call when that field is NONE; events for other states stay queued without their
				// delay moving.
				if( gameEvent[i].eventEvaluateState == GameStatus || gameEvent[i].eventEvaluateState == GAME_STATUS.NONE ) {
					// The stop applies even on the call where the event fires and is removed, so a
					// stopping event freezes the machine for at least one call.
					if( gameEvent[i].seqStop ) {
						seq_stop = true;
					}
					// The delay is decremented before the test, so a delayCount of 1 or less fires
					// on the first matching call and a delayCount of 3 fires on the third.
					if( --gameEvent[i].delayCount <= 0 ) {
						if( gameEvent[i].callBack != null ) {
							gameEvent[i].callBack.Invoke( gameEvent[i].param );
						}
						gameEvent.Remove( gameEvent[i] );
					}
				}
			}
			// The goddess sequence stop is checked after the event loop, so due events still run
			// and are removed while it holds.
			if( goddessManager.isSequenceStop ) {
				seq_stop = true;
			}

			// The diver manager and score keep updating on every call, including calls frozen by a
			// sequence stop.
			diverManager.diver_manager.update();

			SingletonMonoBehaviour<GameSystem>.Instance.playScore.UpdateScore();

			// While stopped only drawing happens, and the return skips both the INPUT checks below
			// and the switch.
			if( seq_stop ) {
				DrawUpdate();
				return;
			}

			// These INPUT checks run before the switch on every call, so a death or a started
			// skill overrides whatever the INPUT case would do this call.
			if( GameStatus == GAME_STATUS.INPUT ) {
				// With every diver down, a pending diver skill counter only locks the divers;
				// without it the continue flow starts.
				if( diverManager.diver_manager.CheckDiversAlive() == false ) {
					if (isDiverSkillCounter) diverManager.diver_manager.SetDiversLockAll(true);
					else nextStatusContinue();
				}
				else {
					DiverObject diver;
					diver = diverManager.diver_manager.CheckDiversSkillStarted();
					// A started skill is taken only when no skill attack diver is set yet, so a
					// second diver starting a skill during an attack does not replace the first.
					if( diver != null && diverManager.skillAttackDiver == null ) {
						diverManager.diver_manager.SetSkillAtk( true );
						diverManager.skillAttackDiver = diver;
						SetSkillFaceIcon( diverManager.diver_manager.DiverIndex( diverManager.skillAttackDiver ) );
						GameStatus = GAME_STATUS.SKILL_ATK;
					}
				}
			}
		}

		switch( GameStatus ) {
		// RESUME waits one call before the rebuild in RESUME_UPDATE.
		case GAME_STATUS.RESUME:
			GameStatus = GAME_STATUS.RESUME_UPDATE;
			break;

		case GAME_STATUS.RESUME_UPDATE:
			// The field is rebuilt before saved play data is restored, and the restored data then
			// decides the goddess-related score flag.
			CreateField();
			SingletonMonoBehaviour<GameSystem>.Instance.playData.RestoreData();
			SingletonMonoBehaviour<GameSystem>.Instance.playScore.Enable18( goddessManager.goddessExist );

			// ゲーム復元後に能動スキル即発動できるように...
			odSkillManager.Invoke<GemProbabilityUp_WaveType_Base>( 0 );
			// After resume the turn begins at INPUT_PRE, skipping wave intro and field fill.
			ResumeInitialize();
			GameStatus = GAME_STATUS.INPUT_PRE;
			break;


		// Same countdown as WAIT, used where a popup (the drop shop) must be removed when the wait
		// ends; unlike WAIT it does not clamp GameWaitCount back to 0.
		case GAME_STATUS.WAIT_POPUP:
			if( --GameWaitCount <= 0 ) {
				GameStatus = GameStatusNext;

				// popup_dcshop is created in CONTINUE_DCSHOP_ST and destroyed only here, after its
				// close wait runs out.
				if( popup_dcshop != null ) {
					Destroy(popup_dcshop);
					popup_dcshop = null;
				}
			}
			break;

		// Entered when a wave BGM change was accepted; counts down from waitBGM_CountMax and then
		// moves on to WaitBGM_NextGameStatus and cancels the pending BGM callback.
		case GAME_STATUS.WAIT_BGM_CHANGE:
			if( --waitBGM_Count <= 0 ) {
				GameStatus = WaitBGM_NextGameStatus;
				SingletonMonoBehaviour<SoundManager>.Instance.CancelBGM_Callback();
			}
			break;

		case GAME_STATUS.WAIT:
			if( --GameWaitCount <= 0 ) {
				// Clamps the counter to 0 so a negative value does not carry into the next wait.
				GameWaitCount = 0;
				GameStatus = GameStatusNext;
			}
			break;

		// WAIT2 changes nothing here, so the machine stays in it until GameStatus is assigned
		// outside this switch.
		case GAME_STATUS.WAIT2:
			break;

		// The two shuffle states share ShuffleSeq and differ only in the flag passed to it.
		case GAME_STATUS.SHUFFLE:
			ShuffleSeq( false );
			break;
		case GAME_STATUS.SHUFFLE_DEFAULT_RATE:
			ShuffleSeq( true );
			break;

		// NONE is the entry state: it moves to FIELD_MAKE and, when wave events are on, starts the
		// "stage_start" event with wave_event_id.
		case GAME_STATUS.NONE:
			GameStatus = GAME_STATUS.FIELD_MAKE;
			if( b_wave_event ) {
				SingletonMonoBehaviour<EventManager>.Instance.Start( "stage_start" , wave_event_id );
			}
			break;

		case GAME_STATUS.FIELD_MAKE:
			// The next state is chosen before CreateField, so the first setup goes through
			// BLOCK_START_FIRST and later resets through plain BLOCK_START.
			GameStatus = isFirstSetup ? GAME_STATUS.BLOCK_START_FIRST : GAME_STATUS.BLOCK_START;
			CreateField();

			// Both the previous and the current BGM id are set to the map's track so later wave
			// changes have a track to return to.
			playBgmID_Prev = playBgmID_Now = SingletonMonoBehaviour<RootController>.Instance.mapData.Info.bgmNo;
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( SingletonMonoBehaviour<RootController>.Instance.mapData.Info.bgmNo , SoundManager.BGM_CONNECT.IMMIDIATE );
			break;
		case GAME_STATUS.BLOCK_START:
		case GAME_STATUS.BLOCK_START_FIRST:
			// This four-step sequence repeats every call; UpdateMovingBlock returning false means
			// every block has settled and the field is ready.
			GemManager.CheckItemBlock();
			GemManager.CheckMoveBlock();
			GemManager.StartMoveBlock();
			GemManager.OrderNewBlock();

			if( GemManager.UpdateMovingBlock() == false ) {
				// The first-setup extras (turn counter, GameStart over-dive effects, pause button,
				// moving field) run once, when the first fill settles.
				if( GameStatus == GAME_STATUS.BLOCK_START_FIRST ) {
					// With a turn limit, the remaining turn count is shown as a popup parented to
					// the center panel.
					if( TurnRule() ) {
						int rest_turn = RestTurn();
						GameObject turn_eff = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center , wave_turn_count );
						MenuUtil.SetLayer( turn_eff , wave_turn_count.layer );
						MenuUtil.LabelText( turn_eff , "count_scale/count_value" , rest_turn.ToString() );
					}
					#region DO_NOT_USE_MULTITURN_SKILL
					SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.InvokeEffect(OverDiveSkillTiming.GameStart);
					#endregion

					uiManager.ResetPauseButton( PauseButtonCallback );
					stageGimmickManager.VisibleMoveField();
				}
				// Both setup variants end at the wave intro.
				GameStatus = GAME_STATUS.ENEMY_WAVE_DISP;
			}
			break;
		case GAME_STATUS.ENEMY_WAVE_END:
			// Ends event 0 on every call, including calls spent waiting on drop boxes below.
			SingletonMonoBehaviour<EventManager>.Instance.End( 0 );
			// Stays in this state while CheckDropBox returns true.
			if (SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.CheckDropBox()) break;

			// Without a pending wave change the turn continues to TURN_ADD with divers locked;
			// isWaveUpdate is set in TURN_ADD when all enemies are dead.
			if (!isWaveUpdate) {
				GameStatus = GAME_STATUS.TURN_ADD;
				diverManager.diver_manager.SetDiversLockAll(true);
				break;
			}
			// The flag is consumed here so the release and wave walk happen once per cleared wave.
			isWaveUpdate = false;
			enemy_manager.ReleaseEnemy( );
			GameStatus = GAME_STATUS.ENEMY_WAVE_WALK_START;
			// wave_event_end records the last displayed wave that fired "wave_end", so each
			// displayed wave number fires it at most once, here or in WIN_WAIT.
			if( b_wave_event ) {
				if( wave_event_end != enemy_manager.EnemyWaveCountDisp ) {
					bool add = true;
					// isTutorialSkip.Value is only read once the tutorial is known to be
					// unfinished, and then tutorial stage ids lose their "wave_end" event.
					if( !SaveData.Data.bTutorialEnd && SingletonMonoBehaviour<GlobalParamObject>.Instance.isTutorialSkip.Value) {
						if( Constant.Common.TutorialStageIdList.Any( x => x == SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.stageId ) ) {
							add = false;
						}
					}
					if( add ) {
						SingletonMonoBehaviour<EventManager>.Instance.Start( "wave_end" , wave_event_id , enemy_manager.EnemyWaveCountDisp );
						wave_event_end = enemy_manager.EnemyWaveCountDisp;
					}
				}
			}
			// The local counter restarts for the next wave; it counts enemy turns within a wave
			// and feeds the "wave_start" event key in INPUT_PRE.
			enemy_manager.EnemyWaveCountLocal = 0;
			break;

		case GAME_STATUS.ENEMY_WAVE_WALK_START:
			// Sets the background for the upcoming wave index, then shows the wave after a wait of
			// 10.
			backgroundManager.SetWaveBg( enemy_manager.EnemyWaveCount , false );
			SetNextState( GAME_STATUS.ENEMY_WAVE_DISP , 10 , GAME_STATUS.WAIT );
			break;
		case GAME_STATUS.ENEMY_WAVE_DISP:
			// WaveSets is indexed by EnemyWaveCount directly; an extra wave only stores its bgmID
			// as a request, which ENEMY_WAVE_FREEZE plays.
			MapData.WaveSet waveset_disp = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[enemy_manager.EnemyWaveCount];
			if( waveset_disp.extra ) {
				playBgmID_Req = waveset_disp.bgmID;
				GameStatus = GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE;
			}
			else {
				// A non-negative bgmID means the wave has its own track; it becomes both previous
				// and current and starts on a measure boundary with ChangeBGMCallback.
				if( waveset_disp.bgmID >= 0 ) {
					playBgmID_Prev = waveset_disp.bgmID;
					playBgmID_Now = playBgmID_Prev;
					// A true return means the change was accepted, so the wave waits in
					// WAIT_BGM_CHANGE instead of the fixed 40-call wait.
					if( SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( waveset_disp.bgmID , SoundManager.BGM_CONNECT.MEASURE , ChangeBGMCallback , 56 ) ) {
						GameStatus = GAME_STATUS.WAIT_BGM_CHANGE;
						WaitBGM_NextGameStatus = GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE;
						waitBGM_Count = waitBGM_CountMax;
					}
				}
				else if( playBgmID_Req > 0 ) {
					// Without its own track, a pending request above 0 is played;
					// ENEMY_WAVE_FREEZE leaves playBgmID_Prev here, so a normal wave after an
					// extra one returns to the earlier track.
					playBgmID_Now = playBgmID_Req;
					if( SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( playBgmID_Req , SoundManager.BGM_CONNECT.MEASURE , ChangeBGMCallback , 56 ) ) {
						GameStatus = GAME_STATUS.WAIT_BGM_CHANGE;
						WaitBGM_NextGameStatus = GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE;
						waitBGM_Count = waitBGM_CountMax;
					}
					// The request is consumed whether or not PlayBGM accepted it.
					playBgmID_Req = 0;
				}
				// Only when no BGM wait started does the intro fall back to a fixed wait of 40
				// before the measure step.
				if( GameStatus != GAME_STATUS.WAIT_BGM_CHANGE ) {
					SetNextState( GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE , 40 , GAME_STATUS.WAIT );
				}
			}
			break;
		case GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE:
			// Continues when the tutorial is finished or isTutorialSkip has a value; otherwise the
			// return skips DrawUpdate and the state retries next call.
			if( SaveData.Data.bTutorialEnd || SingletonMonoBehaviour<GlobalParamObject>.Instance.isTutorialSkip != null ) {
				var ws = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[enemy_manager.EnemyWaveCount];
				// SetWave gets the next displayed wave number, the displayed maximum, a boss flag
				// from the "boss" type and the extra flag; a true result starts the freeze.
				if( SetWave( enemy_manager.EnemyWaveCountDisp + 1 , enemy_manager.EnemyWaveCountMaxDisp , ws.type == "boss" , ws.extra ) ) {
					SingletonMonoBehaviour<SoundManager>.Instance.ResetBGM();
					GameStatus = GAME_STATUS.ENEMY_WAVE_FREEZE;
					// The freeze length scales with getMulBaseTime and is truncated to int: a
					// multiplier of 0.5 gives 135 calls.
					GameWaitCount = (int)( 270.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulBaseTime() );	//フリーズさせる時間 なが...
				}
				else {
					GameStatus = GAME_STATUS.ENEMY_WAVE_START;
				}
			}
			else {
				return; // return でいい。
			}
			break;
		case GAME_STATUS.ENEMY_WAVE_FREEZE:
			if( --GameWaitCount <= 0 ) {
				// After the freeze the requested track plays at once.
				playBgmID_Now = playBgmID_Req;
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( playBgmID_Req , SoundManager.BGM_CONNECT.IMMIDIATE );
				// The request is reset to the previous track so the next ordinary wave without its
				// own bgmID plays that track again through ENEMY_WAVE_DISP.
				playBgmID_Req = playBgmID_Prev;
				GameStatus = GAME_STATUS.ENEMY_WAVE_START;
			}
			break;
		case GAME_STATUS.ENEMY_WAVE_START:
			// Enemies are placed and stage gimmicks told the wave started before the player-skill
			// phase.
			enemy_manager.SetEnemy( );

			stageGimmickManager.WaveStart();
			
			SetNextState( GAME_STATUS.ENEMY_WAVE_START_PLAYER_SKILL_ACTION_SEPARATE , 20 , GAME_STATUS.WAIT );
			break;

		case GAME_STATUS.ENEMY_WAVE_START_PLAYER_SKILL_ACTION_SEPARATE:
			#region PlayerSkillActionのため
			// Gathers every diver index so each diver's wave-move attack skills can be run in
			// turn.
			var divers = new List<int>();
			diverManager.diver_manager.GetDiversIndexAll(ref divers);

			// Update(GAME_STATUS)を割るため.
			int wait_time = 0;
			foreach( var did in divers ) {
				// These attack skills run only from the second wave on.
				if( enemy_manager.EnemyWaveCount > 0 ) {
					// Each Invoke gets the wait accumulated so far and its return adds to it, so
					// later skills are offset behind earlier ones.
					wait_time += odSkillManager.Invoke<Attack_FixedValue>( s => s.targetDiverIndex == did && s.skill_action == OverDiveSkillTiming.WaveMoved, wait_time );
					wait_time += odSkillManager.Invoke<Attack_FixedValueAll>( s => s.targetDiverIndex == did && s.skill_action == OverDiveSkillTiming.WaveMoved, wait_time );
				}
			}

			SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.InvokeEffect( OverDiveSkillTiming.WaveMoved );
			// The wait grows by 30 calls per accumulated unit: a total of 2 gives 20 + 60 = 80.
			SetNextState( GAME_STATUS.ENEMY_WAVE_START_PLAYER_SKILL_ACTION_ALL , 20 + wait_time * 30 , GAME_STATUS.WAIT );
			#endregion
				break;
		case GAME_STATUS.ENEMY_WAVE_START_PLAYER_SKILL_ACTION_ALL:
			// Turn-start heals, gem rate and skill charge from over-dive and leader skills also
			// apply only after the first wave.
			if( enemy_manager.EnemyWaveCount > 0 ) {
				#region リーダースキルの範疇としたい
				diverManager.leaderSkill.Invoke<HealTurn>( skill => {
					skill.Heal( this );
				} );
				#endregion
				#region OverDive
				odSkillManager.Invoke<GemProbabilityUp_WaveType_Base>( 0 );
				odSkillManager.Invoke<Heal_PercentageValue>( OverDiveSkillTiming.WaveMoved , 0 );
				odSkillManager.Invoke<Heal_FixedValue>( OverDiveSkillTiming.WaveMoved , 0 );
				odSkillManager.Invoke<DiverSkillCharge_Single>( 0 );
				#endregion
			}

			#region DO_NOT_USE_MULTITURN_SKILL
			SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.InvokeEffect(OverDiveSkillTiming.WaveMoved);
			#endregion







			// A goddess with an enemy-after skill not yet fired this turn acts before the wave
			// starts, provided no skill was used and a diver is alive; otherwise the enemy first
			// attack follows after 20.
			if( goddessManager.InGameGoddess() && !b_used_skill && diverManager.diver_manager.CheckDiversAlive() && goddessManager.goddessSkill.IsSkillEnemyAfter() && !goddessManager.goddessSkill.skillActivateOneTurn ) {
				GameStatus = GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_START_TURN_START;
			}
			else {
				SetNextState( GAME_STATUS.ENEMY_WAVE_START_WAIT , 20 , GAME_STATUS.WAIT );
				break;
			}
			break;
		case GAME_STATUS.ENEMY_WAVE_START_WAIT:
			// Enemies get their opening attack, then the field is checked before input.
			enemy_manager.FirstAttack( );
			GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
			// Lifts the black field mask set in TURN_ADD when a wave was cleared.
			GemManager.fieldBlackMask = false;
			break;

			#region OergInitStageGimmick
		case GAME_STATUS.MOVE_FLOOR:
			// Each stage gimmick runs through its own manager, and its completion callback returns
			// to the field check and releases objects bound for enemy attacks.
			stageGimmickManager.RunMoveField(() => {
				GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
				enemy_atk_manager.UnbindObject();	//メンドイので適当なタイミングで怪物を呼び戻す
				});
			break;
		case GAME_STATUS.CANNON:
			stageGimmickManager.RunCannon(() => {
				GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
				enemy_atk_manager.UnbindObject();
			});
			break;
		case GAME_STATUS.BLACK_HOLE:
			stageGimmickManager.RunBlackHole(() => {
				GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
				enemy_atk_manager.UnbindObject();
			});
			break;
			#endregion


		case GAME_STATUS.INPUT_PRE:
			// Gem drop rates are refreshed at the start of each input preparation.
			GemManager.gemRate.SetGemRate( GemManager.GetGemRateList() );

			// A running multi-skill goes straight back to SKILL_ATK, and the return skips
			// DrawUpdate for this call.
			if( diverManager.isMultiSkill() ) {
				GameStatus = GAME_STATUS.SKILL_ATK;
				return;
			}
			else {
				// The per-turn gimmicks are tried in a fixed order (moving floor, cannon, black
				// hole) and only on non-skill turns; the moving floor also needs a non-empty floor
				// list.
				SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.CalcScoreBonus();
				if( stageGimmickManager.isTurnOnceMoveField
					&& !isSkillTurn()
					&& 0 < SingletonMonoBehaviour<RootController>.Instance.mapData.MoveFloorList.Count)
					GameStatus = GAME_STATUS.MOVE_FLOOR;
				else if( stageGimmickManager.isTurnOnceCannon
					&& !isSkillTurn())
					GameStatus = GAME_STATUS.CANNON;
				else if( stageGimmickManager.isTurnOnceBlackHole
					&& !isSkillTurn() ) {
					// Objects are bound before the black hole runs and released in its completion
					// callback.
					enemy_atk_manager.BindObject();	//追加枠（強引っぽい、隕石を流し込んだあとの地形に追加したため）
					GameStatus = GAME_STATUS.BLACK_HOLE;
				}
				else
					#region CheckExtraTurn
				  if ( enemy_atk_manager.ExtraTurn > 0 ) {
					// An enemy extra turn sends play back to the enemy phase instead of input and
					// counts one more local turn.
					enemy_manager.EnemyWaveCountLocal ++;					
					GameStatus = GAME_STATUS.ENEMY_ATK_CHECK_PRE;
					GameWaitCount = GameWait_EneAtkEndToEneAtkPre;
				}
				#endregion
				else {
					#region CheckShuffle
					// When no group on the board can be deleted the board is shuffled before
					// INPUT.
					if( !GemManager.CheckDeleteBlock() ) {
						nextStatusShuffle(GAME_STATUS.INPUT, false, false);
					}
					else {
						GameStatus = GAME_STATUS.INPUT;
						SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.CalcOneTurnKillCountCount = 0;
					}
					#endregion
					// Clears per-turn enemy attack, zoom, diver lock, estimates and active
					// elements before the player can touch.
					enemy_atk_manager.EndField( );
					enemy_manager.SetPrevAttackZoom( false );
					diverManager.diver_manager.SetDiversLockAll( false );
					diverManager.diver_manager.ClearChargePointEstimate( false );
					diverManager.diver_manager.ClearDiversActiveElement();
					// A goddess skill that is not one-shot is marked as not started for the new
					// turn.
					if( !goddessManager.goddessSkill.IsSkillOneShot() ) {
						goddessManager.goddessSkill.SetSkillStart( false );
					}
					// Lets the goddess after-skills fire again this turn; each START state sets it
					// back to true.
					goddessManager.goddessSkill.skillActivateOneTurn = false;

					if( b_wave_event ) {
						// "wave_start" fires once per pair of displayed wave and local turn, both
						// one-based, tracked by wave_event_start and wave_event_start_l.
						if( ( wave_event_start != enemy_manager.EnemyWaveCountDisp + 1 || wave_event_start_l != enemy_manager.EnemyWaveCountLocal + 1)  ) {
							bool add = true;
							// The bounds check guards WaveSets before indexing; an extra wave
							// suppresses the event.
							if (SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets.Count > enemy_manager.EnemyWaveCount) {
								var ws = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[enemy_manager.EnemyWaveCount];
								if( ws.extra ) {
									add = false;
								}
							}
							// On tutorial stages with the tutorial unfinished and skipping on, the
							// event is suppressed except for three listed pairs: event id 0 at
							// wave 4 turn 1 or 4, and event id 3 at wave 3 turn 6.
							if( !SaveData.Data.bTutorialEnd && SingletonMonoBehaviour<GlobalParamObject>.Instance.isTutorialSkip.Value ) {
								if( Constant.Common.TutorialStageIdList.Any( x => x == SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.stageId ) ) {
									add = false;
									if( wave_event_id == 0 && enemy_manager.EnemyWaveCountDisp + 1 == 4 && enemy_manager.EnemyWaveCountLocal + 1 == 1 ) {
										add = true;
									}
									if( wave_event_id == 0 && enemy_manager.EnemyWaveCountDisp + 1 == 4 && enemy_manager.EnemyWaveCountLocal + 1 == 4 ) {
										add = true;
									}
									if( wave_event_id == 3 && enemy_manager.EnemyWaveCountDisp + 1 == 3 && enemy_manager.EnemyWaveCountLocal + 1 == 6 ) {
										add = true;
									}
								}
							}
							// The pair is recorded only when the event is started, so a suppressed
							// pair is checked again on the next INPUT_PRE.
							if( add ) {
								SingletonMonoBehaviour<EventManager>.Instance.Start( "wave_start" , wave_event_id , enemy_manager.EnemyWaveCountDisp + 1 , enemy_manager.EnemyWaveCountLocal + 1 );
								wave_event_start = enemy_manager.EnemyWaveCountDisp + 1;
								wave_event_start_l = enemy_manager.EnemyWaveCountLocal + 1;
							}
						}
					}
				}
				// These resets run for every INPUT_PRE branch except the multi-skill return,
				// including the gimmick and extra-turn branches.
				if( b_used_skill ) {
					b_used_skill = false;
				}
				b_skill_shuffle = false;
				SetSkillSETag( string.Empty );
				blockPanelCounter = 0;
				blockPanelEnable = false;

				// Cleared so INPUT writes the suspend data once in the coming turn.
				savedInCurrentTurn = false;
			}
			break;

		case GAME_STATUS.INPUT:
			// Life gem count restarts each input call; it is rebuilt during combo deletion.
			lifeGemCount = 0;
			// Input直前に使用回数チェックをきっちりと
			diverManager.leaderSkill.Invoke<AtkUpCanUseSkill>( skill => {
				skill.UpdateSkillIcon();
			} );
			// The queue is rebuilt each call and only its first diver runs, so several auto-exec
			// skills are handled one per INPUT visit.
			var q = new Queue<DiverObject>( diverManager.diver_manager.GetDiverObjectListHasAutoExecSkill() );
			if(q.Count>0) {
				diverManager.diver_manager.SetSkillAtk( true );
				diverManager.skillAttackDiver = q.Dequeue();
				diverManager.skillAttackDiver.SkillForceStart();
				SetSkillFaceIcon( diverManager.diver_manager.DiverIndex( diverManager.skillAttackDiver ) );
				// The auto skill gets GameWait_AutoExecSkill calls of delay before SKILL_ATK takes
				// over.
				GameWaitCount = GameWait_AutoExecSkill;
				GameStatus = GAME_STATUS.WAIT;
				GameStatusNext = GAME_STATUS.SKILL_ATK;
			}
			else {
				#region ブロック盤面のアップデート
				// An active BreakAround buff refreshes its effect while the player is at input.
				BreakAround bobj = FieldBuff.GetInstance<BreakAround>();
				if( bobj.IsBuffActivate ) {
					bobj.UpdateEffect();
				}
				#endregion
				// Enemies already dead at input (for example from a skill) skip straight to
				// TURN_ADD.
				if ( enemy_manager.CheckEnemyAlive() == false ) {
					GameStatus = GAME_STATUS.TURN_ADD;
					diverManager.diver_manager.SetDiversLockAll( true );
				}
				else {

					// Writes and suspends play data once per turn, and only when no life charge is
					// pending.
					if( !savedInCurrentTurn && lifeChargeDelegateCount <= 0) {
						// セーブデータ作成
						SingletonMonoBehaviour<GameSystem>.Instance.playData.WriteData();
						SingletonMonoBehaviour<GameSystem>.Instance.playData.Suspend();
						savedInCurrentTurn = true;
					}
					
					// Reaching player input ends the enemy extra-turn flag, which INPUT_PRE_WAIT
					// reads to skip turn-start heals.
					enemy_atk_manager.ExtraTurnActive = false;

					// While touching, blocks under the finger are added to the chain every call.
					if( InputManager.Touch ) {
						SetLineLowFrame();
						TouchRegisterBlock( InputManager.TouchPosition.x , InputManager.TouchPosition.y );
						bgRange.gameObject.SetActive( false );
						if( count_connect != null ) {
							// Converts the touch to block units, centred by the 0.5 shift: with
							// offset_x 0 and bwidth 100 a touch at x 350 gives 3.0, and x is
							// clamped to 0..6.
							float bx = ( InputManager.TouchPosition.x - gp.offset_x ) / gp.bwidth - 0.5f;
							bx = Mathf.Clamp( bx , 0.0f , 6.0f );
							float by = ( InputManager.TouchPosition.y - gp.offset_y ) / gp.bheight - 0.5f;
							count_connect.transform.localPosition = gp.getLocalPosition( bx , by );
							// by is not clamped; a finger beyond 8.5 rows up or 1.5 rows below the
							// field cancels the input sequence.
							if( by >= 8.5f || by <= -1.5f ) {
								InputSequenceCancel();
							}
						}
						// The spawn_multi animation flag follows whether the current chain would
						// create a multi gem.
						bool spawn_multi = MultiTest() > 0;
						m_AnimatorCountConnect.SetBool( "spawn_multi" , spawn_multi );
						// With nothing selected the charge estimate and element highlights are
						// cleared; otherwise the active elements follow the chain.
						if( selList.Count <= 0 ) {
							diverManager.diver_manager.ClearChargePointEstimate( true );

							diverManager.diver_manager.ClearDiversActiveElement();
						}
						else {
							diverManager.diver_manager.UpdateDiversActiveElement();
						}

						// Counts touching calls up to c_blockPanelCount, so a release before that
						// count reads as a short tap for the trap panel below.
						if( blockPanelCounter < c_blockPanelCount ) {
							blockPanelCounter++;
							blockPanelEnable = true;
						}

					}
					else {
						// Release: the connection counter and gauge labels are reset before the
						// chain is judged.
						bgRange.gameObject.SetActive( true );
						m_AnimatorCountConnect.SetBool( "get_multi" , false );
						m_AnimatorCountConnect.SetInteger( "get_gem" , 0 );
						m_AnimatorFrameGauge.SetInteger( "gem_count" , 0 );
						MenuUtil.LabelText( count_connect , "Label_count" , "" );
						MenuUtil.LabelText( count_connect , "Label_total" , "" );
						count_connect_num = 0;

						// マルチ探知
						if( selList.Count >= 2 && MultiTestOnly() ) {
							// Two or more selected blocks forming a multi merge are fused into one
							// new block at the last selected position; bx and by keep the last
							// loop values.
							int bx = 0, by = 0;
							int brate = 0;
							bool brate_active = false;

							// マルチの強化比率を得る
							for( int i = 0 ; i < selList.Count ; i++ ) {
								// Blocks already above the default power add their full power to
								// the merged power.
								if( selList[i].specialPow > ComboCtx.ComboDefaultPow ) {
									brate += selList[i].specialPow;
									brate_active = true;
								}
							}

							for( int i = 0 ; i < selList.Count ; i++ ) {
								bx = selList[i].GetX();
								by = selList[i].GetY();
								// Default-power blocks add ComboAddPow each, except that the first
								// one only marks the rate active when no strong block did: three
								// default blocks give 2 x ComboAddPow, and one strong block of
								// power P plus one default block gives P + ComboAddPow.
								if( selList[i].specialPow <= ComboCtx.ComboDefaultPow ) {
									if( brate_active ) brate += ComboCtx.ComboAddPow;
									else brate_active = true;
								}
								GemManager.BreakGem( bx , by );
								GemManager.ReleaseBlockObject( bx , by );
							}
							bool check_multi = true;
							// The merged block is created at the last selected cell, initialised,
							// and given the summed power.
							BlockObject block = GemManager.CreateBlockObject( bx , by , 6 , Vector2.zero , check_multi );
							block.InitStat();
							block.specialPow = brate;

							// A merge does not end the turn; the field is refilled and input
							// resumes through BLOCK_CHECK_TO_INPUT.
							GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;

							dataAggregationManager.UpdateMaxChangemRate( block.specialPow );
								
							// Highlight blocks are cleared only when the selection matched them in
							// count.
							if( HilightBlocks.Count > 0 && selList.Count == HilightBlocks.Count ) {
								SingletonMonoBehaviour<EventManager>.Instance.End( 0 );
								ClearHilightBlock();
							}
							selList.Clear();

							// The break leaves the switch right after the merge sound, so
							// DrawUpdate still runs.
							CalcBlockCombo();
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "CreateCombo" , 0 );
							break;
						}
						bool check_match_hilight = true;
						// With highlight blocks on the field, the selection must have exactly
						// their count to be accepted.
						if( HilightBlocks.Count > 0 && selList.Count != HilightBlocks.Count ) {
							check_match_hilight = false;
						}
						// A chain of at least GemDeleteNum blocks is committed: its size is
						// logged, event 1 ends, divers lock and deletion starts.
						if( selList.Count >= SingletonMonoBehaviour<GameSystem>.Instance.GemDeleteNum && check_match_hilight ) {
							GemManager.deleteGemCount.Add(selList.Count);
							SingletonMonoBehaviour<EventManager>.Instance.End( 1 );
							ClearHilightBlock();
							GameStatus = GAME_STATUS.BLOCK_DELETE_DIVER;
							diverManager.diver_manager.SetDiversLockAll( true );

							if( CurrentTurnLog != null )
							{
								CurrentTurnLog.SetDiverSkillUsed();
							}
							// Once-per-turn gimmick flags are reset only when a real chain is
							// committed.
							stageGimmickManager.TurnOnceReset();
						}
						else {
							// A rejected chain clears the selection and every estimate shown while
							// dragging.
							ResetBlockList();
							diverManager.diver_manager.ClearChargePointEstimate( false );
							diverManager.diver_manager.ClearDiversActiveElement();
							diverManager.diver_manager.HealPointEstimate = 0;

							// A short tap with no valid chain opens an info panel for the trap
							// under the finger.
							if( blockPanelEnable && blockPanelCounter < c_blockPanelCount ) {
								Vector2 pos = new Vector2( InputManager.TouchPosition.x , InputManager.TouchPosition.y );

								// Unlike the drag position, the cell here uses plain truncation
								// without the 0.5 shift.
								int px = (int)( ( pos.x - gp.offset_x ) / gp.bwidth );
								int py = (int)( ( pos.y - gp.offset_y ) / gp.bheight );
								int bottom_index = GetValidBottomIndex();

								// The row must lie between GetValidBottomIndex and FIELD_H1 and
								// the column within FIELD_W before the field array is read.
								if( px >= 0 && px < global.FIELD_W && py >= bottom_index && py < global.FIELD_H1 ) {
									BlockObject block = GemManager.fieldBlocks[px , py];
									// A panel opens only for cells whose trap type is not NONE,
									// and BLOCK_POPUP then waits for it.
									TrapUtil.TRAP_TYPE tp = TrapUtil.GetTrapType( px , py , block );
									if( tp != TrapUtil.TRAP_TYPE.NONE ) {
										GameObject panel = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Anchor_Center , blockPanel[0] );
										MenuUtil.SetLayer( panel , blockPanel[0].layer );

										blockPanelObj = panel.GetComponent<BlockPanelObject>();
										blockPanelObj.SetBlockInfo( tp );
										GameStatus = GAME_STATUS.BLOCK_POPUP;
									}
								}
							}
						}
						// Tap tracking resets on every release, whatever the outcome.
						blockPanelCounter = 0;
						blockPanelEnable = false;
						touchObjectOld = null;
					}
				}
			}
			break;
		case GAME_STATUS.BLOCK_POPUP:
			// Returns to INPUT once the trap panel reports it has ended and has been closed.
			if( blockPanelObj != null && blockPanelObj.IsEnd() ) {
				endBlockPanelObject();
				GameStatus = GAME_STATUS.INPUT;
			}
			break;

		case GAME_STATUS.BLOCK_DELETE_DIVER:
			// Combos are calculated from the committed chain before anything is removed.
			CalcBlockCombo();
			diverManager.diver_manager.ClearChargePointEstimate( false );
			ComboCtx.All = false;
			bool isPlayerSealGoddess = diverManager.diver_manager.IsCondition( DiverManager.PlayerCondition.SealGoddess );
			// The goddess appears when the 18 rule is reached, her skill is active, the save flag
			// allows it, no skill was used and the player is not sealed.
			if( ReachesGoddess18Rule() && goddessManager.goddessSkill.SkillActive && SaveData.Data.bEnable18 && !b_used_skill && !isPlayerSealGoddess) {
				goddessManager.Appear( () => { } );
			}
			diverManager.diver_manager.ClearChargePoint();
			selectedBlocks.Clear();

			// コンボブロックをコピーして元配列とは関係なくす
			foreach( var combo in ComboCtx.ComboInfoList ) {
				foreach( var org in combo.blocks ) {
					var block = new BlockObject();
					block.Init( org.position );
					block.ShallowCopy( org );
					selectedBlocks.Add( block );
				}
			}
			dataAggregationManager.AddDeleteGemCount( selectedBlocks );

			// The permission flag is raised immediately before AddTurn records the turn.
			PlayLog.TurnAddPermission = true;
			PlayLog.AddTurn(); //消えたブロック数を記録

			if( CurrentTurnLog != null)
			{
				CurrentTurnLog.SetEnemyInfo(enemy_manager.enemy_list);
			}

			#region ブロック盤面のオブジェクト起動
			BreakAround break_around = FieldBuff.GetInstance<BreakAround>();
			if( break_around.IsBuffActivate ) {
				break_around.Invoke();
			}
			#endregion
			// When the chain reaches comboBlockNum and its last block is not an enemy heal or
			// attack block, a possible multi turns that last block into a multi gem that stays on
			// the field.
			if( selList.Count >= comboBlockNum ) {
				var org_lastblock = selList[selList.Count - 1];
				if( !org_lastblock.Test( BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL | BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK ) ) {
					int multi_num = MultiTest();
					if( multi_num > 0 ) {
						#region ようはマルチ詰め。
						enemy_atk_manager.CheckBlockDelete( org_lastblock.GetX() , org_lastblock.GetY() );
						LookBlock( org_lastblock.GetX() , org_lastblock.GetY() );
						GemManager.ChangeBlockMulti( org_lastblock.GetX() , org_lastblock.GetY() , ELEMENT.MULTI );

						#region オーバーダイブスキル用
						odSkillManager.Invoke<GenerateGem_LeaderElement_Base>( org_lastblock.uid );
						// Chain power starts at the default, a positive fixed-value skill result
						// replaces it, and the percentage skill then works from that value: if the
						// fixed skill returns 0 and the percentage skill returns 150, the gem gets
						// 150.
						int combo_pow = ComboCtx.ComboDefaultPow;
						int fixedChainPow = odSkillManager.Invoke<GenerateChainGem_FixedValue>( combo_pow );
						if( fixedChainPow > 0 ) {
							combo_pow = fixedChainPow;
						}
						int percentChainPow = odSkillManager.Invoke<GenerateChainGem_PercentageValue>( combo_pow );
						if( percentChainPow > 0 ) {
							combo_pow = percentChainPow;
						}
						org_lastblock.specialPow = combo_pow;
						#endregion
						// The converted block loses its connect flag so it is not deleted with the
						// chain.
						org_lastblock.Clear( BlockObject.BLOCK_STATUS.BLOCK_CONNECT );

						// マルチからは除外する
						selList.RemoveAt( selList.Count - 1 );
						// The block is also removed from the first combo's block list, which is
						// the combo expected to hold the last selected block.
						var combo_info = ComboCtx.ComboInfoList[0];
						combo_info.blocks.Remove( org_lastblock );
						#region DO_NOT_USE_MULTITURN_SKILL
						dataAggregationManager.AddCreateChainGemCount();
						#endregion
						#endregion
					}
				}
			}
			// Counts multi gems left in the chain and checks whether any chain element belongs to
			// a diver, which picks the sound the score update plays.
			int multi_cnt = 0;
			bool isPlayDirectSE = false;
			var divers_main = new List<int>();
			var divers_sub = new List<int>();
			foreach( var block in selList ) {
				if( block.getElement() == ELEMENT.MULTI ) {
					multi_cnt++;
				}
				// The diver lookup stops after the first element that finds a main or sub diver.
				if( !isPlayDirectSE ) {
					diverManager.diver_manager.GetDiversIndex( block.getElement() , ref divers_main , ref divers_sub );
					if( divers_main.Count > 0 || divers_sub.Count > 0 ) isPlayDirectSE = true;
				}
			}
			// The score is told the chain size and multi count after the converted block was
			// removed.
			SingletonMonoBehaviour<GameSystem>.Instance.playScore.DeleteGem( selList.Count , multi_cnt , isPlayDirectSE );

			selList.Clear();

			// The leader skill step follows through SetNextState with -1 as the wait.
			SetNextState( GAME_STATUS.BLOCK_DELETE_LEADERSKILL , -1 , GAME_STATUS.WAIT );
			break;

		case GAME_STATUS.BLOCK_DELETE_LEADERSKILL:
			// Field-change leader skills run between chain commit and deletion.
			diverManager.leaderSkill.Invoke<FieldChange>( s => {
				s.FieldChangeSkill();
			} );

			GameStatus = GAME_STATUS.BLOCK_DELETING_DIVER;
			break;

		case GAME_STATUS.BLOCK_DELETING_DIVER:
			lifeGemCount = 0;
			// Two phases: while combos still hold charge, each visit deletes blocks and charges
			// divers; once empty, the leftover default combos are broken and the wait before
			// BLOCK_COMBO is chosen.
			if( ComboCtx.ChargeEmpty() ) {
				// combo処理終了
				ComboCtx.ResetEvent();
				// Sequence後、次の状態をセット
				GameStatus = GAME_STATUS.WAIT;
				// After the wait, BLOCK_COMBO handles skill combos one at a time.
				GameStatusNext = GAME_STATUS.BLOCK_COMBO;

				// visibleの操作はリーダースキル以外ですので...
				if( !isSkillTurn() ) {
					// The combo-rate leader skill applies only on non-skill turns.
					diverManager.leaderSkill.Invoke<ComboRate>( s => {
						s.Combo();
					} );
				}
				//エフェクト消し、エフェクト未使用のコンボ反映
				ComboCtx.ClearNone();

				ComboInfo rtn;
				int echain = 0;
				// Each popped default combo releases its number label and breaks its first block,
				// and counts one chain step for the score.
				while( ( rtn = ComboCtx.PopDefault() ) != null ) {
					if( rtn.blocks.Count > 0 ) {
						BlockObject block = rtn.blocks[0];
						if( block.combo_number != null ) {
							MenuUtil.SetTrigger( block.combo_number , null , "end" );
							numberList.Add( block.combo_number );
							block.combo_number = null;
						}
						GemManager.BreakGem( block.GetX() , block.GetY() );
						GemManager.ReleaseBlockObject( block.GetX() , block.GetY() );
					}
					echain++;
				}
				SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddChain( echain );
				// The effect wait is used only when combos remain with a combo count or skill
				// rate; otherwise the shorter no-charge wait.
				if( ComboCtx.Empty() ) {
					GameWaitCount = GameWait_PlayerChargeNon;
				}
				else if( ComboCtx.TotalComboCount() > 0 || ComboCtx.TotalComboSkillRate() > 0 ) {
					GameWaitCount = GameWait_PlayerChargeEff;
				}
				else {
					GameWaitCount = GameWait_PlayerChargeNon;
				}
				// Skill-driven deletion ends here, so later normal deletions use the diver-element
				// branch.
				diverManager.skillBlockDeleteDiver = null;

			}
			else {

				// Total combo count, used as the damage divisor when any-element damage applies.
				int ccnt = damageManager.CalcComboCountAll( ComboCtx );
				Vector2 pos;
				pos = new Vector2();
				int TotalNum = 0;
				// Combos are walked from Get() onward, each next one found by Get with the current
				// element, until null.
				ComboInfo combo_info = ComboCtx.Get();
				while( combo_info != null ) {
					TotalNum += combo_info.num;
					List<BlockObject> comboblocks = combo_info.blocks.OrderBy( x=> x.element ).ToList();
					// Walks indices from the end so removing the handled block from
					// combo_info.blocks cannot skip an entry.
					for( int i = comboblocks.Count - 1 ; i >= 0 ; i-- ) {
						BlockObject block = combo_info.blocks[i];
						// Without a skill deleting blocks, a multi gem is left in place and
						// switches the attack to all enemies.
						if( block.Equal( ELEMENT.MULTI ) && diverManager.skillBlockDeleteDiver == null ) {
							ComboCtx.All = true;
						}
						else {
							block.Clear( BlockObject.BLOCK_STATUS.BLOCK_CONNECT | BlockObject.BLOCK_STATUS.BLOCK_SELECTED );
							int bx = block.GetX();
							int by = block.GetY();

							pos = block.position;
							GemManager.BreakGem( bx , by );

							// When a skill is deleting blocks, the skill diver alone is charged;
							// trgNum leaves out blocks in void field, so a combo of 5 with 2 void
							// blocks counts 3.
							if( diverManager.skillBlockDeleteDiver != null ) {
								if( diverManager.skillBlockDeleteDiver.skill != null ) {
									diverManager.skillBlockDeleteDiver.skill.BlockDeleting();
								}

								int trgNum = combo_info.num - combo_info.blocks.Count( b => enemy_atk_manager.IsVoidField( b.GetX() , b.GetY() ) );	// y上限範囲外ブロック数
								if( trgNum > 0 ) {
									// A life-element skill turns the count into healing from the
									// diver's heal point times the skill element power; other
									// skills charge damage scaled by AttackPowerSkillRate.
									if( diverManager.skillBlockDeleteDiver.skill.SkillElement() == ELEMENT.LIFE ) {
										CheckedLong comboHeal;
										comboHeal = damageManager.CalcGemComboHeal( trgNum , (long)( diverManager.skillBlockDeleteDiver.Healpoint * diverManager.skillBlockDeleteDiver.skill.SkillElementPower() ) );
										diverManager.diver_manager.ChargePoint += comboHeal;
										CreateEffectToLife( bx , by , comboHeal , ELEMENT.LIFE , GameFieldEffectManager.EFFECT_ID.PTCL_A );
									}
									else {
										CheckedLong comboDamage;
										comboDamage = damageManager.CalcGemComboDamage( trgNum , damageManager.CalcAttackPower( diverManager.skillBlockDeleteDiver.Index ) );
										if( diverManager.skillBlockDeleteDiver.AttackPowerSkillRate > 0 ) {
											CreateEffectToDiver( bx , by , diverManager.diver_manager.DiverIndex( diverManager.skillBlockDeleteDiver ) , comboDamage , DiverObject.ELEMENT_TYPE.MAIN );
										}
										CheckedLong charge;
										charge = comboDamage * diverManager.skillBlockDeleteDiver.AttackPowerSkillRate;
										diverManager.skillBlockDeleteDiver.ChargePoint += charge;
									}
								}
								else if( diverManager.skillBlockDeleteDiver.AttackPowerSkillRate > 1.0f ) {
									// With no counted blocks but a skill rate above 1, a
									// zero-value effect is still shown toward the diver.
									CreateEffectToDiver( bx , by , diverManager.diver_manager.DiverIndex( diverManager.skillBlockDeleteDiver ) , 0 , DiverObject.ELEMENT_TYPE.MAIN );
								}
							}
							else {
								List<int> diver_index_main = new List<int>();
								List<int> diver_index_sub = new List<int>();
								List<int> diverIndexes;

								// Any-element damage puts every diver in the main list and leaves
								// the sub list empty; otherwise divers are matched to the block's
								// element.
								bool anyEle = IsCalcDamageAnyElement() && block.element.IsLessThanPurpleSub();
								if( anyEle ) {
									// 別属性による攻撃計算
									diverManager.diver_manager.GetDiversIndexAll( ref diver_index_main );
								}
								else {
									// solo.multiに関係なく属性を当てはめている
									diverManager.diver_manager.GetDiversIndex( block.element , ref diver_index_main , ref diver_index_sub );
								}
								ELEMENT goddessEle = goddessManager.IsGoddessExist() ? GetNowSetGoddessElement() : ELEMENT.NONE;

								// The loop runs over the element types from MAIN up to MAX, using
								// the main list for MAIN and the sub list for the rest.
								for( var tp = DiverObject.ELEMENT_TYPE.MAIN ; tp < DiverObject.ELEMENT_TYPE.MAX ; tp++ ) {
									if( tp == DiverObject.ELEMENT_TYPE.MAIN ) {
										diverIndexes = diver_index_main;
									}
									else {
										diverIndexes = diver_index_sub;
									}

									foreach( int diverIndex in diverIndexes ) {
										CheckedLong damage = 0;
										// combo_info.num is zeroed after the combo's first block,
										// so damage is charged once per combo and later blocks
										// only show a zero effect.
										if( combo_info.num > 0 ) {
											DiverObject dvobj = diverManager.diver_manager.Diver( diverIndex );
											ELEMENT tmpEle = dvobj.GetElement( tp );

											// 格納されたダメージ量を取得する
											CheckedLong rtn_dmg = dvobj.GetChargePointTotalElement( tp );
											// 一度のみダメージ情報を格納、後続はそれを利用
											if( rtn_dmg <= CheckedLong.Zero ) {
												// The divisor is the total combo count for
												// any-element damage, else the combo count of the
												// diver's element in this slot.
												int divisor = anyEle ? ccnt : ComboCtx.ElementCount[ (int)tmpEle ];
												bool main = tp == 0 ? true : false;
												damage = damageManager.CalcDamagePerDiver( divisor , diverIndex , false , main);
												// 炎属性特殊攻撃
												damage = damageManager.CalcExplosivePowerDamage( dvobj , damage );
												// The first charge for a diver and element stores
												// its total; once a total is stored later combos add
												// nothing more.
												dvobj.SetChargePointTotalElement( tp , rtn_dmg + damage );
											}
											dvobj.SetChargePoint( tp , dvobj.GetChargePoint( tp ) + damage );
										}
										CreateEffectToDiver( bx , by , diverIndex , damage , tp );
									}
								}
							}

							// Life gems are counted once per combo, before num is zeroed.
							if( combo_info.element == ELEMENT.LIFE ) {
								lifeGemCount += combo_info.num;
							}

							combo_info.num = 0;
							combo_info.heal_num = 0;
							GemManager.ReleaseBlockObject( bx , by );
							// The handled block leaves the combo so the next pass does not repeat
							// it.
							combo_info.blocks.Remove( block );
						}
					}
                    combo_info = ComboCtx.Get( combo_info.element );
				}

				// Healing from life gems is added after the pass, with its effect drawn from the
				// last block position handled.
				CheckedLong combo_heal_point = damageManager.CalcHealPoint( lifeGemCount ,false );
				if( CheckedLong.Zero < combo_heal_point ) {
					diverManager.diver_manager.ChargePoint += combo_heal_point;
					CreateEffectToLife( (int)pos.x , (int)pos.y , combo_heal_point , ELEMENT.LIFE , GameFieldEffectManager.EFFECT_ID.PTCL_A );
				}
				// A skill-specific sound replaces the default disappear sound, whose variant steps
				// with ComboCtx.EventCount.
				if( diverManager.skillSETag != string.Empty ) {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( diverManager.skillSETag , true );
				}
				else {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Disappear" , ComboCtx.EventCount++ );
				}

				// When blocks were handled and charge remains, this state repeats after the combo
				// time from the time scale controller.
				if( TotalNum > 0 ) {
					if( !ComboCtx.ChargeEmpty() ) {
						SetNextState( GAME_STATUS.BLOCK_DELETING_DIVER , GameWait_BlockToPlayer , GAME_STATUS.WAIT );
						GameWaitCount = SingletonMonoBehaviour<TimeScaleController>.Instance.getComboTime();
					}
				}
			}
			break;

		case GAME_STATUS.BLOCK_COMBO:
			// With no combos left the charge numbers are removed and the attack follows after
			// GameWait_PlayerToEnemyPre.
			if( ComboCtx.Empty() ) {
				// combo情報を変動している参照があるかもしれないので、インスタンス削除は実行しない
				diverManager.DeleteChargeNumber();
				SetNextState( GAME_STATUS.BLOCK_ATTACK , GameWait_PlayerToEnemyPre , GAME_STATUS.WAIT );
			}
			else {
				bool se_active = true;
				// One combo per visit: skill power is applied, its block is broken, and the state
				// loops with GameWait_ComboCharge between combos.
				ComboInfo combo_info = ComboCtx.Pop();
				// A skill combo counts toward the score; its sound is muted while the leader is
				// inactive unless the combo still had a block.
				if( combo_info.skillPow > 0 ) {
					diverManager.CalcSkillPow( combo_info );
					SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddCombo();
					if( diverManager.diver_manager.Diver( (int)DiverManager.eDiverPosition.LEADER ).IsStatusActive() == false ) {
						se_active = false;
					}
				}
				if( combo_info.blocks.Count > 0 ) {
					BlockObject block = combo_info.blocks[0];
					if( block.combo_number != null ) {
						block.combo_number.GetComponent<Animator>().SetBool( "active" , false );
						numberList.Add( block.combo_number );
						block.combo_number = null;
					}
					GemManager.BreakGem( block.GetX() , block.GetY() );
					GemManager.ReleaseBlockObject( block.GetX() , block.GetY() );

					diverManager.CalcBreakMultiGem( combo_info );

					se_active = true;
				}
				if( se_active ) {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "CmbSkillChain" , ComboCtx.EventCount );
				}
				// EventCount advances even when the sound is muted, so the next sound variant
				// keeps stepping.
				ComboCtx.EventCount++;
				SetNextState( GAME_STATUS.BLOCK_COMBO , GameWait_ComboCharge , GAME_STATUS.WAIT );
			}
			break;

		case GAME_STATUS.BLOCK_ATTACK_POISON:
			// Combo number labels collected during deletion are destroyed before the attack.
			foreach( GameObject num in numberList ) {
				Destroy( num );
			}
			numberList.Clear();


			// Target estimation restarts before any diver attacks.
			enemy_manager.GetTargetEnemyEstimateBegin( );
			for(int i=0;i< diverManager.diver_manager.GetDiverNum();i++) {
				DiverObject d = diverManager.diver_manager.Diver(i);
				if(0<d.poisonTurnLeft ) {

					// Poison hits every enemy when poisonTarget contains "all".
					bool targeting= d.poisonTarget.Contains( "all" );

					#region ダメージ処理
					AttackEnemyPoison( d , targeting );
					#endregion
				}
			}
			diverManager.diver_manager.ClearPoison( );

			diverManager.diver_manager.ClearChargePoint( );
			diverManager.diver_manager.ClearDiversActiveElement();
			// The poison attack returns through the skill attack check with 90 calls added to the
			// direct attack wait.
			SetNextState(GAME_STATUS.BLOCK_ATTACK_NOW_CHECK, GameWait_PlayerToEnemyDirect + 90, GAME_STATUS.WAIT);
			break;

		case GAME_STATUS.BLOCK_ATTACK:
		case GAME_STATUS.BLOCK_ATTACK_NOW:

			// Both attack states clear the combo number labels first.
			foreach( GameObject num in numberList ) {
				Destroy( num );
			}
			numberList.Clear();

			// Heal charge and combo heal charge heal the team unless the stage disables healing.
			if(!SingletonMonoBehaviour<GameSystem>.Instance.NoHeal) {
				CheckedLong point = diverManager.diver_manager.ChargePoint + diverManager.diver_manager.ChargePointCombo;
				if( 0L < point ) {
					diverManager.diver_manager.SetHealPoint( point );
				}
			}

			ATTACK_TYPE t;
			// Damage counts as a skill attack whenever a skill was used this turn.
			t = b_used_skill == false ? ATTACK_TYPE.NORMAL : ATTACK_TYPE.SKILL;

			enemy_manager.GetTargetEnemyEstimateBegin( );
			bool damageActive = false;
			for( int i = 0 ; i < diverManager.diver_manager.GetDiverNum() ; i++ ) {
				DiverObject d = diverManager.diver_manager.Diver( i );
				// An attack needs a positive base charge; its combo charge is then added,
				// separately for main and sub elements.
				if( CheckedLong.Zero < d.ChargePoint ) {
					damageActive = true;
					CheckedLong attackPoint = d.ChargePoint + d.ChargePointCombo;
					AttackEnemy( d.Index , d.Element , attackPoint , ComboCtx.All , t );
				}
				if( CheckedLong.Zero < d.ChargePointSub ) {
					damageActive = true;
					CheckedLong attackPoint = d.ChargePointSub + d.ChargePointComboSub;
					AttackEnemy( d.Index , d.ElementSub , attackPoint , ComboCtx.All , t, false );
				}
			}

			// Charges are cleared right after the attacks so a repeat visit deals no further
			// damage.
			diverManager.diver_manager.ClearChargePoint( );
			diverManager.diver_manager.ClearDiversActiveElement();

			// With the goddess started and the DAMAGE_CUT skill, a normal attack plays the barrier
			// effect in this branch.
			if( GameStatus == GAME_STATUS.BLOCK_ATTACK && goddessManager.goddessStart ) {
				if( goddessManager.goddessSkill.Skill == GoddessSkill.SKILL.DAMAGE_CUT ) {
					goddessManager.goddessSkill.ToBehave<DamageCut>().BarrierEffect();
				}
			}
			else if( GameStatus == GAME_STATUS.BLOCK_ATTACK_NOW ) {
				// A skill attack with repeats left uses the combo wait; the count is checked in
				// BLOCK_ATTACK_NOW_CHECK.
				if( CheckedLong.Zero < diverManager.skillAttackDiverAttackCount && diverManager.skillAttackDiver != null ) {
					GameWaitCount = GameWait_PlayerToEnemyDirectCombo;
				}
				else {
					GameWaitCount = GameWait_PlayerToEnemyDirect;
				}
				GameStatus = GAME_STATUS.WAIT;
				GameStatusNext = GAME_STATUS.BLOCK_ATTACK_NOW_CHECK;
			}
			else {
				#region 条件不足
				// A normal attack waits longer when counter attacks are queued (80 calls) and uses
				// -1 when no diver dealt damage.
				if( damageActive ) {
					int bufWait = 0;
					EnemyAttackCounterAttack c = enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.COUNTER_ATTACK] as EnemyAttackCounterAttack;
					if( c.counterList.Count > 0 ) {
						bufWait += 80;
					}
					SetNextState( GAME_STATUS.BLOCK_CHECK , GameWait_PlayerToEnemy + bufWait , GAME_STATUS.WAIT );
				}
				else {
					SetNextState( GAME_STATUS.BLOCK_CHECK , -1 , GAME_STATUS.WAIT );
				}
				#endregion
			}
			break;

		case GAME_STATUS.BLOCK_ATTACK_NOW_CHECK:
			// All enemies dead ends the skill attack and jumps to TURN_ADD.
			if( enemy_manager.CheckEnemyAlive() == false ) {
				GameStatus = GAME_STATUS.TURN_ADD;

				diverManager.skillAttackDiver = null;
				diverManager.skillAttackDiverAttackCount = 0;
			}
			else {
				// The repeat count is decremented before the test: an AttackCount of 3 recharges
				// and attacks again after the first and second hits, and ends after the third.
				if( --diverManager.skillAttackDiverAttackCount > CheckedLong.Zero && diverManager.skillAttackDiver != null ) {
					diverManager.skillAttackDiver.ChargePoint = diverManager.skillAttackDiverAttackPower;
					GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
				}
				else {
					// Outside a multi-skill the skill diver is released, and a skill turn counts
					// its turn here because it skips TURN_ADD.
					GameStatus = GAME_STATUS.INPUT_PRE;
					if( !diverManager.isMultiSkill() )
						diverManager.skillAttackDiver = null;
					diverManager.skillAttackDiverAttackCount = 0;
					if( isSkillTurn() ) {
						SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddTurn();
					}
				}
			}
			break;

		case GAME_STATUS.BLOCK_CHECK_TO_INPUT:
			// Refills the field each call until nothing moves, then returns to INPUT_PRE,
			// shuffling first when no group can be deleted.
			GemManager.CheckItemBlock();
			GemManager.CheckMoveBlock();
			GemManager.StartMoveBlock();
			GemManager.OrderNewBlock();

			if( GemManager.UpdateMovingBlock() == false ) {
				//Check Shuffle
				if( GemManager.CheckDeleteBlock() == false ) {
					nextStatusShuffle( GAME_STATUS.INPUT_PRE , false, false );
				}
				else {
					SetNextState( GAME_STATUS.INPUT_PRE , GameWait_BlkChkToInputPre , GAME_STATUS.WAIT );
				}
			}
			break;

		case GAME_STATUS.BLOCK_CHECK:
			// Same refill as BLOCK_CHECK_TO_INPUT but after an attack: targets are cleared first
			// and the turn continues to TURN_ADD.
			enemy_manager.SelectTargetAll( false );
			GemManager.CheckItemBlock();
			GemManager.CheckMoveBlock();
			GemManager.StartMoveBlock();
			GemManager.OrderNewBlock();

			if( GemManager.UpdateMovingBlock() == false ) {
				//Check Shuffle
				if( GemManager.CheckDeleteBlock() == false ) {
					nextStatusShuffle( GAME_STATUS.TURN_ADD, false, false );
				}
				else {
					SetNextState( GAME_STATUS.TURN_ADD , GameWait_BlkChkToTurnAdd , GAME_STATUS.WAIT );
				}
			}
			break;

		case GAME_STATUS.RESET_GAME:
			// Clears every block and rebuilds the field from FIELD_MAKE.
			GemManager.AllDeleteFieldBlock();
			GameStatus = GAME_STATUS.FIELD_MAKE;
			break;

		case GAME_STATUS.TURN_ADD:
			// Stays here until enemy damage counting has finished.
			if (!enemy_manager.IsDamageCountEnd()) break;

			SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.InvokeEffect(OverDiveSkillTiming.TurnAdd);
			// The per-turn record of divers that used the maneuver gear effect is cleared.
			maneuverGearEffectUsedDiver.Clear();

			#region ThirdSkill
			for( int d = 0 ; d < diverManager.diver_manager.GetDiverNum() ; d++ ) {
				// 開帳時の反応速度と現在の一致しなくなった
				GameObject num = diverManager.diver_manager.Diver( d ).ChargeNumber;
				Animator animator = num.GetComponent<Animator>();
				// Charge numbers not already in the charge_end animation state get the "end"
				// trigger.
				if( animator.GetCurrentAnimatorStateInfo( 0 ).nameHash != Animator.StringToHash( "Base Layer.charge_end" ) ) {
					MenuUtil.SetTrigger( diverManager.diver_manager.Diver( d ).ChargeNumber , null , "end" );
				}
				GameObject num_sub = diverManager.diver_manager.Diver( d ).ChargeNumberSub;
				Animator animator_sub = num_sub.GetComponent<Animator>();
				if( animator_sub.GetCurrentAnimatorStateInfo( 0 ).nameHash != Animator.StringToHash( "Base Layer.charge_end" ) ) {
					MenuUtil.SetTrigger( diverManager.diver_manager.Diver( d ).ChargeNumberSub , null , "end" );
				}
				// Buff turns count down only while the goddess skill has not started, and a field
				// skill turn keeps them unchanged.
				if( !goddessManager.goddessSkill.IsSkillStarted() ) {
					#region ThirdSkill
					DiverObject o = diverManager.diver_manager.Diver( d );
					
					//オブジェクト名は変えませんがエフェクト管理をしたかったので、
					//バッファー効果値のチェンジで管理します

					if( 0 < o.buffAtkTurnLeft && !skillFieldUpdate ) {
						// The effect is refreshed with the new count and removed at 0: a buff at 1
						// turn drops to 0 and loses its effect in the same call.
						o.buffAtkTurnLeft--;
						o.SetAtkBuffEffect(o.buffAtkTurnLeft);
					}
					if( o.buffAtkTurnLeft == 0 ) {
						o.DestroyAtkBuffEffect();
					}

					if(  0 < o.buffAtkAllTurnLeft && !skillFieldUpdate ) {
						o.buffAtkAllTurnLeft--;
						o.SetAtkAllBuffEffect( o.buffAtkAllTurnLeft );
					}
					if( o.buffAtkAllTurnLeft == 0 ) {
						o.DestroyAtkAllBuffEffect();
					}

					if(  0 < o.buffHealTurnLeft && !skillFieldUpdate ) {
						o.buffHealTurnLeft--;
						o.SetHealBuffEffect( o.buffHealTurnLeft );
					}
					if( o.buffHealTurnLeft == 0 ) {
						o.DestroyHealBuffEffect();
					}
					#endregion
				}
			}
			#endregion
			// Cleared after every diver is handled, so the field-skill exemption covers the whole
			// team for one turn.
			skillFieldUpdate = false;

			diverManager.diver_manager.ResetCurrentTurnInSkillUsed();
			SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddTurn();

			// A goddess diver-after skill not yet fired this turn takes over when no skill was
			// used.
			if( goddessManager.InGameGoddess() && !b_used_skill && goddessManager.goddessSkill.IsSkillDiverAfter() && !goddessManager.goddessSkill.skillActivateOneTurn) {
				GameStatus = GAME_STATUS.GODDESS_ATK_DIVER_AFTER_START;
			}
			else {
				// Skill gauges, enemy turns, turn count, buffs and the drop-rate display advance
				// only on non-skill turns.
				if(!isSkillTurn()) {
					diverManager.diver_manager.AddDiverSkillGauge( 1 );
                    enemy_manager.AddTurn();
                    SetTurn();
					BuffManager.TurnCount();
					SingletonMonoBehaviour<FieldBuffPane>.Instance.GetBuffPane<DropRatePane>().SetDropRateUI( GemManager.ColorDropRateIsUp , false );
				}
				diverManager.diver_manager.SetDiversActiveElement(ELEMENT.NONE);
				// No diver alive sends play to the continue flow.
				if( diverManager.diver_manager.CheckDiversAlive() == false ) {
					nextStatusContinue();
					break;
				}

				if( enemy_manager.CheckEnemyAlive() == false ) {

					isWaveUpdate = true;
					// A true result from UpdateWaveCount ends the stage: with treasure boxes
					// pending the win waits 90 calls for them, otherwise 30.
					if( enemy_manager.UpdateWaveCount() ) {
						if (SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxList.Count > 0) {
							SetNextState( GAME_STATUS.WIN_BOX_WAIT , 90 , GAME_STATUS.WAIT );
						}
						else {
							SetNextState( GAME_STATUS.WIN_WAIT , 30 , GAME_STATUS.WAIT );
						}
						break;
					}
					else {
						// Otherwise a plain timed event of GameWait_EnemyDead is queued with its
						// stop flag set, holding the machine while enemies leave.
						if( GameWait_EnemyDead > 0 ) {
							SetEvent( null , 0 , GameWait_EnemyDead , true );
						}
					}
					// Darkens the field between waves; ENEMY_WAVE_START_WAIT lifts it.
					GemManager.fieldBlackMask = true;
				}




				// A skill turn skips the enemy phase and goes to ENEMY_ATK_END.
				if( isSkillTurn() ) {
					GameStatus = GAME_STATUS.ENEMY_ATK_END;
				}
				else {

					if( TurnRule() ) {
						int rest_turn = RestTurn();
						// Running out of turns under a turn limit starts the continue flow.
						if( rest_turn <= 0 ) {
							nextStatusContinue();
							break;
						}
						else if( rest_turn <= 3 || ( rest_turn % 10 ) == 0 ) {
							// The remaining-turn popup shows at 3 or fewer turns and at multiples
							// of 10, for example 30, 20, 10, 3, 2 and 1.
							GameObject turn_eff = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center , wave_turn_count );
							MenuUtil.SetLayer( turn_eff , wave_turn_count.layer );
							MenuUtil.LabelText( turn_eff , "count_scale/count_value" , rest_turn.ToString() );
						}
					}

					// A wait of 0 makes ENEMY_ATK_CHECK_PRE continue on its next call.
					GameStatus = GAME_STATUS.ENEMY_ATK_CHECK_PRE;
					GameWaitCount = 0;
				}
			}
			break;
		case GAME_STATUS.ENEMY_ATK_CHECK_PRE:
			// After the wait the enemy update and field attacks begin.
			if( --GameWaitCount <= 0 ) {
				GameStatus = GAME_STATUS.ENEMY_ATK_CHECK;
				enemy_manager.BeginUpdate( );
				enemy_atk_manager.BeginField( );
				// enemyターン開始時に毒が残っている場合は1ターン解消する処理を入れる
				if( enemy_manager.CheckPoisoned() ) {
					// A poisoned enemy turns this enemy phase back into TURN_ADD.
					GameStatus = GAME_STATUS.TURN_ADD;
				}
			}
			break;
		case GAME_STATUS.ENEMY_ATK_CHECK:
			// If the enemy holding the extra turn has no HP left, the extra turn is cancelled and
			// input resumes.
			if( enemy_atk_manager.ExtraTurn > 0 ) {
				var targetEnemy = enemy_manager.GetEnemy( enemy_atk_manager.ExtraTurnEnemyGUID );
				if( targetEnemy.isNoHp() ) {
					enemy_atk_manager.ExtraTurn = 0;
					enemy_atk_manager.ExtraTurnEnemyGUID = 0;
					GameStatus = GAME_STATUS.INPUT;
					break;
				}
			}

			// Checked in priority order: blocks marked by enemy attacks, field attacks, a skip
			// request, each enemy's update, then after-field attacks; a true update keeps this
			// state for another call.
			if( enemyAttackBlockselList.Count > 0 ) {
				GameStatus = GAME_STATUS.BLOCK_DELETE_ENEMY;
			}
			else if( enemy_atk_manager.UpdateField() ) {
				GameStatus = GAME_STATUS.BLOCK_DELETE_ENEMY;
			}
			else if( isSkipEnemyAttack() ) {
				GameStatus = GAME_STATUS.ENEMY_ATK_END;
				goddessManager.skipEnemyAttackReq = false;
			}
			else if( (!isDiverSkillCounter) && enemy_manager.CheckEnemyAlive() && enemy_manager.UpdateEnemy() ) {
			}
			else if( enemy_atk_manager.UpdateFieldAfter() ) {
			}
			else {
				// Nothing left to do ends the enemy phase.
				GameStatus = GAME_STATUS.ENEMY_ATK_END;
			}
			break;

		case GAME_STATUS.BLOCK_DELETE_ENEMY:
			// A count of 0 lets the first marked block resolve on the next call.
			GameWaitCount = 0;
			GameStatus = GAME_STATUS.BLOCK_DELETING_ENEMY;
			break;

		case GAME_STATUS.BLOCK_DELETING_ENEMY:
			// One in-range block resolves per countdown of GameBlockFallWaitCount; out-of-range
			// entries are dropped in the same loop without a wait.
			if( enemyAttackBlockselList.Count > 0 ) {
				// 一フレンに削除する数を算出
				if( --GameWaitCount <= 0 ) {

					GameWaitCount = GameBlockFallWaitCount;
					// Each entry consumes one queued callback and parameter pair, whether or not
					// it was in range.
					while( enemyAttackBlockselList.Count > 0 ) {
						int x = enemyAttackBlockselList[0].GetX();
						int y = enemyAttackBlockselList[0].GetY();

						if( IsRange( x , y ) ) {
							int dmg = GemManager.fieldBlocks[x , y].enemy_power;
							ELEMENT ele = GemManager.fieldBlocks[x , y].enemy_element;

							// An enemy heal block heals its living owner by the block's power; any
							// other block damages the team with its element and effect.
							if( GemManager.fieldBlocks[x , y].Test( BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL ) ) {
								EnemyObject enemy_tmp = enemy_manager.GetEnemy( GemManager.fieldBlocks[x , y].enemy_guid );
								if( enemy_tmp != null && !enemy_tmp.isDeath() ) {
									enemy_manager.SetHitDamageStart( enemy_manager.GetEnemyIndex( GemManager.fieldBlocks[x , y].enemy_guid ) , -dmg , EnemyManager.DamageInfo.EFFECT_KIND.NONE , ELEMENT.NONE , ATTACK_TYPE.HEAL );
									CreateEffectToEnemy( x , y , enemy_manager.GetEnemyIndex( GemManager.fieldBlocks[x , y].enemy_guid ) , -dmg , GameFieldEffectManager.EFFECT_ID.PTCL_A , ELEMENT.WHITE );
								}
							}
							else {
								CreateEffectToLife( x , y , -dmg , ele , GemManager.fieldBlocks[x , y].attackEffect , GemManager.fieldBlocks[x , y].playDamageSE );
							}
							// Unbreakable blocks stay; others run their break callback and are
							// removed when marked to break after the attack.
							if( !GemManager.fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_CANT_BREAK) ) {
								if( GemManager.fieldBlocks[x , y].cbBreak != null )  GemManager.fieldBlocks[x , y].cbBreak( x , y );
								if( GemManager.fieldBlocks[x , y].IsBreakAttackAfterBlock() ) {
									GemManager.BreakGem( x , y );
									GemManager.ReleaseBlockObject( x , y );
								}
							}
							if( CWBCBList.Count > 0 && CWBPList.Count > 0 ) {
								CWBCBList[0]( CWBPList[0] );
								CWBCBList.RemoveAt( 0 );
								CWBPList.RemoveAt( 0 );
							}
							enemyAttackBlockselList.RemoveAt( 0 );
							break;
						}
						if( CWBCBList.Count > 0 && CWBPList.Count > 0 ) {
							CWBCBList[0]( CWBPList[0] );
							CWBCBList.RemoveAt( 0 );
							CWBPList.RemoveAt( 0 );
						}
						enemyAttackBlockselList.RemoveAt( 0 );
					}
				}
				// When every marked block is handled, the enemy check resumes and the callback
				// lists are emptied.
				if( enemyAttackBlockselList.Count <= 0 ) {
					GameStatus = GAME_STATUS.ENEMY_ATK_CHECK;
					CWBCBList.Clear();
					CWBPList.Clear();
				}
			}
			else {
				// With nothing marked the field is checked before the turn ends.
				GameStatus = GAME_STATUS.BLOCK_CHECK;
			}
			break;
		case GAME_STATUS.ENEMY_ATK_END:
			// The field attack is ended before refilling the field.
			enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.FIELD].EndField( );

			GemManager.CheckItemBlock();
			GemManager.CheckMoveBlock();
			GemManager.StartMoveBlock();
			GemManager.OrderNewBlock();

			if( GemManager.UpdateMovingBlock() == false ) {
				// A pending extra turn is consumed here and runs the enemy phase again with one
				// more local turn.
				if( enemy_atk_manager.ExtraTurn > 0 ) {
					enemy_atk_manager.ExtraTurn--;
					enemy_manager.EnemyWaveCountLocal ++;
					GameStatus = GAME_STATUS.ENEMY_ATK_CHECK_PRE;
					GameWaitCount = GameWait_EneAtkEndToEneAtkPre;
					break;
				}

				// Skill turns do not advance the local turn counter.
				if( !isSkillTurn() ) {
					enemy_manager.EnemyWaveCountLocal ++;	//@ あたり値の表示ある済みだがここで＋１する
				}
				
				// With enemies dead, turn-start heals and effects run here and the wave end
				// follows with divers locked.
				if( enemy_manager.CheckEnemyAlive() == false ) {

					#region リーダースキルの範疇としたい
					diverManager.leaderSkill.Invoke<HealTurn>( skill => {
						skill.Heal( this );
					} );
					#endregion
					#region DO_NOT_USE_MULTITURN_SKILL
					odSkillManager.Invoke<Heal_PercentageValue>(OverDiveSkillTiming.TurnStart, 0);
					odSkillManager.Invoke<Heal_FixedValue>(OverDiveSkillTiming.TurnStart, 0);
					SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.InvokeEffect(OverDiveSkillTiming.TurnStart);
					#endregion

					#region Wave Clear Check
					SetNextState( GAME_STATUS.ENEMY_WAVE_END , GameWait_EneAtkEndToWaveEnd , GAME_STATUS.WAIT );
					diverManager.diver_manager.SetDiversLockAll( true );
					break;
					#endregion
				}
				else {
					#region TurnEndWait
					// Living enemies lead to TURN_END after GameWait_EneAtkEndToTurnEnd.
					SetNextState( GAME_STATUS.TURN_END , GameWait_EneAtkEndToTurnEnd , GAME_STATUS.WAIT );
					break;
					#endregion
				}
			}

			break;

		case GAME_STATUS.TURN_END:
			// Waits while a diver skill counter or life charge is still running.
			if (isDiverSkillCounter) break;
			if (lifeChargeDelegateCount > 0) break;

			// A goddess enemy-after skill may act once per turn before the next input.
			if( goddessManager.InGameGoddess() && !b_used_skill && diverManager.diver_manager.CheckDiversAlive() && goddessManager.goddessSkill.IsSkillEnemyAfter() && !goddessManager.goddessSkill.skillActivateOneTurn ) {
				GameStatus = GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_START;
			}
			else {
				GameStatus = GAME_STATUS.INPUT_PRE_WAIT;
				SingletonMonoBehaviour<EventManager>.Instance.End( 0 );
				break;
			}
			break;

		case GAME_STATUS.WIN_BOX_WAIT:
			//宝箱が消えるまで待つ
			if (SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.CheckDropBox()) break;
			// Once the treasure boxes are gone the win follows after 10 calls.
			SetNextState(GAME_STATUS.WIN_WAIT, 10, GAME_STATUS.WAIT);
			break;

		case GAME_STATUS.WIN_WAIT:
			// The final wave's "wave_end" event uses the next displayed wave number and the same
			// tutorial suppression as ENEMY_WAVE_END.
			if( b_wave_event ) {
				if( wave_event_end != enemy_manager.EnemyWaveCountDisp + 1 ) {
					bool add = true;
					if( !SaveData.Data.bTutorialEnd && SingletonMonoBehaviour<GlobalParamObject>.Instance.isTutorialSkip.Value) {
						if( Constant.Common.TutorialStageIdList.Any( x => x == SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.stageId ) ) {
							add = false;
						}
					}
					if( add ) {
						SingletonMonoBehaviour<EventManager>.Instance.Start( "wave_end" , wave_event_id , enemy_manager.EnemyWaveCountDisp + 1 );
						wave_event_end = enemy_manager.EnemyWaveCountDisp + 1;
					}
				}
			}

			SetNextState( GAME_STATUS.WIN , GameWait_WinWait , GAME_STATUS.WAIT );
			break;

		case GAME_STATUS.WIN:
		case GAME_STATUS.LOSE:
			// The frame rate is restored from the save before results are shown.
			Application.targetFrameRate = SaveData.Data.fps;
			if( blockPanelObj != null ) {
				endBlockPanelObject();
			}

			diverManager.diver_manager.SetDiversDisableAll();

			// A win adds the clear bonus, marks the stage cleared, and shows the clear screen
			// whose button calls ButtonCallback with 2.
			if( GameStatus == GAME_STATUS.WIN ) {
				SingletonMonoBehaviour<GameSystem>.Instance.playScore.ClearBonus();

				SingletonMonoBehaviour<MenuSystem>.Instance.StageCleard();
				GameObject obj = Resources.Load( "GameClear" ) as GameObject;
				GameObject root = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center , obj );
				// On 5x8 aspect screens the logo is scaled by 1.12 times RootViewController.fr.
				if( RootViewController.aspect5x8 ) {
					MenuUtil.Scale( root , "clear_logo_v2/logo_rot/logo_img" , 1.12f * RootViewController.fr , 1.12f * RootViewController.fr );
				}
				MenuUtil.SetLayer( root , obj.layer );
				ButtonObject butobj = root.GetComponent<ButtonObject>();
				butobj.callBack = new ButtonObject.callbackButton( ButtonCallback );
				butobj.callBackParam = 2;
				butobj.enableBack();

				// TIPS
				string title = null;
				string message = null;
				SingletonMonoBehaviour<MenuSystem>.Instance.tips.GetTipsGameClear( ref title , ref message );
				MenuUtil.LabelText( root , "tips/tips_labels/tips_title" , title );
				MenuUtil.LabelText( root , "tips/tips_labels/tips_txt" , message );

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "GameClear" );
			}
			else {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "GameClear" , 1 );
				enemy_manager.Win( );
				// A loss shows the game-over popup; its second callback handles leaving the stage.
				EventDelegate.Callback OnClickOK = () => {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				};

				EventDelegate.Callback OnContinueDisable = () => {
					// StageInitial
					if( SaveData.SelectStageNo <= 0 ) {
						// A stage number of 0 or less is set to 1, requests the "unlock_stg" event
						// and routes the menu to the stage score screen.
						SaveData.SelectStageNo = 1;
						SingletonMonoBehaviour<EventManager>.Instance.Request( "unlock_stg" , 1 );
						SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = MenuScreen.Eum.StageScoreGet;
					}
					// CONTINUE_DISABLE
					if( SCAPI_Analystycs.enable ) {
						// Game-over analytics are sent only when analytics are enabled; the
						// per-stage-type event is sent in every case.
						TapjoyUnity.Tapjoy.TrackEvent( "Play" , "GameOver" , 1 );
					}
					AdjustSDKManager.TrackEvent_GameOverPuzzle( (StageType)SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType );
					SingletonMonoBehaviour<GameSystem>.Instance.Exit();
					// The callback moves to END_WAIT, while this case itself sets END right after
					// opening the popup.
					GameStatus = GAME_STATUS.END_WAIT;
				};

				uiManager.OpenPopupGameOver( OnClickOK , OnContinueDisable );
			}
			SingletonMonoBehaviour<SoundManager>.Instance.StopBGM();
			GameStatus = GAME_STATUS.END;
			break;

		#region First SKILL
		case GAME_STATUS.GODDESS_ATK_DIVER_AFTER_START:
			// Marks the goddess after-skill as used for this turn, which blocks TURN_ADD, TURN_END
			// and the wave start from picking it again until INPUT_PRE clears it.
			goddessManager.goddessSkill.skillActivateOneTurn = true;
			if( diverManager.diver_manager.CheckDiversAlive() && goddessManager.goddessSkill.IsCheckEnemyAlive() ) {
				GameStatus = GAME_STATUS.GODDESS_ATK_DIVER_AFTER_WAIT;
				if( !goddessManager.goddessSkill.IsSkillStarted() ) {
					goddessManager.goddessSkill.SetSkillStart( true );
					// The skill's completion callback moves to BLOCK_CHECK and may add a goddess
					// attack, which returns early when no enemy is alive.
					goddessManager.UseDiverAfterSkill( () => {
						GameStatus = GAME_STATUS.BLOCK_CHECK;
						if( goddessManager.addAttackReq ) {
							if( !enemy_manager.CheckEnemyAlive() ) {
								return;
							}
							enemy_manager.GetTargetEnemyEstimateBegin( );
							AttackEnemyGoddess( goddessManager.goddessSkill.GetAttackElement() , goddessManager.goddessSkill.GetAttackPoint() );
						}
						// The goddess countdown advances only when the skill is not a diver-status
						// skill.
						if( !goddessManager.goddessSkill.IsSkillDiverStatus() ) {
							GoddessCountdown();
						}
					} );
				}
				else {
					// 時間制限付きの場合、攻撃処理が入らないと永久に ターン終了しないバグ
					GameStatus = GAME_STATUS.TURN_ADD;
					// An already started skill only updates its message and countdown, and the
					// turn goes on to TURN_ADD.
					goddessManager.UpdateWaitMessage();
					goddessManager.NotCutinTurnActivate();
					GoddessCountdown( );
				}
			}
			else {
				GameStatus = GAME_STATUS.TURN_ADD;
			}
			break;
		case GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_START:
			goddessManager.goddessSkill.skillActivateOneTurn = true;
			// Enemy-after skills return to ENEMY_ATK_END when done, or at once when the skill does
			// not apply.
			if( goddessManager.goddessSkill.IsCheckEnemyAlive() ) {
				GameStatus = GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_WAIT;
				if( !goddessManager.goddessSkill.IsSkillStarted() ) {
					goddessManager.goddessSkill.SetSkillStart( true );
					goddessManager.UseEnemyAfterSkill( () => {
						if( !goddessManager.goddessSkill.IsSkillDiverStatus() ) {
						}
						goddessManager.UpdateWaitMessage();
						GameStatus = GAME_STATUS.ENEMY_ATK_END;
						GoddessCountdown();
					} );
				}
				else {
					GameStatus = GAME_STATUS.ENEMY_ATK_END;
					goddessManager.UpdateWaitMessage();
					goddessManager.NotCutinTurnActivate();
					GoddessCountdown();
				}
			}
			else {
				GameStatus = GAME_STATUS.ENEMY_ATK_END;
			}
			break;
		case GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_START_TURN_START:
			goddessManager.goddessSkill.skillActivateOneTurn = true;
			// The wave-start variant returns to ENEMY_WAVE_START_WAIT instead, so the enemy first
			// attack follows.
			if( goddessManager.goddessSkill.IsCheckEnemyAlive() ) {
				GameStatus = GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_WAIT_TURN_START;
				if( !goddessManager.goddessSkill.IsSkillStarted() ) {
					goddessManager.goddessSkill.SetSkillStart( true );
					goddessManager.UseEnemyAfterSkill( () => {
						if( !goddessManager.goddessSkill.IsSkillDiverStatus() ) {
						}
						goddessManager.UpdateWaitMessage();
						GameStatus = GAME_STATUS.ENEMY_WAVE_START_WAIT;
						GoddessCountdown();
					} );
				}
				else {
					GameStatus = GAME_STATUS.ENEMY_WAVE_START_WAIT;
					goddessManager.UpdateWaitMessage();
					goddessManager.NotCutinTurnActivate();
					GoddessCountdown();
				}
			}
			else {
				GameStatus = GAME_STATUS.ENEMY_WAVE_START_WAIT;
			}
			break;
		// These wait states hold until the goddess completion callbacks set the next state.
		case GAME_STATUS.GODDESS_ATK_DIVER_AFTER_WAIT:
		case GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_WAIT:				// ユーザー操作後待機はない
		case GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_WAIT_TURN_START:
			break;
		#endregion


		case GAME_STATUS.SKILL_ATK:
			if( diverManager.skillAttackDiver != null ) {
				// In a multi-skill an idle skill sequence is restarted before each update.
				if( diverManager.isMultiSkill() && diverManager.skillAttackDiver.isSkillSeqIdle() ) {
					diverManager.skillAttackDiver.SkillForceStart();
				}
				Skill.RESULT result = diverManager.skillAttackDiver.UpdateSkill();
				switch( result ) {
				case Skill.RESULT.IDLE:
					break;
				// A random attack stores its attack count and the diver's charge so
				// BLOCK_ATTACK_NOW_CHECK can repeat it.
				case Skill.RESULT.DIVER_ATK_RANDOM:
					ComboCtx.All = false;
					diverManager.skillAttackDiverAttackCount = diverManager.skillAttackDiver.skill.AttackCount();
					diverManager.skillAttackDiverAttackPower = diverManager.skillAttackDiver.ChargePoint;

					diverManager.diver_manager.SetSkillAtk( false );
					GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
					break;
				case Skill.RESULT.DIVER_ATK_RANDOM_ALL:
					ComboCtx.All = true;
					diverManager.skillAttackDiverAttackCount = diverManager.skillAttackDiver.skill.AttackCount();
					diverManager.skillAttackDiverAttackPower = diverManager.skillAttackDiver.ChargePoint;
					diverManager.diver_manager.SetSkillAtk( false );
					GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
					break;
				// Poison switches to the poison attack and marks a skill as used for this turn.
				case Skill.RESULT.DIVER_ATK_POISON:
					if( !diverManager.isMultiSkill() ) {
						diverManager.diver_manager.SetSkillAtk( false );
						diverManager.skillAttackDiver = null;
					}
					GameStatus = GAME_STATUS.BLOCK_ATTACK_POISON;
					b_used_skill = true;
					break;
				case Skill.RESULT.DIVER_ATK_ALL:
					ComboCtx.All = true;
					if( !diverManager.isMultiSkill() ) {
						diverManager.diver_manager.SetSkillAtk( false );
						diverManager.skillAttackDiver = null;
					}
					GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
					break;
				case Skill.RESULT.DIVER_ATK:
					ComboCtx.All = false;
					if( !diverManager.isMultiSkill() ) {
						diverManager.diver_manager.SetSkillAtk( false );
						diverManager.skillAttackDiver = null;
					}
					GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
					break;
				// A field skill deletes blocks through the normal deletion path, charged only to
				// this diver through skillBlockDeleteDiver, and spares buff turns in TURN_ADD.
				case Skill.RESULT.FIELD:
					diverManager.skillAttackDiver.UpdateSkillField();
					skillFieldUpdate = true;
					GameStatus = GAME_STATUS.BLOCK_DELETE_DIVER;
					if( !diverManager.isMultiSkill() ) {
						diverManager.diver_manager.SetSkillAtk( false );
					}
					diverManager.skillBlockDeleteDiver = diverManager.skillAttackDiver;
					if( !diverManager.isMultiSkill() )
						diverManager.skillAttackDiver = null;
					break;

				// Block movement refills the field before input; DIRECT and END go to INPUT_PRE.
				case Skill.RESULT.MOVE_BLOCK:
				case Skill.RESULT.DIRECT:
				case Skill.RESULT.END:
					if( result == Skill.RESULT.MOVE_BLOCK ) {
						GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
					}
					else {
						GameStatus = GAME_STATUS.INPUT_PRE;
					}
					if( !diverManager.isMultiSkill() ) {
						diverManager.diver_manager.SetSkillAtk( false );
						diverManager.skillAttackDiver = null;
					}
					selList.Clear();
					break;
				// The state stays SKILL_ATK; outside a multi-skill the diver is cleared, so the
				// next call takes the else branch to INPUT_PRE.
				case Skill.RESULT.END_DO_NOTHING:
					if( !diverManager.isMultiSkill() ) {
						diverManager.diver_manager.SetSkillAtk( false );
						diverManager.skillAttackDiver = null;
					}
					selList.Clear();
					break;
				// Always releases the skill diver, so the next call here goes to INPUT_PRE.
				case Skill.RESULT.END_MULTI_SKILL:	// シーケンスにより終わらせるようにする予約
					diverManager.diver_manager.SetSkillAtk(false);
					diverManager.skillAttackDiver = null;
					break;
				}
			}
			else {
				GameStatus = GAME_STATUS.INPUT_PRE;
			}
			// Set on every SKILL_ATK call, which makes the turn's attacks count as skill attacks
			// and blocks the goddess for this turn.
			b_used_skill = true;
			// すべてのスキルが打ち終わり状態が変わった場合反映
			diverManager.leaderSkill.Invoke<AtkUpCanUseSkill>( skill => {
				skill.UpdateSkillIcon();
			} );
			break;

		// Each lose popup chain parks in POPUP_UI and reaches LOSE only through its last callback.
		case GAME_STATUS.LOSE_CONTINUE_DISABLE:
			// Give UP from LoseUI 時点でコールされるステート
			GameStatus = GAME_STATUS.POPUP_UI;
			uiManager.OpenLoseUI( () => {
				uiManager.OpenPopupDisableContinue( () => {
					GameStatus = GAME_STATUS.LOSE;
				} );
			} );
			break;
		case GAME_STATUS.LOSE_CANT_DELETE_GEM:
			GameStatus = GAME_STATUS.POPUP_UI;

			uiManager.OpenLoseUI( () => {
				uiManager.OpenPopupCantDeleteGem( () => {
					GameStatus = GAME_STATUS.LOSE;
				} );
			} );
			break;
		case GAME_STATUS.TURN_OVER_CHECK:
			GameStatus = GAME_STATUS.POPUP_UI;
			// A turn-over loss also clears savePlayData.
			savePlayData = false;
			uiManager.OpenLoseUI( () => {
				uiManager.OpenPopupTurnOver( () => {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					GameStatus = GAME_STATUS.LOSE;
				} );
			} );
			break;
		case GAME_STATUS.POPUP_UI:
			break;
		case GAME_STATUS.CONTINUE:
			// StageInitial
			if( SaveData.SelectStageNo <= 0 ) {
				// A stage number of 0 or less skips the continue offer and loses at once.
				GameStatus = GAME_STATUS.LOSE;
				break;
			}
			GameStatus = GAME_STATUS.POPUP_UI;
			uiManager.OpenLoseUI( () => {
				GameStatus = GAME_STATUS.CONTINUE_YN_ST;
			} );
			break;
		case GAME_STATUS.CONTINUE_YN_ST:
			GameStatus = GAME_STATUS.POPUP_UI;
			uiManager.OpenPopupContinue( () => {
				// Accepting goes to the drop shop for BuyDrop and to a confirmation otherwise;
				// declining asks about giving up.
				GameStatus = uiManager.selectedMode == GameFieldUIManager.ContinueMode.BuyDrop ? GAME_STATUS.CONTINUE_DCSHOP_ST : GAME_STATUS.CONTINUE_RECONFIRM_ST;
			} , () => {
				GameStatus = GAME_STATUS.GIVE_UP_YN_ST;
			} );
			break;
		case GAME_STATUS.CONTINUE_YN_SERVER_CHECK:
				// Polls every call until the server request is no longer busy.
				if( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) {
					selList.Clear();
					// A result other than 1 returns to the continue offer, and the return skips
					// DrawUpdate.
					if( SCAPI_ShopContinue.Data.RESULT != 1 ) {
						GameStatus = GAME_STATUS.CONTINUE;
						return;
					}



					// After a successful continue the popup wait of 30 leads to a field check
					// before input.
					SetNextState( GAME_STATUS.BLOCK_CHECK_TO_INPUT , 30 , GAME_STATUS.WAIT_POPUP );// ブロックチェックいれないと攻撃アニメ^H欲しい

					// The team is fully healed and the continue is logged, saved and suspended.
					diverManager.diver_manager.SetHealPoint( diverManager.diver_manager.MaxHitpoint );
					uiManager.CloseLoseUI();
					if( SCAPI_Analystycs.enable ) {
						TapjoyUnity.Tapjoy.TrackEvent( "Play" , "Continue" , SaveData.SelectStageNo );
					}
					AdjustSDKManager.TrackEvent_ContinuePuzzle( (StageType)SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType );
					SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueCount++;
					SingletonMonoBehaviour<GameSystem>.Instance.playScore.Continue();
					SingletonMonoBehaviour<GameSystem>.Instance.playData.WriteData();
					SingletonMonoBehaviour<GameSystem>.Instance.playData.Suspend();
					SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.ScoreReset();
					SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.PutContinueLog();
					// A pending enemy extra turn is consumed instead; the wait count of 0 lets
					// WAIT_POPUP leave on its next call into ENEMY_ATK_CHECK_PRE.
					if(enemy_atk_manager.ExtraTurn>0) {
						enemy_atk_manager.ExtraTurn--;
						enemy_manager.EnemyWaveCountLocal ++;
						GameStatusNext = GAME_STATUS.ENEMY_ATK_CHECK_PRE;
						GameWaitCount = 0;
					}
				}
			break;

		case GAME_STATUS.GIVE_UP_YN_ST:
			GameStatus = GAME_STATUS.POPUP_UI;
			uiManager.OpenPopupGiveUp( () => {
				GameStatus = GAME_STATUS.LOSE;
			} , () => {
				GameStatus = GAME_STATUS.CONTINUE_YN_ST;
			} );
			break;

		case GAME_STATUS.CONTINUE_RECONFIRM_ST:
			GameStatus = GAME_STATUS.POPUP_UI;
			uiManager.OpenPopupContinueConfirm( () => {
				GameStatus = GAME_STATUS.CONTINUE_YN_SERVER_CHECK;
				// The item path requests one use of the found item and the drop path requests the
				// shop continue; each deducts locally and the save is written before the server
				// check.
				switch( uiManager.selectedMode ) {
				case GameFieldUIManager.ContinueMode.UseItem:
					var item = SaveData.FindItem( 1004 );
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.ITEM_USE , item.ID , 1 );
					SaveData.SubItem( 1004 );
					break;
				case GameFieldUIManager.ContinueMode.UseDrop:
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.SHOP_CONTINUE );
					SaveData.SubDC();
					break;
				}
				SaveData.Save();
			} , () => {
				GameStatus = GAME_STATUS.CONTINUE_YN_ST;
			} );
			break;

		case GAME_STATUS.CONTINUE_DCSHOP_ST:
			// The shop popup is created on the center panel and kept in popup_dcshop until
			// WAIT_POPUP destroys it.
			GameObject porision = Resources.Load( "menu_dc_shop_root" ) as GameObject;
			popup_dcshop = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center , porision );
			MenuUtil.SetLayer( popup_dcshop , porision.layer );
			MenuDCShopRoot shop_root = popup_dcshop.GetComponent<MenuDCShopRoot>();
			if( shop_root != null ) {
				// Closing the shop switches its animation off and returns to the continue offer
				// after 30 calls.
				shop_root.callBack = ( int pressType , int param ) => {
					SetNextState( GAME_STATUS.CONTINUE_YN_ST , 30 , GAME_STATUS.WAIT_POPUP );
					MenuUtil.SetBool( popup_dcshop , null , "switch" , false );
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				};
				shop_root.callBackParam = ( int )DCSHOP_CALL.CONTINUE;
			}
			MenuUtil.SetBool( popup_dcshop , null , "switch" , true );

			// The shop stays open in CONTINUE_DCSHOP until its callback changes the state.
			GameStatus = GAME_STATUS.CONTINUE_DCSHOP;
			break;
		case GAME_STATUS.CONTINUE_DCSHOP:
			break;

		#region AttackBefore
		case GAME_STATUS.INPUT_PRE_WAIT:
			// Waits while any life charge is pending.
			if (lifeChargeDelegateCount > 0) break;
			// Turn-start heals and effects are skipped while an enemy extra turn is active.
			if( !enemy_atk_manager.ExtraTurnActive ) {
				#region リーダースキルの範疇としたい
				diverManager.leaderSkill.Invoke<HealTurn>( skill => {
					skill.Heal( this );
				} );
				#endregion
				#region DO_NOT_USE_MULTITURN_SKILL
				odSkillManager.Invoke<Heal_PercentageValue>(OverDiveSkillTiming.TurnStart, 0);
				odSkillManager.Invoke<Heal_FixedValue>(OverDiveSkillTiming.TurnStart, 0);
				SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.InvokeEffect(OverDiveSkillTiming.TurnStart);
				#endregion
			}
			GameStatus = GAME_STATUS.INPUT_PRE;
			break;
		#endregion
		}

		#region Update_UI
		// Drawing runs after every state handled in the switch; only the early returns above skip
		// it.
		DrawUpdate();
		#endregion
		#endregion
	}
}
