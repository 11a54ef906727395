/*
 * Drives the episode-2 rail map menu screen. On start it either plays the opening event, or it
 * fetches stage, goddess-piece and ranking data and then builds one map area per area entry plus
 * an end area, placed below, at or above the center around the area that holds the selected stage.
 * Every area lives in railmapList and the centered one in currentArea. Area callbacks for stage
 * taps, symbol taps, drags and swipes all come back here, and area switches run as timed tween
 * coroutines. A pending stage unlock locks the menu, plays an unlock event and walks the player
 * symbol to the new stage before unlocking. Tapping a stage opens an info panel whose OK button
 * checks AP and card capacity, routing shortfalls through chained common popups that retry the
 * dive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RailmapRoot : MonoBehaviour
{
    /// <summary>
    /// Parent under which every area, the end area included, is instantiated by CreateArea and
    /// CreateEndArea.
    /// </summary>
    [SerializeField]
    private GameObject railmapParent;
    [SerializeField]
    private GameObject railmapPrefab;
    /// <summary>
    /// Instantiated once, as the area stored under key 9999 in railmapList.
    /// </summary>
    [SerializeField]
    private GameObject railmapEndAreaPrefab;
    [SerializeField]
    private GameObject railmapStageInfoPrefab;
    /// <summary>
    /// Instantiated as a child of this object each time OpenUserInfoPopup runs, for the player's
    /// own symbol, friend symbols and friend ranking rows.
    /// </summary>
    [SerializeField]
    private GameObject userInfoPopupPrefab;
    [SerializeField]
    private GameObject crownScorePrefab;
    /// <summary>
    /// Instantiated once in Start as a separate free-moving player symbol, which the unlock
    /// coroutines show, tween between positions and hide again.
    /// </summary>
    [SerializeField]
    private GameObject playerSymbolPrefab;

    /// <summary>
    /// Currently open stage info panel, replaced on every stage tap. Update only honours the
    /// Android back key while this compares equal to null.
    /// </summary>
    private RailmapStageInfo railmapStageInfo = null;

    /// <summary>
    /// Areas keyed by area id, with the end area under 9999. The switch and drag handlers index it
    /// directly with ids handed back by the areas, so an id not present here throws
    /// KeyNotFoundException there.
    /// </summary>
    private Dictionary<int, Railmap_Ep2> railmapList = new Dictionary<int, Railmap_Ep2>();

    /// <summary>
    /// The centered area. It is set while building in Start and reassigned at the end of each
    /// area-switch coroutine, after the old area has been stopped.
    /// </summary>
    private Railmap_Ep2 currentArea = null;

    /// <summary>
    /// Layout scale handed to every area's Initialize. It stays 1 unless Awake detects the 5x8
    /// aspect.
    /// </summary>
    private float offsetScale = 1f;

    /// <summary>
    /// Separate symbol used only for unlock animations. It stays hidden except while a tween is
    /// running.
    /// </summary>
    private RailmapPlayerSymbol railmapPlayerSymbolEffect = null;

    private MenuLoginBonusCheck loginBonusCheck;
    /// <summary>
    /// Gates loginBonusCheck.Update in Update. It is cleared while the opening, a stage unlock or a
    /// goddess unlock is pending, and set again when the map is idle.
    /// </summary>
    private bool callLoginBonusCheckUpdateMethod;

    /// <summary>
    /// Runs before Start, so offsetScale is final before any area is initialized with it.
    /// </summary>
    private void Awake()
    {
        if (RootViewController.aspect5x8)
        {
            offsetScale = 1.109375f * RootViewController.fr;
        }

        loginBonusCheck = new MenuLoginBonusCheck();
    }

    private void Start()
    {
        // The opening plays only when episode 2 was never started and stage 1 of the shown episode
        // and grade is not cleared. If the flag is false but stage 1 is already cleared, the
        // normal map branch runs instead.
        if (SaveData.Data.isStartedEpisode2 == false && SaveData.IsClearStage(SaveData.Stage(SaveData.Data.showEpisodeId, SaveData.Data.showGradeMode, 1)) == false)
        {
            // Op演出
            SingletonMonoBehaviour<EventManager>.Instance.Start("op", 2, 0, 0, true, null);
            // The flag is saved immediately so the opening is not replayed on the next entry.
            SaveData.Data.isStartedEpisode2 = true;
            SaveData.Save();

            // No map is built in this branch, so login bonus polling stays off.
            callLoginBonusCheckUpdateMethod = false;
        }
        else
        {
            Menu.MenuSubRoot.SetMenuBGAnimator_menu(Constant.SUB_MENU.MENU_RAILMAP_EP2_ROOT);

            // Marked in memory only; unlike the opening branch, this branch does not call
            // SaveData.Save.
            SaveData.Data.isStartedEpisode2 = true;

            // HARD is forced back to NORMAL before the stage lookup and the API requests, because
            // all of them read showGradeMode.
            if (SaveData.Data.showGradeMode == GradeMode.HARD)
            {
                SaveData.Data.showGradeMode = GradeMode.NORMAL;
            }

            // The connecting popup stays up for the whole fetch and is hidden at the start of
            // Start_After.
            SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);

            // Everything inside this lambda runs only after the three requests in StartAPICall
            // have finished.
            StartCoroutine(Start_Before(() =>
            {
                // Emptied first so that the Add calls below start from an empty dictionary.
                railmapList.Clear();

                // The player's current stage is derived from the shown episode, the shown grade
                // and SelectStageNo; it decides which area becomes the center.
                var playerPosition = SaveData.Stage(SaveData.Data.showEpisodeId, SaveData.Data.showGradeMode, SaveData.SelectStageNo);

                bool hasCenterArea = false;

                // Areas are walked in ascending key order, and hasCenterArea flips once the
                // player's area is seen. Example: with keys 1, 2, 3 and the player in area 2, area
                // 1 goes to the bottom, area 2 to the center and area 3 to the top.
                foreach (var keyValue in SingletonMonoBehaviour<RootController>.Instance.mapData.AreaDataList.OrderBy(x => x.Key))
                {
                    var railmapArea = CreateArea(keyValue.Key, keyValue.Value);

                    // Some area must contain the player's stage. Otherwise currentArea stays null
                    // and the first currentArea call after the loop throws.
                    if (railmapArea.IsContainStageId(playerPosition.StageId))
                    {
                        currentArea = railmapArea;
                        hasCenterArea = true;
                    }
                    else
                    {
                        if (hasCenterArea)
                        {
                            // 中央エリアより後方のエリアの場合はtop側へ配置する
                            railmapArea.SetArea_Top();
                        }
                        else
                        {
                            // 中央エリアより前方のエリアの場合はbottom側へ配置する
                            railmapArea.SetArea_Bottom();
                        }
                    }

                    // Keys stored here are the ones the areas later pass back to OnMoveNextArea,
                    // OnMovePrevArea and OnDragArea.
                    railmapList.Add(keyValue.Key, railmapArea);
                }

                // top側の演出最後に表示する封印が解けたエリア用
                var endArea = CreateEndArea();
                endArea.SetArea_Top();
                // The end area always sits on the top side, beyond the highest real area. An area
                // whose key is also 9999 would make this Add throw ArgumentException.
                railmapList.Add(9999, endArea);

                // 中央へ配置する
                currentArea.SetArea_Center();
                // 中央エリアの演出は再生する
                currentArea.StartDecoration();
                // プレイヤーアイコンを配置する
                currentArea.SetupPlayerSymbol(playerPosition.StageId);
                // Ping-pong animation and scrolling are enabled first; the unlock branch below
                // turns both off again when an unlock is pending.
                currentArea.PlayPlayerSymbolPingPong();
                currentArea.UnLockStageScroll();

                //舞台よりステージマップを背面にする
                currentArea.ChangeDepthToBottom();

                // Polling starts here, but the unlock and goddess branches below can switch it
                // back off in the same pass.
                callLoginBonusCheckUpdateMethod = true;


                // 封印
                if (SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedStageNo > 0)
                {
                    // The unlocked stage is shown sealed, and scrolling and the menu stay locked
                    // until StartStageUnlockEvent or one of its coroutines resets UnlockedStageNo
                    // to 0 and releases them.
                    currentArea.CloseStage(SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedStageNo);
                    currentArea.LockStageScroll();
                    Menu.Instance.IsLock = true;

                    callLoginBonusCheckUpdateMethod = false;

                    currentArea.StopPlayerSymbolPingPong();

                }

                // 女神解放
                if (SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedGoddesID > 0)
                {
                    Menu.Instance.IsLock = true;

                    callLoginBonusCheckUpdateMethod = false;

                    // The callback runs when the event manager fires the "UNLOCK" trigger. It
                    // resets UnlockedGoddesID to 0 so that a later Start does not register the
                    // goddess unlock again.
                    SingletonMonoBehaviour<EventManager>.Instance.RegisterTriggerEvent("UNLOCK", () =>
                    {
                        currentArea.StartUnLockGoddess();
                        SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedGoddesID = 0;
                    });
                }

                // BGM再生
                currentArea.PlayBGM();

                // プレイヤーアイコン(ステージ解放演出用)
                railmapPlayerSymbolEffect = NGUITools.AddChild(gameObject, playerSymbolPrefab).GetComponent<RailmapPlayerSymbol>();

                // Takes the diver in slot 0 of the current party. If its DiverID is not in
                // DiverSets, the effect symbol is left uninitialized but is still hidden below.
                var userIndex = SaveData.GetPartySetsIndex(SaveData.Data.partyIndex, 0);
                var diverInfo = SaveData.GetDiverInfoIndex(userIndex);
                if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfo.DiverID))
                {
                    var diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
                    railmapPlayerSymbolEffect.Initialize(diverData);
                    railmapPlayerSymbolEffect.StopPlayerIconPingPong();
                }
                // Kept hidden until an unlock coroutine positions it and turns it on.
                railmapPlayerSymbolEffect.gameObject.SetActive(false);

                // Start_After runs only after the map exists, so friend symbols can be applied to
                // every area and the unlock event finds currentArea set.
                StartCoroutine(Start_After(() =>
                {
                }));
            }));

            // Set synchronously, before the data fetch above has completed.
            Menu.MenuSubRoot.toBackTab = 90;
        }
    }

    private void Update()
    {
        // Back is ignored while a stage info panel is open. Otherwise it plays the OK sound and
        // returns to the home menu.
        if (SingletonMonoBehaviour<MenuSystem>.Instance.IsPressBackKey_Android() &&
            railmapStageInfo == null)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.HOME_ROOT);
        }

        if (callLoginBonusCheckUpdateMethod)
        {
            // Polled every frame, but only while no opening or unlock sequence has switched the
            // flag off.
            loginBonusCheck.Update();
        }
    }

    /// <summary>
    /// Every area is wired to the same root handlers. Decorations are stopped at creation so that
    /// only the centered area, started explicitly in Start or after a switch, animates.
    /// </summary>
    private Railmap_Ep2 CreateArea(int areaId, AreaData areaData)
    {
        var prefab = NGUITools.AddChild(railmapParent, railmapPrefab);
        var railmapArea = prefab.GetComponent<Railmap_Ep2>();
        // Initialize runs before the ranking data and callbacks are attached.
        railmapArea.Initialize(areaData, offsetScale);
        railmapArea.SetFriendScoreRanking(SCAPI_StageInfo.FriendHighScoreRankingData);
        railmapArea.OnClickStageCallback += OnClickStageSymbol;
        railmapArea.OnClickPlayerCallback += OnClickPlayerSymbol;
        railmapArea.OnClickFriendCallback += OnClickFriendSymbol;
        railmapArea.OnMoveNextArea += OnMoveNextArea;
        railmapArea.OnMovePrevArea += OnMovePrevArea;
        railmapArea.OnMoveResetArea += OnMoveResetArea;
        railmapArea.OnDragArea += OnDragArea;
        railmapArea.StopDecoration();

        return railmapArea;
    }

    /// <summary>
    /// Built like CreateArea from the end-area prefab, with an empty AreaData. The Railmap_Ep2_End
    /// component is returned as Railmap_Ep2 so the root treats it like any other area.
    /// </summary>
    private Railmap_Ep2 CreateEndArea()
    {
        AreaData emptyAreaData = new AreaData();
        // The id matches the 9999 key under which Start stores this area.
        emptyAreaData.id = 9999;

        var prefab = NGUITools.AddChild(railmapParent, railmapEndAreaPrefab);
        var railmapArea = prefab.GetComponent<Railmap_Ep2_End>();
        railmapArea.Initialize(emptyAreaData, offsetScale);
        railmapArea.SetFriendScoreRanking(SCAPI_StageInfo.FriendHighScoreRankingData);
        railmapArea.OnClickStageCallback += OnClickStageSymbol;
        railmapArea.OnClickPlayerCallback += OnClickPlayerSymbol;
        railmapArea.OnClickFriendCallback += OnClickFriendSymbol;
        railmapArea.OnMoveNextArea += OnMoveNextArea;
        railmapArea.OnMovePrevArea += OnMovePrevArea;
        railmapArea.OnMoveResetArea += OnMoveResetArea;
        railmapArea.OnDragArea += OnDragArea;
        railmapArea.StopDecoration();

        return railmapArea;
    }


    /// <summary>
    /// Handles a tap on a stage: moves the player symbol, records the selection and builds a fresh
    /// stage info panel with its buttons and ranking.
    /// </summary>
    private void OnClickStageSymbol(RailmapStageSymbol stageSymbol)
    {
        var target = SaveData.Stage(stageSymbol.StageData.stageInfo.id);
        // Taps on stages that are not open do nothing: no symbol move, no selection change and no
        // panel.
        if (SaveData.IsOpenStage(target) == false) return;
		
		// プレイヤーのステージ移動を開始すると自動スクロールが始まるためプレイヤー移動をする前に他エリアで停止しておく
        foreach (var keyValue in railmapList)
        {
            keyValue.Value.DisablePlayerSymbol();
        }

		// プレイヤー移動
        currentArea.SetPlayerSymbol(stageSymbol.StageData.stageInfo.id);

        // The selection is written to SaveData here, and later popups read SelectStageId back to
        // retry GoToDive.
        int stageId = stageSymbol.StageData.stageInfo.id;
        SaveData.StageInfo targetStage = SaveData.Stage(stageId);
        SaveData.SelectStageId = targetStage.StageId;
        SaveData.SelectStageNo = targetStage.StageNo;

        // MEMO:ステージ情報が表示されていない時に出る
        railmapStageInfo = NGUITools.AddChild(gameObject, railmapStageInfoPrefab).GetComponent<RailmapStageInfo>();
        // Moved onto the prefab's layer, presumably so it renders on the same layer as the prefab;
        // the call follows the same pattern as the other popups.
        MenuUtil.SetLayer(railmapStageInfo.gameObject, railmapStageInfoPrefab.layer);

        // ステージ情報
        railmapStageInfo.SetStageData(stageSymbol.StageData.stageInfo);
        // Shows the saved star count, or 0 when no saved stage was found.
        railmapStageInfo.SetCrown(targetStage != null ? targetStage.StarNum : 0);

        // ドロップアイテム
        railmapStageInfo.SetDropItems(stageId);

        // ボーナスアイテム
        railmapStageInfo.SetBonusItem(stageId);

        // 隠し財宝 (クリア後にサブストーリーのクエストがあるステージのみ隠し財宝を表示する)
        if (SaveData.IsClearStage(stageId) && SCAPI_StageInfo.HasSubstoryQuest(stageId))
        {
            // Shown only when the stage is cleared and has a substory quest; both must hold,
            // otherwise the section is turned off.
            railmapStageInfo.SetSubstory(stageId);
        }
        else
        {
            railmapStageInfo.SubstoryOff();
        }

        // ジェム
        railmapStageInfo.SetGems(stageSymbol.StageData);

        // 採取ボタン
        if (SaveData.IsClearStage(stageId))
        {
            // The recollection button is only offered for cleared stages.
            railmapStageInfo.RecollectionButtonOn();
            railmapStageInfo.SetRecollectionButton((_, cbp) =>
            {
                var eventManager = SingletonMonoBehaviour<EventManager>.Instance;

                // Raised before any event starts, whichever branch runs below.
                SingletonMonoBehaviour<GlobalParamObject>.Instance.isEventRecollectionFlag = true;
                // Checks whether stageId equals the StageNo of the last stage in any saved area.
                // If it does, the dive event is started with a witch_unlock clear trigger.
                if (SaveData.Data.areaList.Any(_area => _area.Stage[_area.Stage.Count - 1].StageNo == stageId))
                {
                    // エリアを解放した場合
                    eventManager.reserveClearTrigger = "witch_unlock";
                    eventManager.Start("dive", stageId, 0, 0, true, null);
                }
                else
                {
                    SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType = 0;
                    // If the non-forced Start reports false, clear_stg is requested and the scene
                    // changes straight to MpEvent. Otherwise the clear trigger and its two
                    // parameters are reserved and the dive event is started again with the true
                    // flag.
                    if (!eventManager.Start("dive", stageId, 0, 0, false, null))
                    {
                        eventManager.Request("clear_stg", stageId, 0);
                        // シナリオがない場合は直接メインに遷移
                        SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpEvent", false);
                    }
                    else
                    {
                        eventManager.reserveClearTrigger = "clear_stg";
                        eventManager.reserveClearTriggerParam0 = stageId;
                        eventManager.reserveClearTriggerParam1 = 1;
                        eventManager.Start("dive", stageId, 0, 0, true, null);
                    }
                }

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            }, 0);
        }
        else
        {
            railmapStageInfo.RecollectionButtonOff();
        }

        // OKボタン
        railmapStageInfo.SetOkButton((_, cbp) =>
        {
            // GoToDive may open a shortfall popup instead of leaving the map, but the closing
            // animation runs in either case.
            GoToDive(stageSymbol);

            // 閉じるアニメーション
            MenuUtil.SetBool(railmapStageInfo.gameObject, null, "switch", false);
        }, 0);

        // 王冠ボタン
        railmapStageInfo.SetCrownButton((_, cbp) =>
        {
            OpenCrownScorePopup();
        }, 0);

        // 閉じるボタン
        railmapStageInfo.SetCloseButton((_, cbp) =>
        {
            // Guards against the handler firing when no panel is referenced.
            if (railmapStageInfo == null)
            {
                return;
            }

            // 閉じるアニメーション
            MenuUtil.SetBool(railmapStageInfo.gameObject, null, "switch", false);
            // Friend ranking is cleared before destruction.
            railmapStageInfo.ClearFriendRanking();
            Destroy(railmapStageInfo);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
        }, 0);

        // リーダーボード
        LoadScoreRanking(SaveData.SelectStageId, () =>
        {
            var sv = railmapStageInfo.GetFriendRanking().GetScrollViewController();
            //ロードしてきたフレンドランキングの情報を渡す     
            railmapStageInfo.SetFriendRankingData(SCAPI_StageInfoRanking.Data);
            //func設定
            railmapStageInfo.OnClickFriendRankingCallback = OnClickFriendRanking;
        });

        // Setting "switch" to true plays the opening animation; the close paths set it back to
        // false.
        MenuUtil.SetBool(railmapStageInfo.gameObject, null, "switch", true);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_stageselect01A", true);
    }

    private void OnClickPlayerSymbol()
    {
        // The player's own symbol opens the popup for the saved user id.
        OpenUserInfoPopup(SaveData.Data.USER_ID);
    }

    private void OnClickFriendSymbol(SCAPI_FriendList._FRIEND_LIST friendData)
    {
        OpenUserInfoPopup(friendData.friend_user_id);
    }

    private void OnClickFriendRanking(int friendUserId)
    {
        OpenUserInfoPopup(friendUserId);
    }

    /// <summary>
    /// Called by an area that wants to move to the following area.
    /// </summary>
    private void OnMoveNextArea(int nextAreaId)
    {
        StartCoroutine(OnMoveNextAreaIEnumerator(nextAreaId));
    }

    /// <summary>
    /// Brings nextAreaId to the center and pushes the current area down. Both areas refuse
    /// scrolling for the whole 0.6 seconds of the two tweens.
    /// </summary>
    private IEnumerator OnMoveNextAreaIEnumerator(int nextAreaId)
    {
        currentArea.LockStageScroll();
        railmapList[nextAreaId].LockStageScroll();

        // 遷移先のエリアが前に来るような位置へ前もって配置する
        railmapList[nextAreaId].SetMapPosition_Top();

        // 遷移先のエリアを移動
        railmapList[nextAreaId].MoveArea_ToCenter();
        //　movetweeenの時間まで待つ
        yield return new WaitForSeconds(0.3f);

        // 遷移元のエリアを移動
        currentArea.MoveArea_ToBottom();
        //　movetweeenの時間まで待つ
        yield return new WaitForSeconds(0.3f);

        // 次のエリアへ切り替えた後のことを行う
        currentArea.ChangeDepthToDefault();
        // Depth and decorations are reset on the outgoing area before currentArea is reassigned,
        // so these calls still reach the old area.
        currentArea.StopDecoration();
        railmapList[nextAreaId].StartDecoration();
        currentArea.UnLockStageScroll();
        railmapList[nextAreaId].UnLockStageScroll();
        // From here on, every handler and unlock coroutine targets the new area.
        currentArea = railmapList[nextAreaId];
        currentArea.PlayBGM();

        // 配置状態だった舞台の場合一部を強制停止しているので再度開始する
        currentArea.ChangeDepthToBottom();
    }

    /// <summary>
    /// Called by an area that wants to move to the preceding area.
    /// </summary>
    private void OnMovePrevArea(int prevAreaId)
    {
        StartCoroutine(OnMovePrevAreaIEnumerator(prevAreaId));
    }

    /// <summary>
    /// Mirror of OnMoveNextAreaIEnumerator: the target comes in from the bottom side and the
    /// current area leaves toward the top.
    /// </summary>
    private IEnumerator OnMovePrevAreaIEnumerator(int prevAreaId)
    {
        currentArea.LockStageScroll();
        railmapList[prevAreaId].LockStageScroll();

        // 遷移先のエリアが前に来るような位置へ前もって配置する
        railmapList[prevAreaId].SetMapPosition_Bottom();

        // 遷移先のエリアを移動
        railmapList[prevAreaId].MoveArea_ToCenter();
        //　movetweeenの時間まで待つ
        yield return new WaitForSeconds(0.3f);

        // 遷移元のエリアを移動
        currentArea.MoveArea_ToTop();
        //　movetweeenの時間まで待つ
        yield return new WaitForSeconds(0.3f);

        // 次のエリアへ切り替えた後のことを行う
        currentArea.ChangeDepthToDefault();
        currentArea.StopDecoration();
        railmapList[prevAreaId].StartDecoration();
        currentArea.UnLockStageScroll();
        railmapList[prevAreaId].UnLockStageScroll();
        currentArea = railmapList[prevAreaId];
        currentArea.PlayBGM();

        // 配置状態だった舞台の場合一部を強制停止しているので再度開始する
        currentArea.ChangeDepthToBottom();
    }

    /// <summary>
    /// Cancels a partial swipe by tweening the current area back to the center and the touched
    /// neighbour back to its side.
    /// </summary>
    private void OnMoveResetArea(int joinAreaId)
    {
        // 現在のエリアを元の位置に戻す
        currentArea.MoveArea_ToCenter();
        // 次のエリアを元の位置に戻す
        if (railmapList.ContainsKey(joinAreaId))
        {
            var prevArea = railmapList[joinAreaId];
            var nextArea = railmapList[joinAreaId];

            // A neighbour equal to the next-area id returns to the top and one equal to the
            // previous-area id returns to the bottom. Any other id is left where it is.
            if (joinAreaId == currentArea.GetNextAreaId())
            {
                prevArea.MoveArea_ToTop();
            }
            else if (joinAreaId == currentArea.GetPrevAreaId())
            {
                nextArea.MoveArea_ToBottom();
            }
        }
    }

    /// <summary>
    /// Drag deltas go to the neighbour area named by joinAreaId; that id must be a key in
    /// railmapList.
    /// </summary>
    private void OnDragArea(Vector2 delta, int joinAreaId)
    {
        railmapList[joinAreaId].DragArea(delta);
    }

    /// <summary>
    /// Waits for all startup requests, then invokes the callback that builds the map.
    /// </summary>
    private IEnumerator Start_Before(Action callback = null)
    {
        yield return StartCoroutine(StartAPICall());

        callback.Call();
    }

    /// <summary>
    /// Hides the connecting popup and starts the unlock sequence without waiting for it. Only the
    /// friend-list fetch is awaited before the callback.
    /// </summary>
    private IEnumerator Start_After(Action callback = null)
    {
        SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();

        if (SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedStageNo > 0)
        {
            StartCoroutine(StageUnlockEvent());
        }

        yield return StartCoroutine(API_FriendList());

        callback.Call();
    }

    /// <summary>
    /// ステージ解放演出
    /// </summary>
    private IEnumerator StageUnlockEvent()
    {
        //少し待つ
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(WaitEventActive());

        string trigger = "result_unlock_stg";
        // The event parameter is the unlocked stage number minus one. Example: UnlockedStageNo 12
        // gives param0 11.
        int param0 = SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedStageNo - 1;
        int param1 = 0;
        int param2 = 0;
        // If this trigger with these parameters was already registered as executed, the event is
        // not replayed and the symbol animation starts at once.
        if (SingletonMonoBehaviour<EventManager>.Instance.ContainsExecuteEvent(trigger, param0, param1))
        {
            StartStageUnlockEvent();
        }
        else
        {
            // Registered before starting, so a later visit with the same parameters takes the
            // branch above.
            SingletonMonoBehaviour<EventManager>.Instance.RegistorExecuteEvent(trigger, param0, param1);
            SingletonMonoBehaviour<EventManager>.Instance.Start(trigger, param0, param1, param2, true, () =>
            {
                // Unity reports a destroyed component as null, so the animation is skipped if this
                // root was destroyed before the event finished.
                if (this != null)
                {
                    StartStageUnlockEvent();
                }
            });
        }
    }

    /// <summary>
    /// ステージ解放
    /// </summary>
    private void StartStageUnlockEvent()
    {
        // Three cases: the unlocked stage is in the current area (in-area walk), a next area
        // exists (cross-area walk), or neither, in which case the unlock is cleared without
        // animation.
        if (currentArea.IsContainStageId(SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedStageNo))
        {
            StartCoroutine(UnLockStageEventIEnumerator(SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedStageNo));
        }
        else if (currentArea.ExistNextArea())
        {
            StartCoroutine(UnLockAreaEventIEnumerator(SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedStageNo));
        }
        else
        {
            // 解放済処理
            SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedStageNo = 0;
            Menu.Instance.IsLock = false;
            currentArea.UnLockStageScroll();
            currentArea.PlayPlayerSymbolPingPong();

            callLoginBonusCheckUpdateMethod = true;
        }
    }

    /// <summary>
    /// 同一エリア内の解放演出
    /// </summary>
    /// <param name="unlockStageNo"></param>
    /// <returns></returns>
    private IEnumerator UnLockStageEventIEnumerator(int unlockStageNo)
    {
        // The effect symbol starts at the currently selected stage, waits one second for the
        // area's unlock animation, then tweens to the unlocked stage while the area's own symbol
        // is hidden.
        currentArea.StartUnlockStageEvent(unlockStageNo);
        railmapPlayerSymbolEffect.transform.localPosition = currentArea.GetStagePositionToRoot(SaveData.Data.selectStageId);
        // 解放演出の時間分待つ
        yield return new WaitForSeconds(1f);
        railmapPlayerSymbolEffect.gameObject.SetActive(true);
        railmapPlayerSymbolEffect.PlayTweenPosition(currentArea.GetStagePositionToRoot(SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedStageNo));
        currentArea.DisablePlayerSymbol();

        // 移動時間分待つ
        yield return new WaitForSeconds(1f);

        // After the one-second tween the area's symbol takes over at the new stage and the effect
        // symbol is hidden.
        currentArea.SetPlayerSymbol(SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedStageNo);
        currentArea.PlayPlayerSymbolPingPong();
        railmapPlayerSymbolEffect.gameObject.SetActive(false);

        // The new stage becomes the selection, then UnlockedStageNo is reset, scrolling and the
        // menu are released, and login-bonus polling resumes.
        SaveData.StageInfo stage = SaveData.Stage(unlockStageNo);
        SaveData.SelectStageId = stage.StageId;
        SaveData.SelectStageNo = stage.StageNo;
        SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedStageNo = 0;
        currentArea.UnLockStageScroll();
        Menu.Instance.IsLock = false;

        callLoginBonusCheckUpdateMethod = true;
    }

    /// <summary>
    /// エリアを跨いだ解放演出
    /// </summary>
    /// <param name="unlockStageNo"></param>
    /// <returns></returns>
    private IEnumerator UnLockAreaEventIEnumerator(int unlockStageNo)
    {
        // 現在のエリアから画面外へ移動
        railmapPlayerSymbolEffect.transform.localPosition = currentArea.GetStagePositionToRoot(SaveData.Data.selectStageId);
        // 解放演出の時間分待つ
        yield return new WaitForSeconds(1f);
        railmapPlayerSymbolEffect.gameObject.SetActive(true);
        // Tweens the effect symbol toward local (0, 650), upward from the current area, while the
        // area's own symbol is hidden.
        railmapPlayerSymbolEffect.PlayTweenPosition(new Vector3(0, 650f));
        currentArea.DisablePlayerSymbol();

        // 移動時間分待つ
        yield return new WaitForSeconds(1f);

        railmapPlayerSymbolEffect.gameObject.SetActive(false);
        // The tween is reset after hiding so that the next PlayTweenPosition starts fresh.
        railmapPlayerSymbolEffect.ResetTweenPosition();

        int nextArea = currentArea.GetNextAreaId();
        // Yielding the coroutine directly makes this walk wait for the full 0.6-second area switch
        // before continuing.
        yield return OnMoveNextAreaIEnumerator(nextArea);

        // エリア移動の時間分待つ、
        yield return new WaitForSeconds(0.5f);

        // 誤動作防止の為、非表示にする
        foreach (var keyValue in railmapList)
        {
            keyValue.Value.DisablePlayerSymbol();
        }

        railmapPlayerSymbolEffect.gameObject.SetActive(true);
        // The effect symbol re-enters from (0, -650), mirroring its exit, and tweens to the
        // unlocked stage in the new current area.
        railmapPlayerSymbolEffect.transform.localPosition = new Vector3(0, -650f);
        railmapPlayerSymbolEffect.PlayTweenPosition(currentArea.GetStagePositionToRoot(unlockStageNo));
        // 最後の移動時間分待つ
        yield return new WaitForSeconds(1f);

        currentArea.SetPlayerSymbol(unlockStageNo);
        currentArea.PlayPlayerSymbolPingPong();
        // The real symbol is shown 0.1 seconds before the effect symbol is hidden, so no frame is
        // left without a symbol.
        yield return new WaitForSeconds(0.1f);
        railmapPlayerSymbolEffect.gameObject.SetActive(false);

        SaveData.StageInfo stage = SaveData.Stage(unlockStageNo);
        SaveData.SelectStageId = stage.StageId;
        SaveData.SelectStageNo = stage.StageNo;
        SingletonMonoBehaviour<GlobalParamObject>.Instance.UnlockedStageNo = 0;
        currentArea.UnLockStageScroll();
        Menu.Instance.IsLock = false;

        callLoginBonusCheckUpdateMethod = true;
    }

    /// <summary>
    /// API通信
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartAPICall()
    {
        // The requests run one after another; each waits until ServerClient is no longer busy
        // before the next is sent.
        yield return StartCoroutine(API_StageInfo());
        yield return StartCoroutine(API_GoddessPiece());
        yield return StartCoroutine(API_RankingList());
    }

    /// <summary>
    /// ステージ情報：取得
    /// </summary>
    private IEnumerator API_StageInfo()
    {
        // Requests stage info for the shown episode and grade, which Start already normalized to
        // NORMAL.
        SingletonMonoBehaviour<ServerClient>.Instance.Request_STAGE_INFO(SaveData.Data.showEpisodeId, SaveData.Data.showGradeMode);
        yield return StartCoroutine(WaitAPIBusy());
    }

    /// <summary>
    /// 女神の欠片取得数
    /// </summary>
    /// <returns></returns>
    private IEnumerator API_GoddessPiece()
    {
        SingletonMonoBehaviour<ServerClient>.Instance.Request_GODDESS_PIECE(SaveData.Data.showEpisodeId, SaveData.Data.showGradeMode);
        yield return StartCoroutine(WaitAPIBusy());
    }

    /// <summary>
    /// フレンド情報
    /// </summary>
    /// <returns></returns>
    private IEnumerator API_FriendList()
    {
        // The string parameter is set on ServerClient before the FRIEND_LIST request is issued.
        SingletonMonoBehaviour<ServerClient>.Instance.currentStringParam = "0/0";
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_LIST);
        yield return StartCoroutine(WaitAPIBusy());

        // フレンド情報を更新して反映
        foreach (var keyValue in railmapList)
        {
            // Accepted friends are applied to every area in the list, the end area included.
            keyValue.Value.InitializeFriendSymbol(SCAPI_FriendList.Data.FRIEND_LIST_ACCEPTED);
        }
    }

    /// <summary>
    /// ランキング一覧
    /// </summary>
    /// <returns></returns>
    private IEnumerator API_RankingList()
    {
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.RANKING_LIST);
        yield return StartCoroutine(WaitAPIBusy());
    }

    private void LoadScoreRanking(int stageId, Action callback)
    {
        // Runs the ranking request as a coroutine so the caller returns immediately.
        StartCoroutine(API_StageInfoRanking(stageId, callback));
    }

    /// <summary>
    /// ステージのランキング情報
    /// </summary>
    /// <returns></returns>
    private IEnumerator API_StageInfoRanking(int stageId, Action callback)
    {
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.STAGE_INFO_RANKING, stageId);
        yield return StartCoroutine(WaitAPIBusy());
        // Invoked without a null check, so the callback must not be null.
        callback();
    }

    /// <summary>
    /// Polls once per frame until ServerClient reports it is idle.
    /// </summary>
    private IEnumerator WaitAPIBusy()
    {
        while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
        {
            yield return null;
        }
    }

    /// <summary>
    /// イベント演出中かチェックする
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitEventActive()
    {
        // Polls once per frame until the event manager reports no active event.
        while (SingletonMonoBehaviour<EventManager>.Instance.IsActive())
        {
            yield return null;
        }
    }

    /// <summary>
    /// ユーザ情報ポップアップを開く
    /// </summary>
    /// <param name="userId"></param>
    private void OpenUserInfoPopup(int userId)
    {
        // The popup is parented to this root and moved to the prefab's layer before the profile is
        // loaded.
        PopUserInfo popUserInfo = NGUITools.AddChild(gameObject, userInfoPopupPrefab).GetComponent<PopUserInfo>();
        MenuUtil.SetLayer(popUserInfo.gameObject, userInfoPopupPrefab.layer);
        popUserInfo.initUserProfile(userId);
    }

    /// <summary>
    /// 王冠スコアのポップアップを開く
    /// </summary>
    private void OpenCrownScorePopup()
    {
        // 王冠説明ポップアップ
        popup_crown_score popupCrownScore = NGUITools.AddChild(gameObject, crownScorePrefab).GetComponent<popup_crown_score>();
        MenuUtil.SetLayer(popupCrownScore.gameObject, crownScorePrefab.layer);
        // Looks up the selected stage in StageInfoSet; an id missing there throws
        // KeyNotFoundException. The three star scores are passed on as the crown thresholds.
        MapData.StageInfo mapStageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[SaveData.Data.selectStageId];
        popupCrownScore.Initialize(SaveData.Data.showEpisodeId, mapStageInfo.star1_score, mapStageInfo.star2_score, mapStageInfo.star3_score);
        // OK only starts closing; destruction and the sound happen in OnClose.
        popupCrownScore.OnClickOkButton += () => { popupCrownScore.Close(); };
        popupCrownScore.OnClose += () =>
        {
            Destroy(popupCrownScore.gameObject);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        };
        popupCrownScore.Open();
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    /// <summary>
    /// Checks run in a fixed order: AP beyond even a full refill, then card overflow, then plain AP
    /// shortage. Only when all pass is the stage stored and the menu switched.
    /// </summary>
    private void GoToDive(RailmapStageSymbol stageSymbol)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

        // 開始条件：APデメリットのチェック
        var currentAP = SaveData.Data.ap !=
                        SaveData.Data.apMax ? SaveData.Data.ap + SaveData.Data.apMax : SaveData.Data.apMax;
        if (stageSymbol.StageData.stageInfo.use_ap > currentAP)
        {
            // AP全回復でもAP不足
            CostAPMaxOverPopup();
        }
        else if (SaveData.IsCardMax(true, 0))
        {
            // カードあふれた
            StartCoroutine(CardMaxOverPopup());
        }
        else if (stageSymbol.StageData.stageInfo.use_ap > SaveData.Data.ap)
        {
            // AP不足チェック
            StartCoroutine(EmptyAPPopup());
        }
        else
        {
            // 開始
            SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo = stageSymbol.StageData.ToAreaStageInfo();
            SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType = 0;
            SingletonMonoBehaviour<GlobalParamObject>.Instance.GameCleard = false;
            SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueEnable = true;
            railmapStageInfo.ClearFriendRanking();
            Menu.Instance.ActiveHeader(false);

            Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.BRIEFING_FRIEND_SELECT, false);
        }
    }

    #region COMMON_POPUP

    // 1ボタンのみのポップアップを開く
    private void OpenCommon1ButtonPopup(string title, string message, Action OnClickButton)
    {
        // After OpenPopup, the popup is found by its clone name under this object's parent. It
        // must exist there when OpenPopup returns, or the .gameObject access throws.
        Menu.MenuSubRoot.OpenPopup(4, null, false);

        GameObject popupObject =
            gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;

        var button = popupObject.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
        if (button != null)
        {
            button.callBackParam = 0;
            // The button callback ignores its arguments and just runs the supplied action.
            button.callBack = (_, cpb) =>
            {
                OnClickButton();
            };
            button.enableBack();
        }

        MenuUtil.LabelText(popupObject, "pos/title_txt", title, false);
        MenuUtil.LabelText(popupObject, "pos/txt", message, false);
    }

    // 2ボタンのポップアップを開く
    private void OpenCommon2ButtonPopup(string title, string message, Action OnClickYesButton, Action OnClickNoButton)
    {
        // Same lookup pattern as the one-button popup, but for the two-button clone, with separate
        // yes and no actions.
        Menu.MenuSubRoot.OpenPopup(5, null, false);

        GameObject popupObject =
            gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;

        var noButton = popupObject.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
        if (noButton != null)
        {
            noButton.callBackParam = 0;
            noButton.callBack = (_, cpb) =>
            {
                OnClickNoButton();
            };
            noButton.enableBack();
        }

        var yesButton = popupObject.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
        if (yesButton != null)
        {
            yesButton.callBackParam = 0;
            yesButton.callBack = (_, cpb) =>
            {
                OnClickYesButton();
            };
        }

        MenuUtil.LabelText(popupObject, "pos/title_txt", title, false);
        MenuUtil.LabelText(popupObject, "pos/txt", message, false);
    }

    // 2ボタンのポップアップを開く
    private void OpenCommon2ButtonPopup(string title, string message, string yesButtonText, Action OnClickYesButton, Action OnClickNoButton)
    {
        // Same as the overload above, but it also relabels the yes button with yesButtonText.
        Menu.MenuSubRoot.OpenPopup(5, null, false);

        GameObject popupObject =
            gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;

        var noButton = popupObject.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
        if (noButton != null)
        {
            noButton.callBackParam = 0;
            noButton.callBack = (_, cpb) =>
            {
                OnClickNoButton();
            };
            noButton.enableBack();
        }

        var yesButton = popupObject.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
        if (yesButton != null)
        {
            yesButton.callBackParam = 0;
            yesButton.callBack = (_, cpb) =>
            {
                OnClickYesButton();
            };
        }

        MenuUtil.LabelText(popupObject, "pos/title_txt", title, false);
        MenuUtil.LabelText(popupObject, "pos/txt", message, false);
        MenuUtil.LabelText(popupObject, "pos/btn_yes/ok_txt", yesButtonText, false);
    }

    // 3つボタンのポップアップを開く
    private void OpenCommon3ButtonPopup(
        string title, string message, string button1Text, string button2Text, string button3Text,
        Action OnClick1Button, Action OnClick2Button, Action OnClick3Button, Action OnClickClose)
    {
        // Wires three action buttons and a close button, then writes the title, message and all
        // three button labels.
        Menu.MenuSubRoot.OpenPopup(6, null, false);

        GameObject popupObject =
            gameObject.transform.Find("../common_popup_3btn(Clone)").gameObject;

        var button1 = popupObject.transform.Find("pos/btn_01")
            .GetComponent<ButtonObject>();
        if (button1 != null)
        {
            button1.callBackParam = 0;
            button1.callBack = (_, cpb) =>
            {
                OnClick1Button();
            };
        }

        var button2 = popupObject.transform.Find("pos/btn_02")
            .GetComponent<ButtonObject>();
        if (button2 != null)
        {
            button2.callBackParam = 0;
            button2.callBack = (_, cpb) =>
            {
                OnClick2Button();
            };
        }

        var button3 = popupObject.transform.Find("pos/btn_03")
            .GetComponent<ButtonObject>();
        if (button3 != null)
        {
            button3.callBackParam = 0;
            button3.callBack = (_, cpb) =>
            {
                OnClick3Button();
            };
        }

        var closeButton = popupObject.transform.Find("pos/btn_close")
            .GetComponent<ButtonObject>();
        if (closeButton != null)
        {
            closeButton.callBack = (_, cpb) =>
            {
                OnClickClose();
            };
        }

        MenuUtil.LabelText(popupObject, "pos/title_txt", title, false);
        MenuUtil.LabelText(popupObject, "pos/txt", message, false);
        MenuUtil.LabelText(popupObject, "pos/btn_01/txt", button1Text, false);
        MenuUtil.LabelText(popupObject, "pos/btn_02/txt", button2Text, false);
        MenuUtil.LabelText(popupObject, "pos/btn_03/txt", button3Text, false);
    }

    /// <summary>
    /// Plays the OK sound and closes the active menu popup; callers open follow-up popups only
    /// after WaitClosePopup has seen it gone.
    /// </summary>
    private void CloseCommonPopup()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        Menu.MenuSubRoot.ClosePopup();
    }

    /// <summary>
    /// Polls once per frame until no menu popup is active.
    /// </summary>
    private IEnumerator WaitClosePopup()
    {
        while (Menu.MenuSubRoot.IsPopupActive())
        {
            yield return null;
        }
    }

    /// <summary>
    /// Shown when the stage cost exceeds even a full AP refill; the only button closes the popup.
    /// </summary>
    private void CostAPMaxOverPopup()
    {
        // AP不足
        OpenCommon1ButtonPopup(
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_error_short_ap_title"),
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_cost_apmax_over"),
            () =>
            {
                CloseCommonPopup();
            });
    }

    /// <summary>
    /// カードあふれたポップアップを開く
    /// カードを既存総数以上を持っている時の処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator CardMaxOverPopup()
    {
        // Waits for any open popup to close first so that this popup does not collide with it.
        yield return StartCoroutine(WaitClosePopup());

        OpenCommon3ButtonPopup(
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_error_diver_count_over_title"),
            string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_error_diver_count_over_txt"), SaveData.GetCardOverNum()),
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_pop_extend_btn"),
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_pop_intension_btn"),
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_pop_sell_btn"),
            () => // 拡張
            {
                CloseCommonPopup();
                // Extending leads to the limit popup once the frame count reaches
                // DIVER_FRAME_BUY_NUM; otherwise it leads to the purchase confirmation.
                if (SaveData.IsCardFrameMax(SaveData.DIVER_FRAME_BUY_NUM))
                {
                    // 拡張可能回数限界
                    StartCoroutine(MaxDiverSlotPopup());
                }
                else
                {
                    // 確認
                    StartCoroutine(BuyDiverSlotPopup());
                }
            },
            () => // 強化
            {
                CloseCommonPopup();
                Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.POWERUP_ROOT);
            },
            () => // 売却
            {
                CloseCommonPopup();
                Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_NEW_DIVERLIST);
                // Sell mode is set right after switching to the diver list, so the list opens in
                // sell mode.
                Menu.Instance.bDiversViewSellMode = true; // 一覧を売却状態にする
            },
            () => // 閉じる
            {
                CloseCommonPopup();
            }
        );
    }


    /// <summary>
    /// これ以上拡張できないポップアップを開く
    /// </summary>
    /// <returns></returns>
    private IEnumerator MaxDiverSlotPopup()
    {
        // Shown when no further slot extension is possible.
        yield return StartCoroutine(WaitClosePopup());

        OpenCommon1ButtonPopup(
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_diver_count_over_title"),
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_diver_count_over_txt"),
            () =>
            {
                CloseCommonPopup();
            });
    }

    /// <summary>
    /// ダイバーのスロット拡張を確認するポップアップを開く
    /// </summary>
    /// <returns></returns>
    private IEnumerator BuyDiverSlotPopup()
    {
        yield return StartCoroutine(WaitClosePopup());

        // With at least one drop the popup offers to spend it; with none it offers the shop
        // instead.
        if (SaveData.GetDCNum() > 0)
        {
            // ドロップをスロットの拡張に使う
            OpenCommon2ButtonPopup(
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_buy_title"),
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_use_drop_txt"),
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_drop_btn"),
                () =>
                {
                    CloseCommonPopup();
                    // The success popup appears only after the purchase request has completed and
                    // the confirmation popup has closed.
                    StartCoroutine(API_BuyDiverSlot(() =>
                    {
                        StartCoroutine(BuyDiverSlotOK());
                    }));
                },
                () =>
                {
                    CloseCommonPopup();
                });
        }
        else
        {
            // ドロップが足りない
            OpenCommon2ButtonPopup(
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_buy_title"),
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_buy_drop_txt"),
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_go_to_shop_btn"),
                () =>
                {
                    CloseCommonPopup();
                    Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.SHOP_ROOT); // ドロップの追加へ
                },
                () =>
                {
                    CloseCommonPopup();
                });
        }
    }

    /// <summary>
    /// ダイバーのスロットを拡張に成功したポップアップを開く
    /// </summary>
    /// <returns></returns>
    private IEnumerator BuyDiverSlotOK()
    {
        yield return StartCoroutine(WaitClosePopup());

        // Shows the new card cap; OK retries GoToDive for the selected stage, so every check runs
        // again.
        OpenCommon1ButtonPopup(
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_extend_diver_title"),
            String.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_extend_diver_txt"), SaveData.Data.CardMax),
            () =>
            {
                CloseCommonPopup();
                GoToDive(currentArea.GetStageSymbol(SaveData.SelectStageId));
            });
    }

    /// <summary>
    /// ダイバースロットを拡張をAPIに投げる
    /// </summary>
    /// <returns></returns>
    private IEnumerator API_BuyDiverSlot(Action callback)
    {
        // Sends the slot purchase, waits for the server, then waits for popups to close before
        // running the optional callback.
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_DIVER_WAKU);
        yield return StartCoroutine(WaitAPIBusy());

        yield return StartCoroutine(WaitClosePopup());

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// APが足りないポップアップを開く
    /// </summary>
    /// <returns></returns>
    private IEnumerator EmptyAPPopup()
    {
        yield return StartCoroutine(WaitClosePopup());

        // Item 1001 is checked first and, if held, preferred over drops; with neither the shop is
        // offered.
        SaveData.ItemInfo itemInfo = SaveData.FindItem(1001);
        if (itemInfo != null && itemInfo.ItemNum > 0)
        {
            // APリカバリーを消費してAPを回復する ドロップを消費するよりも優先
            OpenCommon2ButtonPopup(
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_error_short_ap_title"),
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_ap_heal_txt"),
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_ap_heal_btn"),
                () =>
                {
                    CloseCommonPopup();
                    // After recovery, a confirmation popup appears whose OK button retries
                    // GoToDive for the selected stage.
                    StartCoroutine(API_UseAPHealItem(() =>
                    {
                        OpenCommon1ButtonPopup(
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_recovery_ap_title"),
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_recovery_ap_txt"),
                            () =>
                            {
                                CloseCommonPopup();
                                GoToDive(currentArea.GetStageSymbol(SaveData.SelectStageId));
                            });
                    }));
                },
                () =>
                {
                    CloseCommonPopup();
                });
        }
        else if (SaveData.GetDCNum() > 0)
        {
            // ドロップを消費してAPを回復する
            OpenCommon2ButtonPopup(
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_error_short_ap_title"),
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_drop_txt"),
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_drop_btn"),
                () =>
                {
                    CloseCommonPopup();
                    CloseCommonPopup();
                    // Uses the SHOP_AP request instead of the item request; the follow-up popup
                    // and retry are the same as in the item branch.
                    StartCoroutine(API_UseAPHeal(() =>
                    {
                        OpenCommon1ButtonPopup(
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_recovery_ap_title"),
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_recovery_ap_txt"),
                            () =>
                            {
                                CloseCommonPopup();
                                GoToDive(currentArea.GetStageSymbol(SaveData.SelectStageId));
                            });
                    }));
                },
                () =>
                {
                    CloseCommonPopup();
                });
        }
        else
        {
            // ドロップが足りない
            OpenCommon2ButtonPopup(
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_error_short_ap_title"),
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_buy_drop_txt"),
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_go_to_shop_btn"),
                () =>
                {
                    CloseCommonPopup();
                    Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.SHOP_ROOT); // ドロップの追加へ
                },
                () =>
                {
                    CloseCommonPopup();
                });
        }
    }

    /// <summary>
    /// APリカバリーの消費をを含めたAPの回復をAPIに投げる
    /// </summary>
    /// <returns></returns>
    private IEnumerator API_UseAPHealItem(Action callback)
    {
        // Only reached from the branch that confirmed item 1001 exists with a positive count. Both
        // requests are queued before a single wait for the server.
        SaveData.ItemInfo itemInfo = SaveData.FindItem(1001);
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.ITEM_USE, itemInfo.ID, 1);

        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);

        yield return StartCoroutine(WaitAPIBusy());

        yield return StartCoroutine(WaitClosePopup());

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// APの回復をAPIに投げる
    /// </summary>
    /// <returns></returns>
    private IEnumerator API_UseAPHeal(Action callback)
    {
        // Sends one AP recovery request, then waits for the server and for popups to close before
        // the optional callback.
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_AP);

        yield return StartCoroutine(WaitAPIBusy());

        yield return StartCoroutine(WaitClosePopup());

        if (callback != null)
        {
            callback();
        }
    }

    #endregion


    /// <summary>
    /// 続いてアドベンチャーをタップした処理
    /// </summary>
    public void ChangeEpisode1()
    {
        // Ignored while the menu is locked, which includes the time a stage or goddess unlock is
        // pending.
        if (Menu.Instance.IsLock)
        {
            return;
        }
        StartCoroutine(ChangeEpisodeIEnumerator());
    }

    private IEnumerator ChangeEpisodeIEnumerator()
    {
        // Switches the shown episode to 1 and re-requests stage info and goddess pieces for it,
        // waiting for both before the sound and the map-select menu.
        SaveData.Data.showEpisodeId = 1;
        SingletonMonoBehaviour<ServerClient>.Instance.Request_STAGE_INFO(SaveData.Data.showEpisodeId, SaveData.Data.showGradeMode);
        SingletonMonoBehaviour<ServerClient>.Instance.Request_GODDESS_PIECE(SaveData.Data.showEpisodeId, SaveData.Data.showGradeMode);
        yield return StartCoroutine(WaitAPIBusy());

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 24);
        Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MAP_SELECT);
    }
}
