/*
 * Builds and runs the rail-map stage select screen. For the grade mode in use, it stacks one map
 * section per area under a scroll view and places a stage button at each map position. Update runs
 * a per-frame state machine keyed by Seq and SubSeq. Button callbacks reach selectCallback, which
 * routes by param range to ChangeScreen or advances SubSeq inside the open popup flow. Timed steps
 * go through SetWait, which parks Seq at WAIT and restores it later. Update also streams area
 * textures in and out as areas near the view and changes BGM to the area around the cursor. Awake
 * must build the map before Start uses posList and maps to place the scroll and cursor.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Unity calls Awake first, which builds everything and picks the starting Seq. Start then
/// positions the scroll, cursor and BGM, and Update advances the state machine every frame
/// afterwards.
/// </summary>
public class MenuStageSelect : MonoBehaviour {
    /// <summary>
    /// These values do two jobs: they are Seq states, and they are the params passed by button
    /// callbacks. selectCallback sorts params by range: 0 to 9999 are stage numbers, 10000 to 19999
    /// are stage-window buttons, and 20000 up to FRIEND_ID are popup buttons. The negative values
    /// are used only as states, plus BACK_MENU as the back button's param.
    /// </summary>
    public enum MAP_SEQ
    {
        OPEN_STAGE_WAIT = -100,
        OPEN_STAGE_MOVE = -101,
        OPEN_STAGE      = -102,
        LAST_STAGE_OPEN = -1000,
        BACK_MENU    = -2,
        WAIT         = -1,
        SELECT       = 0,
        STAGE_INFO                = 10000,
        /// <summary>
        /// STAGE_INFO_CLOSE has the same value as STAGE_INFO. A close-button tap therefore matches
        /// the STAGE_INFO case in SelectStageInfo, which starts the close steps.
        /// </summary>
        STAGE_INFO_CLOSE          = 10000,
        STAGE_INFO_GO_TO_DIVE     = 10001,
        STAGE_INFO_REWORD_OPEN    = 10002,
        STAGE_INFO_REWORD_CLOSE   = 10003,
        STAGE_INFO_NATIONAL	      = 10004,
        STAGE_INFO_RECOLLECTION	      = 10005,
        /// <summary>
        /// Popup buttons send POPUP_INFO + n with n from 0 to 3. selectCallback stores n in
        /// popupSelect, and popupNextScreen then runs actionButtonN. For example, 20002 runs
        /// actionButton2.
        /// </summary>
        POPUP_INFO   		= 20000,
        FRIEND_INFO  		= 30000,
        GODDESS_INFO  		= 40000,
        FRIEND_ID	  		= 50000,
        /// <summary>
        /// The three SC_REQ states each send one server request. UpdateScReq handles all three and
        /// reads the result that matches the state.
        /// </summary>
        SC_REQ_AP_HEAL 		= 60000,
        SC_REQ_AP_HEAL_ITEM = 60001,
        SC_REQ_DFRAME       = 60002,
        /// <summary>
        /// These params fall outside every range branch in selectCallback, so they are checked one
        /// by one at the end of that method.
        /// </summary>
        PLAYER_TOUCH = 60003,
        SPECIAL_STAGE_BUTTON = 60004,
        RANKING_BUTTON = 60005,
        SUBSTORY     = 70000,
        END          = 99999,
    }
    /// <summary>
    /// These ids pick the popup that setPopupInfo builds, and they are stored in popupIndex. NONE
    /// means the stage window closes straight back to SELECT, with no popup after it.
    /// </summary>
    private enum POPUP_ID {
        NONE  = 0,
        NETWORK_ERROR,
        AP_EMPTY,
        CARD_OVER,
        COST_APMAX_OVER,
        CARD_FRAME_BUY,
        CARD_FRAME_BUY_OK,
        CARD_FRAME_BUY_OVER,
        AP_HEAL_OK,
        SEL_FRIEND_REQUEST,
        REGISTED_FRIEND,
        SEND_FRIEND_REQUEST
    }

    
    /// <summary>
    /// Seq holds a MAP_SEQ value as an int. END has no case in Update, so after a menu change the
    /// machine does nothing except the per-frame work at the end of Update.
    /// </summary>
    private int Seq = 0;
    /// <summary>
    /// BackSeq is the state the WAIT countdown returns to. SetWait fills it in.
    /// </summary>
    private int BackSeq = 0;
    /// <summary>
    /// SubSeq is the step within the current state's flow. ChangeScreen sets it back to 0 on every
    /// local state change. Callbacks jump it straight to step numbers that the Update helpers know.
    /// </summary>
    private int SubSeq = 0;
    /// <summary>
    /// WaitCount is one frame counter shared by WAIT, the open-stage steps and LAST_STAGE_OPEN.
    /// Writing it in one flow changes the others.
    /// </summary>
    private int WaitCount = 0;
    /// <summary>
    /// WaitCountMax holds the starting count of the OPEN_STAGE glide. It is the divisor that turns
    /// WaitCount into the 1-to-0 interpolation factor.
    /// </summary>
    private int WaitCountMax = 0;

    /// <summary>
    /// offsetScale stays 1 unless the screen is 5:8, in which case Awake scales it. It resizes the
    /// map roots and the end cap, and it shrinks the 100-unit visibility margin in CheckBGPicture.
    /// </summary>
    private float offsetScale = 1.0f;

    /// <summary>
    /// startScrollPos is the scroll's local Y, read back after each baseline move. The next
    /// relative move that aims at firstScrollPos is measured from it.
    /// </summary>
    private int startScrollPos = 0;
    private int popupIndex = 0;
    
    [SerializeField] private GameObject scroll;
    private Transform m_scrollTransform;
    [SerializeField] private UIScrollView m_scrollView;
    [SerializeField] private GameObject m_cursor;
    /// <summary>
    /// cursor is the player marker created from m_cursor as a child of scroll, so it scrolls with
    /// the map. Only setCursorPos and the OPEN_STAGE glide move it.
    /// </summary>
    private GameObject cursor = null;
    [SerializeField] private GameObject stage_info;
    /// <summary>
    /// stage_window is set while the stage info popup is open. Step 4 of UpdatePopupStageInfo
    /// destroys it and sets it back to null.
    /// </summary>
    private GameObject stage_window = null;
    /// <summary>
    /// unlocked_goddess is the goddess object whose unlock animation is still waiting. Update sets
    /// it to null when m_global.UnlockedEvent fires. While it is set, PreStart skips the stage-open
    /// sequence and updateGoddessPiece leaves its state_cl flag alone.
    /// </summary>
    private GameObject unlocked_goddess = null;
    private int unlocked_goddess_id = 0;
    /// <summary>
    /// unlocked_effect is loaded only when a stage unlock is pending. OPEN_STAGE_WAIT spawns it on
    /// the newly revealed button.
    /// </summary>
    private GameObject unlocked_effect = null;
    [SerializeField] private GameObject map_user_info;
    /// <summary>
    /// map_user_window is the user window whose party slots partyInfo fills. Friend-info steps 3
    /// and 4 close and destroy it.
    /// </summary>
    private GameObject map_user_window = null;
    private GameObject goddess_window = null;

    [SerializeField] private UIPanel m_panel;
    [SerializeField] private ButtonObject m_specialButton;
    [SerializeField] private GameObject m_specialBadge;
    [SerializeField] private ButtonObject m_dreamMasterButton;
    [SerializeField] private UILabel m_dreamMasterLabel;
    [SerializeField] private UICompositeToggle m_dreamMasterToggle;
    [SerializeField] private GameObject friend_rank_info;
    [SerializeField] private GameObject reward_popup_res;
    private GameObject reward_popup_window = null;
    /// <summary>
    /// popup_userinfo is the profile popup, created once in Awake. InitPopupFriendInfo sends it
    /// messages, and each FriendScoreRankManager receives it.
    /// </summary>
    private GameObject popup_userinfo = null;
    [SerializeField] private GameObject m_goddessObject;
    [SerializeField] private GameObject m_smallStageButton;
    [SerializeField] private GameObject m_mediumStageButton;
    [SerializeField] private GameObject m_largeStageButton;
    [SerializeField] private GameObject m_conditionPopup;
    /// <summary>
    /// m_railMapEnd is the cover at the end of the map, created by SetRailMapEnd and destroyed by
    /// ResetRailMap. LAST_STAGE_OPEN calls its release animation.
    /// </summary>
    private RailMap.RailMapEnd m_railMapEnd;
    [SerializeField] private UIWidget m_blackOutCurtain;
    /// <summary>
    /// maps holds one entry per built area, in ascending area id, so index 0 is the first area of
    /// the current grade mode. ChangeMode and ResetRailMap replace the list.
    /// </summary>
    [HideInInspector] public List<MapInfo> maps = new List<MapInfo>();

    private const int COMPLETE_STAR_COUNT = 3;
    /// <summary>
    /// unlocked_stage_event is set to false once an area-open sequence starts. From then on
    /// eventStart returns without starting any event.
    /// </summary>
    private bool unlocked_stage_event = true;
    /// <summary>
    /// unlocked_area_id, unlocked_stage_id and unlocked_stage_atr record a pending unlock taken
    /// from the global params. The attribute chooses which button sprite OPEN_STAGE_WAIT reveals.
    /// </summary>
    private int unlocked_area_id   = 0;
    private int unlocked_stage_id  = 0;
    private int unlocked_stage_atr = 0;
    /// <summary>
    /// opendStageNoMax is raised to the highest stage id that was found open, or pending unlock,
    /// while the buttons were built.
    /// </summary>
    private int opendStageNoMax = 0;
    /// <summary>
    /// bLock makes selectCallback ignore every tap. ChangeScreen sets it when leaving for another
    /// menu. Update also rewrites it every frame from whichever busy helpers exist.
    /// </summary>
    private bool bLock = false;
    /// <summary>
    /// popupSelect is the button index, 0 to 3, taken from the last popup tap. Index 0 is the
    /// cancel or OK button.
    /// </summary>
    private int popupSelect = 0;
    /// <summary>
    /// selectAPHeal records how the AP-empty popup's yes button heals: 2 uses item 1001, 1 uses DC,
    /// and 0 sends the player to the shop.
    /// </summary>
    private int selectAPHeal = 0;
    /// <summary>
    /// bDCPoint is true when the frame purchase can be paid with DC already held. When it is false,
    /// the yes button leads to the shop.
    /// </summary>
    private bool bDCPoint = false;
    /// <summary>
    /// soundPlayNo is the BGM id now playing. soundChangeCount is the number of frames left before
    /// Update may check the BGM again.
    /// </summary>
    private int soundPlayNo = 0;
    private int soundChangeCount = 0;

    [SerializeField] private CrownCount currentCronwCount;

    /// <summary>
    /// posList is keyed by a running 1-based index that counts positions across every built area.
    /// btnObjList and signObjList are keyed by stage id. Lookups must use StageNo for posList and
    /// StageId for the other two.
    /// </summary>
    private Dictionary<int, GameObject> posList      = new Dictionary<int, GameObject>();  /* 位置情報 */
    private Dictionary<int, GameObject> btnObjList   = new Dictionary<int, GameObject>();  /* 星ボタン */
    private Dictionary<int, GameObject> signObjList  = new Dictionary<int, GameObject>();  /* 星ボタン（現在地マーク） */

    /// <summary>
    /// MapInfo records one built area. Its fields are the map root, the goddess object, the area
    /// id, the map height and the background textures that CheckBGPicture loads and releases.
    /// </summary>
    public class MapInfo
    {
        public GameObject obj;
        public GameObject meg_obj;
        public int areaID;
        public int offsetIndex;
        /// <summary>
        /// height is the map root's height cast to int. It drives the stacking offsets, the scroll
        /// limit, the end-cap placement and the visibility windows.
        /// </summary>
        public int height;
        public List<MapTexture> mapTextures = new List<MapTexture>();
        
        
        /// <summary>
        /// MapTexture pairs one texture name with the UITexture it fills. textureUnlock may be
        /// null; when it is set, it mirrors whatever texture gets loaded.
        /// </summary>
        public class MapTexture {
            public string textureName;
            public UITexture texture;
            public UITexture textureUnlock;
        }
    }

    private StageSelectGetFriendList getFriendList;
    /// <summary>
    /// friendPartyList holds indexes into SaveData.friendPartySets for slots whose DiverID is above
    /// 0. selectPartyInfo rebuilds it each time and gives it to the side scroller.
    /// </summary>
    private List<int> friendPartyList = new List<int>();         /* パーティ順の位置情報 */
    
    /// <summary>
    /// _stageNo is the stage number the cursor or the last tap refers to. It is a posList key, and
    /// it is passed with the grade mode to SaveData.Stage.
    /// </summary>
    private int _stageNo = 1;
    private int stageNo{ get{ return _stageNo;} set{ _stageNo = value;} }

    private FriendScoreRankManager friendScoreRank;
    private StageScoreRankingManager scoreRankingMgr;
    
    private MenuLoginBonusCheck lbcheck;
    private System.Action actionButton0 = null;
    private System.Action actionButton1 = null;
    private System.Action actionButton2 = null;
    private System.Action actionButton3 = null;
    private GlobalParamObject m_global;
    private RailMap.ConditionPopup m_substoryConditionPopup;
    private const string SCENE_TAG_SUBSTORY = "substory";
    private GameResourceManager grm;
    
    #region GradeMode
    /// <summary>
    /// With these two ids, normal mode covers area ids 1 to 13 and hard mode covers 14 to 26, both
    /// in CreateRailMap and in the GetCurrentGrade methods.
    /// </summary>
    public const int LAST_AREA_ID_NORMAL = 13;
    public const int LAST_AREA_ID_HARD = 26;
    /// <summary>
    /// soundChangeCountMax is 120, the number of frames Update waits after a BGM change before it
    /// checks again.
    /// </summary>
    private int soundChangeCountMax = 120;
    
    
    [SerializeField] private GradeModeButton gradeModeButton;
    
    [SerializeField] private ParticleSystem backgroundSmokeParticle;
    [SerializeField] private ParticleSystem changeGradeModeSmokeParticle;
    
    [SerializeField] private GradeModeColor normalModeColor;
    [SerializeField] private GradeModeColor hardModeColor;
    
    /// <summary>
    /// GradeModeColor holds one set of colors per grade mode: the stage window tint, the ranking
    /// mat and the smoke particles.
    /// </summary>
    [Serializable]
    class GradeModeColor {
        public Color windowColor;
        public Color rankingMatColor;
        public Color smokeParticleColor;
    }
    #endregion
    
    [SerializeField] private GameObject episodeButton;
    
    
    /// <summary>
    /// stageFriendRankingList caches friend rankings per stage. Awake clears it, and each
    /// FriendScoreRankManager receives it, so rankings fetched once are shared across stage
    /// windows.
    /// </summary>
    private Dictionary<int, Dictionary<int, friendRankingInfo>> stageFriendRankingList = new Dictionary<int, Dictionary<int, friendRankingInfo>>(); //< stageid, Dictionary<user_id, user_ranking_info> >

    public class friendRankingInfo{
        public int user_id;
        public long hi_score;
        public List<SaveData.DiverInfo> party = new List<SaveData.DiverInfo>();
    }


    /// <summary>
    /// firstScrollPos is the local Y the scroll view is first moved to. Start and
    /// SetScrollViewPosition compute every target scroll from that point.
    /// </summary>
    private const int firstScrollPos = -3268;
    
    // Use this for initialization
    private void Awake() {
        // The smoke color follows the mode saved in SaveData. The mode-change smoke stays stopped
        // until ChangeMode plays it.
        backgroundSmokeParticle.startColor = SaveData.Data.showGradeMode == GradeMode.NORMAL ? normalModeColor.smokeParticleColor : hardModeColor.smokeParticleColor;
        changeGradeModeSmokeParticle.Stop();
        changeGradeModeSmokeParticle.startColor = SaveData.Data.showGradeMode == GradeMode.NORMAL ? normalModeColor.smokeParticleColor : hardModeColor.smokeParticleColor;
        
        // The user info popup is created once and put on the layer of its prefab, because AddChild
        // does not copy the prefab's layer.
        popup_userinfo = NGUITools.AddChild(gameObject, map_user_info);
        MenuUtil.SetLayer(popup_userinfo, map_user_info.layer);
        cursor = NGUITools.AddChild(scroll, m_cursor);
        m_scrollTransform = scroll.transform;
        m_global = SingletonMonoBehaviour<GlobalParamObject>.Instance;
        grm = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance;

        // An UnlockedStageNo above zero means a stage was just unlocked. Only in that case are the
        // unlock id and the effect prefab needed.
        if (m_global.UnlockedStageNo > 0)
        {
            unlocked_stage_id = m_global.UnlockedStageNo;
            unlocked_effect = Resources.Load("map_root/fx_btn_unlock") as GameObject;
        }
        unlocked_area_id  = m_global.UnlockedAreaID;
        // On a 5:8 screen, offsetScale becomes RootViewController.fr times a fixed factor. The
        // blackout curtain is widened to the full width and its height is scaled by fr.
        if (RootViewController.aspect5x8) {
            offsetScale = 1.109375f * RootViewController.fr;
            m_blackOutCurtain.SetDimensions(RootViewController.fw, (int)(m_blackOutCurtain.height * RootViewController.fr));
        }

        getFriendList = new StageSelectGetFriendList(gameObject);
        
        // startScrollPos is read before any area is added, so it reflects the scroll's own
        // starting local Y.
        startScrollPos = (int)m_scrollTransform.localPosition.y;
        
        getFriendList.Reset();
        
        // Building the map fills maps, posList, btnObjList and signObjList, and may set
        // unlocked_goddess. It must run before PreStart, which reads unlocked_goddess and gives
        // posList to StageScoreRankingManager.
        CreateRailMap(SaveData.Data.showGradeMode);

        //エピソード1クリア後にエピソード2を開放するボタンを表示する処理
        if (SaveData.IsAllClearEpisode1) {
            episodeButton.SetActive(true);
        } else {
            episodeButton.SetActive(false);
        }

        bLock = false;
        popupSelect = 0;
        selectAPHeal = 0;

        m_panel.Refresh();
        SetSpecialButton();
        SetDreamMastersButton();
        PreStart();

        // The label shows total stars over the stage count times 3. For example, 50 stars in a
        // 30-stage episode shows "50/90". Hard mode hides the counter.
        currentCronwCount.Setup(SaveData.Data.TotalStars + "/" + SaveData.GetStageMax(SaveData.Data.showEpisodeId) * COMPLETE_STAR_COUNT);
        if (SaveData.Data.showGradeMode == GradeMode.HARD) {
            currentCronwCount.gameObject.SetActive(false);
        }
        
        stageFriendRankingList.Clear();
        gradeModeButton.SetGradeMode(SaveData.Data.showGradeMode);
    }
    
    #region CreateRailMap
    
    /// <summary>
    /// Picks the areas for one grade mode: area keys up to 13 for normal and above 13 for hard. It
    /// sorts them by id and builds them bottom to top. A mode other than these two keeps no areas.
    /// </summary>
    private void CreateRailMap(GradeMode mode) {
        //areaIdリストの作成
        List<MapData.Area> targetAreaList = new List<MapData.Area>();
        foreach (var area in SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets) {
            switch (mode){
                case GradeMode.NORMAL:
                    if (area.Key <= LAST_AREA_ID_NORMAL) {
                        targetAreaList.Add(area.Value);
                    }
                    break;
                case GradeMode.HARD:
                    if (area.Key > LAST_AREA_ID_NORMAL) {
                        targetAreaList.Add(area.Value);
                    }
                    break;
            }
        }
        // Dictionary order is not guaranteed, so the areas are sorted by ascending id. Each area
        // stacks on the one before it, so the order matters.
        targetAreaList.Sort((_a, _b) => _a.id-_b.id);
        
        CreateRailMap(targetAreaList);
    }

    /// <summary>
    /// i counts positions across all areas, starting at 1, and becomes the posList key. offsetPosY
    /// adds up the distance between the centers of neighboring areas. For example, with a first
    /// area of height 2000 and a second of 1600, the second is offset by 1000 + 800 = 1800 and
    /// placed at Y 5300.
    /// </summary>
    private void CreateRailMap(List<MapData.Area> areaList){
        int i = 1;
        int offsetPosY = 0;
        foreach(var area in areaList) {
            // The area prefab is loaded from Resources by bgID and added under scroll, so it moves
            // with the scroll view.
            GameObject map_root = NGUITools.AddChild(scroll, Resources.Load(area.bgID) as GameObject);
            RailMap.MapRoot root = map_root.GetComponent<RailMap.MapRoot>();
            if (RootViewController.aspect5x8) {
                root.SetResize(offsetScale);
            }
            float height = root.GetHeight();
            // The first area of the mode stays at the base Y. Each later area sits half the
            // previous height plus half its own height above the previous one. maps must already
            // hold the previous area at this point.
            if (!IsFirstArea(area.id)) {
                offsetPosY += (int)(maps[maps.Count-1].height*0.5f + height*0.5f);
            }
            root.SetPosition(new Vector2(0.0f,3500.0f + offsetPosY));
            
            //地図オブジェクトの座標設定
            if (!IsFirstArea(area.id)) {
                // Every area except the first starts with its "state" flag set to false.
                // CheckBGPicture sets it from SaveData.IsOpenArea once the area comes into view.
                MenuUtil.SetBool( map_root, null, "state", false);
            }
            //女神オブジェクト
            GameObject meg_obj = NGUITools.AddChild(root.GetGoddess(), m_goddessObject);
            meg_obj.SetActive(true);
            
            //女神ボタンの設定
            if (SaveData.Data.showGradeMode == GradeMode.NORMAL) {
                // The goddess button is wired only in normal mode. The button param is the area's
                // goddess id, which selectGoddessCallback passes on to the detail popup.
                ButtonObject goddessButton = meg_obj.GetComponent<ButtonObject>();
                if (goddessButton != null) {
                    goddessButton.callBackParam = area.goddessId;
                    goddessButton.callBack      = selectGoddessCallback;
                }
            }

            MenuUtil.TextureASync(meg_obj, "chara/goddess_img", area.goddessImage, "megami", ".png");
            // A goddess not yet owned gets state_cl false. The goddess named by UnlockedGoddesID
            // is saved for its animation, and the global is set to 0 so it plays only once. Any
            // other owned goddess gets state_cl true.
            if (SaveData.CheckGoddessID(area.goddessId) == false) {
                MenuUtil.SetBool(meg_obj, null, "state_cl", false);
            } else {
                if (m_global.UnlockedGoddesID == area.goddessId) {
                    unlocked_goddess = meg_obj;
                    unlocked_goddess_id = area.goddessId;
                    m_global.UnlockedGoddesID = 0;
                } else {
                    MenuUtil.SetBool(meg_obj, null, "state_cl", true);
                }
            }
            updateGoddessPiece(meg_obj, area);
            
            int no = 1;
            foreach (MapData.AreaStageInfo info in area.stageList)
            {
                //オブジェクトの取得
                GameObject pos = root.GetObjects(no-1);
                // Dictionary.Add throws on a duplicate key. posList uses the unique running index,
                // but btnObjList and signObjList below need each stage id to appear only once
                // across the built areas.
                posList.Add(i, pos);
                
                //最初のチュートリアルスポットの修正
                if (info.stageId == 3 && SaveData.Data.bTutorialEnd == true) {
                    // After the tutorial ends, building stage id 3 hides root object 8. The null
                    // check allows a root with no object at that index.
                    GameObject fukidasi = root.GetObjects(8);
                    if (fukidasi != null) {
                        fukidasi.SetActive(false);
                    }
                }

                MapData.StageInfo stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[info.stageId];
                if (stageInfo != null)
                {
                    GameObject obj;
                    // battle_category 1 makes a medium button and 2 a large one. Any other value,
                    // including 0, makes the small button.
                    switch (stageInfo.battle_category) {
                        default: obj = NGUITools.AddChild(pos, m_smallStageButton); break;
                        case 1: obj = NGUITools.AddChild(pos, m_mediumStageButton); break;
                        case 2: obj = NGUITools.AddChild(pos, m_largeStageButton); break;
                    }
                    obj.SetActive(true);
                    RailMap.StageSymbol symbol = obj.GetComponent<RailMap.StageSymbol>();
                    
                    symbol.SetID(info.stageId);
                    // The button param is stage_map_id. selectCallback reads any param from 0 to
                    // 9999 as a stage number, so stage_map_id must stay in that range.
                    symbol.SetButton(selectCallback, info.info.stage_map_id);
                    // The stage that is about to unlock gets the disabled color, so
                    // OPEN_STAGE_WAIT can reveal it with an animation. Other open stages are
                    // enabled with their attribute, and locked stages are disabled.
                    if (unlocked_stage_id == info.stageId){
                        unlocked_stage_atr = (int)stageInfo.stage_attribution;
                        symbol.ToDisableColor();
                        opendStageNoMax = Mathf.Max(info.stageId, opendStageNoMax);
                    } else if (SaveData.IsOpenStage(info.stageId)){
                        opendStageNoMax = Mathf.Max(info.stageId, opendStageNoMax);
                        symbol.Enable((int)stageInfo.stage_attribution);
                    } else {
                        symbol.Disable();
                    }
                    symbol.SetStageText(info.info.stage_map_id.ToString());
                    // The number is drawn in yellow once the stage has at least 3 stars, and in
                    // white below that.
                    bool noCrown = (SaveData.Stage(info.stageId).StarNum < COMPLETE_STAR_COUNT);
                    symbol.SetTextColor(noCrown ? Color.white : Color.yellow);

                    btnObjList.Add(info.stageId, obj);
                    signObjList.Add(info.stageId, symbol.GetObject());
                }
                no++;
                i++;
            }
            MapInfo info_map = new MapInfo();
            info_map.obj = map_root;
            info_map.meg_obj = meg_obj;
            info_map.areaID = area.id;
            info_map.height = (int)height;


            // This helper builds one MapTexture for a background index of this root and adds it to
            // info_map. The index must exist on the root.
            Action<string, int> setMapInfo = (string _fileName, int _index) => {
                MapInfo.MapTexture mapTexture = new MapInfo.MapTexture();
                mapTexture.textureName   = _fileName;
                mapTexture.texture       = root.GetBackgroundTexture(_index);
                mapTexture.textureUnlock = root.GetBackgroundUnlockTexture(_index);
                info_map.mapTextures.Add(mapTexture);
            };
            
            //最終エリアの場合は専用gfx設定
            if (area.id == GetCurrentGradeLastAreaId()) {
                // The last area of the grade uses two named textures. For area 13, the names are
                // "bg_area_0013_a" at index 0 and "bg_area_0013_b" at index 1. Every other area
                // uses its bgImage at index 0.
                setMapInfo($"bg_area_{area.id:D4}_a",0);
                setMapInfo($"bg_area_{area.id:D4}_b", 1);
            } else {
                setMapInfo(area.bgImage, 0);
            }

            maps.Add(info_map);
        }
            
        //地図の終端設定
        SetRailMapEnd(3500 + offsetPosY);
        // The end cap goes at the Y of the last area built. The friend-list helper then gets the
        // posList that was just built.
        getFriendList.posList = posList;
    }

    /// <summary>
    /// Destroys every map root and the end cap, then replaces the lists. The cursor survives
    /// because it is not tracked in maps. Any object still holding the old posList keeps the old
    /// dictionary until it is given the new one.
    /// </summary>
    private void ResetRailMap(){
        foreach (var map in maps) {
            Destroy(map.obj);
        }
        if (m_railMapEnd != null) {
            Destroy(m_railMapEnd.gameObject);
        }
        maps = new List<MapInfo>();
        posList = new Dictionary<int, GameObject>();  /* 位置情報 */
        btnObjList = new Dictionary<int, GameObject>();  /* 星ボタン */
        signObjList = new Dictionary<int, GameObject>();  /* 星ボタン（現在地マーク） */
    }
    #endregion

    /// <summary>
    /// Moves the scroll back to the baseline, then on to the selected stage. For example, from a
    /// local Y of -3000 it moves by -268 to reach -3268. The cursor and the scroll target change
    /// only when posList holds the selected StageNo.
    /// </summary>
    private void SetScrollViewPosition() {
        startScrollPos = (int)m_scrollTransform.localPosition.y;
        m_scrollView.MoveRelative(new Vector3(0,firstScrollPos-startScrollPos,0));
        startScrollPos = (int)m_scrollTransform.localPosition.y;
        SaveData.StageInfo stageInfo = SaveData.Stage(SaveData.Data.showGradeMode, SaveData.SelectStageNo);
        if (posList.ContainsKey(stageInfo.StageNo)){
            setCursorPos(stageInfo);
            
            int scrollPosition = GetScrollPosition(posList[stageInfo.StageNo].transform.position);
            m_scrollView.MoveRelative(new Vector3(0, scrollPosition));
        }
    }
    
    /// <summary>
    /// Opens web-view popup 15 at the star reward URL, adding the star count as a query, for
    /// example "?num=42". It then finds the web-view clone next to the popup object and connects
    /// its callback.
    /// </summary>
    public void OnClickButtonCrown() {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        Menu.MenuSubRoot.OpenPopup(15, SCAPI_Config.Data.GAME_CONFIG.webview_url_stars_reward + "?num=" + SaveData.Data.TotalStars, true);
        GameObject popup = MenuSubRoot.MPopup.Object.transform.Find("../webview(Clone)").gameObject;
        if (popup) {
            WebViewController webViewController = popup.GetComponentInChildren<WebViewController> ();
            webViewController.callback = MenuHomeRoot.webViewCallback;
        }
    }
    
    /// <summary>
    /// 秘宝ボタンの設置
    /// </summary>
    private void SetSpecialButton() {
        // The button texture loads either way. Before the tutorial ends the button is hidden.
        // After that, taps send SPECIAL_STAGE_BUTTON, and the badge shows when the summary flags a
        // special stage update.
        MenuUtil.TextureASync(m_specialButton.gameObject, "pos/btn_sp_img", "button_special_railmap", null, ".png");
        if (SaveData.Data.bTutorialEnd == false) {
            m_specialButton.gameObject.SetActive(false);
        } else {
            m_specialButton.callBackParam = (int)MAP_SEQ.SPECIAL_STAGE_BUTTON;
            m_specialButton.callBack = selectCallback;
            
            Menu.Instance.CreateExclamation(m_specialBadge);
            m_specialBadge.SetActive(SCAPI_SummaryInfomation.IsUpdateSpecialStage());
        }
    }
    
    /// <summary>
    /// ランキングボタンセット
    /// 
    /// </summary>
    private void SetDreamMastersButton() {
        // When masters is unlocked, the button sends RANKING_BUTTON and the toggle is set. When it
        // is locked, no callback is set and the label shows the required user rank, filled into
        // the locked message.
        MenuUtil.TextureASync(m_dreamMasterButton.gameObject, "pos/btn_sp_img", "button_dreammasters_railmap", null, ".png");
        
        if (SaveData.Data.bTutorialEnd == false) {
            m_dreamMasterButton.gameObject.SetActive(false);
        } else {
            if (SaveData.Data.isUnlockMasters) {
                m_dreamMasterButton.callBackParam = (int)MAP_SEQ.RANKING_BUTTON;
                m_dreamMasterButton.callBack = selectCallback;
                m_dreamMasterToggle.booleanValue = true;
            } else {
                m_dreamMasterLabel.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","masters_button_lock"),SaveData.Data.rankingStageUnlockUesrRank);
            }
            
        }
    }

    /// <summary>
    /// 地図完了メッセージの設置
    /// </summary>
    private void SetRailMapEnd(float positionY) {
        
        // プレイ済み・未プレイ結びつき終了時はシーン内にマップの終わりのカバーを生成する
        Dictionary<int, MapData.Area> areaSets = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets;
        // cap becomes true when the last stage of the last area is open and is either cleared or
        // about to be unlocked. If the last area is missing, cap stays false and lastClearStageId
        // stays 0.
        bool cap = false;
        int lastClearStageId = 0;
        int lastAreaId = GetCurrentGradeLastAreaId(); 
        if (areaSets.ContainsKey(lastAreaId)){
            MapData.Area area = areaSets[lastAreaId];
            lastClearStageId = area.stageList[area.stageList.Count-1].stageId;
        
            if (SaveData.IsOpenStage(area.stageList[area.stageList.Count-1].stageId)){
                if (SaveData.IsClearStage(lastClearStageId) || m_global.UnlockedStageNo > 0) {                      // マップの最後をクリア済み or これからクリアするならば cap_clear のみ
                    cap = true;
                }
            }
        }

        GameObject root = NGUITools.AddChild(scroll, Resources.Load("map_root/map_root_end") as GameObject);
        m_railMapEnd = root.GetComponent<RailMap.RailMapEnd>();
        m_railMapEnd.SetAreaData();
        
        // height is half the last area's height. When cap is set and the last stage is not yet
        // cleared, the cover uses its last-position layout, which the release animation opens
        // later. Otherwise it uses the plain position.
        int height = maps[maps.Count-1].height/2;
        if (cap && !SaveData.IsClearStage(lastClearStageId)){
            m_railMapEnd.SetLastPosition(positionY, height, offsetScale);
        } else {
            m_railMapEnd.SetPosition(positionY, height, offsetScale);
        }
    }

    /// <summary>
    /// 起動直後の処理.
    /// </summary>
    void PreStart()
    {
        // The back button on this object sends BACK_MENU. selectCallback does not pass that param
        // on to EventManager.Touch.
        GameObject obj = this.gameObject;
        if (obj != null)
        {
            ButtonsObject target = obj.GetComponent<ButtonsObject>();
            if (target != null)
            {
                target.callBackParam = (int)MAP_SEQ.BACK_MENU;
                target.callBack      = selectCallback;
            }
        }

        /* チュートリアルをプレイしたことをここで記録 */
        if (SaveData.Data.bFirstTutorialEnd == false)
        {
            // The first-tutorial flag is saved only once, the first time this screen is reached.
            SaveData.Data.bFirstTutorialEnd = true;
            SaveData.Save();
        }

        // The unlock animation runs only when a stage unlock is pending, no goddess animation is
        // waiting and no event is running. If any of these fails, eventStart runs and the screen
        // goes straight to SELECT.
        if ((unlocked_stage_id > 0) && (unlocked_goddess == null)
            && (SingletonMonoBehaviour<EventManager>.Instance.IsActive() == false))
        { // イベント暗転開始
            //最終エリアの最終ステージ解放の場合の特殊演出
            bool lastStageRelease = false;
            // When the unlocked stage is the last stage of the grade's last area, Seq goes to
            // LAST_STAGE_OPEN. That state waits for the server, counts down the same 60 frames,
            // and then plays the cover release animation. Its callback then enters
            // OPEN_STAGE_WAIT.
            Dictionary<int, MapData.Area> areaSets = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets;
            int areaId = GetCurrentGradeLastAreaId();
            if (areaSets.ContainsKey(areaId)) {
                MapData.Area area = areaSets[areaId];
                lastStageRelease = area.stageList[area.stageList.Count-1].stageId == unlocked_stage_id;
            }
            
            if (lastStageRelease) {
                Seq = (int)MAP_SEQ.LAST_STAGE_OPEN;
            } else {
                Seq = (int)MAP_SEQ.OPEN_STAGE_WAIT;
            }

            // Both paths start from a 60-frame wait. Clearing the global keeps the unlock from
            // replaying on the next visit. The button locks hold until OPEN_STAGE finishes.
            WaitCount = 60;
            m_global.UnlockedStageNo = 0;
            ButtonObject.ButtonLockEvent = true;
            FlickButtonObject.ButtonLock = true;
        }
        else
        {
            eventStart();
            Seq = (int)MAP_SEQ.SELECT;
        }
        SubSeq = 0;
        
        // The cursor's frame works as a button that opens the player's own profile through
        // PLAYER_TOUCH.
        ButtonObject userbutton = cursor.transform.Find("user_root/frame").GetComponent<ButtonObject>();
        if (userbutton != null)
        {
            userbutton.callBackParam = (int)MAP_SEQ.PLAYER_TOUCH;
            userbutton.callBack = selectCallback;
        }

        //戻った時の所属タブを指定
        Menu.MenuSubRoot.toBackTab = 0;

        // The login bonus check is created only when no event is running. Update runs it only
        // after the friend-list helper is idle.
        if (!SingletonMonoBehaviour<EventManager>.Instance.IsActive()) {
            lbcheck = new MenuLoginBonusCheck();
        }
        
        if (SaveData.Data.bTutorialEnd) {
            // The score ranking manager exists only after the tutorial. InitPopupStageInfo checks
            // for null before it offers the national ranking button.
            scoreRankingMgr = new StageScoreRankingManager(posList);
        }
    }

    void Start()
    {
        // A selection of 0 becomes 1, so the SaveData.Stage lookup below always gets a stage
        // number of at least 1.
        if (SaveData.SelectStageNo == 0){
            SaveData.SelectStageNo = 1;
        }
        if (SaveData.SelectStageId == 0){
            SaveData.SelectStageId = 1;
        }
        SaveData.StageInfo stageInfo = SaveData.Stage(SaveData.Data.showGradeMode, SaveData.SelectStageNo);
        //jump position
        int scrollPosition = 0;
        // The scroll first moves to the baseline and its position is read back. scrollPosition is
        // then added as a second relative move.
        m_scrollView.MoveRelative(new Vector3(0,firstScrollPos-startScrollPos,0));
        startScrollPos = (int)m_scrollTransform.localPosition.y;
        // When an area was just opened, the scroll aims at "pos_witch" of the area before it, at
        // index UnlockedAreaID - 2. For example, area 3 uses maps[1]. Otherwise, after the
        // tutorial, it aims at the selected stage.
        if (m_global.UnlockedAreaID >= 2) {
            Vector3 pos = maps[m_global.UnlockedAreaID-2].obj.transform.Find("pos_witch").gameObject.transform.position;
            scrollPosition = GetScrollPosition(pos);
        } else if (SaveData.Data.bTutorialEnd){
            stageNo = stageInfo.StageNo;
            if (posList.ContainsKey(stageNo)){
                scrollPosition = GetScrollPosition(posList[stageNo].transform.position);
            }
        }
        
        //最終エリアの判定
        int lastClearStageId = -1; 
        // lastClearStageId stays -1 if the last area is missing, so it cannot equal a pending
        // unlock id.
        Dictionary<int, MapData.Area> areaSets = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets;
        int areaId = GetCurrentGradeLastAreaId();
        if (areaSets.ContainsKey(areaId)) {
            MapData.Area area = areaSets[areaId];
            lastClearStageId = area.stageList[area.stageList.Count-1].stageId;
        }
        
        // Unlocking the final stage resets the scroll view's position instead of applying the
        // computed scroll.
        if (unlocked_stage_id == lastClearStageId) {
            m_scrollView.ResetPosition();
        } else {
            m_scrollView.MoveRelative(new Vector3(0,scrollPosition));
        }
        
        if (posList.ContainsKey(stageInfo.StageNo)){
            setCursorPos(stageInfo);
        }
        setCursorImage();
        

        //BGMの設定
        if (stageInfo.StageId > 0) {
            // The BGM comes from the area of the selected stage, with 30 passed to PlayBGM.
            // Setting soundChangeCount makes Update wait 120 frames before its own BGM check.
            MapData.StageInfo mapStageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[stageInfo.StageId];
            if (SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets.ContainsKey(mapStageInfo.area_id)) {
                int bgm = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets[mapStageInfo.area_id].bgmID;
                SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(bgm, 30);
                soundPlayNo = bgm;
                soundChangeCount = soundChangeCountMax;
            }
        }
        
        Menu.MenuSubRoot.SetMenuBGAnimator_menu(Constant.SUB_MENU.MAP_SELECT);
    }

    /// <summary>
    /// Sets the flags switch_01 to switch_06 from the saved goddess piece counts. For example,
    /// owning piece 3 sets "switch_03" to true. The goddess waiting for her unlock animation
    /// returns early, so her state_cl is left for Update to change.
    /// </summary>
    private void updateGoddessPiece(GameObject meg_obj, MapData.Area area){
        for (int i = 1; i <= 6; ++i){
            if (SaveData.GoddessPiece(area.id,i) > 0){
                MenuUtil.SetBool(meg_obj, null, String.Format("switch_{0:D2}", i), true);
            } else {
                MenuUtil.SetBool(meg_obj, null, String.Format("switch_{0:D2}", i), false);
            }
        }
        
        if (unlocked_goddess != null && unlocked_goddess_id == area.goddessId) {
            return;
        }
        
        if (SaveData.CheckGoddessID(area.goddessId) == true) {
            if (!MenuUtil.GetBool(meg_obj, null, "state_cl")){
                MenuUtil.SetBool(meg_obj, null, "state_cl", true);
            }
        }
    }

    private void setCursorImage() {
        // The cursor image is the first member of the current party. For example, image_id 12
        // loads "chF_0012". If that diver id is missing from DiverSets, the image is not changed.
        int index = SaveData.GetPartySetsIndex(SaveData.Data.partyIndex, 0);
        SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex (index);
        if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diver.DiverID)) {
            DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
            MenuUtil.TextureASync(cursor, "user_root/frame/image", "chF_" + string.Format("{0:D4}", diverData.image_id), null, ".png");
        }
    }

    /// <summary>
    /// bPos false updates only the current-stage marks and leaves the cursor where it is. The
    /// cursor sits 0.1 world units left of the stage position. posList is keyed by StageNo, while
    /// the marks compare against StageId.
    /// </summary>
    private void setCursorPos(SaveData.StageInfo stageInfo, bool bPos = true) {

        // ユーザーボタンの設置
        if (bPos) {
            Vector3 pos = posList[stageInfo.StageNo].transform.position;
            pos.x += -0.1f;
            cursor.transform.position = pos;
        }

        // マークの更新処理
        foreach(var sign in signObjList) {
            // Only the mark whose stage id matches is shown. Every other mark is hidden, so at
            // most one mark is ever visible.
            if (sign.Key == stageInfo.StageId){
                sign.Value.SetActive(true);
            } else {
                sign.Value.SetActive(false);
            }
        }
    }

    /// <summary>
    /// カーソルのステージが見えているかの判定
    /// </summary>
    /// <returns></returns>
    private bool visibleCursor() {
        // A stage missing from posList counts as visible, so the BGM check keeps using stageNo.
        // Otherwise the stage is visible when its world Y is within 1.0 of zero.
        if (!posList.ContainsKey(stageNo)){
            return true;
        }
        return (Mathf.Abs(posList[stageNo].transform.position.y) <= 1.0f) ? true : false;
    }

    /// <summary>
    /// 画面に写っている中で最も近いステージ情報を取得
    /// </summary>
    /// <returns></returns>
    private int centerShowStageNo() {
        // Among open stages, returns the one whose world Y is closest to zero and within 2.0 of
        // it. For example, open stages at Y -1.4 and 0.6 give the second one. If none is within
        // 2.0, stageNo is returned.
        float minOffset = 2.0f;
        int showStageNo = stageNo;
        foreach (var pos in posList) {
            if (SaveData.IsOpenStage(SaveData.Data.showGradeMode, pos.Key)){
                float offset = Mathf.Abs(pos.Value.transform.position.y);
                if (offset < minOffset){
                    minOffset = offset;
                    showStageNo = pos.Key;
                }
            }
        }
        return showStageNo;
    }

    /// <summary>
    /// 指定位置にスクロールさせるための位置計算
    /// </summary>
    /// <returns></returns>
    private int GetScrollPosition(Vector3 pos){
        // The scroll amount is the world-Y distance from posList[1] to pos, times negative half
        // the screen height. For example, with a screen height of 1136 and a target 1.5 above the
        // first stage, it gives -852. The result is clamped so it never goes below -limit.
        // posList[1] must exist.
        int limit = GetLimitScrollPosition();
        
        Vector3 firstObjPos = posList[1].transform.position;
        float pos_y = pos.y - firstObjPos.y;
        
        int scrollPosition = (int)(-RootViewController.screenHeight*0.5f * pos_y);

        scrollPosition = Mathf.Max(scrollPosition, -limit);

        return scrollPosition;
    }

    private int GetLimitScrollPosition(){
        // The limit starts as the sum of all area heights. It is then reduced by a part of h,
        // which is half the last area's height, depending on stages 172 and 173 of the current
        // grade. With a last height of 2000, h is 1000, and the reduction is 500 when 173 is
        // cleared, 750 when it is open, and 1000 otherwise.
        int limit = maps.Sum(_value => _value.height);
        SaveData.StageInfo prevStage = SaveData.Stage(SaveData.Data.showGradeMode, 172);
        SaveData.StageInfo lastStage = SaveData.Stage(SaveData.Data.showGradeMode, 173);
        if (SaveData.IsClearStage(lastStage)) {
            int height = maps[maps.Count - 1].height/2;
            limit -= (height - height/2);
        }else if (SaveData.IsOpenStage(lastStage)) {
            int height = maps[maps.Count - 1].height/2;
            limit -= (height - height/4);
        }else if (SaveData.IsOpenStage(prevStage)){
            limit -= maps[maps.Count-1].height/2;
        } else {
            limit -= maps[maps.Count-1].height/2;
        }

        return limit;
    }

    /// <summary>
    /// スクロールビュー固有の位置計算
    /// </summary>
    /// <returns>計算した距離</returns>
    /// <param name="pos">Position.</param>
    private int GetScrollViewPosition(Vector3 pos)
    {
        return 0;
    }

    void eventStart()
    {
        // Does nothing after an area-open sequence has started, or while an event is already
        // running.
        if (unlocked_stage_event == false) {
            return;
        }
        
        if (SingletonMonoBehaviour<EventManager>.Instance.IsActive()) {
            return;
        }
        
        if (SingletonMonoBehaviour<EventManager>.Instance.RequestUpdate("unlock_stg") == false) {
            // When no "unlock_stg" update is pending, the loop finds the lowest uncleared stage
            // from 1 to the episode maximum minus 1. It starts "unlock_stg" for that stage, or
            // "unlock_stg2" if that start fails. Only the first uncleared stage is used.
            for (int i = 1; i < SaveData.GetStageMax(SaveData.Data.showEpisodeId); i++) {
                if (SaveData.IsClearStage(i) == false) {
                    if (SingletonMonoBehaviour<EventManager>.Instance.Start("unlock_stg", i) == false) {
                        // 日付イベント起動可能
                        SingletonMonoBehaviour<EventManager>.Instance.Start("unlock_stg2", i);
                    }
                    break;
                }
            }
        
            // For a pending stage unlock with no area unlock, it also starts the result event. It
            // marks all-clear when the unlocked number is above the StageInfoSet count, then
            // clears the global.
            if (unlocked_stage_id > 0) {
                SingletonMonoBehaviour<EventManager>.Instance.Start("result_unlock_stg", unlocked_stage_id);
                if (unlocked_area_id == 0) {
                    if (m_global.UnlockedStageNo > SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count) {
                        m_global.IsAllStageClear = true;
                    }
                    m_global.UnlockedStageNo = 0;
                }
            }
        }
    }
    /// <summary>
    /// 画面内のエリアのみ、画像が表示されるようにする処理
    /// </summary>
    void CheckBGPicture() {
        // Each area's window is its own height for the first area. For later areas it is half its
        // height plus half the previous area's height. An area is active when its distance from
        // the scroll offset is within the window minus 100/offsetScale. For example, heights 1600
        // over 2000 give 1800 - 100 = 1700 with a scale of 1.
        float scrollOffsetY = m_scrollTransform.localPosition.y;
        for (int i = 0; i < maps.Count; i++) {
            float height = ( i == 0 ) ? maps[i].height : maps[i].height*0.5f + maps[i-1].height*0.5f;
            float limitListTop = height - 100.0f / offsetScale;
            if (Mathf.Abs(maps[i].obj.transform.localPosition.y + scrollOffsetY) <= limitListTop) {
                // An area that becomes visible again gets its goddess pieces reapplied, because
                // they may have changed while the area was inactive.
                if (!maps[i].obj.activeSelf) {
                    maps[i].obj.SetActive(true);
                    updateGoddessPiece(maps[i].meg_obj, SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets[maps[i].areaID]);
                }
                
                AreaTextureEnable(maps[i]);
                // The just-opened area keeps its state flag for the "open" trigger in Update, and
                // the first area never takes part in the open or closed state.
                if (maps[i].areaID == unlocked_area_id) {
                    continue;
                }
                if (IsFirstArea(maps[i].areaID)) {
                    continue;
                }
                MenuUtil.SetBool( maps[i].obj, null, "state", SaveData.IsOpenArea(maps[i].areaID));
            } else {
                // Between the margin and the full window, an area is hidden but its textures stay
                // loaded. Textures are released only once the area is past the full window, which
                // keeps the screen from reloading near the edge.
                maps[i].obj.SetActive(false);
                
                if (Mathf.Abs(maps[i].obj.transform.localPosition.y + scrollOffsetY) > height){
                    AreaTextureDisable(maps[i]);
                }
            }
        }
    }

    /// <summary>
    /// エリアの画像需要判定
    /// </summary>
    private void AreaTextureEnable(MapInfo info) {
        // Starts a load only when the texture is neither loading nor loaded, and the callback
        // assigns it when ready. A texture that is already loaded is assigned at once. A texture
        // that is still loading is skipped, because its callback will assign it.
        foreach (var mapTexture in info.mapTextures) {
            string fileName = mapTexture.textureName;
            if (grm.IsLoading(fileName) == false && grm.IsLoaded(fileName) == false) {
                grm.LoadTexture(fileName, () => {
                    mapTexture.texture.mainTexture = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(fileName);
                    if (mapTexture.textureUnlock != null) {
                        mapTexture.textureUnlock.mainTexture = mapTexture.texture.mainTexture;
                    }
                });
            } else if (grm.IsLoaded(fileName)){
                mapTexture.texture.mainTexture = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(fileName);
                if (mapTexture.textureUnlock != null) {
                    mapTexture.textureUnlock.mainTexture = mapTexture.texture.mainTexture;
                }
            }
        }
    }

    private void AreaTextureDisable(MapInfo info) {
        foreach (var mapTexture in info.mapTextures) {
            // Both UITextures are cleared before the resource is released, so no widget keeps
            // using the released texture.
            mapTexture.texture.mainTexture = null;
            if (mapTexture.textureUnlock != null) {
                mapTexture.textureUnlock.mainTexture = null;
            }
            grm.Release(mapTexture.textureName);
        }
    }
    
    /// <summary>
    /// isLoadedFirstViewBGTexture is set the first time the first area's first texture is found not
    /// loaded. That skips the rest of that frame, and later frames skip this check until ChangeMode
    /// clears the flag.
    /// </summary>
    private bool isLoadedFirstViewBGTexture = false;
    /// <summary>
    /// hasWaitedForTutorial makes the first go-to-dive tap spend one extra frame at step 8 before
    /// it sends the AP update. Later taps send it right away.
    /// </summary>
    private bool hasWaitedForTutorial = false;

    /// <summary>
    /// The end cover's release animation calls this to start the normal stage-open sequence: a
    /// 60-frame wait, with button and flick input locked.
    /// </summary>
    private void LastStageReleaseCallback() {
        Seq = (int)MAP_SEQ.OPEN_STAGE_WAIT;
        WaitCount = 60;
        ButtonObject.ButtonLockEvent = true;
        FlickButtonObject.ButtonLock = true;
    }

    private void Update()
    {
        // 動的リソースの状態を確認
        if (!isLoadedFirstViewBGTexture) {
            // The first texture name of maps[0] is checked. maps must already hold an area with at
            // least one texture.
            SaveData.AreaInfo currentArea = SaveData.AreaFromStageNo(SaveData.Data.showGradeMode, SaveData.SelectStageNo);
            if (!Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.IsLoaded(maps[0].mapTextures.FirstOrDefault().textureName)) {
                isLoadedFirstViewBGTexture = true;
                return;
            }
        }
        
        if (m_scrollView != null) {
            // Scrolling is off while an event runs or a stage unlock is still pending, so the
            // camera stays on the animated stage.
            m_scrollView.enabled = !(SingletonMonoBehaviour<EventManager>.Instance.IsActive() || unlocked_stage_id > 0);
        }

        if (m_global.UnlockedEvent){
            m_global.UnlockedEvent = false;
            // An unlock event first plays a waiting goddess's animation. Only when no goddess is
            // waiting does it open a newly unlocked area through maps[UnlockedAreaID - 1]. For
            // example, area 2 uses maps[1].
            if (unlocked_goddess != null) {
                MenuUtil.SetBool(unlocked_goddess, null, "cl", true);
                unlocked_goddess = null;
            }
            
            else if (m_global.UnlockedAreaID >= 2) {
                // Opening an area starts the same 60-frame stage-open wait. unlocked_stage_event
                // is set to false, so eventStart does not start more events afterwards.
                MenuUtil.SetTrigger(maps[m_global.UnlockedAreaID-1].obj, null, "open");
                m_global.UnlockedAreaID = 0;
                Seq = (int)MAP_SEQ.OPEN_STAGE_WAIT;
                WaitCount = 60;
                unlocked_stage_event = false;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("area_open",true);
                ButtonObject.ButtonLockEvent = true;
            }
        }

        switch(Seq)
        {
            case (int)MAP_SEQ.OPEN_STAGE_WAIT:
                // When the count runs out, the button of the unlocked stage shows the sprite for
                // its attribute. For example, attribute 2 reveals "st_button_ac/button_2". The
                // shadow is hidden and the number turns white, then 30 frames pass before the
                // move.
                if((--WaitCount)<= 0)
                {

                    /* 該当ステージボタン表示イベント */
                    if ((unlocked_stage_id > 0) && btnObjList.ContainsKey(unlocked_stage_id))
                    {
                        GameObject btnObj = btnObjList[unlocked_stage_id];
                        btnObj.transform.Find("st_button_ac/button_" + unlocked_stage_atr).gameObject.SetActive(true);
                        btnObj.transform.Find("st_button_shadow").gameObject.SetActive(false);
                        MenuUtil.WidgetColor(btnObj, "st_num_label", new Color(1.0f, 1.0f, 1.0f, 1.0f));
                        
                        GameObject btnFxObj = NGUITools.AddChild(scroll, unlocked_effect);
                        btnFxObj.transform.position = btnObj.transform.position;
                        btnFxObj.SetActive (true);

                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("stage_open",true);
                    }

                    WaitCount = 30;
                    Seq = (int)MAP_SEQ.OPEN_STAGE_MOVE;
                }
                // The menu stays locked on every frame of this wait, not only on the frame that
                // reveals the button.
                Menu.Instance.IsLock = true;
                break;
            /* 該当ステージポジションへ移動 */
            case (int)MAP_SEQ.OPEN_STAGE_MOVE:
                // After 30 frames the unlocked stage becomes the selected stage, and a 40-frame
                // glide starts.
                WaitCount--;
                if (WaitCount <= 0)
                {
                    SaveData.SelectStageNo = unlocked_stage_id;
                    WaitCount = WaitCountMax = 40;
                    Seq = (int)MAP_SEQ.OPEN_STAGE;
                }
                break;

            case (int)MAP_SEQ.OPEN_STAGE:
                // The cursor glides from the previous position, StageNo - 1, to the unlocked one,
                // with a factor going from 1 to 0. At WaitCount 20 of 40 it is halfway. Nothing
                // moves if either position is missing.
                WaitCount--;
                if (cursor != null)
                {
                    SaveData.StageInfo stage = SaveData.Stage(unlocked_stage_id);
                    if (posList.ContainsKey(stage.StageNo) && posList.ContainsKey(stage.StageNo - 1))
                    {
                        Vector3 pos = Vector3.Lerp(
                            posList[stage.StageNo].transform.position, posList[stage.StageNo - 1].transform.position,
                            (float)WaitCount / WaitCountMax);
                        pos.x += -0.1f;
                        cursor.transform.position = pos;
                    }
                }
                if (WaitCount <= 0)
                {
                    // At the end, the marks move to the unlocked stage, the input locks release
                    // and pending events start. Every unlock field is then cleared, so this
                    // sequence cannot run again.
                    SaveData.StageInfo stage = SaveData.Stage(unlocked_stage_id);
                    stageNo = unlocked_stage_id;
                    setCursorPos(stage, false);

                    ButtonObject.ButtonLockEvent = false;
                    FlickButtonObject.ButtonLock = false;
                    
                    eventStart();
                    
                    if (posList.ContainsKey(stage.StageNo))
                    {
                        SaveData.SelectStageNo = stage.StageNo;
                        SaveData.SelectStageId = unlocked_stage_id;
                    }
                    m_global.UnlockedStageNo = 0;
                    Seq = (int)MAP_SEQ.SELECT;
                    unlocked_stage_id = 0;
                    unlocked_area_id = 0;
                }
                break;

            case (int)MAP_SEQ.WAIT:
                // The check is post-decrement and less than zero, so a wait of Count lasts Count +
                // 1 Update calls. For example, SetWait with 20 returns on the 21st call.
                if ((--WaitCount) < 0)
                {
                    Seq = BackSeq;
                    WaitCount = 0;
                }
                break;

            case (int)MAP_SEQ.SELECT:
                // In SELECT the Android back key leaves for home and locks this screen. The menu
                // lock is released while the tutorial is still running or when no event is active.
                SingletonMonoBehaviour<MenuSystem>.Instance.CheckAchievement();
                if (SingletonMonoBehaviour<MenuSystem>.Instance.IsPressBackKey_Android())
                {	/* デバイスの戻るボタン */
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                    Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.HOME_ROOT, false, 20);
                    bLock = true;
                    Seq = (int)MAP_SEQ.END;
                    SubSeq = 0;
                }
                if (!SaveData.Data.bTutorialEnd) {
                    Menu.Instance.IsLock = false;
                }
                if (!SingletonMonoBehaviour<EventManager>.Instance.IsActive()) {
                    Menu.Instance.IsLock = false;
                }
                break;

            case (int)MAP_SEQ.STAGE_INFO:
                UpdatePopupStageInfo();
                break;

            case (int)MAP_SEQ.POPUP_INFO:
                UpdatePopupInfo();
                break;
                
            case (int)MAP_SEQ.FRIEND_INFO:
                UpdatePopupFriendInfo();
                break;
            
            case (int)MAP_SEQ.GODDESS_INFO:
                UpdatePopupGoddessInfo();
                break;
            
            case (int)MAP_SEQ.SC_REQ_AP_HEAL:
            case (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM:
            case (int)MAP_SEQ.SC_REQ_DFRAME:
                UpdateScReq();
                break;

            case (int)MAP_SEQ.SUBSTORY :
                // Waits for the condition popup to finish, then destroys it and returns to SELECT.
                if (!m_substoryConditionPopup.IsRunning()) {
                    m_substoryConditionPopup.Destroy();
                    m_substoryConditionPopup = null;
                    Seq = (int)MAP_SEQ.SELECT;
                    SubSeq = 0;
                }
                break;

            case (int)MAP_SEQ.LAST_STAGE_OPEN :
                switch (SubSeq){
                    case 0:
                        // Step 0 waits for the server to go idle. Step 1 counts down the 60 frames
                        // set in PreStart and then starts the cover release. Step 2 waits for the
                        // callback, which changes Seq.
                        if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
                            SubSeq++;
                        }
                        break;
                    case 1:
                        WaitCount--;
                        if (WaitCount == 0) {
                            m_railMapEnd.LastStageRelease(LastStageReleaseCallback);
                            SubSeq++;
                        }
                        break;
                }
                break;
        }
        // Texture visibility runs every frame in every state, including WAIT and END.
        CheckBGPicture();

        // BGM変更
        if (soundChangeCount > 0) {
            // The BGM is checked only after the countdown ends and the sound manager is ready. It
            // follows the cursor's stage, or the nearest open stage on screen when the cursor is
            // off screen. A change restarts the 120-frame countdown.
            soundChangeCount--;
        }
        if (soundChangeCount <= 0 && SingletonMonoBehaviour<SoundManager>.Instance.ReadyBGM()) {
            int currentStageNo = stageNo;
            if (!visibleCursor()) {
                currentStageNo = centerShowStageNo();
            }
            
            if (SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.ContainsKey(currentStageNo)) {
                MapData.StageInfo mapStageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[currentStageNo];
                if (SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets.ContainsKey(mapStageInfo.area_id)) {
                    int bgm = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets[mapStageInfo.area_id].bgmID;
                    if (soundPlayNo != bgm) {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(bgm, 30);
                        soundPlayNo = bgm;
                        soundChangeCount = soundChangeCountMax;
                    }
                }
            }
        }

        if (getFriendList != null) {
            // Each helper writes bLock in turn, so when several helpers exist the last one checked
            // decides the value. The login bonus check runs only once the friend list is idle.
            getFriendList.Update();
            bLock = getFriendList.IsBusy() ? true : false;
        }

        // ログインボーナスのチェック
        if (getFriendList != null && false == getFriendList.IsBusy () && lbcheck != null) {
            lbcheck.Update ();
            bLock = lbcheck.IsBusy() ? true : false;
        }
        
        if (scoreRankingMgr != null) {
            scoreRankingMgr.Update();
            bLock = scoreRankingMgr.IsBusy() ? true : false;
        }
    }

    // ----------------------------------------------
    // Stage select status
    // ----------------------------------------------
    private void InitPopupStageInfo()
    {
        // Creates the stage window and connects its buttons to selectCallback with stage-window
        // params. The recollection button appears only for cleared stages. The national ranking
        // button appears only when the ranking manager lists the stage.
        stage_window = NGUITools.AddChild(gameObject, stage_info);
        MenuUtil.SetLayer(stage_window, stage_info.layer);
        RailMap.StageInfo_v2 info = stage_window.GetComponent<RailMap.StageInfo_v2>();
        
        SaveData.StageInfo stageInfo = SaveData.Stage(SaveData.Data.showGradeMode, stageNo);
        //ボタン登録
        info.SetCloseButton(new ButtonObject.callbackButton( selectCallback), (int)MAP_SEQ.STAGE_INFO_CLOSE);
        info.SetOkButton(new ButtonObject.callbackButton(selectCallback), (int)MAP_SEQ.STAGE_INFO_GO_TO_DIVE);
        info.SetCrownButton(new ButtonObject.callbackButton(selectCallback), (int)MAP_SEQ.STAGE_INFO_REWORD_OPEN);
        if (SaveData.IsClearStage(stageInfo.StageId)) {
            info.SetRecollectionButton(new ButtonObject.callbackButton(selectCallback), (int)MAP_SEQ.STAGE_INFO_RECOLLECTION);
        }else{
            info.RecollectionButtonOff();
        }
        
        if (scoreRankingMgr != null && scoreRankingMgr.IsScoreRankingStage(stageInfo.StageId)) {
            info.SetNationalButton(new ButtonObject.callbackButton(selectCallback), (int)MAP_SEQ.STAGE_INFO_NATIONAL);
        }
        
        // setStageInfo also writes SelectStageNo and SelectStageId, so opening the window makes
        // this stage the selected one.
        setStageInfo(info, stageInfo);
        MenuUtil.SetBool(stage_window, null, "switch", true);

        // popupIndex is reset so that closing the window goes back to SELECT unless a check sets a
        // follow-up popup.
        popupIndex = (int)POPUP_ID.NONE;
        
        Menu.Instance.IsLock = true;

        if (SaveData.Data.bTutorialEnd) {
            // After the tutorial, a new friend ranking manager is created for this window and
            // shares the ranking cache. Before the tutorial, the ranking panel is turned off.
            friendScoreRank = new FriendScoreRankManager(stage_window, friend_rank_info, popup_userinfo, stageFriendRankingList, stageInfo.StageId, info.GetFriendRanking());
        } else {
            info.FriendRankingOff();
        }
        
        Color normalColor = SaveData.Data.showGradeMode == GradeMode.NORMAL ? normalModeColor.windowColor : hardModeColor.windowColor;
        Color floorColor = SaveData.Data.showGradeMode == GradeMode.NORMAL ? normalModeColor.rankingMatColor : hardModeColor.rankingMatColor;
        info.SetGradeMode(SaveData.Data.showGradeMode, normalColor, floorColor);
        
        // SetWait parks Seq at WAIT for the open animation. SubSeq then goes from 0 to 1, so
        // STAGE_INFO resumes at its idle step.
        SetWait(Seq, 20);
        SubSeq++;
    }

    /// <summary>
    /// マップポップアップに情報をセットする.
    /// </summary>
    /// <param name="railMapStageInfo">Rail map stage info.</param>
    /// <param name="stageInfo">Stage info.</param>
    void setStageInfo(RailMap.StageInfo_v2 railMapStageInfo, SaveData.StageInfo stageInfo)
    {
        // Fills the window from the map data and the saved record. The crown count is 0 when no
        // record exists. The substory button shows only for a cleared stage that has a substory
        // quest.
        if (railMapStageInfo == null)
        {
            return;
        }
        RootController root = SingletonMonoBehaviour<RootController>.Instance;
        SaveData.SelectStageNo = stageInfo.StageNo;
        SaveData.SelectStageId = stageInfo.StageId;
        railMapStageInfo.SetStageData(root.mapData.StageInfoSet[stageInfo.StageId]);
        SaveData.StageInfo recordStageInfo = SaveData.Stage(stageInfo.StageId);
        railMapStageInfo.SetCrown(recordStageInfo != null ? recordStageInfo.StarNum : 0);
        railMapStageInfo.SetDropItems(stageInfo.StageId);
        railMapStageInfo.SetBonusItem(stageInfo.StageId);
        
        if (SaveData.IsClearStage(stageInfo.StageId) && SCAPI_StageInfo.HasSubstoryQuest(stageInfo.StageId)) {
            railMapStageInfo.SetSubstory(stageInfo.StageId);
        } else {
            railMapStageInfo.SubstoryOff();
        }
        railMapStageInfo.SetGems(stageInfo.StageId);
    }

    /// <summary>
    /// スコア情報を初期化
    /// </summary>
    void InitScoreRewardPopup() {
        // Creates the reward popup and connects its OK button to STAGE_INFO_REWORD_CLOSE. The
        // three star score thresholds are shown with thousands separators, for example 12000 as
        // "12,000". The lookup uses stageNo as the StageInfoSet key.
        reward_popup_window = NGUITools.AddChild(gameObject, reward_popup_res);
        MenuUtil.SetLayer(reward_popup_window, reward_popup_res.layer);
        ButtonObject btn = reward_popup_window.transform.Find("pos/btn_ok").gameObject.GetComponent<ButtonObject>();
        if (btn != null) {
            btn.callBackParam = (int)MAP_SEQ.STAGE_INFO_REWORD_CLOSE;
            btn.callBack = selectCallback;
        }
        RootController root = SingletonMonoBehaviour<RootController>.Instance;

        MapData.StageInfo stageInfo = root.mapData.StageInfoSet[stageNo];
        MenuUtil.LabelText (reward_popup_window, "pos/crown_info/info_01/point_value", stageInfo.star1_score.ToString("#,0"), false);
        MenuUtil.LabelText (reward_popup_window, "pos/crown_info/info_02/point_value", stageInfo.star2_score.ToString("#,0"), false);
        MenuUtil.LabelText (reward_popup_window, "pos/crown_info/info_03/point_value", stageInfo.star3_score.ToString("#,0"), false);
        MenuUtil.SetBool(reward_popup_window, null, "switch", true);

        // After the open wait, SubSeq goes from 5 to 6, where the flow waits for the OK tap.
        SetWait(Seq, 20);
        SubSeq++;
    }

    private void UpdatePopupStageInfo()
    {
        // The flow steps are: 0 opens the window and 1 idles while friend ranks update. The close
        // tap goes to 2, then to 4, which tears down. The go-to-dive tap goes to 8, then 9, then
        // to the checks in 3. A reward tap opens the popup at 5, waits at 6, and closes at 7,
        // returning to 1.
        switch (SubSeq){
            case 0:
                InitPopupStageInfo();
                break;
            case 1:
                //フレンド情報のアップデート
                if (SaveData.Data.bTutorialEnd && friendScoreRank != null) {
                    friendScoreRank.Update();
                }
               break;
            case 2:
                Menu.Instance.IsLock = false;
                MenuUtil.SetBool(stage_window, null, "switch", false);
                SetWait(Seq, 20);
                SubSeq = 4;
                break;
            case 3:
                // apMax is the AP the player could reach. When AP is exactly at its max it is that
                // max; otherwise it is current plus max. For example, with a max of 50 and 20 AP
                // it is 70, so a cost of 80 leads to COST_APMAX_OVER.
                SaveData.StageInfo ap_stage_info = SaveData.Stage(SaveData.Data.showGradeMode, stageNo);
                MapData.StageInfo apst = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[ap_stage_info.StageId];
                int apMax = (SaveData.Data.ap == SaveData.Data.apMax) ? SaveData.Data.apMax : (SaveData.Data.ap + SaveData.Data.apMax);
                if (apst.use_ap > apMax) {
                    MenuUtil.SetBool(stage_window, null, "switch", false);
                    popupIndex = (int)POPUP_ID.COST_APMAX_OVER;
                    SetWait(Seq, 20);
                    SubSeq = 4;
                } else if (SaveData.IsCardMax(true)) {
                    MenuUtil.SetBool(stage_window, null, "switch", false);
                    popupIndex = (int)POPUP_ID.CARD_OVER;
                    SetWait(Seq, 20);
                    SubSeq = 4;
                } else if (SaveData.IsCustomSkillItemMax()) {
                    // The custom-skill popup opens over the map. SubSeq moves to 4 at once, so the
                    // window is torn down, and the popup's callback later writes SubSeq 3.
                    PopupFactory.PopupCustomSkillMax((popup) => {
                        SubSeq = 3;
                    });
                    SubSeq = 4;
                } else if (apst.use_ap > SaveData.Data.ap) {
                    // AP already above its max means the stage cost cannot be met by healing, so
                    // this shows the cost popup instead of the AP-empty one.
                    if (SaveData.Data.ap > SaveData.Data.apMax) {
                        popupIndex = (int)POPUP_ID.COST_APMAX_OVER;
                    } else {
                        popupIndex = (int)POPUP_ID.AP_EMPTY;
                    }
                    MenuUtil.SetBool(stage_window, null, "switch", false);
                    SetWait(Seq, 20);
                    SubSeq = 4;
                } else {
                    ChangeScreen("briefing");
                    MenuUtil.SetBool(stage_window, null, "switch", false);
                    Menu.Instance.IsLock = false;
                }
                break;
            case 4:
                //削除
                Destroy(stage_window);
                // After the window is destroyed, the three follow-up ids open the popup flow. Any
                // other id, NONE included, goes back to SELECT.
                stage_window = null;
                friendScoreRank = null;
                
                if (popupIndex == (int)POPUP_ID.AP_EMPTY) {
                    ChangeScreen("popup_info");
                } else if (popupIndex == (int)POPUP_ID.CARD_OVER) {
                    ChangeScreen("popup_info");
                } else if (popupIndex == (int)POPUP_ID.COST_APMAX_OVER) {
                    ChangeScreen("popup_info");
                } else {
                    Seq = (int)MAP_SEQ.SELECT;
                    SubSeq = 0;
                }
                break;
            case 5:
                InitScoreRewardPopup();
                break;
            case 6://ポップアップタッチ待ち
               break;
            case 7:
                if (reward_popup_window) {
                    Destroy(reward_popup_window);
                    reward_popup_window = null;
                }
                SubSeq = 1;
                break;
            case 8:
                // The first go-to-dive after this screen loads spends one extra frame here. The AP
                // update request is sent on the next call.
                if (hasWaitedForTutorial) {
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);
                    SubSeq = 9;
                } else {
                    hasWaitedForTutorial = true;
                }
                break;
            case 9:
                // The checks resume once the refresh finishes with result 1; any other result
                // closes the window.
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
                    if (!SingletonMonoBehaviour<ServerClient>.Instance.IsError() && SCAPI_ApUpdate.Data.RESULT == 1) {
                        SubSeq = 3;
                    } else {
                        SubSeq = 2;
                    }
                }
                break;
        }
    }
    //ポップアップウィンドウを開く
    private void setPopup(int popupID){
        // Any flow can chain into a popup: this stores the id and enters POPUP_INFO at step 0.
        popupIndex = popupID;
        ChangeScreen("popup_info");
    }

    private void InitPopupInfo()
    {
        // After the popup is built, the open wait runs and SubSeq moves to 1, where
        // UpdatePopupInfo waits for a button.
        setPopupInfo(popupIndex);
        SetWait(Seq, 20);
        SubSeq++;
    }

    private void setPopupInfo(int _id)
    {
        // All four actions are cleared first, so an action left from the previous popup cannot
        // fire on a button this popup does not set.
        actionButton0 = null;
        actionButton1 = null;
        actionButton2 = null;
        actionButton3 = null;
        
        switch (_id)
        {
            // ネットワークエラー
            case (int)POPUP_ID.NETWORK_ERROR:
                // Popup 4 is followed by a lookup of "common_popup_1btn(Clone)" next to this
                // object. The Find calls throw if the clone is missing. The OK button returns to
                // SELECT.
                Menu.MenuSubRoot.OpenPopup(4, null, false);
                GameObject errorInfo = gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
                ButtonObject btn = errorInfo.transform.Find("pos/btn_ok").gameObject.GetComponent<ButtonObject>();
                if (btn != null) {
                    btn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
                    btn.callBack = selectCallback;
                    btn.enableBack();
                }
                MenuUtil.LabelText(errorInfo, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_title"), false);
                string text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_txt"));
                MenuUtil.LabelText(errorInfo, "pos/txt", text, false);
                actionButton0 = ()=>{Seq = (int)MAP_SEQ.SELECT;SubSeq = 0;};
                break;
            
            // APがない
            case (int)POPUP_ID.AP_EMPTY:
                // Popup 5 is the two-button version. Button "no" sends POPUP_INFO and button "yes"
                // sends POPUP_INFO + 1.
                Menu.MenuSubRoot.OpenPopup(5, null, false);
                GameObject errorApEmpty = gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
                ButtonObject btnmsgno = errorApEmpty.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
                if (btnmsgno != null) {
                    btnmsgno.callBackParam = (int)MAP_SEQ.POPUP_INFO;
                    btnmsgno.callBack = selectCallback;
                    btnmsgno.enableBack();
                }
                ButtonObject btnmsgyes = errorApEmpty.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
                if (btnmsgyes != null) {
                    btnmsgyes.callBackParam = (int)MAP_SEQ.POPUP_INFO + 1;
                    btnmsgyes.callBack = selectCallback;
                }
                MenuUtil.LabelText(errorApEmpty, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_error_short_ap_title"), false);
                
                // The heal method is chosen in this order: item 1001 if at least one is held, then
                // DC if any is held, then the shop. The body and yes-button text follow that
                // choice.
                selectAPHeal = 0;
                SaveData.ItemInfo item0 = SaveData.FindItem(1001);
                if (item0 != null && 0 < item0.ItemNum) {
                    selectAPHeal = 2;
                    MenuUtil.LabelText(errorApEmpty, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_use_ap_heal_txt"), false);
                    MenuUtil.LabelText(errorApEmpty, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_use_ap_heal_btn"), false);
                } else if (0 < SaveData.GetDCNum()) {
                    selectAPHeal = 1;
                    MenuUtil.LabelText(errorApEmpty, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_use_drop_txt"), false);
                    MenuUtil.LabelText(errorApEmpty, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_use_drop_btn"), false);
                } else {
                    selectAPHeal = 0;
                    MenuUtil.LabelText(errorApEmpty, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_buy_drop_txt"), false);
                    MenuUtil.LabelText(errorApEmpty, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_go_to_shop_btn"), false);
                }

                actionButton0 = ()=>{Seq = (int)MAP_SEQ.SELECT;SubSeq = 0;};
                // The yes action goes to the request state for the chosen method, or to the shop
                // in DC mode. It then sets itself to null so it cannot fire again.
                actionButton1 = ()=>{
                    switch(selectAPHeal){
                        case 2:
                            ChangeScreen("sc_req_ap_heal_item");
                            break;
                        case 1:
                            ChangeScreen("sc_req_ap_heal");
                            break;
                        default:
                            ChangeScreen("go_to_shop" );
                            Menu.Instance.bShopDCMode = true;
                            break;
                    };
                    actionButton1 = null;
                };
                break;
            
            // ボンディバトル所持数OVER
            case (int)POPUP_ID.CARD_OVER:
                // Popup 6 has a close button and three choices: buy more frames (or the at-limit
                // popup), power-up, or the diver list in sell mode. The body shows the card
                // overflow count.
                Menu.MenuSubRoot.OpenPopup(6, null, false);
                GameObject errorDiverCount = gameObject.transform.Find("../common_popup_3btn(Clone)").gameObject;
                ButtonObject btnClose = errorDiverCount.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
                if (btnClose != null) {
                    btnClose.callBackParam = (int)MAP_SEQ.POPUP_INFO;
                    btnClose.callBack = selectCallback;
                    btnClose.enableBack();
                }

                ButtonObject btn01 = errorDiverCount.transform.Find("pos/btn_01").GetComponent<ButtonObject>();
                if (btn01 != null) {
                    btn01.callBackParam = (int)MAP_SEQ.POPUP_INFO + 1;
                    btn01.callBack = selectCallback;
                    MenuUtil.LabelText(errorDiverCount, "pos/btn_01/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_pop_extend_btn"), false);
                }
                
                ButtonObject btn02 = errorDiverCount.transform.Find("pos/btn_02").GetComponent<ButtonObject>();
                if (btn02 != null) {
                    btn02.callBackParam = (int)MAP_SEQ.POPUP_INFO + 2;
                    btn02.callBack = selectCallback;
                    MenuUtil.LabelText(errorDiverCount, "pos/btn_02/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_pop_intension_btn"), false);
                }
                
                ButtonObject btn03 = errorDiverCount.transform.Find("pos/btn_03").GetComponent<ButtonObject>();
                if (btn03 != null) {
                    btn03.callBackParam = (int)MAP_SEQ.POPUP_INFO + 3;
                    btn03.callBack = selectCallback;
                    MenuUtil.LabelText(errorDiverCount, "pos/btn_03/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_pop_sell_btn"), false);
                }
                
                MenuUtil.LabelText(errorDiverCount, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_error_diver_count_over_title"), false);
                string textOver = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_error_diver_count_over_txt"), SaveData.GetCardOverNum());
                MenuUtil.LabelText(errorDiverCount, "pos/txt", textOver, false);
                actionButton0 = ()=>{Seq = (int)MAP_SEQ.SELECT;SubSeq = 0;};
                actionButton1 = ()=>{
                    // When the frame count is already at its limit for the purchase size, the
                    // at-limit popup appears instead of the purchase offer.
                    if (SaveData.IsCardFrameMax(SaveData.DIVER_FRAME_BUY_NUM))
                    {
                        setPopup((int)POPUP_ID.CARD_FRAME_BUY_OVER);
                    }
                    else
                    {
                        setPopup((int)POPUP_ID.CARD_FRAME_BUY);
                    }
                };
                actionButton2 = ()=> ChangeScreen("go_to_powerup");
                actionButton3 = ()=>ChangeScreen("go_to_diverview");
                break;
            
            // コストが全回復した所持APを越えている
            case (int)POPUP_ID.COST_APMAX_OVER:
                // Uses the one-button popup with the AP title and the cost-over text. OK returns
                // to SELECT.
                Menu.MenuSubRoot.OpenPopup(4, null, false);
                GameObject errorCostOver = gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
                ButtonObject btnResult = errorCostOver.transform.Find("pos/btn_ok").gameObject.GetComponent<ButtonObject>();
                if (btnResult != null) {
                    btnResult.callBackParam = (int)MAP_SEQ.POPUP_INFO;
                    btnResult.callBack = selectCallback;
                    btnResult.enableBack();
                }
                MenuUtil.LabelText(errorCostOver, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_error_short_ap_title"), false);
                string limitText = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_cost_apmax_over"));
                MenuUtil.LabelText(errorCostOver, "pos/txt", limitText, false);
                actionButton0 = ()=>{Seq = (int)MAP_SEQ.SELECT;SubSeq = 0;};
                break;
            
            // 所持ボンディバトル枠が残り開拓枠数になったのでお買い上げしますか？
            case (int)POPUP_ID.CARD_FRAME_BUY:
                // The purchase uses DC when any DC is held, and otherwise points to the shop.
                // bDCPoint records the choice for the yes action.
                Menu.MenuSubRoot.OpenPopup(5, null, false);
                GameObject errorFrameBuy = gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
                ButtonObject btnNo = errorFrameBuy.transform.Find("pos/btn_no").gameObject.GetComponent<ButtonObject>();
                if (btnNo != null)
                {
                    btnNo.callBackParam = (int)MAP_SEQ.POPUP_INFO;
                    btnNo.callBack = selectCallback;
                    btnNo.enableBack();
                }
                ButtonObject btnYes = errorFrameBuy.transform.Find("pos/btn_yes").gameObject.GetComponent<ButtonObject>();
                if (btnYes != null)
                {
                    btnYes.callBackParam = (int)MAP_SEQ.POPUP_INFO + 1;
                    btnYes.callBack = selectCallback;
                }
                MenuUtil.LabelText(errorFrameBuy, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_diver_frame_buy_title"), false);
                if (0 < SaveData.GetDCNum())
                {
                    bDCPoint = true;
                    MenuUtil.LabelText(errorFrameBuy, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_diver_frame_use_drop_txt"), false);
                    MenuUtil.LabelText(errorFrameBuy, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_use_drop_btn"), false);
                }
                else
                {
                    bDCPoint = false;
                    MenuUtil.LabelText(errorFrameBuy, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_diver_frame_buy_drop_txt"), false);
                    MenuUtil.LabelText(errorFrameBuy, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_go_to_shop_btn"), false);
                }

                actionButton0 = ()=>{Seq = (int)MAP_SEQ.SELECT;SubSeq = 0;};
                actionButton1 = ()=>{
                    if (bDCPoint){
                       ChangeScreen("sc_req_dframe");
                    } else {
                        ChangeScreen("go_to_shop" );
                        Menu.Instance.bShopDCMode = true;
                    }
                };
                break;

            // 所持ボンディバトル枠所持数OVERの解除結果
            case (int)POPUP_ID.CARD_FRAME_BUY_OK:
                // Popup 10 is the small one-button popup. The body shows the new card maximum.
                Menu.MenuSubRoot.OpenPopup(10, null, false);
                GameObject okwaku = gameObject.transform.Find("../common_popup_1btn_small(Clone)").gameObject;
                ButtonObject okwakuresult = okwaku.transform.Find("pos/btn_ok").gameObject.GetComponent<ButtonObject>();
                if (okwakuresult != null)
                {
                    okwakuresult.callBackParam = (int)MAP_SEQ.POPUP_INFO;
                    okwakuresult.callBack      = selectCallback;
                    okwakuresult.enableBack();
                }
                MenuUtil.LabelText(okwaku, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_extend_diver_title"), false);
                string okwakuwin = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_extend_diver_txt"), SaveData.Data.CardMax);
                MenuUtil.LabelText(okwaku, "pos/txt", okwakuwin, false);
                // After a frame purchase, OK runs the same checks as stage-info step 3 against
                // StageInfoSet[stageNo], using the AP values already held. It can chain straight
                // into another popup or into the briefing screen.
                actionButton0 = ()=>{
                    MapData.StageInfo apstb = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[stageNo];
                    int apMax = (SaveData.Data.ap == SaveData.Data.apMax) ? SaveData.Data.apMax : (SaveData.Data.ap + SaveData.Data.apMax);
                    if (apstb.use_ap > apMax) {
                        setPopup((int)POPUP_ID.COST_APMAX_OVER);
                    } else if (SaveData.IsCardMax(true)){
                        setPopup((int)POPUP_ID.CARD_OVER);
                    } else if (SaveData.IsCustomSkillItemMax()) {
                        PopupFactory.PopupCustomSkillMax(null);
                        Seq = (int)MAP_SEQ.SELECT;
                        SubSeq = 0;
                    } else if (apstb.use_ap > SaveData.Data.ap){
                        if (SaveData.Data.ap > SaveData.Data.apMax) {
                            setPopup((int)POPUP_ID.COST_APMAX_OVER);
                        } else {
                            setPopup((int)POPUP_ID.AP_EMPTY);
                        }
                    } else {
                        ChangeScreen("briefing");
                    }
                };
                break;
            
            // 所持ボンディバトル枠全部解除結果
            case (int)POPUP_ID.CARD_FRAME_BUY_OVER:
                Menu.MenuSubRoot.OpenPopup(10, null, false);
                GameObject okwakuover = gameObject.transform.Find("../common_popup_1btn_small(Clone)").gameObject;
                ButtonObject okwakuoverresult = okwakuover.transform.Find("pos/btn_ok").gameObject.GetComponent<ButtonObject>();
                if (okwakuoverresult != null)
                {
                    okwakuoverresult.callBackParam = (int)MAP_SEQ.POPUP_INFO;
                    okwakuoverresult.callBack      = selectCallback;
                    okwakuoverresult.enableBack ();
                }
                
                MenuUtil.LabelText(okwakuover, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_error_diver_count_over_title"), false);
                MenuUtil.LabelText(okwakuover, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_error_diver_count_over_txt"), false);
                actionButton0 = ()=>{Seq = (int)MAP_SEQ.SELECT;SubSeq = 0;};
                break;
            
            // 所持APが回復した確認
            case (int)POPUP_ID.AP_HEAL_OK:
                // After an AP heal, OK runs the same pre-dive checks. A successful heal can
                // therefore go straight on to the briefing screen.
                Menu.MenuSubRoot.OpenPopup(10, null, false);
                GameObject okapheal = gameObject.transform.Find("../common_popup_1btn_small(Clone)").gameObject;
                ButtonObject okaphealok = okapheal.transform.Find("pos/btn_ok").gameObject.GetComponent<ButtonObject>();
                if (okaphealok != null)
                {
                    okaphealok.callBackParam = (int)MAP_SEQ.POPUP_INFO;
                    okaphealok.callBack      = selectCallback;
                    okaphealok.enableBack ();
                }
                MenuUtil.LabelText(okapheal, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_recovery_ap_title"), false);
                MenuUtil.LabelText(okapheal, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_recovery_ap_txt"), false);
                
                actionButton0 = () => {
                    MapData.StageInfo apStageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[stageNo];
                    int apMax = (SaveData.Data.ap == SaveData.Data.apMax) ? SaveData.Data.apMax : (SaveData.Data.ap + SaveData.Data.apMax);
                    if (apStageInfo.use_ap > apMax) {
                        setPopup((int)POPUP_ID.COST_APMAX_OVER);
                    } else if (SaveData.IsCardMax(true)) {
                        setPopup((int)POPUP_ID.CARD_OVER);
                    } else if (SaveData.IsCustomSkillItemMax()) {
                        PopupFactory.PopupCustomSkillMax(null);
                        Seq = (int)MAP_SEQ.SELECT;
                        SubSeq = 0;
                    } else if (apStageInfo.use_ap > SaveData.Data.ap){
                        if (SaveData.Data.ap > SaveData.Data.apMax) {
                            setPopup((int)POPUP_ID.COST_APMAX_OVER);
                        } else {
                            setPopup((int)POPUP_ID.AP_EMPTY);
                        }
                    } else {
                       ChangeScreen("briefing");
                    }
                };
                break;

            //フレンド通信確認
            case (int)POPUP_ID.SEL_FRIEND_REQUEST:
                // Yes enters FRIEND_INFO at step 5, which sends the friend request once the server
                // is idle.
                Menu.MenuSubRoot.OpenPopup(5, null, false);
                GameObject request = gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
                ButtonObject btnrequestno = request.transform.Find("pos/btn_no").gameObject.GetComponent<ButtonObject>();
                if (btnrequestno != null)
                {
                    btnrequestno.callBackParam = (int)MAP_SEQ.POPUP_INFO;
                    btnrequestno.callBack = selectCallback;
                    btnrequestno.enableBack();
                }
                ButtonObject btnrequestyes = request.transform.Find("pos/btn_yes").gameObject.GetComponent<ButtonObject>();
                if (btnrequestyes != null)
                {
                    btnrequestyes.callBackParam = (int)MAP_SEQ.POPUP_INFO + 1;
                    btnrequestyes.callBack = selectCallback;
                }
                MenuUtil.LabelText(request, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fr_friend_send_select_title"), false);
                MenuUtil.LabelText(request, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fr_friend_send_select_txt"), false);
                actionButton0 = ()=>{Seq = (int)MAP_SEQ.SELECT;SubSeq = 0;};
                actionButton1 = ()=>{
                    Seq = (int)MAP_SEQ.FRIEND_INFO;
                    SubSeq = 5;
                };
                break;

            //通信済み
            case (int)POPUP_ID.REGISTED_FRIEND:
                // Shown for result codes that mean the friend was already registered or already
                // has a request pending. OK returns to SELECT.
                Menu.MenuSubRoot.OpenPopup(10, null, false);
                GameObject registered = gameObject.transform.Find("../common_popup_1btn_small(Clone)").gameObject;
                ButtonObject btnregistered = registered.transform.Find("pos/btn_ok").gameObject.GetComponent<ButtonObject>();
                if (btnregistered != null)
                {
                    btnregistered.callBackParam = (int)MAP_SEQ.POPUP_INFO;
                    btnregistered.callBack = selectCallback;
                    btnregistered.enableBack();
                }
                MenuUtil.LabelText(registered, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fr_friend_send_select_title"), false);
                MenuUtil.LabelText(registered, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fr_error_registered_txt"), false);
                actionButton0 = ()=>{Seq = (int)MAP_SEQ.SELECT;SubSeq = 0;};
                break;

            //通信要請
            case (int)POPUP_ID.SEND_FRIEND_REQUEST :
                // Confirms that the friend request was sent. OK returns to SELECT.
                Menu.MenuSubRoot.OpenPopup(10, null, false);
                GameObject send = gameObject.transform.Find("../common_popup_1btn_small(Clone)").gameObject;
                ButtonObject btnsend = send.transform.Find("pos/btn_ok").gameObject.GetComponent<ButtonObject>();
                if (btnsend != null)
                {
                    btnsend.callBackParam = (int)MAP_SEQ.POPUP_INFO;
                    btnsend.callBack = selectCallback;
                    btnsend.enableBack();
                }
                MenuUtil.LabelText(send, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fr_friend_send_select_title"), false);
                MenuUtil.LabelText(send, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fr_friend_send_apply_txt"), false);
                actionButton0 = ()=>{Seq = (int)MAP_SEQ.SELECT;SubSeq = 0;};
                break;
        }
    }

    private void popupNextScreen()
    {
        // Runs the action matching the last button tapped. If that action is not set, nothing
        // happens and step 3 of UpdatePopupInfo calls this again on the next frame.
        switch (popupSelect)
        {
            case 0:
                if (actionButton0 != null) actionButton0();
                break;
            case 1:
                if (actionButton1 != null) actionButton1();
                break;
            case 2:
                if (actionButton2 != null) actionButton2();
                break;
            case 3:
                if (actionButton3 != null) actionButton3();
                break;
        }
    }

    private void UpdatePopupInfo()
    {
        // Step 0 locks the menu and builds the popup. Step 1 waits for selectCallback to advance
        // it. Step 2 closes the popup and waits. Step 3 runs the chosen action every frame until
        // that action changes Seq.
        switch (SubSeq)
        {
            case 0:
                Menu.Instance.IsLock = true;
                InitPopupInfo();
                break;
            case 1:
                break;
            case 2:
                Menu.MenuSubRoot.ClosePopup();
                SetWait(Seq, 20);
                SubSeq++;
                break;
            case 3:
                Menu.Instance.IsLock = false;
                popupNextScreen();
                break;
        }
    }
    
    // map: eventseq.
    private bool isMapEvent(){
        // Taps are ignored only during the three open-stage states. WAIT and LAST_STAGE_OPEN are
        // not included.
        switch (Seq) {
            case (int)MAP_SEQ.OPEN_STAGE_WAIT:
            case (int)MAP_SEQ.OPEN_STAGE_MOVE:
            case (int)MAP_SEQ.OPEN_STAGE:
                return true;
            default:
                return false;
        }
    }
    
    private void SelectStageInfo(int id){
        // Close works from any step and goes to 2. Go-to-dive goes to 8. Reward open and national
        // ranking act only at the idle step 1. Reward close acts only at step 6 and not during a
        // wait, so a double tap cannot skip the close animation.
        switch (id){
            case (int)MAP_SEQ.STAGE_INFO:
                SubSeq = 2;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                break;
            case (int)MAP_SEQ.STAGE_INFO_GO_TO_DIVE:
                SubSeq = 8;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                break;
            case (int)MAP_SEQ.STAGE_INFO_REWORD_OPEN:
                if (SubSeq == 1) {
                    SubSeq = 5;
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
                break;
            case (int)MAP_SEQ.STAGE_INFO_REWORD_CLOSE:
                if (SubSeq == 6 && Seq != (int)MAP_SEQ.WAIT) {
                    if (reward_popup_window) {
                        MenuUtil.SetBool(reward_popup_window, null, "switch", false);
                    }
                    SetWait(Seq, 20);
                    SubSeq = 7;
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
                break;
            case (int)MAP_SEQ.STAGE_INFO_NATIONAL:
                if (SubSeq == 1) {
                    Menu.Instance.IsLock = false;
                    if (stage_window != null) {
                        MenuUtil.SetBool(stage_window, null, "switch", false);
                    }
                    ChangeScreen("go_to_score_ranking");
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
                break;
            case (int)MAP_SEQ.STAGE_INFO_RECOLLECTION:
                // For recollection, if stageNo is the last stage of any saved area, the dive event
                // starts with the "witch_unlock" clear trigger. Otherwise it tries the dive event
                // with extra arguments. If that fails, it requests "clear_stg" and changes to the
                // "MpEvent" scene; if it succeeds, it reserves "clear_stg" and starts "dive"
                // again.
                EventManager em = SingletonMonoBehaviour<EventManager>.Instance;
                m_global.isEventRecollectionFlag = true;
                if (SaveData.Data.areaList.Any((_area) => {
                    return _area.Stage[_area.Stage.Count-1].StageNo == stageNo;
                })) {
                    em.reserveClearTrigger = "witch_unlock";
                    em.reserveClearTriggerParam0 = stageNo;
                    em.Start("dive", stageNo);
                } else { 
                    m_global.SpecialStageType = 0;
                    if (em.Start("dive", stageNo, 0, 0, false) == false) {
                        em.Request("clear_stg", stageNo);
                        SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpEvent");
                    } else {
                        em.reserveClearTrigger = "clear_stg";
                        em.Start("dive", stageNo);
                    }
                }
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                break;
        }
    }

    /// <summary>
    /// Taps are dropped while the menu is moving, while bLock is set, and during the stage-open
    /// animation. Any tap other than back is passed to EventManager.Touch before it is dispatched
    /// by range.
    /// </summary>
    private void selectCallback(int idx, int param)
    {
        
        if (Menu.MenuSubRoot.IsMoveMenu()) {
            return;
        }
        if (bLock) {
            return;
        }
        //ステージ解放イベント中
        if (isMapEvent()) {
            return;
        }
        if (param == (int)MAP_SEQ.BACK_MENU) {
           
        } else {
            SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
        }
        // A tap on an open stage moves the cursor and opens the stage window. A locked stage opens
        // the condition popup only when it has a substory quest; otherwise nothing happens besides
        // the touch.
        if (param >= 0 && param < (int)MAP_SEQ.STAGE_INFO)
        {
            stageNo = param;
            SaveData.StageInfo stageInfo = SaveData.Stage(SaveData.Data.showGradeMode, stageNo);
            
            // ステージポップアップ
            if (SaveData.IsOpenStage(SaveData.Data.showGradeMode, stageNo))
            {
                setCursorPos(stageInfo);
                ChangeScreen("stage_info");
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_stageselect01A",true);
            }
            
            // サブストーリー解放条件へ
            else {
                if (SCAPI_StageInfo.HasSubstoryQuest(stageNo)) {
                    // popup
                    // OKボタンで指定したシーンへ遷移
                    GameObject substoryPopup = NGUITools.AddChild(gameObject, m_conditionPopup);
                    // The condition popup takes the stage window's layer, and SUBSTORY waits for
                    // it to finish.
                    MenuUtil.SetLayer(substoryPopup, stage_info.layer);
                    m_substoryConditionPopup = substoryPopup.GetComponent<RailMap.ConditionPopup>();
                    m_substoryConditionPopup.SetMasterCondition(stageNo);
                    
                    ChangeScreen(SCENE_TAG_SUBSTORY);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
            }
        }

        else if (param >= (int)MAP_SEQ.STAGE_INFO && param < (int)MAP_SEQ.POPUP_INFO)
        {
            SelectStageInfo(param);
            
        }
        else if (param >= (int)MAP_SEQ.POPUP_INFO && param < (int)MAP_SEQ.FRIEND_ID)
        {
            // Popup buttons count only at step 1, so a second tap during the close animation is
            // ignored. Index 0 plays the NG sound and every other index plays OK.
            if (SubSeq == 1) {
                popupSelect = param - (int)MAP_SEQ.POPUP_INFO;
                SubSeq++;
                if (param == (int)MAP_SEQ.POPUP_INFO) {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                } else {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
            }
        }
        // These params are checked after the range branches. The player frame opens the player's
        // own profile, and the two menu buttons leave this screen.
        if (param == (int)MAP_SEQ.PLAYER_TOUCH){
            InitPopupFriendInfo(null);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        } else if (param == (int)MAP_SEQ.SPECIAL_STAGE_BUTTON) {
            ChangeScreen("go_to_special");
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        } else if (param == (int)MAP_SEQ.RANKING_BUTTON) {
            ChangeScreen("go_to_score_ranking");
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        }
    }

    /// <summary>
    /// Called only for the briefing screen. It saves the selection and sets the global stage info
    /// from AreaStageInfoSets, keyed by SelectStageId. It then resets the special stage type and
    /// the cleared flag, and enables continue.
    /// </summary>
    private void setStageInfo()
    {
        SaveData.SelectStageNo = stageNo;
        m_global.stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaStageInfoSets[SaveData.SelectStageId];
        m_global.SpecialStageType = 0;
        m_global.GameCleard = false;
        m_global.GameContinueEnable = true;
    }

    /// <summary>
    /// SubSeq is not changed here, so callers move it themselves. The usual pattern is SetWait(Seq,
    /// 20) followed by SubSeq++, which resumes the same state at the next step.
    /// </summary>
    void SetWait(int nextSeq, int Count)
    {
        WaitCount = Count;
        BackSeq = nextSeq;
        Seq = (int)MAP_SEQ.WAIT;
    }

    /// <summary>
    /// Tags that leave this screen call ChangeMenu, set bLock and park at END. Local tags set Seq
    /// and set SubSeq to 0. An unknown tag changes nothing.
    /// </summary>
    void ChangeScreen(string tag)
    {
        if (tag == "briefing")
        {
            // Before the briefing, the header is hidden and the global stage info is filled. After
            // the tutorial the friend-select screen opens; during it, the party-check screen
            // opens.
            Menu.Instance.ActiveHeader(false);
            setStageInfo();
            if (SaveData.Data.bTutorialEnd) {
                Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.BRIEFING_FRIEND_SELECT, false, 20);
            } else {
                Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.BRIEFING_PARTY_CHECK, false, 20);
            }
            bLock = true;
            Seq = (int)MAP_SEQ.END;
            SubSeq = 0;
           
        }
        else if (tag == "stage_info")
        {
            Seq = (int)MAP_SEQ.STAGE_INFO;
            SubSeq = 0;
        }
        else if (tag == "sc_req_ap_heal")
        {
            Seq = (int)MAP_SEQ.SC_REQ_AP_HEAL;
            SubSeq = 0;
        }
        else if (tag == "sc_req_ap_heal_item")
        {
            Seq = (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM;
            SubSeq = 0;
        }
        else if (tag == "sc_req_dframe")
        {
            Seq = (int)MAP_SEQ.SC_REQ_DFRAME;
            SubSeq = 0;
        }
        else if (tag == "popup_info")
        {
            Seq = (int)MAP_SEQ.POPUP_INFO;
            SubSeq = 0;
        }
        else if (tag == "go_to_shop")
        {
            Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.SHOP_ROOT, false, 20);
            bLock = true;
            Seq = (int)MAP_SEQ.END;
            SubSeq = 0;
        }
        else if (tag == "go_to_powerup")
        {
            Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.POWERUP_ROOT, false, 20);
            bLock = true;
            Seq = (int)MAP_SEQ.END;
            SubSeq = 0;
        }
        else if (tag == "go_to_diverview")
        {
            Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_NEW_DIVERLIST, false, 20);
            Menu.Instance.bDiversViewSellMode = true;
            bLock = true;
            Seq = (int)MAP_SEQ.END;
            SubSeq = 0;
        }
        else if (tag == "back_home")
        {
            Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.HOME_ROOT, false, 20);
            bLock = true;
            Seq = (int)MAP_SEQ.END;
            SubSeq = 0;
        }
        else if (tag == "go_to_special")
        {
            m_global.ClearStageInfo();
            Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_SPECIAL_ROOT, false, 20);
            bLock = true;
            Seq = (int)MAP_SEQ.END;
            SubSeq = 0;
        }
        else if (tag == "go_to_score_ranking")
        {
            // The ranking menu reads ScoreRankingStageNo. From the stage window it is the viewed
            // stage; from the side button it is whatever stageNo holds.
            m_global.ScoreRankingStageNo = stageNo;
            Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_SPECIAL_RANKING_ROOT, false, 20);
            bLock = true;
            Seq = (int)MAP_SEQ.END;
            SubSeq = 0;
        }
        else if (tag == SCENE_TAG_SUBSTORY) {
            Seq = (int)MAP_SEQ.SUBSTORY;
            SubSeq = 0;
        }
    }
    
    // ----------------------------------------------
    // Friend status
    // ----------------------------------------------
    public void InitPopupFriendInfo(SaveData.FriendInfo info)
    {
        // A null info means the player's own profile. Otherwise the friend's user id is sent to
        // the profile popup.
        int userID = (info == null) ? SaveData.Data.USER_ID : info.UserID;
        popup_userinfo.SendMessage("initUserProfile", userID);
    }

    void partyInfo(int idx, SaveData.DiverInfo info)
    {
        // Slot idx is 0-based and maps to "diver_01" and up. An empty slot, meaning null info or a
        // DiverID of 0 or less, hides its five stars and its face and gets no button.
        GameObject obj = map_user_window.transform.Find(string.Format("pos/divers/diver_{0:D2}", idx + 1)).gameObject;
        if (info == null)
        {
            for (int i = 0; i < 5; i++) {
                obj.transform.Find(string.Format("stars/star_{0:D2}", i + 1)).gameObject.SetActive(false);
            }
            obj.transform.Find("faceicon").gameObject.SetActive(false);
            return;
        }
        if (info.DiverID <= 0) 
        {
            for (int i = 0; i < 5; i++) 
            {
                obj.transform.Find(string.Format("stars/star_{0:D2}", i + 1)).gameObject.SetActive(false);
            }
            obj.transform.Find("faceicon").gameObject.SetActive(false);
            return;
        }
        ButtonObject button = obj.GetComponent<ButtonObject>();
        if (button != null)
        {
            button.callBackParam = idx;
            button.callBack      = selectPartyInfo;
        }

        DiversData.DiverData diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];
        // Star i shows while i is at most rarity, so rarity 2 lights stars 1 to 3. A sub attribute
        // of -1 means there is none. A positive overlap count is shown as "+3" for a count of 3.
        for (int i = 0; i < 5; i++) 
        {
            obj.transform.Find(string.Format("stars/star_{0:D2}", i + 1)).gameObject.SetActive(i <= diver.rarity ? true : false);
        }
        MenuUtil.SpriteName(obj, "faceicon/faceiconmat", "party_faceicon_longframe_" + ElementUtil.Suffix((ELEMENT)diver.attribution));
        MenuUtil.TextureASync(obj, "faceicon/faceicon", "chF_" + string.Format("{0:D4}", diver.image_id), null, ".png");
        MenuUtil.LabelText(obj, "faceicon/level_value", "Lv." + info.Level.ToString(), false);
        MenuUtil.SpriteName(obj, "faceicon/atb_icon", "atb_icon_128_" + ElementUtil.Suffix((ELEMENT)diver.attribution));
        MenuUtil.SpriteName(obj, "faceicon/rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diver.rarity));
        MenuUtil.SpriteName(obj, "faceicon/atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)diver.attribution));
        if (diver.attribution_sub != -1) {
            MenuUtil.Active(obj, "faceicon/atb_icon_sub", true);
            MenuUtil.SpriteName(obj, "faceicon/atb_icon_sub", "atb_icon_128_" + ElementUtil.Suffix((ELEMENT)diver.attribution_sub));
        }

        if (info.overlap_count > 0) {
            //ボンディバ重複数
            MenuUtil.Active(obj, "faceicon/overlap_count", true);
            MenuUtil.LabelText(obj, "faceicon/overlap_count", string.Format("+{0}", info.overlap_count.ToString()),false);
        }
    }

    void selectPartyInfo(int idx, int param)
    {
        GameObject sidemenu = GameObject.Find("menu_sub_root/scroll_side");
        // Opens profile popup 3 in the side menu for friend party slot param. Diver id 1 takes the
        // friend's user name. The side scroller lists only filled slots and closes through
        // callBackProfile.
        if (MenuSubRoot.MPopup.CreatePopup(sidemenu, 3, true) == true)
        {
            DiverProfileWindow profile = MenuSubRoot.MPopup.Object.GetComponent<DiverProfileWindow>();

            SaveData.DiverInfo info      = SaveData.friendPartySets[param];
            DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];
            DiverProfile diverProfile = profile.makeDiverProfileWithDiverInfoData(info, diverData);

            profile.initWithDiverProfile( diverProfile );

            if (info.DiverID == 1)
            {
                profile.setDiverName( SaveData.friendPartySetsUserName );
            }
            profile.hideLock();
            profile.hideSound();
            profile.callBack = callBackProfile;

            friendPartyList.Clear();
            for (int i = 0; i < SaveData.friendPartySets.Count; i++) {
                if (SaveData.friendPartySets[i].DiverID > 0) {
                    friendPartyList.Add(i);
                }
            }
            DiverProfileScroller scroller = sidemenu.GetComponent<DiverProfileScroller>();
            scroller.CreateList(friendPartyList, null);
            scroller.SetCallback(callBackProfile, 0);
            scroller.SetFriendPartyID(param, MenuSubRoot.MPopup);
        }
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    void callBackProfile(int idx, int param)
    {
        Menu.MenuSubRoot.ClosePopup();
    }

    private void UpdatePopupFriendInfo()
    {
        // Step 1 waits for the server and then idles at 2. Step 3 closes the window and waits, and
        // step 4 destroys it and returns to SELECT. Steps 5 and 6 send the friend request and turn
        // its result into a popup: an error gives the network popup, 1 gives the sent popup, and
        // the listed codes give the registered popup.
        switch (SubSeq)
        {
            case 1:
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                {
                    SubSeq++;
                }
                break;
            case 2:
                break;
            case 3:
                MenuUtil.SetBool(map_user_window, null, "switch", false);
                SetWait(Seq, 20);
                SubSeq++;
                break;
            case 4:
                Destroy(map_user_window);
                map_user_window = null;
                Seq = (int)MAP_SEQ.SELECT;
                SubSeq = 0;
                break;
            case 5:
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_REQUEST);
                    SubSeq++;
                }
                break;
            case 6:
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
                    if (SingletonMonoBehaviour<ServerClient>.Instance.IsError()) {
                        setPopup((int)POPUP_ID.NETWORK_ERROR);
                        break;
                    }
                    switch (SCAPI_FriendRequest.Data.RESULT) {
                        case 1://通知OK
                            setPopup((int)POPUP_ID.SEND_FRIEND_REQUEST);
                            break;
                        case -9003:
                        case -3014:
                        case -3003:
                            //0.登録済み1.ｱﾌﾟﾘ側のフレンド登録は行っている。サーバーでは未申請扱い
                            //2.申請中のエラー(アプリ側で申請するには要調整)
                            setPopup((int)POPUP_ID.REGISTED_FRIEND);
                                break;
                    }
                }
                break;
        }
    }
    
    // ----------------------------------------------
    // Goddess status
    // ----------------------------------------------
    private void InitPopupGoddessInfo(int id)
    {
        // Loads the goddess detail from Resources and resizes it on 5:8 screens. Cancel sends -1
        // and select sends the goddess id, both to closeGoddessCallback. The "start" trigger plays
        // and the flow waits at step 1.
        GameObject goddess = Resources.Load("megami_detail") as GameObject;
        goddess_window = NGUITools.AddChild(gameObject, goddess);
        MenuUtil.SetLayer(goddess_window, goddess.layer);
        
        GoddessDetail info = goddess_window.GetComponent<GoddessDetail>();
        info.SetID(id);
        if (RootViewController.aspect5x8) {
            info.SetResize((int)(1760 * RootViewController.fr), 1.12f*RootViewController.fr);
        }
        info.SetCancelButton(closeGoddessCallback, -1);
        info.SetSelectButton(closeGoddessCallback, id);
        info.SetDetail();
        MenuUtil.SetTrigger(goddess_window, null, "start");
    
        SubSeq = 1;
    }

    /// <summary>
    /// Step 2 plays the "end" trigger and waits 20 frames. Step 3 destroys the window and returns
    /// to SELECT.
    /// </summary>
    private void UpdatePopupGoddessInfo()
    {
        switch (SubSeq)
        {
            case 1:
                break;
            case 2:
                MenuUtil.SetTrigger(goddess_window, null, "end");
                SetWait(Seq, 20);
                SubSeq++;
                break;
            case 3:
                Destroy(goddess_window);
                goddess_window = null;
                Seq = (int)MAP_SEQ.SELECT;
                SubSeq = 0;
                break;
        }
    }

    /// <summary>
    /// Opens only from SELECT and only when the menu is not moving, so a goddess tap cannot
    /// interrupt another flow.
    /// </summary>
    private void selectGoddessCallback(int idx, int param)
    {
        if (Menu.MenuSubRoot.IsMoveMenu()) {
            return;
        }
        if (Seq != (int)MAP_SEQ.SELECT) {
            return;
        }
        Seq = (int)MAP_SEQ.GODDESS_INFO;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        InitPopupGoddessInfo(param);
    }

    /// <summary>
    /// Every close starts the end animation. Cancel plays the NG sound and stops there.
    /// </summary>
    private void closeGoddessCallback(int idx, int param)
    {
        SubSeq = 2;
        if (param != -1){
          
        } else {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            return;
        }
        // Switches only to a different, owned goddess. The server request needs a positive
        // inventory id, and the party's local goddess changes only in OnSuccess.
        if (SaveData.Data.setGoddess != param &&
            SaveData.CheckGoddessID(param) == true) {
            SaveData.Data.setGoddess = param;
            // 本当はここで送らないといけない
            int iid = SaveData.GetGoddessInfo(param).InventoryGID;
            if (iid > 0) {
                SingletonMonoBehaviour<ServerClient>.Instance.Request(
                    ServerClient.SEQ.GODDESS_SET,  (SaveData.Data.partySets[SaveData.Data.partyIndex]).party_id, iid);
                SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.GODDESS_SET].OnSuccess = () => {
                    SaveData.Data.partySets[SaveData.Data.partyIndex].goddess_inventory_id = iid;
                    SaveData.Data.partySets[SaveData.Data.partyIndex].goddess_id = param;
                };
            }
        }
        // After selecting, the voice of SaveData.Data.setGoddess plays. If the selection was not
        // applied, that is the goddess already set.
        GoddessesData.GoddessData goddessData = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[SaveData.Data.setGoddess];
        SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
        SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(0, "voice_select", goddessData.voice_select);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
        SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(0, "voice_select");
    }
    
    /// <summary>
    /// AP heal by DC sends SHOP_AP. AP heal by item sends ITEM_USE for one of item 1001, then
    /// AP_UPDATE. Frame purchase sends SHOP_DIVER_WAKU. SubSeq then moves to 1 to wait for the
    /// response.
    /// </summary>
    private void InitScReq(){
        switch (Seq)
        {
            case (int)MAP_SEQ.SC_REQ_AP_HEAL:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_AP);
                break;
            case (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM:
                SaveData.ItemInfo item = SaveData.FindItem(1001);
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.ITEM_USE, item.ID, 1);
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);
                break;
            case (int)MAP_SEQ.SC_REQ_DFRAME:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_DIVER_WAKU);
                break;
                
        }
        SubSeq++;
    }

    /// <summary>
    /// Step 0 locks the menu and sends the request. Step 1 waits for the server to go idle. A
    /// result of 1 leads to a success popup; anything else, including a failed request, leads to
    /// the network error popup. The menu lock is released either way.
    /// </summary>
    private void UpdateScReq()
    {
        switch (SubSeq)
        {
            case 0:
                Menu.Instance.IsLock = true;
                InitScReq();
                break;
            case 1:
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
                    if (SingletonMonoBehaviour<ServerClient>.Instance.IsError()) {
                        
                    }
                    int result = 0;
                    // The result comes from the API matching Seq; item heal reads the item use's.
                    switch (Seq){
                        case (int)MAP_SEQ.SC_REQ_AP_HEAL:
                            result = SCAPI_ShopAP.Data.RESULT;
                            break;
                        case (int)MAP_SEQ.SC_REQ_DFRAME:
                            result = SCAPI_ShopDiverWaku.Data.RESULT;
                            break;
                        case (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM:
                            result = SCAPI_ItemUse.Data.RESULT;
                            break;
                    }
                    if (result == 1){
                        switch (Seq){
                            case (int)MAP_SEQ.SC_REQ_DFRAME:
                                setPopup((int)POPUP_ID.CARD_FRAME_BUY_OK);
                                break;
                            case (int)MAP_SEQ.SC_REQ_AP_HEAL:
                            case (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM:
                                setPopup((int)POPUP_ID.AP_HEAL_OK);
                                break;
                        }
                    } else {
                        setPopup((int)POPUP_ID.NETWORK_ERROR);
                    }
                    Menu.Instance.IsLock = false;
                }
                break;
        }
    }
    
    // エリアの先頭かを判定
    private bool IsFirstArea(int areaId) {
        // In normal mode the first area is 1 and the last is 13. In hard mode they are 14 and 26.
        int firstId = GetCurrentGradeFirstAreaId();
        if (areaId == firstId) return true;
        return false;
    }
    
    // エリアの最後かを判定
    private bool IsLastArea(int areaId) {
        int lastId = GetCurrentGradeLastAreaId();
        if (areaId == lastId) return true;
        return false;
    }
    
    public int GetCurrentGradeFirstAreaId() {
        return SaveData.Data.showGradeMode == GradeMode.NORMAL ? 1 : LAST_AREA_ID_NORMAL+1;
    }
    
    public int GetCurrentGradeLastAreaId() {
        return SaveData.Data.showGradeMode == GradeMode.NORMAL ? LAST_AREA_ID_NORMAL : LAST_AREA_ID_HARD;
    }

    #region changeEpisode
    /// <summary>
    /// Both mode switches start only from SELECT with no event running, so a mode change never
    /// interrupts a popup or an unlock.
    /// </summary>
    public void ChangeNormalMode() {
        if (Seq == (int)MAP_SEQ.SELECT && SingletonMonoBehaviour<EventManager>.Instance.IsActive() == false) {
            StartCoroutine(ChangeMode(GradeMode.NORMAL));
        }
    }
    
    public void ChangeHardMode() {
        if (Seq == (int)MAP_SEQ.SELECT && SingletonMonoBehaviour<EventManager>.Instance.IsActive() == false) {
            StartCoroutine(ChangeMode(GradeMode.HARD));
        }
    }
    
    /// <summary>
    /// The effect camera takes over. Stage info and goddess pieces for the new mode are requested,
    /// and the animation and smoke start. The smoke still uses the old mode's color, because
    /// showGradeMode changes later. The cursor is hidden until the rebuild is done.
    /// </summary>
    private IEnumerator ChangeMode(GradeMode mode) {
        Animator animator = this.GetComponent<Animator>();
        SingletonMonoBehaviour<RootViewController>.Instance.enableZoomCamera = false;
        SingletonMonoBehaviour<RootViewController>.Instance.camera_NGUICamera.enabled = false;
        SingletonMonoBehaviour<RootViewController>.Instance.camera_RailMapEffect.enabled = true;
        SingletonMonoBehaviour<ServerClient>.Instance.Request_STAGE_INFO(SaveData.Data.showEpisodeId,mode);
        SingletonMonoBehaviour<ServerClient>.Instance.Request_GODDESS_PIECE(SaveData.Data.showEpisodeId,mode);
        MenuUtil.SetBool(this.gameObject,null,"changeMode", true);
        MenuUtil.SetBool(this.gameObject,null,"hideMenu", true);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_majyo_landing",true);
        changeGradeModeSmokeParticle.startColor = SaveData.Data.showGradeMode == GradeMode.NORMAL ? normalModeColor.smokeParticleColor : hardModeColor.smokeParticleColor;
        changeGradeModeSmokeParticle.Play();
        cursor.SetActive(false);
        // The rebuild waits for both server requests and for the first animation, so the new map
        // is built from the refreshed data.
        yield return new WaitUntil(() => { return !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy(); });
        yield return new WaitForAnimation(animator);
        changeGradeModeSmokeParticle.Stop();
        // showGradeMode must be set before CreateRailMap, because the goddess buttons, first-area
        // checks and last-area textures all read it. SetScrollViewPosition then uses the new
        // posList.
        ResetRailMap();
        SaveData.Data.showGradeMode = mode;
        gradeModeButton.SetGradeMode(mode);
        maps = new List<MapInfo>();
        getFriendList.Reset();
        CreateRailMap(mode);
        SetScrollViewPosition();
        SaveData.StageInfo stageInfo = SaveData.Stage(SaveData.Data.showGradeMode, SaveData.SelectStageNo);
        stageNo = stageInfo.StageNo;
        currentCronwCount.gameObject.SetActive(mode == GradeMode.NORMAL ? true : false);
        MenuUtil.SetBool(this.gameObject,null,"hideMenu", false);
        MenuUtil.SetBool(this.gameObject,null,"changeMode", false);
        backgroundSmokeParticle.startColor = SaveData.Data.showGradeMode == GradeMode.NORMAL ? normalModeColor.smokeParticleColor : hardModeColor.smokeParticleColor;
        // The two animation waits cover the rest of the transition. Then the cursor returns, the
        // cameras are restored, and the first-view check in Update runs again.
        yield return new WaitForAnimation(animator);
        yield return new WaitForAnimation(animator);
        setCursorPos(SaveData.Stage(SaveData.Data.showGradeMode, SaveData.SelectStageNo));
        cursor.SetActive(true);
        SingletonMonoBehaviour<RootViewController>.Instance.camera_RailMapEffect.enabled = false;
        SingletonMonoBehaviour<RootViewController>.Instance.camera_NGUICamera.enabled = true;
        SingletonMonoBehaviour<RootViewController>.Instance.enableZoomCamera = true;
        isLoadedFirstViewBGTexture = false;
        yield return null;
    }
    #endregion
    
    /// <summary>
    /// Switches to episode 2 in normal mode. The saved fields are changed before the requests read
    /// them. The menu changes only after the server is idle.
    /// </summary>
    public void ChangeEpisode2() {
        StartCoroutine(ChangeEpisode2IEnumerator());
    }
    
    IEnumerator ChangeEpisode2IEnumerator() {
        SaveData.Data.showEpisodeId = 2;
        SaveData.Data.showGradeMode = GradeMode.NORMAL;
        
        SingletonMonoBehaviour<ServerClient>.Instance.Request_STAGE_INFO(SaveData.Data.showEpisodeId, SaveData.Data.showGradeMode);
        SingletonMonoBehaviour<ServerClient>.Instance.Request_GODDESS_PIECE(SaveData.Data.showEpisodeId, SaveData.Data.showGradeMode);
        yield return StartCoroutine(WaitAPIBusy());
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Disappear", 3);
        Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_RAILMAP_EP2_ROOT, false, 20);
    }

    /// <summary>
    /// Yields one frame per loop while the server is busy, and ends at once if it is already idle.
    /// </summary>
    IEnumerator WaitAPIBusy() {
        while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) yield return null;
    }
}
