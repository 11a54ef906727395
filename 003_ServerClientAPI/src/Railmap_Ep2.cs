/*
 * Builds and runs one scrollable rail map area. Initialize lays out backgrounds, rails and the
 * stage, goddess and player symbols from AreaData and wires the edge-drag handlers; the public
 * methods then place or move the player symbol, attach friend data and move the whole area. Stage
 * symbols are kept in a dictionary keyed by stage id, which every lookup uses. A drag held at
 * either end of the scroll range builds up in positionOffset until release either moves to the
 * next or previous area or resets. Area moves run through one TweenPosition, and isAreaChangeing
 * blocks new moves until it finishes.
 */
using Gallerex.Sdk.Util;
using ServerClientAPI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RailMap;

public class Railmap_Ep2 : MonoBehaviour
{

    /// <summary>
    /// Size of the accumulated edge drag that a release must go past before OnDragEndArea changes
    /// area, e.g. an offset of -100 passes while -50 resets.
    /// </summary>
    private const int AreaChangeThreshold = 80;
    #region serialize

    [SerializeField]
    UIPanel railmapPanel;
    [SerializeField]
    UIPanel stagePanel;
    [SerializeField]
    UIScrollView stageScrollView;
    [SerializeField]
    BoxCollider stageBoxCollider;
    [SerializeField]
    UITable stageTable;
    [SerializeField]
    RailmapDepth stageDepth;
    [SerializeField]
    protected UIPanel bgPanel;
    [SerializeField]
    UIScrollView bgScrollView;
    [SerializeField]
    UITable bgTable;
    [SerializeField]
    RailmapDepth bgDepth;
    [SerializeField]
    RailmapDepth decorationDepth;

    [SerializeField]
    GameObject backGroundTextureBaseObject;
    [SerializeField]
    GameObject railmapStageSymbolPrefab;
    [SerializeField]
    GameObject railmapGoddessSymbolePrefab;
    [SerializeField]
    GameObject railmapPlayerSymbolPrefab;
    [SerializeField]
    GameObject railmapFriendSymbolPrefab;

    [SerializeField]
    GameObject railmapDecorationRootPrefab;

    [SerializeField]
    RailmapAreaChangeDragEvent railmapAreaChangeDragEvent;

    [SerializeField]
    protected TweenPosition tweenPosition;

    #endregion

    #region Event

    public Action<RailmapStageSymbol> OnClickStageCallback { get; set; }
    public Action OnClickPlayerCallback { get; set; }
    public Action<SCAPI_FriendList._FRIEND_LIST> OnClickFriendCallback { get; set; }
    /// <summary>
    /// Called during edge drags with the raw delta and the id of the area on that side.
    /// </summary>
    public Action<Vector2, int> OnDragArea { get; set; }
    public Action<int> OnMoveNextArea { get; set; }
    public Action<int> OnMovePrevArea { get; set; }
    /// <summary>
    /// Receives an area id; a release that changes nothing calls it twice, first with nextArea and
    /// then with prevArea.
    /// </summary>
    public Action<int> OnMoveResetArea { get; set; }

    /// <summary>
    /// Fires the same next and previous callbacks as a finished drag, but without the threshold or
    /// scroll bar checks.
    /// </summary>
    public void RequestMoveNextAreaEvent()
    {
        OnMoveNextArea.Call(areaData.nextArea);
    }

    public void RequestMovePrevAreaEvent()
    {
        OnMovePrevArea.Call(areaData.prevArea);
    }
    #endregion Event

    /// <summary>
    /// Filled only by Initialize; every lookup by stage id goes through it.
    /// </summary>
    readonly Dictionary<int, RailmapStageSymbol> stageSymbolDictionary = new Dictionary<int, RailmapStageSymbol>();
    RailmapPlayerSymbol railmapPlayerSymbol;
    RailmapGoddessSymbol railmapGoddessSymbol;
    RailmapDecorationRoot railmapDecorationRoot = null;

    /// <summary>
    /// Set by MoveArea and cleared only by the tween finished callback registered in Initialize;
    /// while it is true, MoveArea ignores new requests.
    /// </summary>
    protected bool isAreaChangeing = false;
    AreaData areaData;
    /// <summary>
    /// Running sum of the vertical drag given to DragArea; MoveArea sets it back to 0.
    /// </summary>
    float positionMove = 0f;
    /// <summary>
    /// Drag built up while the background scroll bar sits at 0 or 1; OnDragEndArea reads its sign
    /// and size, and sets it back to zero whenever it acts.
    /// </summary>
    Vector2 positionOffset = Vector2.zero;

    /// <summary>
    /// Pair of panel depths for one layer, applied by ChangeDepthToBottom and ChangeDepthToDefault.
    /// </summary>
    [Serializable]
    class RailmapDepth
    {
        public int Bottom;
        public int Default;
    }

    protected float scale;
    /// <summary>
    /// Special stage ids: the player symbol methods put StageBegin at (0,0) and StageEnd at
    /// (0,4000), and a nextArea equal to StageEnd makes ExistNextArea return false.
    /// </summary>
    public const int StageBegin = 0;
    public const int StageEnd = 9999;
    /// <summary>
    /// Must run before the other members, since they read areaData and the symbols made here.
    /// Children are built in this order: backgrounds, rails, clip widths, stage symbols, goddess,
    /// player. It ends by scrolling to 1 and wiring the drag and tween callbacks.
    /// </summary>
    public void Initialize(AreaData _areaData, float _scale)
    {
        areaData = _areaData;
        scale = _scale;

        foreach (AreaData.BgData bgData in areaData.bgList)
        {
            // bgテクスチャ生成
            var bgTexture = NGUITools.AddChild(bgScrollView.gameObject, backGroundTextureBaseObject).GetComponent<UITexture>();
            bgTexture.gameObject.SetActive(true);

            // Background sizes are scaled and then cut to int, e.g. 333 × 1.5 = 499.5 gives 499;
            // overlays and rails below use their data sizes unscaled.
            float width = bgData.width * scale;
            float height = bgData.height * scale;
            bgTexture.SetDimensions((int)width, (int)height);
            {
                var assetFile = bgData.image;
                // The texture is assigned only when the load callback fires, so it stays blank
                // until then; assetFile and bgTexture are declared inside the loop, so each
                // callback fills its own texture.
                UnitySingleton<GameResourceManager>.Instance.LoadTexture(assetFile, () =>
                {
                    bgTexture.mainTexture = UnitySingleton<GameResourceManager>.Instance.Texture(assetFile);
                });
            }

            // overlayテクスチャ生成
            foreach (AreaData.ImageDataBase overlayData in bgData.overlay)
            {
                // Overlays are parented to their background texture, so they follow it.
                var overlayTexture = NGUITools.AddChild(bgTexture.gameObject, backGroundTextureBaseObject).GetComponent<UITexture>();
                overlayTexture.gameObject.SetActive(true);
                overlayTexture.SetDimensions(overlayData.width, overlayData.height);
                {
                    var assetFile = overlayData.image;
                    UnitySingleton<GameResourceManager>.Instance.LoadTexture(assetFile, () =>
                    {
                        overlayTexture.mainTexture = UnitySingleton<GameResourceManager>.Instance.Texture(assetFile);
                    });
                }
            }

            bgTable.Reposition();
        }

        foreach (AreaData.RailmapData railData in areaData.railList)
        {
            // railテクスチャ生成
            var texture = NGUITools.AddChild(stageTable.gameObject, backGroundTextureBaseObject).GetComponent<UITexture>();
            texture.gameObject.SetActive(true);
            string assetFile = railData.image;
            texture.SetDimensions(railData.width, railData.height);
            stageTable.Reposition();

            UnitySingleton<GameResourceManager>.Instance.LoadTexture(assetFile, () =>
            {
                texture.mainTexture = UnitySingleton<GameResourceManager>.Instance.Texture(assetFile);
            });
        }

        // SetScale multiplies the clip widths again on each call, so it runs once after all
        // backgrounds and rails are laid out.
        SetScale(scale);

        // stageSymbol配置
        foreach (AreaData.StageData stageData in areaData.stageList)
        {
            // Stage symbols go under the stage scroll view, not the table, and take their x and y
            // straight from the stage data at 0.8 scale.
            var stageSymbol = NGUITools.AddChild(stageScrollView.gameObject, railmapStageSymbolPrefab).GetComponent<RailmapStageSymbol>();
            stageSymbol.gameObject.SetActive(true);
            stageSymbol.transform.localPosition = new Vector3(stageData.x, stageData.y);
            stageSymbol.transform.localScale = new Vector3(0.8f, 0.8f);
            stageSymbol.Initialize(stageData);
            stageSymbol.SetScrollView(stageScrollView);
            stageSymbol.OnClickCallback += OnClickStage;

            // Stage ids must be unique in stageList, because Dictionary.Add throws
            // ArgumentException on a repeated key.
            stageSymbolDictionary.Add(stageData.id, stageSymbol);
        }

        // Without goddess data railmapGoddessSymbol stays unset, so StartUnLockGoddess is only for
        // areas that have one.
        if (areaData.goddess != null)
        {
            // goddessSymbolを配置する
            railmapGoddessSymbol = NGUITools.AddChild(stageScrollView.gameObject, railmapGoddessSymbolePrefab).GetComponent<RailmapGoddessSymbol>();
            railmapGoddessSymbol.gameObject.SetActive(true);
            railmapGoddessSymbol.transform.localPosition = new Vector3(areaData.goddess.x, areaData.goddess.y);

            railmapGoddessSymbol.Initialize(areaData.goddess);

            // 女神開放状態
            var isUnlocked = SaveData.CheckGoddessID(areaData.goddess.id);
            railmapGoddessSymbol.SetUnLockedState(isUnlocked);

            // 欠片の数を確認しカウントする
            for (var i = 1; i <= 6; i++)
            {
                var flag = SaveData.GoddessPiece(areaData.id, i) > 0;
                railmapGoddessSymbol.SetPieceState(i, flag);
            }
        }

        // plr配置
        railmapPlayerSymbol = NGUITools.AddChild(stageScrollView.gameObject, railmapPlayerSymbolPrefab).GetComponent<RailmapPlayerSymbol>();
        {
            // ダイバーをセット
            int partyIndex = SaveData.GetPartySetsIndex(SaveData.Data.partyIndex, 0);
            SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoIndex(partyIndex);

            // The symbol is initialized only if the diver id is in DiverSets; if it is not, the
            // symbol is still created, wired for clicks and hidden.
            if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfo.DiverID))
            {
                DiversData.DiverData diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
                railmapPlayerSymbol.Initialize(diver);
            }
            railmapPlayerSymbol.OnClickCallback += OnClickPlayer;
            // Stays hidden until SetupPlayerSymbol or SetPlayerSymbol activates it.
            railmapPlayerSymbol.gameObject.SetActive(false);
        }

        // Starts both bars at 1, the value GetMapScrollPositionFromStageSymbol gives to low y
        // positions such as StageBegin's (0,0).
        SetMapPosition(1);

        // エリア変更ドラック処理
        railmapAreaChangeDragEvent.OnDragArea = (delta) =>
        {
            if (bgScrollView.verticalScrollBar.value == 0 && areaData.nextArea != 0)
            {
                positionOffset += delta;
                if (positionOffset.y <= 0)
                    stageScrollView.enabled = false;
                else
                    stageScrollView.enabled = true;
                OnDragArea.Call(delta, areaData.nextArea);
            }

            if (bgScrollView.verticalScrollBar.value == 1 && areaData.prevArea != 0)
            {
                positionOffset += delta;
                if (positionOffset.y >= 0)
                    stageScrollView.enabled = false;
                else
                    stageScrollView.enabled = true;
                OnDragArea.Call(delta, areaData.prevArea);
            }
        };
        // エリア変更ドラックを離した処理
        railmapAreaChangeDragEvent.OnDragEndArea = () =>
        {
            if (positionOffset.y < 0)
            {
                if (positionOffset.y < -AreaChangeThreshold)
                {
                    if (stageScrollView.verticalScrollBar.value <= 0f)
                    {
                        if (areaData.nextArea != 0)
                        {
                            // A terminal area never advances by drag, even when nextArea is set;
                            // it resets instead.
                            if (!areaData.terminal)
                            {
                                OnMoveNextArea.Call(areaData.nextArea);
                                positionOffset = Vector2.zero;
                                stageScrollView.enabled = true;
                            }
                            else
                            {
                                OnMoveResetArea.Call(areaData.nextArea);
                                OnMoveResetArea.Call(areaData.prevArea);
                                positionOffset = Vector2.zero;
                                stageScrollView.enabled = true;
                            }
                        }
                        else
                        {
                            OnMoveResetArea.Call(areaData.nextArea);
                            OnMoveResetArea.Call(areaData.prevArea);
                            positionOffset = Vector2.zero;
                            stageScrollView.enabled = true;
                        }
                    }
                    else
                    {
                        OnMoveResetArea.Call(areaData.nextArea);
                        OnMoveResetArea.Call(areaData.prevArea);
                        positionOffset = Vector2.zero;
                        stageScrollView.enabled = true;
                    }
                }
                else
                {
                    OnMoveResetArea.Call(areaData.nextArea);
                    OnMoveResetArea.Call(areaData.prevArea);
                    positionOffset = Vector2.zero;
                    stageScrollView.enabled = true;
                }
            }
            else if (positionOffset.y > 0)
            {
                if (positionOffset.y > AreaChangeThreshold)
                {
                    if (stageScrollView.verticalScrollBar.value >= 1f)
                    {
                        if (areaData.prevArea != 0)
                        {
                            OnMovePrevArea.Call(areaData.prevArea);
                            positionOffset = Vector2.zero;
                            stageScrollView.enabled = true;
                        }
                        else
                        {
                            OnMoveResetArea.Call(areaData.nextArea);
                            OnMoveResetArea.Call(areaData.prevArea);
                            positionOffset = Vector2.zero;
                            stageScrollView.enabled = true;
                        }
                    }
                    else
                    {
                        OnMoveResetArea.Call(areaData.nextArea);
                        OnMoveResetArea.Call(areaData.prevArea);
                        positionOffset = Vector2.zero;
                        stageScrollView.enabled = true;
                    }
                }
                else
                {
                    OnMoveResetArea.Call(areaData.nextArea);
                    OnMoveResetArea.Call(areaData.prevArea);
                    positionOffset = Vector2.zero;
                    stageScrollView.enabled = true;
                }
            }
        };

        // 戻り終了
        tweenPosition.AddOnFinished(() =>
        {
            isAreaChangeing = false;
        });
    }

    /// <summary>
    /// Needs Initialize first, since it walks the stage dictionary. A friend counts for a stage
    /// when any entry in its clear_stage_list matches the shown episode id, the shown grade mode
    /// and that stage's id. Each stage with at least one such friend gets one symbol at its
    /// position holding all of them, and the symbols are not stored in any field.
    /// </summary>
    public void InitializeFriendSymbol(List<SCAPI_FriendList._FRIEND_LIST> friendList)
    {
        foreach (var stageSymbolKvp in stageSymbolDictionary)
        {
            var stageSymbol = stageSymbolKvp.Value;
            var stageData = stageSymbol.StageData;
            var stageFriendList = friendList.Where(x => x.clear_stage_list.Any(y => y.episode_id == SaveData.Data.showEpisodeId &&
                                                                                    y.grade_mode == (int)SaveData.Data.showGradeMode &&
                                                                                    y.stage_clear == stageData.id)).ToList();

            if (stageFriendList.Count > 0)
            {
                var friendSymbol = NGUITools.AddChild(stageScrollView.gameObject, railmapFriendSymbolPrefab).GetComponent<RailmapFriendBaseSymbol>();
                friendSymbol.transform.localPosition = stageSymbol.transform.localPosition;
                friendSymbol.Initialize(stageFriendList);
                friendSymbol.OnClickCallback += OnClickFriend;
            }
        }
    }

    public void SetFriendScoreRanking(List<SCAPI_StageInfo._FRIEND_HIGH_SCORE_RANKING_DATA> friendHighScoreRankingData)
    {
        // Entries whose stage_id is not in this area are skipped.
        foreach (var data in friendHighScoreRankingData)
            if (stageSymbolDictionary.ContainsKey(data.stage_id))
                stageSymbolDictionary[data.stage_id].SetRankingData(data);
    }

    public bool IsContainStageId(int stageId)
    {
        if (stageSymbolDictionary.ContainsKey(stageId)) return true;
        else return false;
    }

    /// <summary>
    /// Both 0 and StageEnd count as no next area, e.g. a nextArea of 9999 returns false.
    /// </summary>
    public bool ExistNextArea()
    {
        if (areaData.nextArea == StageEnd)
            return false;

        return areaData.nextArea != 0;
    }

    /// <summary>
    /// StageSymbolを取得する
    /// </summary>
    /// <param name="stageId"></param>
    /// <returns></returns>
    public RailmapStageSymbol GetStageSymbol(int stageId)
    {
        // An unknown id logs an error and returns null.
        if (stageSymbolDictionary.ContainsKey(stageId))
        {
            return stageSymbolDictionary[stageId];
        }
        else
        {
            Debug.LogError("##### stage symbol not found. " + stageId);
            return null;
        }
    }

    /// <summary>
    /// 主人公のシンボルを取得する
    /// </summary>
    /// <returns></returns>
    public RailmapPlayerSymbol GetPlayerSybol()
    {
        return railmapPlayerSymbol;
    }

    /// <summary>
    /// 指定されたステージIDを閉じる
    /// </summary>
    /// <param name="stageId"></param>
    public void CloseStage(int stageId)
    {
        if (stageSymbolDictionary.ContainsKey(stageId))
        {
            stageSymbolDictionary[stageId].CloseStage();
        }
    }

    public void StartUnlockStageEvent(int stageId)
    {
        if (stageSymbolDictionary.ContainsKey(stageId))
        {
            stageSymbolDictionary[stageId].StartUnlockEvent();
        }
    }

    /// <summary>
    /// 主人公のPLRの位置をstageIdの位置に設定
    /// </summary>
    /// <param name="stageId"></param>
    public void SetupPlayerSymbol(int stageId)
    {
        // Unlike SetPlayerSymbol(int), a known stage also scrolls both maps to it. StageBegin and
        // StageEnd place the symbol at fixed points without scrolling, and any other id hides it.
        if (stageSymbolDictionary.ContainsKey(stageId))
        {
            var stageSymbol = stageSymbolDictionary[stageId];
            SetPlayerSymbol(stageSymbol);
            // マップ位置もあわせる
            SetMapPosition(GetMapScrollPositionFromStageSymbol(stageSymbol));
            railmapPlayerSymbol.gameObject.SetActive(true);
        }
        else if (stageId == StageBegin) // 最初
        {
            railmapPlayerSymbol.transform.localPosition = new Vector3(0, 0);
            railmapPlayerSymbol.gameObject.SetActive(true);
        }
        else if (stageId == StageEnd) // 最後
        {
            railmapPlayerSymbol.transform.localPosition = new Vector3(0, 4000);
            railmapPlayerSymbol.gameObject.SetActive(true);
        }
        else
        {
            //シンボル出現用ID（リザルトから直接遷移）
            railmapPlayerSymbol.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same placement rules as SetupPlayerSymbol, but the scroll position stays where it is.
    /// </summary>
    public void SetPlayerSymbol(int stageId)
    {
        if (stageSymbolDictionary.ContainsKey(stageId))
        {
            var stageSymbol = stageSymbolDictionary[stageId];
            SetPlayerSymbol(stageSymbol);

            railmapPlayerSymbol.gameObject.SetActive(true);
        }
        else if (stageId == StageBegin) // 最初
        {
            railmapPlayerSymbol.transform.localPosition = new Vector3(0, 0);
            railmapPlayerSymbol.gameObject.SetActive(true);
        }
        else if (stageId == StageEnd) // 最後
        {
            railmapPlayerSymbol.transform.localPosition = new Vector3(0, 4000);
            railmapPlayerSymbol.gameObject.SetActive(true);
        }
        else
        {
            //シンボル出現用ID（リザルトから直接遷移）
            railmapPlayerSymbol.gameObject.SetActive(false);
        }
    }

    void SetPlayerSymbol(RailmapStageSymbol stageSymbol)
    {
        railmapPlayerSymbol.transform.localPosition = stageSymbol.transform.localPosition;
        railmapPlayerSymbol.gameObject.SetActive(true);
    }

    public void StopPlayerSymbolPingPong()
    {
        railmapPlayerSymbol.StopPlayerIconPingPong();
    }

    public void PlayPlayerSymbolPingPong()
    {
        railmapPlayerSymbol.PlayPlayerIconPingPong();
    }

    /// <summary>
    /// 主人公のPLRをstageIdの位置に移動する
    /// </summary>
    /// <param name="stageId"></param>
    public void MovePlayerSymbol(int stageId)
    {
        // Animates instead of jumping; an id that is neither a stage here nor StageBegin or
        // StageEnd leaves the symbol as it is.
        if (stageSymbolDictionary.ContainsKey(stageId))
        {
            var stageSymbol = stageSymbolDictionary[stageId];
            railmapPlayerSymbol.PlayTweenPosition(stageSymbol.transform.localPosition);
        }
        else if (stageId == StageBegin) // 最初
        {
            railmapPlayerSymbol.PlayTweenPosition(new Vector3(0, 0));
        }
        else if (stageId == StageEnd) // 最後
        {
            railmapPlayerSymbol.PlayTweenPosition(new Vector3(0, 4000));
        }
    }

    /// <summary>
    /// ステージを指定マップ位置を取得
    /// </summary>
    /// <param name="symbol"></param>
    /// <returns></returns>
    float GetMapScrollPositionFromStageSymbol(RailmapStageSymbol symbol)
    {
        // Example: with a view height of 1000, rail heights adding up to 4000 and y = 2000, the
        // result is 1 - (2000 - 500) / (4000 - 1000) = 0.5. A y of 500 gives 1 and a y of 3500
        // gives 0. The result is not clamped, so symbols within half a view of either end give
        // values outside 0 to 1.
        var panelSize = stagePanel.GetViewSize().y;
        var diameter = panelSize / 2;
        return 1f - ((symbol.transform.localPosition.y - diameter) / (areaData.railList.Sum(x => x.height) - panelSize));
    }

    void SetMapPosition(float position)
    {
        // Both views get the same value, so the background scrolls in step with the stages.
        stageScrollView.ResetPosition();
        bgScrollView.ResetPosition();
        stageScrollView.verticalScrollBar.value = position;
        bgScrollView.verticalScrollBar.value = position;
    }

    /// <summary>
    /// ScrollBarと背景スクロールを同期させる
    /// </summary>
    public void OnValueChangeScrollView()
    {
        // The edge-drag handler reads the background bar, so it has to follow the stage bar.
        bgScrollView.verticalScrollBar.value = stageScrollView.verticalScrollBar.value;
    }

	void OnClickStage(RailmapStageSymbol stageSymbol)
	{
		if(OnClickStageCallback == null) return;
		OnClickStageCallback(stageSymbol);
	}

    void OnClickPlayer()
    {
        if (OnClickPlayerCallback != null)
        {
            OnClickPlayerCallback();
        }
    }

    void OnClickFriend(SCAPI_FriendList._FRIEND_LIST friendData)
    {
        OnClickFriendCallback.Call(friendData);
    }

    /// <summary>
    /// スクロールがロックされる
    /// </summary>
    public void LockStageScroll()
    {
        // DragArea also checks this collider, so area drags are ignored while scrolling is locked.
        stageBoxCollider.enabled = false;
    }

    /// <summary>
    /// スクロールがアンロックされる
    /// </summary>
    public void UnLockStageScroll()
    {
        stageBoxCollider.enabled = true;
    }

    /// <summary>
    /// 指定した位置へ動かす（下へ移動）
    /// </summary>
    public void MoveArea_ToTop()
    {
        // Both bars go to 0.99 and the area tweens to plus one view height; if a tween is still
        // running the move is skipped, but the bar change still happens.
        SetMapPosition(0.99f);
        MoveArea(new Vector3(0, railmapPanel.GetViewSize().y));
    }

    /// <summary>
    /// 指定した位置へ動かす（上へ移動）
    /// </summary>
    public void MoveArea_ToBottom()
    {
        // Mirror of MoveArea_ToTop: the bars go to 0.01 and the area tweens to minus one view
        // height.
        SetMapPosition(0.01f);
        MoveArea(new Vector3(0, -railmapPanel.GetViewSize().y));
    }

    public void MoveArea_ToCenter()
    {
        MoveArea(Vector3.zero);
    }

    void MoveArea(Vector3 pos)
    {
        // Only the finished callback set in Initialize clears this flag.
        if (isAreaChangeing) return;

        tweenPosition.from = transform.localPosition;
        tweenPosition.to = pos;

        // Moves shorter than 30 units end almost at once: from (0, 20) to zero the distance is 20,
        // so the duration is 0.01 s instead of 0.25 s.
        float duration = 0.25f;
        var distance = Vector3.Distance(transform.localPosition, pos);
        if (distance < 30)
        {
            duration = 0.01f;
        }

        isAreaChangeing = true;
        TweenPosition.Begin(tweenPosition.gameObject, duration, pos);
        // DragArea's sum starts again from zero after each move.
        positionMove = 0;
    }

    /// <summary>
    /// DEBUG用
    /// エリアの位置を上部に移動する
    /// </summary>
    public void SetArea_Top()
    {
        // エリア移動
        gameObject.transform.localPosition = new Vector3(0, railmapPanel.GetViewSize().y);
        // Jumps at once, with no tween and without touching isAreaChangeing, unlike
        // MoveArea_ToTop.
        SetMapPosition(0.99f);
    }

    /// <summary>
    /// エリアは移動せず、スクロールバーのみをエリアの座標へ移動する
    /// </summary>
    public void SetMapPosition_Top()
    {
        SetMapPosition(0.99f);
    }

    /// <summary>
    /// DEBUG用
    /// エリアの位置を下部に移動する
    /// </summary>
    public void SetArea_Bottom()
    {
        // エリア移動
        gameObject.transform.localPosition = new Vector3(0, -railmapPanel.GetViewSize().y);
        SetMapPosition(0.01f);
    }

    /// <summary>
    /// エリアは移動せず、スクロールバーのみをエリアの座標へ移動する
    /// </summary>
    public void SetMapPosition_Bottom()
    {
        SetMapPosition(0.01f);
    }

    /// <summary>
    /// 指定した位置へ動かす（中心）
    /// </summary>
    public void SetArea_Center()
    {
        // Instant, unlike MoveArea_ToCenter, and both scroll bars are left as they are.
        gameObject.transform.localPosition = Vector3.zero;
    }


    /// <summary>
    /// 女神の解放演出を開始する
    /// </summary>
    public void StartUnLockGoddess()
    {
        // Needs an area with goddess data, since Initialize creates this symbol only in that case.
        railmapGoddessSymbol.StartUnLockEvent();
    }

    public void StopDecoration()
    {
        // Does nothing when no decoration exists; otherwise it destroys the decoration and clears
        // the field.
        if (railmapDecorationRoot != null)
        {
            Destroy(railmapDecorationRoot.gameObject);
            railmapDecorationRoot = null;
        }
    }

    public void StartDecoration()
    {
        // ChangeDepthToBottom and ChangeDepthToDefault read this root's panel, so call them
        // between StartDecoration and StopDecoration.
        railmapDecorationRoot = NGUITools.AddChild(this.gameObject, railmapDecorationRootPrefab).GetComponent<RailmapDecorationRoot>();
        railmapDecorationRoot.Initialize(areaData.decorationList);
    }

    /// <summary>
    /// Area移動処理
    /// </summary>
    /// <param name="delta"></param>
    public void DragArea(Vector2 delta)
    {
        // Works only while the stage collider is enabled. Once the summed drag goes past a third
        // of the screen height, the area snaps to a fixed point: with a height of 1920, a sum
        // above 640 sets y to -1280 and one below -640 sets y to 1280. Smaller sums follow each
        // delta directly.
        if (stageBoxCollider.enabled)
        {
            positionMove += delta.y;
            if (Mathf.Abs(positionMove) > RootViewController.screenHeight / 3)
            {
                if (positionMove > 0)
                    transform.localPosition = new Vector3(transform.localPosition.x, -(RootViewController.screenHeight / 1.5f));
                else
                    transform.localPosition = new Vector3(transform.localPosition.x, RootViewController.screenHeight / 1.5f);
            }
            else
            {
                var moveVec = new Vector3(transform.localPosition.x, transform.transform.localPosition.y + delta.y);
                transform.localPosition = moveVec;
            }
        }
    }

    public void PlayBGM()
    {
        // Plays only when at least one stage of the area is open in the save data; otherwise
        // nothing is played.
        var isOpen = areaData.stageList.Any(x => SaveData.IsOpenStage(x.id));
        if (isOpen)
        {
            var bgmId = areaData.bgmId;
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(bgmId, 30);
        }
    }

    public void ChangeDepthToBottom()
    {
        stagePanel.depth = stageDepth.Bottom;
        bgPanel.depth = bgDepth.Bottom;
        railmapDecorationRoot.Panel.depth = decorationDepth.Bottom;
    }

    public void ChangeDepthToDefault()
    {
        stagePanel.depth = stageDepth.Default;
        bgPanel.depth = bgDepth.Default;
        railmapDecorationRoot.Panel.depth = decorationDepth.Default;
    }

    public void SetScale(float scale)
    {
        // Only the clip width (z) of the three panels is scaled, e.g. a width of 640 at scale 1.5
        // becomes 960; centre and height are kept.
        var regionRailMap = railmapPanel.baseClipRegion;
        railmapPanel.baseClipRegion = new Vector4(regionRailMap.x, regionRailMap.y, regionRailMap.z * scale, regionRailMap.w);
        var regionBgPanel = bgPanel.baseClipRegion;
        bgPanel.baseClipRegion = new Vector4(regionBgPanel.x, regionBgPanel.y, regionBgPanel.z * scale, regionBgPanel.w);
        var regionTable = stagePanel.baseClipRegion;
        stagePanel.baseClipRegion = new Vector4(regionTable.x, regionTable.y, regionTable.z * scale, regionTable.w);
    }

    /// <summary>
    /// Playerシンボルを非表示にする
    /// スマホを生成するため、Rootを完全に削除はできない
    /// </summary>
    public void DisablePlayerSymbol()
    {
        // The player symbol is created only by the base Initialize; Railmap_Ep2_End's Initialize
        // never makes one.
        if (railmapPlayerSymbol == null)
        {
            return;
        }
        railmapPlayerSymbol.gameObject.SetActive(false);
    }

    /// <summary>
    /// 0 means there is no area on that side, as the drag handlers treat it.
    /// </summary>
    public int GetNextAreaId()
    {
        return areaData.nextArea;
    }

    public int GetPrevAreaId()
    {
        return areaData.prevArea;
    }

    public Vector3 GetStagePositionToRoot(int stageId)
    {
        var rms = GetStageSymbol(stageId);
        // The stage panel's local y is added to the symbol's y, x is used unchanged and z is 0;
        // the id must be in this area, since GetStageSymbol returns null otherwise.
        return new Vector3(rms.transform.localPosition.x, rms.transform.localPosition.y + stagePanel.transform.localPosition.y, 0f);
    }
}
