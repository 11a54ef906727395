/*
 * Drives the mission list screen. On start it locks menu input, requests the normal and term
 * mission lists from the server and waits until the client is idle. It then builds one item view
 * per visible mission under a table and unlocks input. The static missionMode and viewMode pick
 * which of four server lists is shown, and changing either one reruns StartSetupMission, which
 * rebuilds the list only after the scroll tween has played backward and then plays it forward
 * again. OpenPopup claims a reward, opens a browser link or shows a detail popup whose confirm
 * action can jump to a stage, and every special stage jump goes through one coroutine that loads
 * master data and then level data before switching screens.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuMission : MonoBehaviour
{
	// 表示設定
	[SerializeField] private UITable table = null;
	[SerializeField] private UIScrollView scroll = null;

	// ボタン
	[SerializeField] private ButtonObject buttonBack = null;

	// プレハブ
	[SerializeField] private GameObject prefabMissionItem = null;

	// ミッションアイテムをアクティブにする範囲設定
	[SerializeField, Tooltip("ミッションアイテムをアクティブにする範囲設定")] private float itemActiveRangeYMin = -2f;
	// ミッションアイテムをアクティブにする範囲設定
	[SerializeField, Tooltip("ミッションアイテムをアクティブにする範囲設定")] private float itemActiveRangeYMax = 2f;

	// モード
	[SerializeField] private UICompositeToggle toggleMissionMode = null;
	[SerializeField] private UICompositeToggle toggleViewMode = null;
	
	// 各アニメーション
	[SerializeField] private UITweener tweenHasUnrecieveReward = null;
	[SerializeField] private UITweener tweenHasUnrecieveReward_Normal = null;
	[SerializeField] private UITweener tweenHasUnrecieveReward_Term = null;
	[SerializeField] private TweenScale tweenNotice = null;
	[SerializeField] private UILabel labelNotice = null;
	/// <summary>
	/// Its enabled flag works as a busy guard: both mode toggles and OpenPopup return early while
	/// it runs. Its finish event is also the signal that checkMissionPopup waits for.
	/// </summary>
	[SerializeField] private TweenPosition tweenScroll = null;

	[SerializeField] private UIButton collaboButton = null;

	public enum MissionMode
	{
		Normal,
		Term
	}

	/// <summary>
	/// Static, so the value is kept across screen instances; Start reloads it from saved data and
	/// OnClick_ChangeMissionMode writes it back.
	/// </summary>
	public static MissionMode missionMode = MissionMode.Normal;

	public enum ViewMode
	{
		Unrecieved,
		Recieved
	}

	/// <summary>
	/// Also static but never saved; Start only copies it into the toggle, so the last chosen view
	/// is kept when the screen is reopened.
	/// </summary>
	public static ViewMode viewMode = ViewMode.Unrecieved;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no mission screen exists.
	/// </summary>
	public static MenuMission instance = null;

	/// <summary>
	/// Format key filled with a mission ID and a mission day; SetupMission writes 1 under it for
	/// each shown item to mark it as seen.
	/// </summary>
	public const string PrefsKey_MissionNew = "UIViewMissionItem_{0}_{1}";

	void Awake()
	{
		MenuMission.instance = this;
	}

	void OnDestroy()
	{
		MenuMission.instance = null;
	}

	/// <summary>
	/// Pooled item views, kept in the same order as the filtered mission list; SetupMission grows
	/// or trims the pool to match the mission count, and Update switches each view on or off.
	/// </summary>
	private List<UIViewMissionItem> list = new List<UIViewMissionItem>();

	// Use this for initialization
	IEnumerator Start()
	{
		// 操作を無効に設定しておく
		Menu.Instance.IsLock = true;

		// Hides the template object; the clones made from it in SetupMission are activated
		// explicitly there.
		prefabMissionItem.SetActive(false);

        this.buttonBack.callBack = delegate(int i, int p)
		{
            // Back does nothing while a popup is open; otherwise it plays the back sound and
            // returns to the lobby menu.
            if (!MenuSubRoot.MPopup.Object)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                Menu.MenuSubRoot.ChangeMenu((int)Menu.MENU_ID.LOBY, true);
            }
		};
		this.buttonBack.enableBack();

		// もしもコラボ実装がロックされていたら、
		// クロプロに関連する表示をされたくないので消しとく
		if(SCAPI_Config.Data.GAME_CONFIG.enabledCroProCollaboration == 0)
        {
			// With the collaboration flag at 0 the collaboration button is hidden;
			// OnClickCroProButton also requires the flag to be 1 before it navigates.
			collaboButton.gameObject.SetActive(false);
        }

		// The mission mode comes from saved data, so the last chosen tab is restored.
		toggleMissionMode.indexValue = (int)SaveData.Data.missionMode;
		MenuMission.missionMode = SaveData.Data.missionMode;
		toggleViewMode.indexValue = (int)MenuMission.viewMode;

		// Each reward badge tween plays backward to reach its hidden state before any data is
		// loaded; SetupMission later plays each one forward or backward from the summary flags.
		if (tweenHasUnrecieveReward) { tweenHasUnrecieveReward.Play(false); }
		if (tweenHasUnrecieveReward_Normal) { tweenHasUnrecieveReward_Normal.Play(false); }
		if (tweenHasUnrecieveReward_Term) { tweenHasUnrecieveReward_Term.Play(false); }
		// StartSetupMission later checks the scroll tween's enabled flag and factor to decide
		// whether it rebuilds at once or after a backward play.
		tweenNotice.ResetToBeginning();
		tweenScroll.ResetToBeginning();

		// 最新のサマリー情報を取得
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(true);
		// Both lists are requested back to back and the loop waits for idle, so SetupMission can
		// read either list whichever mode is selected.
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_LIST_NORMAL);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_LIST_TERM);
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) { yield return null; }

		StartSetupMission();

		// UIScrollviewのドラッグを止めたときに不可視化を解除する処理を呼び出すよう設定しておく
		this.scroll.onDragFinished = () =>
		{
			// The item views are reset whenever a drag stops, and once more right after the first
			// build.
			this.resetInvoke();
		};

		// 解除処理を初回だけ呼んでおく
		this.resetInvoke();

		// 操作を有効に設定
		Menu.Instance.IsLock = false;

		// ミッション完了ポップアップから遷移してきたら、
		// その完了したミッションの詳細ポップアップを開く
		this.checkMissionPopup();
	}

	/// <summary>
	/// 更新時の処理
	/// </summary>
	private void resetInvoke()
	{
		// Forwards the reset to each pooled item; the pool is empty before the first SetupMission.
		foreach (var item in this.list)
		{
			item.ResetInvoke();
		}
	}

	/// <summary>
	/// コラボミッション完了ポップアップから直接遷移してきたかチェック
	/// もしそうならポップアップを自動で開く
	/// </summary>
	private void checkMissionPopup()
	{
		// Looks for a sibling object by its instantiated name; if a left-side mission popup still
		// holds a current item, its detail popup is opened when the scroll tween next finishes,
		// which marks the end of the first list build.
		var popup = this.gameObject.transform.parent.Find("popup_left_mission(Clone)");
		if(null != popup)
        {
			var popupLeftMiss = popup.GetComponent<PopupLeftMission>();
			if(null != popupLeftMiss && null != popupLeftMiss.currentItem)
            {
				// 自動遷移むずかしいので、ミッション初期化が終わったのを合図に
				// 自動でポップアップ開くようにしておく
				EventDelegate.Set(this.tweenScroll.onFinished, () =>
				{
					// Opens the detail for that item and destroys the left popup so it cannot be
					// found again. Clearing onFinished stops later tween finishes from repeating
					// this.
					this.OpenPopup(popupLeftMiss.currentItem);
					Destroy(popupLeftMiss.gameObject);
					// 一応一回終わったらもう空にしておく
					this.tweenScroll.onFinished.Clear();
				});
			}
        }
	}

	// Update is called once per frame
	void Update()
	{
		// Every frame, an item whose world Y lies outside itemActiveRangeYMin..itemActiveRangeYMax
		// is deactivated; with the defaults -2 and 2, an item at Y 2.5 is hidden and one at 1.9 is
		// shown.
		foreach (var item in list)
		{
			var pos = item.transform.position;
			var targetY = pos.y;

			if (targetY < this.itemActiveRangeYMin || this.itemActiveRangeYMax < targetY)
			{
				item.gameObject.SetActive(false);
			}
			else
			{
				item.gameObject.SetActive(true);
			}
		}
	}

	// 表示モードを変更する (挑戦中 / 達成済み)
	public void OnClick_ChangeViewMode()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

		// The click sound plays even when the press is ignored; while the scroll tween runs the
		// toggle is dropped, so no rebuild starts in the middle of an animation.
		if (tweenScroll.enabled) { return; }
		viewMode = (viewMode == ViewMode.Unrecieved) ? ViewMode.Recieved : ViewMode.Unrecieved;
		this.toggleViewMode.indexValue = (int)MenuMission.viewMode;
		this.StartSetupMission();
	}

	// ミッションタイプを変更する
	public void OnClick_ChangeMissionMode()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

		if (tweenScroll.enabled) { return; }
		MenuMission.missionMode = (MenuMission.missionMode == MissionMode.Normal) ? MissionMode.Term : MissionMode.Normal;
		this.toggleMissionMode.indexValue = (int)MenuMission.missionMode;
		this.StartSetupMission();

		// The new mode is saved after the rebuild starts, so the next Start reopens on this tab.
		SaveData.Data.missionMode = MenuMission.missionMode;
	}

	// ダイアログ表示
	public void OpenPopup(UIViewMissionItem item)
	{
		// Ignored while the scroll tween is running.
		if (tweenScroll.enabled) { return; }
		// Unreceived browse missions only post and open their link, with no detail popup. Cleared
		// missions start claiming their reward and still fall through to show the popup.
		if (item.info.isBrowseMission && item.info.status == MissionInfo.Status.UnRecieved)
		{
			StartCoroutine(StartAcireMissionApiForBrowse(item.info));
			return;
		}
		else if (item.info.status == MissionInfo.Status.Cleared)
		{
			StartCoroutine(StartAcireMissionAPI(item.info));
		}

		Menu.MenuSubRoot.OpenPopup(Menu.POPUP_ID.SMALL_MISSION);
		// The popup that was just opened is expected to carry a UIViewMissionItem, which gets the
		// same mission info.
		var missionItem = MenuSubRoot.MPopup.Object.GetComponent<UIViewMissionItem>();
		missionItem.Setup(item.info);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		// Only missions that are still unreceived at this point get a confirm action that jumps to
		// a stage.
		if (item.info.status == MissionInfo.Status.UnRecieved)
		{
			var popup = MenuSubRoot.MPopup.Object.GetComponent<PopupMissionDetail>();
			if (popup != null)
			{
				SetPopupCallback(popup , item.info);
			}
		}
	}

	/// <summary>
	/// ボタン押した後のポップアップ表示
	/// 確認ボタンを押した際の処理を登録
	/// </summary>
	private void SetPopupCallback( PopupMissionDetail popup , MissionInfo missionInfo )
	{
		// Picks a navigation action by mission kind. Stage-clear missions use their own stage type
		// and missionParam1 as the ID, and both ranking-stage kinds go to the ranking screen. Any
		// other kind leaves action null, and that null is passed on as it is.
		Action action = null;
		switch( missionInfo.missionKind )
		{
		case MissionInfo.Kind.StageCleared:
			action = () => { this.MoveStage( missionInfo.stageIdType , missionInfo.missionParam1 ); };
			break;
		case MissionInfo.Kind.MastersStageCleared:
			action = () => { this.MoveStage( MissionInfo.StageType.RANKING , 0 ); };
			break;
		case MissionInfo.Kind.ChallengersStageCleared:
			action = () => { this.MoveStage( MissionInfo.StageType.RANKING , 0 ); };
			break;

		default: break;
		}
		popup.AddConfirmButtonCallback( action );
	}

	/// <summary>
	/// ステージへ移動
	/// </summary>
	private void MoveStage( MissionInfo.StageType stageType , int stageID )
	{
		// The special stage types start a coroutine that loads server data before switching
		// screens; NORMAL and RANKING change menus directly.
		switch( stageType )
		{
		case MissionInfo.StageType.OTHERS:
			break;
		case MissionInfo.StageType.NORMAL:
			// ハードの選択肢を先に設定しておかないとノーマル表示に切り替わってしまうため先に処理しておく
			SaveData.StageInfo stageInfo = SaveData.Stage(stageID);

			// The grade shown on the quest screen follows the stage's grade mode and is set before
			// the menu change, so the screen opens on that grade.
			if ( (GradeMode)stageInfo.GradeMode == GradeMode.HARD )
			{
				SaveData.Data.showGradeMode = GradeMode.HARD;
			}
			else
			{
				SaveData.Data.showGradeMode = GradeMode.NORMAL;
			}

            int id = SaveData.EpisodeID(stageInfo.StageId);
            // An episode 2 stage is only opened once episode 1 is fully cleared; otherwise nothing
            // happens.
            if (id == 2 && !SaveData.IsAllClearEpisode1)
            {
                break;
            }

			// The selection is stored both in saved data and in the static SaveData properties
			// before the quest menu opens.
			SaveData.Data.showEpisodeId = id;
			SaveData.Data.selectStageId = stageInfo.StageId;
			SaveData.SelectStageId = stageInfo.StageId;
			SaveData.SelectStageNo = stageInfo.StageNo;

			Menu.Instance.ChangeMenu(Menu.MENU_ID.QUEST);

			break;

		// マスターステージ 通過時報酬獲得ランキング
		case MissionInfo.StageType.RANKING:
			// The ranking reward screen opens only once masters are unlocked.
			if ( SaveData.Data.isUnlockMasters )
			{
				Menu.MenuSubRoot.ChangeMenu((int)Menu.MENU_ID.RANKING_REWARD, false);
			}
			break;
			
		case MissionInfo.StageType.SP_MASTER:
			// The second argument picks which lists ChangeSceneTermStage loads: 0 for term, 1 for
			// key lock, 2 for challenge.
			StartCoroutine(ChangeSceneTermStage(stageID, 0));
			break;
			
		case MissionInfo.StageType.SP_MASTER_KEY:
			StartCoroutine(ChangeSceneTermStage(stageID, 1));
			break;

			case MissionInfo.StageType.SP_MASTER_SUBSTORY:
				StartCoroutine(ChangeSceneSubstoryStage(stageID));
				break;

			case MissionInfo.StageType.SP_MASTER_CHALLENGE:
			StartCoroutine(ChangeSceneTermStage(stageID, 2));
			break;
			
			// 通常EXは一律 (stageID / 10)
			case MissionInfo.StageType.SP_GRADE:
			// Integer division drops the last digit before the lookup; for example, 1234 becomes
			// 123.
			StartCoroutine(ChangeSceneTermStage(stageID / 10, 0));
			break;

			// 週間イベントも一律 (stageID / 10)
			case MissionInfo.StageType.SP_WEEK:
			StartCoroutine(ChangeSceneWeekStage(stageID / 10));
			break;
			
			// キー解放Exも一律 (stageID / 10)
			case MissionInfo.StageType.SP_GRADE_KEY:
			StartCoroutine(ChangeSceneTermStage(stageID / 10, 1));
			break;

			// スサブストーリーも一律 (stageID / 10)
			case MissionInfo.StageType.SP_GRADE_SUBSTORY:
			StartCoroutine(ChangeSceneSubstoryStage(stageID / 10));
			break;
			
			// チャレンジステージには変数が2種類存在
			case MissionInfo.StageType.SP_GRADE_CHALLENGE:
			// Keeps the digits above the thousands and then appends 01: 12345 gives 12, then 1200,
			// then 1201.
			int stageID_1 = stageID / 1000;
			stageID_1 *= 100;
			stageID_1++;
			
			StartCoroutine(ChangeSceneTermStage(stageID_1, 2));
			break;

		default: break;
		}
	}

	/// <summary>
	/// ミッションから期間限定ステージへ遷移する
	/// </summary>
	private IEnumerator ChangeSceneTermStage(int stageID ,  int termStageKind)
	{
		// Gives ChangeSceneSpecialStage five steps. It requests the term master for the kind,
		// checks that the stage exists, requests its level list by schedule and stage, checks both
		// results, and finally sets up the special root for the kind.
		yield return ChangeSceneSpecialStage(
			() => { SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.SPECIAL_TERM_MASTER_GET , termStageKind ); } ,
			() =>
			{
				if(SCAPI_TermEventStageMaster.Data.RESULT != 1) { return false; }
				// Searches the no-ranking list first and then the ranking-entry list; if both
				// return null, the transition stops.
				var stage =
					SCAPI_TermEventStageMaster
					.Data
					.TERM_EVENT_STAGE_MASTER_NO_RANKING_DATA
					.FirstOrDefault(i => i.id == stageID)
					?? SCAPI_TermEventStageMaster
					.Data
					.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_ENABLED_DATA
					.FirstOrDefault(i => i.id == stageID);
				if (null == stage) { return false; }
				return true;
			} ,
			() =>
			{
				var stage = 
					SCAPI_TermEventStageMaster
					.Data
					.TERM_EVENT_STAGE_MASTER_NO_RANKING_DATA
					.FirstOrDefault(i => i.id == stageID)
					?? SCAPI_TermEventStageMaster
					.Data
					.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_ENABLED_DATA
					.FirstOrDefault(i =>i.id == stageID);
				// The same lookup runs again; this step only runs after the previous check found
				// the stage.
				var scheduleID = stage.schedule_master_id;
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.EVENT_STAGELEVEL_LIST_TERM , scheduleID , stageID );
			} ,
			() =>
			{
				var termMaster = SCAPI_TermEventStageMaster.Data;
				var termLevelList = SCAPI_EventStageLevelList_Base.Data;
				return termMaster.RESULT == 1 && termLevelList.RESULT == 1;
			} ,
			( root ) =>
			{
				// Each kind sets its own master, level list and selection before switching to its
				// level-select screen. Any other kind value skips the screen change but still
				// shows the header and the quest tab.
				if ( termStageKind == 0 )
				{
					root.SetTermMaster();
					root.SetTermLevelList( stageID );
					root.SetSelectTermStage( stageID );
					root.ChangeScreen( MenuSpecialRoot.SceneTag.TERM_LEVEL_SELECT );
				}
				else if ( termStageKind == 1 )
				{
					root.SetKeyLockMaster();
					root.SetKeyLockLevelList( stageID );
					root.SetSelectKeyLockStage( stageID );
					root.ChangeScreen( MenuSpecialRoot.SceneTag.KEY_LOCK_LEVEL_SELECT );
				}
				else if ( termStageKind == 2 )
				{
					root.SetChallengeMaster();
					root.SetChallengeLevelList( stageID );
					root.SetSelectChallengeStage( stageID );
					root.ChangeScreen( MenuSpecialRoot.SceneTag.CHALLENGE_LEVEL_SELECT );
				}
				Menu.Instance.ActiveHeader();
				Menu.Instance.ActiveFooterTab( FooterRoot.TAB_ID.TAB_QUEST );
			} );
	}

	/// <summary>
	/// ミッションからサブストーリーステージへ遷移する
	/// </summary>
	private IEnumerator ChangeSceneSubstoryStage( int stageID )
	{
		yield return ChangeSceneSpecialStage(
			() => { SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.SUBSTORY_MASTER_GET ); } ,
			() =>
			{
				if ( SCAPI_SubstoryStageMasterList.Data.RESULT != 1 ) return false;
				// Substory stages are matched on stage_master_id rather than id.
				var stage = SCAPI_SubstoryStageMasterList.Data.SUBSTORY_STAGE_MASTER_LIST_DATA.FirstOrDefault( i => i.stage_master_id == stageID );
				if ( stage == null ) return false;
				return true;
			} ,
			() =>
			{
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.SUBSTORY_GRADE_LIST , stageID );
			} ,
			() =>
			{
				var topMaster  = SCAPI_SubstoryStageMasterList.Data;
				var termLevelList = SCAPI_SubstoryStageGradeList.Data;
				return topMaster.RESULT == 1 && termLevelList.RESULT == 1;
			} ,
			( root ) =>
			{
				root.SetSubstoryMaster();
				root.SetSubstoryLevelList( stageID );
				root.SetSelectSubstoryStage( stageID );
				root.ChangeScreen( MenuSpecialRoot.SceneTag.SUBSTORY_LEVEL_SELECT );

				Menu.Instance.ActiveHeader();
				Menu.Instance.ActiveFooterTab( FooterRoot.TAB_ID.TAB_QUEST );
			} );
	}

	/// <summary>
	/// ミッションから週間イベントステージへ遷移する
	/// </summary>
	private IEnumerator ChangeSceneWeekStage( int stageID )
	{
		yield return ChangeSceneSpecialStage(
			() => { SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.SPECIAL_WEEK_MASTER_GET ); } ,
			() =>
			{
				var topMaster  = SCAPI_WeekEventStageMaster.Data;
				var stage      = topMaster.WEEK_EVENT_STAGE_MASTER_LIST.FirstOrDefault( i => i.id == stageID );
				return stage != null;
			} ,
			() =>
			{
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.SPECIAL_WEEK_LEVEL_GET , stageID );
			} ,
			() =>
			{
				var topMaster  = SCAPI_WeekEventStageMaster.Data;
				var termLevelList = SCAPI_WeekEventStageGrade.Data;
				// An empty grade list counts as a failure even when both results are 1.
				if ( termLevelList.WEEK_EVENT_STAGE_GRADE_DATA.Count < 1 ) { return false; }
				return topMaster.RESULT == 1 && termLevelList.RESULT == 1;
			} ,
			( root ) =>
			{
				Menu.Instance.ActiveHeader();
				Menu.Instance.ActiveFooterTab( FooterRoot.TAB_ID.TAB_QUEST );
				root.SetWeekMaster();
				// A negative index means the stage was not found; the error is logged and the
				// screen change is skipped, after the header and footer have already been
				// activated.
				var index = root.SetSelectWeekStage( stageID );
				if (index < 0) { Debug.LogError("Week Stageが見つかりませんでした"); return; }
				root.ChangeScreen( MenuSpecialRoot.SceneTag.WEEK_LEVEL_SELECT );
			} );
	}

	/// <summary>
	/// Requests the special top entrance together with the caller's master request, waits for idle,
	/// and quietly stops if the master check fails. It then requests levels, waits and checks
	/// again. Only after both checks pass does it change to the special menu and hand the found
	/// MenuSpecialRoot to moveToLevelSelect.
	/// </summary>
	private IEnumerator ChangeSceneSpecialStage( Action masterRequest , Func<bool> isSuccessMasterRequest , Action levelRequest , Func<bool> isSuccessLevelRequest , Action<MenuSpecialRoot> moveToLevelSelect )
	{
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(true);
		SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.SPECIAL_TOP_ENTRANCE );
		masterRequest.Invoke();
		yield return new WaitUntil( () => { return !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy(); } );
		// エラーの場合は取得に失敗しているので、このまま抜けて終わる
		if ( !isSuccessMasterRequest.Invoke() ) { yield break; }

		// ステージレベル取得
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(true);
		levelRequest.Invoke();
		yield return new WaitUntil( () => { return !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy(); } );
		// エラーの場合は取得に失敗しているので、このまま抜けて終わる
		if ( !isSuccessLevelRequest.Invoke() ) { yield break; }


		// 特別ステージ画面へ遷移
		Menu.MenuSubRoot.ChangeMenu( (int)Menu.MENU_ID.SPECIAL , false , 0 );

		// UnityEngine.Object.FindObjectOfTypeの処理には何フレームか必要だったので先に処理しておく
		yield return new WaitForEndOfFrame();
		// FindObjectOfType is retried every frame until it succeeds, because the special root may
		// not exist right after ChangeMenu.
		MenuSpecialRoot root = null;
		yield return new WaitUntil( () =>
		{
			root = UnityEngine.Object.FindObjectOfType<MenuSpecialRoot>();
			return root != null;
		} );

		// moveToLevelSelectの時には先に遷移が済んでいることが必要なので、次フレームに処理しておく
		moveToLevelSelect( root );
	}

	/// <summary>
	/// ミッション達成済みの項目を選択 : ブラウザで外部を開く系
	/// </summary>
	private IEnumerator StartAcireMissionApiForBrowse(MissionInfo info)
	{
		// とりあえず達成済みに
		info.status = MissionInfo.Status.Recieved;

		// Posts the mission kind and ID, then polls each frame until the client is idle.
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_POST, (int)info.missionKind, info.missionId);

		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			yield return null;
		}

		// api成功してたら
		if (SCAPI_MissionPost.Data.RESULT == 1)
		{
			// ミッション画面を再描画
			this.StartSetupMission();

			// ブラウザで開く
			string url = info.browseUrl;
			// After a successful post the list is rebuilt. A non-empty URL then opens through an
			// external-link popup when missionParam2 is 1, and directly in the browser otherwise.
			if (!string.IsNullOrEmpty(url))
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				// 外部リンクポップアップ遷移か、即ブラウザ遷移
				if (info.missionParam2 == 1) {
					Menu.MenuSubRoot.OpenPopup(Menu.POPUP_ID.NORMAL, url, true );
				} else {
					SYVERIOApplication.OpenURL(url);
				}
			}
		}
	}

	/// <summary>
	/// ミッション達成済みの項目を選択
	/// </summary>
	private IEnumerator StartAcireMissionAPI(MissionInfo info)
	{
		// とりあえず達成済みに
		info.status = MissionInfo.Status.Recieved;

		// Normal missions are claimed by ID only, while daily and term missions both use the term
		// endpoint with the mission day and ID. The matching completed count in the summary is
		// lowered by one locally straight away.
		if (info.missionType == MissionInfo.Type.Normal)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_ACIRE_NORMAL, info.missionId);
			SCAPI_SummaryInfomation.Data.COMPLETED_NORMAL_MISSION_COUNT--;
		}
		else if (info.missionType == MissionInfo.Type.Daily)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_ACIRE_TERM, info.missionDay, info.missionId);
			SCAPI_SummaryInfomation.Data.COMPLETED_DAILY_MISSION_COUNT--;
		}
		else if (info.missionType == MissionInfo.Type.Term)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_ACIRE_TERM, info.missionDay, info.missionId);
			SCAPI_SummaryInfomation.Data.COMPLETED_TERM_MISSION_COUNT--;
		}

		// ローカルのサマリー情報を最新のAPI値に更新
		SingletonMonoBehaviour<ServerClient>.Instance.ResetRequestedTime(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
		// 次モーションに映っても問題ないように、プレゼント情報も再取得
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_LIST);

		// Waits for every queued request, including the present box reload, before rebuilding the
		// list.
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) { yield return null; }
		StartSetupMission();
	}


	/// <summary>
	/// ミッションリスト毎表示を行う
	/// </summary>
	private void StartSetupMission()
	{
		// Hides the notice first. If the scroll tween is disabled and its factor is 0, the list is
		// rebuilt at once; otherwise the tween plays backward and the rebuild waits for it to
		// finish.
		tweenNotice.Play(false);

		if (!tweenScroll.enabled && tweenScroll.tweenFactor == 0)
		{
			SetupMission();
		}
		else
		{
			tweenScroll.Play(false);
			EventDelegate.Set(tweenScroll.onFinished, () =>
			{
				// The handler rebuilds only when the play that finished was backward, and clears
				// itself either way; Set replaces any handler already attached, including one from
				// checkMissionPopup.
				if (tweenScroll.direction == AnimationOrTween.Direction.Reverse)
				{
					SetupMission();
				}
				tweenScroll.onFinished.Clear();
			});
		}
	}

	private void SetupMission()
	{
		// Mode chooses the normal or term data and view chooses the received or in-progress list;
		// hidden missions are then filtered out.
		var infos = new List<MissionInfo>();
		if(missionMode == MissionMode.Normal)
        {
			infos = viewMode == ViewMode.Recieved ? SCAPI_MissionList_Normal.Data.RECEIVED_USER_MISSION_LIST : SCAPI_MissionList_Normal.Data.USER_MISSION_LIST;
        }
		else
        {
			infos = viewMode == ViewMode.Recieved ? SCAPI_MissionList_Term.Data.RECEIVED_USER_TERM_MISSION_LIST : SCAPI_MissionList_Term.Data.USER_TERM_MISSION_LIST;
        }
		
		// ミッション表示OFFになっている時はそもそも表示しない
		infos = infos.Where(i => !i.Hide).ToList();

		// 必要な数Matrixののpanelを用意する
		while (list.Count < infos.Count)
		{
			// Missing views are cloned under the table, and surplus ones are destroyed and removed
			// from the end, so afterwards the pool size equals the number of missions.
			var obj = NGUITools.AddChild(table.gameObject, prefabMissionItem);
			list.Add(obj.gameObject.GetComponent<UIViewMissionItem>());
		}

		// 不要な分は破棄
		if (list.Count > infos.Count)
		{
			// For example, 5 views and 3 missions remove 2 views starting at index 3.
			int i_index = infos.Count;
			int i_count = list.Count - infos.Count;
			list.GetRange(i_index, i_count).ForEach(i=>Destroy(i.gameObject));
			list.RemoveRange(i_index, i_count);
		}

		// 各パネルに情報を設定していく
		for (int i = 0; i < list.Count; i++)
		{
			var item = list[i];
			// After Setup, each shown item's seen key is built from its missionId and missionDay.
			if (i < infos.Count)
			{
				item.gameObject.SetActive(true);
				item.Setup(infos[i]);
			}
			else
			{
				item.gameObject.SetActive(false);
			}

			// 達成NEWは、ミッションの個別IDと日付キーで
			// セットチェックしているので、
			// ミッションを表示した時に既読扱いにしていくよう変更
			PlayerPrefs.SetInt(
				string.Format(
					MenuMission.PrefsKey_MissionNew,
					item.info.missionId,
					item.info.missionDay),
				1); // もう明示的に見たタイミングで更新するので、変更後の値は実質使われない
		}

		// リポジション設定
		table.Reposition();
		// Repositioning the table and then resetting the scroll view moves the rebuilt list back
		// to its start.
		scroll.ResetPosition();

		// もし達成の通知合ったら表示
		if (tweenHasUnrecieveReward) { tweenHasUnrecieveReward.Play(viewMode == ViewMode.Recieved && (SCAPI_SummaryInfomation.hasUnrecievedReward_Normal || SCAPI_SummaryInfomation.hasUnrecievedReward_Term)); }
		// The combined badge shows only in the received view and only when either type has
		// unclaimed rewards. Each per-type badge shows only in the unreceived view, for its own
		// type.
		if (tweenHasUnrecieveReward_Normal) { tweenHasUnrecieveReward_Normal.Play(viewMode == ViewMode.Unrecieved && SCAPI_SummaryInfomation.hasUnrecievedReward_Normal); }
		if (tweenHasUnrecieveReward_Term) { tweenHasUnrecieveReward_Term.Play(viewMode == ViewMode.Unrecieved && SCAPI_SummaryInfomation.hasUnrecievedReward_Term); }

		// An empty list, or one in which no item can display, plays the no-display notice. The
		// term received view instead sets the receive count text while playing the notice
		// backward.
		if (infos.Count == 0 || infos.All(x => !x.canDisplay))
		{
			tweenNotice.Play(true);
			labelNotice.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "mission_no_display_notice");
		}
		else if (missionMode == MissionMode.Term && viewMode == ViewMode.Recieved)
		{
			tweenNotice.Play(false);
			labelNotice.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "mission_recieve_count_notice");
		}

		// The forward play reveals the list, and its finish is the event checkMissionPopup waits
		// for.
		tweenScroll.Play(true);
	}

	/// <summary>
	/// コラボボタン押した時
	/// </summary>
    public void OnClickCroProButton()
	{
		// Plays the OK sound and opens the collaboration mission menu only when the config flag is
		// exactly 1.
		if(SCAPI_Config.Data.GAME_CONFIG.enabledCroProCollaboration == 1)
        {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			// コラボ専用メニューに遷移
			Menu.MenuSubRoot.ChangeMenu((int)Menu.MENU_ID.CRO_PRO_MISSION, false);			
        }
	}
}
