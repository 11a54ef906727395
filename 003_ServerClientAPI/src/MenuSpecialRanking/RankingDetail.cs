/*
 * Runs a special-ranking detail screen. On start it builds a stage banner and a ranking panel from
 * prefabs, then reads the navigation parameters and the cached data. If the needed data is already
 * there, it fills the screen at once; otherwise it requests the overall or group ranking details
 * and fills the screen from the success callback. The overall and group datasets are kept in two
 * fields, and GetRankingData picks one of them by the m_isOverall flag, which RebuildList flips.
 * The start button checks diver and item capacity and AP, then either writes stage settings into
 * GlobalParamObject and moves to a briefing screen, or opens popups that lead into item-use,
 * purchase, AP-refresh or shop flows. Every popup goes through one MenuPopup, and the coroutines
 * wait for its current object to be gone before they create the next one.
 */
namespace MenuSpecialRanking {
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MENU = Constant.SUB_MENU;

/// <summary>
/// Screen component for one ranking stage. It reuses the back button, the cachedData stack,
/// GetParameter, ChangeScreen and the push/pop cache helpers from MenuSpecialRankingBase.
/// </summary>
public class RankingDetail : MenuSpecialRankingBase
{
        /// <summary>
        /// rankingType is compared only against these two values. Start fills the screen only for 0
        /// or 1, so any other value leaves the screen unfilled there.
        /// </summary>
        const int OVERALL_RANKING = 0; //総合
        const int GROUP_RANKING = 1;   //団ランキング
        /// <summary>
        /// When STAGE_PLAY_CONDITION.condition_id equals this value, SetReceivedData hides the
        /// banner's conditions button.
        /// </summary>
        const int CONDITION_NONE = 10000;  //参加条件なし

        /// <summary>
        /// List rows are placed at y = LIST_START_POS_Y - LIST_ITEM_HEIGHT * index. For example,
        /// index 2 gives -40 - 148 = -188.
        /// </summary>
        const float LIST_START_POS_Y = -40;
        const float LIST_ITEM_HEIGHT = 74;

        /// <summary>
        /// Its callback is assigned in SetRewardButtonEvent.
        /// </summary>
        [SerializeField] ButtonObject buttonReward;             // 報酬ボタン

        [SerializeField]
        GameObject prefabgBanner;

        [SerializeField]
        GameObject prefabRankingPanel;

        [SerializeField]
        GameObject prefabListItem;

        [SerializeField]
        GameObject prefabListCompetitionItem;

        [SerializeField]
        GameObject prefabPopup;

        [SerializeField]
        UILabel labelRankingTerm;

        [SerializeField]
        UILabel labelRankingRange;

        [SerializeField]
        UILabel labelPastRankingTerm;

        [SerializeField] UILabel turnLabel;
        [SerializeField] UICompositeToggle cooperatorToggle;
        [SerializeField] UICompositeToggle gemToggle;
        [SerializeField] GameObject buttonPlay;

        [SerializeField] UILabel m_groupTerm;

        [SerializeField] GameObject infoButtonImage;

        /// <summary>
        /// Created in Start before ParseParameters runs, because the IsPast setter calls
        /// UpdateDisplay, which uses both banner and rankingPanel.
        /// </summary>
        RankingStageBanner banner;
        GameObject userPopup;

        /// <summary>
        /// Shared popup helper. Update ticks it, and coroutines poll its Object field until it is
        /// null before they create another popup.
        /// </summary>
        MenuPopup menuPopup = new MenuPopup();
        RankingDetailPanel rankingPanel;

        /// <summary>
        /// Overall ranking data. It comes from the top of cachedData in ParseParameters or from the
        /// detail API. Each API result is also pushed onto cachedData so that the back button can
        /// pop it.
        /// </summary>
        SCAPI_SpecialRankingStageDetail.RankingList myData;
        /// <summary>
        /// Filled from the GROUP_RANKING_DETAIL parameter or from the group detail API. Many group
        /// paths read its fields without a null check, so it must be set whenever rankingType is
        /// GROUP_RANKING.
        /// </summary>
        SCAPI_SpecialRankingStageDetail.RankingList myGroupData;    // 団ランキングの場合はこっち
        /// <summary>
        /// These API objects are looked up lazily from ServerClient.APIs and kept so that each call
        /// can reassign OnSuccess.
        /// </summary>
        SCAPI_Base RankingDetailAPI;
        SCAPI_Base GroupRankingDetailAPI;//団ランキング詳細
        SCAPI_Base GroupCompetitionRankingDetailAPI;//団対抗ランキング詳細

        /// <summary>
        /// Ranking identifiers sent with the detail requests. ParseParameters sets them from cached
        /// data, from parameters, or from GlobalParamObject.
        /// </summary>
        int rankingMasterID;
        int rankingNumber;
        int rankingType;

        PopUserInfo popupInfo;
        /// <summary>
        /// Set when the reward button is pressed before myData exists. The detail API success
        /// callback then opens the reward screen instead of redrawing, and further reward presses
        /// are ignored while it is set.
        /// </summary>
        bool m_isRewardCall = false;    // 報酬コール

        /// <summary>
        /// Chooses which dataset GetRankingData returns. Start sets it from rankingType, and
        /// RebuildList toggles it.
        /// </summary>
        bool m_isOverall = true;         // 総合ランキングか？

        /// <summary>
        /// Setting this redraws the past/current layout at once through UpdateDisplay.
        /// </summary>
        public bool IsPast {
            get {
                return isPast;
            }
            set {
                isPast = value;
                UpdateDisplay();
            }
        }

        bool isPast; // 過去のランキングかどうか

        /// <summary>
        /// Quantity sent with the item-use request in CallItemUseAPI.
        /// </summary>
        const int ITEM_USE_AMOUNT = 1;

        /// <summary>
        /// 初期化処理。
        /// APIのコールバックでも初期化します。
        /// </summary>
        protected void Start()
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(71, 30);

            // Banner and panel are created first because ParseParameters, called below, assigns
            // IsPast, and the setter's UpdateDisplay touches both objects.
            GameObject banner = NGUITools.AddChild (myTransform.Find("banner_area").gameObject, prefabgBanner);
            this.banner = banner.GetComponent<RankingStageBanner> ();

            GameObject rankingPanel = NGUITools.AddChild (myTransform.Find("ranking_area").gameObject, prefabRankingPanel);
            this.rankingPanel = rankingPanel.GetComponent<RankingDetailPanel> ();
            // Gives the panel a reference back to this screen.
            this.rankingPanel.SetDetail (this);

            this.InitPopup ();
            // ParseParameters must run before the branch below, because it sets rankingType,
            // myData and the IDs that the branch and the API calls use.
            this.ParseParameters();
            this.SetEvents();

            // If data for the chosen type is already available, it is drawn directly. Otherwise
            // the matching API is called, and its success callback draws the screen later.
            if(rankingType == OVERALL_RANKING) {
                this.m_isOverall = true;
                if (this.myData == null) {
                    this.CallRankingDetailAPI ();
                } else {
                    this.SetReceivedData ();
                }
            } else if(rankingType == GROUP_RANKING) {
                this.m_isOverall = false;
                if (myGroupData == null) {
                    this.CallGroupRankingDetailAPI();
                } else
                {
                    this.SetReceivedData();
                }
            }

            SetBackgroundAspect();
        }

        /// <summary>
        /// ポップアップの更新。
        /// </summary>
        void Update()
        {
            // MenuPopup needs a per-frame tick, which it receives only from here.
            menuPopup.Update ();
        }

        /// <summary>
        /// ポップアップの初期化。
        /// </summary>
        void InitPopup()
        {
            // The popup object is created as a child of this screen once, and reused for every row
            // click.
            this.userPopup = NGUITools.AddChild (this.gameObject, this.prefabPopup);
            this.popupInfo = userPopup.GetComponent<PopUserInfo> ();
        }

        /// <summary>
        /// リトライ用アイテム使用API
        /// </summary>
        void CallItemUseAPI()
        {
            // A request is skipped when the server client reports a busy UI.
            if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusyUI()){
                return;
            }

            SCAPI_Base api = SingletonMonoBehaviour<ServerClient>.Instance.APIs [ServerClient.SEQ.ITEM_USE];
            // Only ShowPopupAP calls this method, and only after FindItem(1001) returned an item
            // with ItemNum above zero, so item is expected to be present here.
            SaveData.ItemInfo item = SaveData.FindItem(1001);

            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.ITEM_USE, item.ID, ITEM_USE_AMOUNT);
            // When the item is used successfully, the AP state is fetched again, and that in turn
            // shows the recovery popup.
            api.OnSuccess = () =>
            {
                this.CallAPUpdateAPI();
            };
        }

        /// <summary>
        /// デモ用有料ap回復20 API
        /// </summary>
        void CallShopAPAPI()
        {
            if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusyUI())
            {
                return;
            }

            // Purchase path used by ShowPopupAP when no item is in stock but GetDCNum is above
            // zero. On success it follows the same AP refresh chain as the item path.
            SCAPI_Base api = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.SHOP_AP];

            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_AP);
            api.OnSuccess = () =>
            {
                this.CallAPUpdateAPI();
            };
        }

        /// <summary>
        /// AP最新情報の取得。
        /// </summary>
        /// 
        void CallAPUpdateAPI()
        {
            SCAPI_Base api = SingletonMonoBehaviour<ServerClient>.Instance.APIs [ServerClient.SEQ.AP_UPDATE];

            SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.AP_UPDATE);
            // After AP is refreshed, ShowAPUpdatePopup tells the player, and its OK button replays
            // the start button so that the AP checks run again with the new values.
            api.OnSuccess = () =>
            {
                this.ShowAPUpdatePopup ();
            };
        }

        /// <summary>
        /// ダイバー枠拡張サーバーAPI。
        /// </summary>
        IEnumerator CallbackRequestUpgradeDiverFrames()
        {
            // Waits until the server finishes, so that SCAPI_ShopDiverWaku.Data holds the
            // response, and until any open popup is gone before showing the result.
            while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) {
                yield return 0;
            }

            while (this.menuPopup.Object != null) {
                yield return 0;
            }
            this.menuPopup.CreatePopup (this.gameObject, 10, false);

            // The popup is found by its clone name, so this name must match the prefab that
            // CreatePopup makes for the popup type passed above.
            GameObject go = this.gameObject.transform.Find("common_popup_1btn_small(Clone)").gameObject;
            MessageData message = SingletonMonoBehaviour<MessageData>.Instance;

            ButtonObject button = go.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
            // RESULT 1 is treated as success: the text shows the new SaveData.Data.CardMax and OK
            // retries the start. Any other value shows the network error text and only closes the
            // popup.
            if (SCAPI_ShopDiverWaku.Data.RESULT == 1) {
                // 成功
                string txt = string.Format (message.Get ("menu", "sr_extend_diver_txt"), SaveData.Data.CardMax);
                MenuUtil.LabelText (go, "pos/title_txt", message.Get ("menu", "sr_extend_diver_title"));
                MenuUtil.LabelText (go, "pos/txt", txt);

                // CallbackReturn closes this popup and re-invokes the banner button, so the start
                // checks run again now that there is more room.
                button.callBack = (int _ , int __ ) => {
                    StartCoroutine(CallbackReturn());
                };
            } else {
                // 失敗
                MenuUtil.LabelText (go, "pos/title_txt", message.Get ("menu", "pr_error_net_title"));
                MenuUtil.LabelText (go, "pos/txt", string.Format (message.Get ("menu", "pr_error_net_txt")));
                button.callBack = (int _ , int __ ) => {
                    this.menuPopup.ClosePopup ();
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                };
            }
            // Releases the menu lock taken when the upgrade request was sent from
            // CallbackUpgradeDiverFrames.
            Menu.Instance.IsLock = false;
        }

        /// <summary>
        /// ダイバー枠拡張コールバック。
        /// </summary>
        IEnumerator CallbackUpgradeDiverFrames()
        {
            // The popup that led here closes itself in its button handler, so this waits for that
            // close before it opens the confirmation.
            while (this.menuPopup.Object != null) {
                yield return null;
            }

            this.menuPopup.CreatePopup (this.gameObject, 5, false);

            GameObject go = this.gameObject.transform.Find ("common_popup_2btn(Clone)").gameObject;
            MessageData message = SingletonMonoBehaviour<MessageData>.Instance;

            MenuUtil.LabelText (go, "pos/title_txt", message.Get ("menu", "ss_diver_frame_buy_title"));
            // The text and the yes action both depend on GetDCNum. A positive count means the
            // upgrade is requested directly, zero means the player is sent to the shop.
            if (SaveData.GetDCNum () > 0) {
                MenuUtil.LabelText (go, "pos/txt", message.Get ("menu", "ss_diver_frame_use_drop_txt"));
                MenuUtil.LabelText (go, "pos/btn_yes/ok_txt", message.Get ("menu", "ss_use_drop_btn"));
            } else {
                MenuUtil.LabelText (go, "pos/txt", message.Get ("menu", "ss_diver_frame_buy_drop_txt"));
                MenuUtil.LabelText (go, "pos/btn_yes/ok_txt", message.Get ("menu", "ss_go_to_shop_btn"));
            }

            ButtonObject button = go.transform.Find ("pos/btn_no").GetComponent<ButtonObject>();
            button.callBack = (int _ , int __ ) => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                this.menuPopup.ClosePopup ();
            };

            button = go.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
            button.callBack = (int _ , int __ ) => {
                this.menuPopup.ClosePopup ();
                // The count is checked again at click time, not reused from when the popup was
                // built.
                if (SaveData.GetDCNum () > 0) {
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_DIVER_WAKU);
                    // The menu stays locked until CallbackRequestUpgradeDiverFrames has shown the
                    // result.
                    Menu.Instance.IsLock = true;
                    StartCoroutine(CallbackRequestUpgradeDiverFrames());
                } else {
                    StartCoroutine(Callback_DC_Shop());
                }
            };
        }

        /// <summary>
        /// ダイバー枠拡張ポップアップを表示する。
        /// </summary>
        void ShowPopupCardOver()
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            // Three-button popup shown when SaveData.IsCardMax is true. The player can extend the
            // frames, power up, or sell; close only dismisses the popup.
            this.menuPopup.CreatePopup (this.gameObject, 6, false);

            GameObject go = this.gameObject.transform.Find ("common_popup_3btn(Clone)").gameObject;
            MessageData message = SingletonMonoBehaviour<MessageData>.Instance;

            MenuUtil.LabelText (go, "pos/title_txt", message.Get ("menu", "ss_error_diver_count_over_title"));
            MenuUtil.LabelText (go, "pos/txt", string.Format (message.Get ("menu", "ss_error_diver_count_over_txt"), SaveData.GetCardOverNum()));

            Transform trans = go.transform;
            ButtonObject button = trans.Find ("pos/btn_close").GetComponent<ButtonObject> ();
            button.callBack = (int _ , int __ ) => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                this.menuPopup.ClosePopup();
                // Re-enables the back button captured in this handler after the popup is closed.
                button.enableBack();
            };

            button = trans.Find ("pos/btn_01").GetComponent<ButtonObject> ();
            button.callBack = (int _ , int __ ) => {
                this.menuPopup.ClosePopup();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                // If IsCardFrameMax reports the limit for DIVER_FRAME_BUY_NUM, a can't-extend
                // notice is shown; otherwise the extension confirmation is shown.
                if (SaveData.IsCardFrameMax(SaveData.DIVER_FRAME_BUY_NUM)) {
                    StartCoroutine (CallbackCanNotExtensionDiverFrames ());
                } else {
                    StartCoroutine (CallbackUpgradeDiverFrames ());
                }
            };
            MenuUtil.LabelText (go, "pos/btn_01/txt", message.Get ("menu", "ss_pop_extend_btn"));

            button = trans.Find ("pos/btn_02").GetComponent<ButtonObject> ();
            button.callBack = (int _, int __) => {
                // CallbackPowerUp and CallbackSell close this popup themselves before they change
                // the menu.
                StartCoroutine (CallbackPowerUp ());
            };
            MenuUtil.LabelText (go, "pos/btn_02/txt", message.Get ("menu", "ss_pop_intension_btn"));

            button = trans.Find ("pos/btn_03").GetComponent<ButtonObject> ();
            button.callBack = (int _, int __) => {
                StartCoroutine(CallbackSell());
            };
            MenuUtil.LabelText (go, "pos/btn_03/txt", message.Get ("menu", "ss_pop_sell_btn"));
        }

        /// <summary>
        /// 必要APが最大APを超えている場合のポップアップを表示する。
        /// </summary>
        void ShowPopupOverAP()
        {
            // Shown when the stage's AP cost cannot be met even by full AP, so it offers no
            // recovery action.
            if(!this.menuPopup.CreatePopup (this.gameObject, 4, false)) {
                return;//多重起動抑止
            }

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

            GameObject go = this.gameObject.transform.Find ("common_popup_1btn(Clone)").gameObject;
            MessageData message = SingletonMonoBehaviour<MessageData>.Instance;

            MenuUtil.LabelText (go, "pos/title_txt", message.Get ("menu", "ss_error_short_ap_title"));
            MenuUtil.LabelText (go, "pos/txt", string.Format (message.Get ("menu", "ss_cost_apmax_over")));

            ButtonObject button = go.transform.Find ("pos/btn_ok").GetComponent<ButtonObject>();
            button.callBack = (int _, int __) => {
                this.menuPopup.ClosePopup ();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
            };
        }

        /// <summary>
        /// AP不足のポップアップを表示する。
        /// </summary>
        void ShowPopupAP()
        {
            if(!this.menuPopup.CreatePopup (this.gameObject, 5, false)) {
                return;//多重起動抑止
            }

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            MessageData message = SingletonMonoBehaviour<MessageData>.Instance;

            GameObject go = this.gameObject.transform.Find ("common_popup_2btn(Clone)").gameObject;
            MenuUtil.LabelText (go, "pos/title_txt", message.Get ("menu", "ss_error_short_ap_title"));

            // Holds the single action for the yes button. Each branch below sets it by priority:
            // the item with ID 1001 in stock, otherwise a positive GetDCNum, otherwise the shop
            // screen.
            System.Action onUseService = null;

            SaveData.ItemInfo retryHalfItem = SaveData.FindItem(1001);
            // The item branch requires both a found item and ItemNum > 0. Otherwise the choice
            // falls to the GetDCNum check.
            if (retryHalfItem != null && retryHalfItem.ItemNum > 0) {
                MenuUtil.LabelText (go, "pos/txt", message.Get ("menu", "ss_use_ap_heal_txt"));
                MenuUtil.LabelText (go, "pos/btn_yes/ok_txt", message.Get ("menu", "ss_use_ap_heal_btn"));
                onUseService = () =>
                {
                    CallItemUseAPI();
                    // The item and purchase actions clear the delegate after they run. The shop
                    // action does not.
                    onUseService = null;
                };
            } else {
                if (SaveData.GetDCNum () > 0) {
                    MenuUtil.LabelText (go, "pos/txt", message.Get ("menu", "ss_use_drop_txt"));
                    MenuUtil.LabelText (go, "pos/btn_yes/ok_txt", message.Get ("menu", "ss_use_drop_btn"));
                    onUseService = () =>
                    {
                        CallShopAPAPI();
                        onUseService = null;
                    };
                } else {
                    MenuUtil.LabelText (go, "pos/txt", message.Get ("menu", "ss_buy_drop_txt"));
                    MenuUtil.LabelText (go, "pos/btn_yes/ok_txt", message.Get ("menu", "ss_go_to_shop_btn"));
                    onUseService = () =>
                    {
                        ChangeScreen (Constant.SUB_MENU.SHOP_ROOT, null);
                    };
                }
            }

            ButtonObject button = go.transform.Find ("pos/btn_no").GetComponent<ButtonObject>();
            button.callBack = (int _, int __) => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                this.menuPopup.ClosePopup ();
            };

            button = go.transform.Find ("pos/btn_yes").GetComponent<ButtonObject>();
            // The popup is closed before the chosen action runs, so a popup the action opens can
            // be created.
            button.callBack = (int _, int __) => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                this.menuPopup.ClosePopup ();
                onUseService.Invoke();
            };
        }

        /// <summary>
        /// バナーボタンにセットするコールバック。
        /// </summary>
        void SetBannerButtonEvent()
        {
            // Besides user taps, ShowAPUpdatePopup and CallbackReturn invoke this same callback to
            // retry the start.
            ButtonObject button = banner.GetComponent<ButtonObject>();
            button.callBack = (int _, int __) => {
                this.OnClick_Start();
            };
        }

        /// <summary>
        /// ゲームスタート。
        /// </summary>
        public void OnClick_Start()
        {
            // Checks run in order: menu transition, past ranking, full divers, full custom-skill
            // items, then AP. The first check that fails ends the method or shows its popup.
            if (Menu.MenuSubRoot.IsMoveMenu()) {
                return;
            }

            if (this.IsPast) {
                // 開催時間外なのでデータが無い可能性があります。
                return;
            }

            if (SaveData.IsCardMax ()) {
                this.ShowPopupCardOver ();
                return;
            }

            if(SaveData.IsCustomSkillItemMax()){
                PopupFactory.PopupCustomSkillMax();
                return;
            }

            // Uses the stage data of whichever dataset is active, overall or group.
            SCAPI_SpecialRankingStageDetail.RankingStageData data = GetRankingData().RANKING_STAGE_DATA;

            int maxAp = SaveData.GetTotallMaxAP();
            // When current AP is above apMax but still below the cost, the over-AP popup is shown
            // rather than the shortage popup.
            if(SaveData.Data.ap > SaveData.Data.apMax && data.use_ap > SaveData.Data.ap){
                this.ShowPopupOverAP ();
                return;
            }
            // For example, with total max AP 100 and use_ap 120, the over-AP popup appears. With
            // max 100, ap 30 and use_ap 50, the shortage popup appears. With ap 60 and use_ap 50,
            // the game starts.
            if(maxAp < data.use_ap){
                this.ShowPopupOverAP ();
            } else if ( SaveData.Data.ap < data.use_ap ) {
                this.ShowPopupAP ();
            } else {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                SingletonMonoBehaviour<GlobalParamObject>.Instance.CooperatorEnable = data.cooperator_enable_flag;
                SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialRankingType		    = (RankingType)data.ranking_type;
                SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialRankingAttribution	= data.ranking_type_attribution;
                // ParseParameters checks SpecialStageType == 3 when the screen is shown again, and
                // then reads the ranking IDs back from EventStageID and EventMasterID.
                SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType			= 3;
                SingletonMonoBehaviour<GlobalParamObject>.Instance.GameCleard					= false;
                // EventMasterID receives ranking_number and EventStageID receives
                // ranking_master_id. ParseParameters reads them back with the same pairing.
                SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID				= data.ranking_number;
                SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID				= data.ranking_master_id;
                SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageName				= data.client_ai_file_name;
                SingletonMonoBehaviour<GlobalParamObject>.Instance.EventClearCount            = data.clearCount;
                // Continuing is enabled only when continue_flag is 0.
                SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueEnable         = (data.continue_flag == 0);
                SingletonMonoBehaviour<GlobalParamObject>.Instance.rankingType = this.rankingType;


                // The shared EventStage object from mapData is reused: its info is replaced by a
                // new StageInfo, and its reward is cleared.
                SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.EventStage;
                MapData.StageInfo stage = new MapData.StageInfo();
                SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info = stage;
                SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.reward = null;
                stage.chapter_title				        = string.Empty;
                stage.stage_name						= data.stage_name;
                stage.use_ap							= data.use_ap;
                stage.continue_cost						= data.continue_cost;
                stage.stage_attribution 		        = ElementUtil.element(data.ranking_type_attribution);
                // Any hidden_stage_attribution_flag value other than 1 gives false.
                stage.hidden_stage_attribution_flag		= (data.hidden_stage_attribution_flag == 1) ? true : false;

                Dictionary<string, object> param = new Dictionary<string, object> ();
                // The key strings must match the ones ParseParameters reads, including the
                // "CahcedDataStack" spelling, so that the state can be restored when this screen
                // is shown again.
                param.Add ("CahcedDataStack", cachedData);
                param.Add ("RankindDetailData", myData);
                param.Add ("IsPast", this.IsPast);
                param.Add (GROUP_RANKING_DETAIL, myGroupData);
                param.Add (RANKING_TYPE, this.rankingType);

                // A positive cooperator_enable_flag goes to friend selection. Zero or a negative
                // value goes straight to the party check.
                if (0 < data.cooperator_enable_flag) {
                    // ブリーフィングフレンド選択画面へ遷移する。
                    this.ChangeScreen (MENU.BRIEFING_FRIEND_SELECT, param);

                } else {
                    // パーティ確認画面へ遷移する。
                    this.ChangeScreen (MENU.BRIEFING_PARTY_CHECK, param);
                }
            }
        }

        public void OnClick_Info() {

        }

        /// <summary>
        /// ランキング参加条件の説明
        /// </summary>
        public void OnClick_Conditions() {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

            // Opens the participation conditions popup with the overall dataset.
            ScoreRankingArchivedManager.ShowParticipationConditionsPopup( myData );//ランキング参加条件の説明
        }

        /// <summary>
        /// 遷移開始
        /// </summary>
        void CallRewardEvent()
        {
            // Unlike the start transition, no "RankindDetailData" entry is passed, so the reward
            // screen receives the cache stack, the past flag, the group data and the ranking type.
            Dictionary<string, object> param = new Dictionary<string, object> ();
            param.Add ("CahcedDataStack", cachedData);
            param.Add ("IsPast", this.IsPast);
            param.Add (GROUP_RANKING_DETAIL, myGroupData);
            param.Add (RANKING_TYPE, this.rankingType);//ランキング種別
            this.ChangeScreen (MENU.MENU_SPECIAL_RANKING_REWARD, param);
        }

        /// <summary>
        /// 報酬ボタンにセットするコールバック。
        /// </summary>
        void SetRewardButtonEvent()
        {
            // Presses are ignored during a menu transition and while an earlier press is waiting
            // for the detail API.
            buttonReward.callBack = (int _, int __) => 
            {
                if (Menu.MenuSubRoot.IsMoveMenu()) {
                    return;
                }

                if (this.m_isRewardCall) {
                    return;
                }

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

                // Without overall data, the detail API is called first. m_isRewardCall makes its
                // success callback open the reward screen.
                if (this.myData == null) {
                    this.m_isRewardCall = true;
                    this.CallRankingDetailAPI ();
                } else {
                    this.CallRewardEvent ();
                }
            };
        }

        /// <summary>
        /// 戻るボタンにセットするコールバック。
        /// </summary>
        virtual protected void SetBackButtonEvent()
        {
            this.buttonBack.callBack = (int _, int __) =>
            {
                if (Menu.MenuSubRoot.IsMoveMenu()) {
                    return;
                }

                // myData came either from the top of cachedData or from a detail API success, and
                // that success also pushed it. The entry is popped here before the stack is handed
                // back.
                if (this.myData != null)
                {
                    this.PopChache();
                }

                Dictionary<string, object> param = new Dictionary<string, object> ();
                param.Add ("CahcedDataStack", this.cachedData);

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);

                // Returning from a past ranking goes to the past ranking list with no parameters;
                // otherwise the root screen receives the cache stack.
                if (IsPast)
                {
                    this.ChangeScreen(Constant.SUB_MENU.MENU_SPECIAL_PAST_RANKING, null);
                }
                else
                {
                    this.ChangeScreen(Constant.SUB_MENU.MENU_SPECIAL_RANKING_ROOT, param);
                }
            };

            this.buttonBack.enableBack();
        }

        /// <summary>
        /// Switches between the current and past layouts. In the past layout the play button, the
        /// past-ranking button, the AP cost and the remaining time are hidden, and the panel title
        /// text changes.
        /// </summary>
        void UpdateDisplay()
        {
            myTransform.Find("switch_group").gameObject.SetActive(!this.IsPast);
            myTransform.Find("switch_group_past").gameObject.SetActive(this.IsPast);

            rankingPanel.ButtonPastRanking.gameObject.SetActive(!IsPast);
            banner.TextApCostActive(!IsPast);
            banner.TextReminingTimeActive(!IsPast);

            string title = this.IsPast
                         ? SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_score")
                         : SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_current_score");
            this.rankingPanel.SetTitle(title);
            this.buttonPlay.SetActive(!IsPast);
        }

        // Update all the EventHandlers.
        void SetEvents()
        {
            this.SetBackButtonEvent();
            this.SetBannerButtonEvent();
            this.SetRewardButtonEvent();
        }

        void ParseParameters()
        {
            // Reads the parameters set by the screens that open this one. The names must match the
            // keys used in OnClick_Start, CallRewardEvent and the back handler.
            this.cachedData = this.GetParameter<Stack<object>> ("CahcedDataStack");

            myGroupData = this.GetParameter<SCAPI_SpecialRankingStageDetail.RankingList>(GROUP_RANKING_DETAIL);
            // The setter calls UpdateDisplay here, so this must come after Start has created the
            // banner and the panel.
            this.IsPast = this.GetParameter<bool>("IsPast");
            rankingType = this.GetParameter < int >(RANKING_TYPE);
            // If the top of the cache stack is a RankingList, it is taken as this screen's overall
            // data, and its IDs are used. Peek leaves the entry on the stack for the back button
            // to pop.
            if (cachedData != null && 0 < cachedData.Count && cachedData.Peek() as SCAPI_SpecialRankingStageDetail.RankingList != null)
            {
                this.myData = (SCAPI_SpecialRankingStageDetail.RankingList)this.cachedData.Peek();
                SCAPI_SpecialRankingStageDetail.RankingStageData data = this.myData.RANKING_STAGE_DATA;
                this.rankingMasterID = data.ranking_master_id;
                this.rankingNumber = data.ranking_number;
            } else {
                this.rankingMasterID = this.GetParameter<int>("RankingMasterID");
                this.rankingNumber = this.GetParameter<int>("RankingNumber");

                // When no RankingMasterID parameter was given (0) and the last game set
                // SpecialStageType to 3, the IDs and the ranking type are restored from the values
                // OnClick_Start stored in GlobalParamObject.
                if (this.rankingMasterID == 0
                    && SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == 3) {
                    this.rankingMasterID = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID;
                    this.rankingNumber = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID;
                    this.rankingType = SingletonMonoBehaviour<GlobalParamObject>.Instance.rankingType;
                }
            }
        }

        SCAPI_SpecialRankingStageDetail.RankingList GetRankingData()
        {
            // Every display path goes through this selector, so flipping m_isOverall switches all
            // reads between the two datasets.
            return m_isOverall ? myData : myGroupData;
        }

        #region API/Callback
        /// <summary>
        /// しかけランキング詳細起動
        /// </summary>
        void CallRankingDetailAPI() {
            // The API object is fetched once. OnSuccess is reassigned on each call, so the last
            // call's callback is the one used.
            if( RankingDetailAPI == null ) {
                RankingDetailAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs [ServerClient.SEQ.SPECIAL_RANKING_DETAIL];
            }

            SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.SPECIAL_RANKING_DETAIL, this.rankingMasterID, this.rankingNumber,0);
            RankingDetailAPI.OnSuccess = () =>
            {
		            // Takes a Clone() of the shared SCAPI_SpecialRankingStageDetail.Data response
		            // and pushes it onto the cache stack for the back button and for
		            // ParseParameters on return.
		            this.myData = SCAPI_SpecialRankingStageDetail.Data.Clone();
                    this.PushChache( myData );
		            // When the stage has a group competition, GROUP_RANKING_LIST is recorded in
		            // the participation history for this ranking_master_id.
		            if(myData.RANKING_STAGE_DATA.gvg_flag==Constant.Common.FLAG_ON){//ギルド対抗があるなら
                        //自分の参加履歴に追加
                        SaveData.UpdateCompetitionHistory(myData.RANKING_STAGE_DATA.ranking_master_id, myData.GROUP_RANKING_LIST);
		            }
                    if (this.m_isRewardCall) {
                        this.CallRewardEvent ();
                    } else
                    {
                        // On a group-type screen, this call only comes from RebuildList switching
                        // to overall, so only the list is refreshed. The overall type runs the
                        // full screen setup.
                        if (rankingType != OVERALL_RANKING) {
                            this.RefreshList();
                        } else {
                            this.SetReceivedData();
                        }
                    }
                };
        }

        //団ランキング詳細通信
        void CallGroupRankingDetailAPI() {
            if( GroupRankingDetailAPI == null ) {
                GroupRankingDetailAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs [ServerClient.SEQ.SPECIAL_RANKING_GROUP_DETAIL];
            }

            SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.SPECIAL_RANKING_GROUP_DETAIL, this.rankingMasterID, this.rankingNumber, 1);
            GroupRankingDetailAPI.OnSuccess = () =>
            {
                // Takes a Clone() of the shared group detail response and then draws the whole
                // screen.
                myGroupData = SCAPI_SpecialRankingGroupStageDetail.GroupData.Clone();
		            this.SetReceivedData ();
                };
        }
		#endregion API/Callback

		#region キャッシュされたデータ設定
		/// <summary>
		/// キャッシュされているデータがあるならそれを登録したり、
		/// なければAPIを呼んだりして、情報をセットする。
		/// </summary>
		void SetReceivedData() {
            // Draws the whole screen from the active dataset: the term labels, the banner, the key
            // lock, the event icons, the stage info, the own rank, the list and the info button.
            // Start calls it directly when the data already exists, and the API callbacks call it
            // when they succeed.
            MenuUtil.SetBool(this.gameObject, null, "switch", true);
            SCAPI_SpecialRankingStageDetail.RankingStageData data = GetRankingData().RANKING_STAGE_DATA;

			// 開始時間と終了時間が分かれば
			string termStart = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeString (data.ranking_start_at, "yyyy/M/d");
			string termEnd = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeString (data.ranking_end_at, "yyyy/M/d");

            if (rankingType == GROUP_RANKING) {
                // The group term label shows the entry deadline, converted to local time, as
                // month, day, hour and minute.
                System.DateTime endDt = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(this.myGroupData.RANKING_STAGE_DATA.entry_end_at);
                m_groupTerm.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "masters_group_time"), endDt.Month, endDt.Day, endDt.Hour, endDt.Minute);
                m_groupTerm.gameObject.SetActive(true);
            } else {
                // (項目が消えた時は位置を直しましょう)
                Transform tm = labelRankingTerm.gameObject.transform;
                // Without the group term label, the term label is moved to y 0 and keeps its x
                // position.
                tm.localPosition = new Vector2(tm.localPosition.x, 0);
            }

            string days = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "rank_to_rank_w"), termStart, termEnd);
            // The past and current layouts use different labels for the same term text.
            if (IsPast)
            {
                this.labelPastRankingTerm.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "masters_time"), days);
            }
            else
            {
                this.labelRankingTerm.text = string.Format (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "masters_time"), days);
            }

			this.banner.SetBannerImage( data.banner_url );
			this.banner.SetRankingTypeIcon (data.ranking_type, data.ranking_type_attribution);
			this.banner.SetRemainingTime (data.ranking_end_at);
			this.banner.SetAP (data.use_ap);

            // 「参加条件」ボタン
            this.banner.SetConditionsButtonEvent(() => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                // The conditions popup uses the group data when it exists, otherwise the overall
                // data.
                ScoreRankingArchivedManager.ShowParticipationConditionsPopup(myGroupData != null ? myGroupData : myData);
            });
            // Hides the conditions button for stages that have no participation condition.
            if (this.GetRankingData().STAGE_PLAY_CONDITION.condition_id == CONDITION_NONE)
            {
                this.banner.HideConditionButton();
            }
			// 鍵
			SCAPI_SpecialRankingStageList.RankingList stageList = SCAPI_SpecialRankingStageList.Data;
			if (stageList != null)
			{
				SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList listItem = null;
				// 総合ランキング
				if (stageList.RANKING_STAGE_MASTERS_LIST_DATA != null) {
				listItem = stageList.RANKING_STAGE_MASTERS_LIST_DATA.Find(
						x => x.ranking_master_id == data.ranking_master_id);
				}
				// 協力ランキング
				if (listItem == null && stageList.RANKING_STAGE_MINOR_LIST_DATA != null) {
				listItem = stageList.RANKING_STAGE_MINOR_LIST_DATA.Find(
						x => x.ranking_master_id == data.ranking_master_id);
				}

				if (listItem != null)
				{
					this.banner.SetKeyLock(listItem.unlock_key_flag == Constant.Common.FLAG_ON, listItem.unlock_key_id);
				}
				else
				{
					this.banner.SetKeyLock(false, 0);
				}
			}
			else
			{
				this.banner.SetKeyLock(false, 0);
			}

			// AP消費強化
			if (data.event_ap.event_on) {
				this.banner.AddApDownIcon(data.event_ap.effective_amount);
			}

			// 経験値強化
			if (data.event_exp.event_on) {
				this.banner.AddExpUpIcon(data.event_exp.effective_amount);
			}

			// ドラコイン強化
			if (data.event_coin.event_on) {
				this.banner.AddCoinUpIcon(data.event_coin.effective_amount);
			}

			// 報酬UP
			if (data.event_reward_rate_mid.event_on) {
				this.banner.AddRewardUpIcon(1);
			} else if (data.event_reward_rate_big.event_on) {
				this.banner.AddRewardUpIcon(2);
			}

			// ドロップUP
			if (data.event_treasurebox_drop_rate.event_on) {
				this.banner.AddDropUpIcon(1);
			} else if (data.event_treasurebox_drop_rate_big.event_on) {
				this.banner.AddDropUpIcon(2);
			}

            // Loads the stage map named "stage_" + client_ai_file_name, then shows its turn count,
            // cooperator setting and gems.
            cooperatorToggle.booleanValue = data.cooperator_enable_flag > 0;
            SingletonMonoBehaviour<RootController>.Instance.mapData.LoadFromNameSp("stage_" + data.client_ai_file_name);
            turnLabel.text = SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gameTurn.ToString();

            int gemBitMaskValue = 0;
            SingletonMonoBehaviour<RootController>.Instance.mapData.Gems.ForEach(e => {
                // Each gem value sets its own bit. For example, gems 0 and 2 give 1 | 4 = 5.
                gemBitMaskValue |= 1 << (int)e;
            });
            gemToggle.bitMaskValue = gemBitMaskValue;


            // Hidden here whatever the past state is, after UpdateDisplay may have shown it.
            rankingPanel.ButtonPastRanking.gameObject.SetActive(false);


            SetYourRankingInfo();

            //団対抗 - 参加締め切り済みテキストを表示
            SetGroupEntryFinishedTxtEnable();

            // ダイバーのID
            rankingPanel.SetDiverID(GetRankingData().USER_DATA.diver_inventory_id);

            //過去ランキングから遷移かどうか
            if (this.IsPast) {
                // In a past ranking whose result is not yet fixed, a tip is shown; a fixed result
                // shows an empty tip.
                if (!data.ranking_fix_flag) {
                    this.rankingPanel.SetTips (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "ranking_info_02"));
                } else {
                    this.rankingPanel.SetTips (string.Empty);
                }
            }

            // 総合ランキングかどうか
            bool useOverallLayout = rankingType == OVERALL_RANKING;

            // The overall type removes the group content. A group type with gvg_flag on switches
            // the right panel to group competition. A group type without it keeps the default
            // group layout.
            if (useOverallLayout) {
                //団ランキングコンテンツを削除
                rankingPanel.GroupRankingOff();

            } else if (rankingType == GROUP_RANKING && data.gvg_flag==Constant.Common.FLAG_ON)
            {
                // 団対抗ランキングにする - 自分の順位は団対抗リストから取る
                rankingPanel.SetRightPanelGroupCompetitionRanking();
            }

            rankingPanel.SwitchRankingTabLabel(useOverallLayout);

            // 団の名前
            if(IsGroupEntry()){
                rankingPanel.SetGroupName(myGroupData.GROUP_INFO.groupName);
            }

            this.CreateList();
            // A group-type screen whose player has not joined a group is forced to the overall tab
            // after the list is built.
            if( !m_isOverall && !IsGroupEntry() ){//団ランキングで且つ未加入の時
                rankingPanel.OnClick_Overall_Force();
            }

            // The info button's parent is shown only when banner_info_enable is 1, and the button
            // image is loaded from banner_info_url.
            if (data.banner_info_enable == 1)
            {
                infoButtonImage.transform.parent.gameObject.SetActive(true);
                SingletonMonoBehaviour<WebFileManager>.Instance.Texture(infoButtonImage, null, data.banner_info_url, WebFileManager.TYPE.BANNER);
            }
            else
            {
                infoButtonImage.transform.parent.gameObject.SetActive(false);
            }
        }

        //自分の順位情報を取得
        void SetYourRankingInfo() 
        {
            //自分の順位　と　団名設定
            if(m_isOverall) {
                // The overall rank gets a flag for clearCount > 0, so a player who cleared the
                // stage can see a rank display without being ranked.
                rankingPanel.SetMyRank(myData.OWN_RANKING.ranking, 0 < myData.RANKING_STAGE_DATA.clearCount);
            } else {
                rankingPanel.SetMyGroupRank(myGroupData.OWN_RANKING.ranking, myGroupData.IS_GROUP_ENTRY, myGroupData.IS_GROUP_RANK_UNLOCKED);//※総合なら、ランキング対象クリアしていればランクインしていなくても表示する
            }

            //総合なら 団名未加入ならIsOpenをオフ
            if(IsGroupEntry()) {
                // The group name area is enabled in group mode, or in overall mode when gvg_flag
                // is on. In overall mode it is then disabled again when myData has no group info
                // or an empty group name.
                rankingPanel.SetGroupNameEnable(!m_isOverall || GetRankingData().RANKING_STAGE_DATA.gvg_flag==Constant.Common.FLAG_ON);//総合なら 団名未加入ならIsOpenをオフ
                if (m_isOverall)
                {
                    if (myData.GROUP_INFO == null || string.IsNullOrEmpty(myData.GROUP_INFO.groupName))
                    {
                        rankingPanel.SetGroupNameEnable(false);
                    }
                    else {
                        rankingPanel.SetGroupName(myData.GROUP_INFO.groupName);
                    }
                }
                else {
                    rankingPanel.SetGroupName(myGroupData.GROUP_INFO.groupName);
                }
            }
        }

        //団対抗 - 参加締め切り済みテキスト
        void SetGroupEntryFinishedTxtEnable() {
            // After the entry deadline, compared as raw CURRENT_TIME against entry_end_at, the
            // closed text is shown only to players who have not joined. Overall mode and the time
            // before the deadline hide it.
            if (!m_isOverall && (myGroupData.CURRENT_TIME > myGroupData.RANKING_STAGE_DATA.entry_end_at))
            {
                //参加締め切り済みテキスト
                rankingPanel.SetGroupEntryFinishedTxtEnable(!IsGroupEntry());
            }
            else
            {
                rankingPanel.SetGroupEntryFinishedTxtEnable(false);
            }
        }

        /// <summary>
        /// この団ランキングに参加しているかどうか
        /// </summary>
        bool IsGroupEntry() {
            // The type check comes first, so myGroupData is not read on an overall-type screen.
            return rankingType == GROUP_RANKING && myGroupData.IS_GROUP_ENTRY;
        }

        //スクロールポジションを戻す 
        void ResetScroll() {
            // Resets the scroll view and its controller before the list is built again.
            rankingPanel.ScrollView.ResetPosition();
            rankingPanel.ScrollViewController.Initialize();
        }

        // 総合ランキングと団ランキングの切り替え
        public void RebuildList() {
            // Toggles between the overall and group tabs. The first switch to overall without data
            // calls the detail API, and its callback refreshes the list because rankingType is not
            // overall here.
            this.m_isOverall = ! m_isOverall;

            if(m_isOverall && myData==null){
                //総合ランキング初回起動時
                CallRankingDetailAPI();
            }else{
		        RefreshList();
                StartCoroutine(CloseScrollBar());
	        }
        }
        /// <summary>
        /// The loop runs exactly once, so the scroll area is reset one frame after the rebuild.
        /// </summary>
        IEnumerator CloseScrollBar() {
            int count = 0;
            while(count<1){
                ++count;
                yield return null;
            }
            rankingPanel.ScrollViewAreaReset();
        }

        //リスト更新
        void RefreshList() {
            // Redraws only the rank-dependent parts: the scroll, the own rank, the deadline text
            // and the list.
            ResetScroll();

            // 自分の順位　と　団名設定
            SetYourRankingInfo();

            SetGroupEntryFinishedTxtEnable();

            CreateList ();
        }

        //リスト生成
        void CreateList(){
            // Passed to AddList for each row.
            int bias = 37;//マスク剥がれ修正対応

            if(rankingPanel == null || rankingPanel.ScrollView == null) {
                return;
            }
            // ランキング
            if(GetRankingData().TOP_RANKING_LIST.Count <= 0) {
                return;
            }

            // A group ranking that is not unlocked shows no list.
            if (!m_isOverall && !myGroupData.IS_GROUP_RANK_UNLOCKED)
            {
                //ランキングがロック
                return;
            }

            ScrollViewController scroll = rankingPanel.ScrollViewController;
            // Passed to the scroll controller as firstSetNum for the lazy list.
            scroll.firstSetNum = 20;

            // 団ランキング or 団対抗
            bool useGroupRankingLayout = rankingType == GROUP_RANKING;  // 団ランキング切り替え
            // The competition list is built only for a group type whose right panel is active and
            // whose stage has gvg_flag on. Every other case builds the top-ranking list from the
            // active dataset.
            if (useGroupRankingLayout && rankingPanel.IsPanelActiveRight && GetRankingData().RANKING_STAGE_DATA.gvg_flag == Constant.Common.FLAG_ON)
            {
                //団対抗　右パネルに団対抗ランキングを作成
                if (GetRankingData().GROUP_RANKING_LIST.Count > 0) {
		            // Rows are created through this callback for each index, positioned by the
		            // LIST_START_POS_Y and LIST_ITEM_HEIGHT formula.
		            scroll.CreateListStart (rankingPanel.ScrollView.gameObject, GetRankingData().GROUP_RANKING_LIST.Count,
		                (GameObject parent, int index) => {
                            //生成
                            GameObject childObj = rankingPanel.AddList(prefabListCompetitionItem, bias, new Vector3(0, LIST_START_POS_Y - LIST_ITEM_HEIGHT * index, 0));
                    if (childObj) {
                                CompetitionRankingDetailListItem item = childObj.GetComponent<CompetitionRankingDetailListItem>();
                                SCAPI_SpecialRankingStageDetail.GroupRanking data = GetRankingData().GROUP_RANKING_LIST[index];
                                item.SetGroupName(data.group_name);
                                // total is a string. decimal.Parse throws on non-numeric text, and
                                // "{0:#,0}" adds group separators, so "1234567" becomes
                                // "1,234,567" under a culture that uses commas.
                                decimal dTmp = decimal.Parse(data.total);
                                item.SetPoint(string.Format("{0:#,0}", dTmp));
                                // Rank is the list position plus one, and the row is highlighted
                                // when that equals the player's own ranking.
                                item.SetRanking(index + 1);
                                item.SetHighlight(index + 1 == GetRankingData().OWN_RANKING.ranking);
                                item.SetHistory(GetRankingData().RANKING_STAGE_DATA.ranking_master_id, data.group_category);
                                item.RankingData = GetRankingData();
                                item.GroupData = data; 
                                this.rankingPanel.ScrollView.UpdateScrollbars (true);
                        return childObj;
                    }
                    return null;
		                }, null);
                }
            }
            else 
            {
                // 総合ランキング
                scroll.CreateListStart (rankingPanel.ScrollView.gameObject, GetRankingData().TOP_RANKING_LIST.Count,
                (GameObject parent, int index) => {
                    //生成
                    GameObject childObj = rankingPanel.AddList(prefabListItem, bias, new Vector3(0, LIST_START_POS_Y -LIST_ITEM_HEIGHT*index, 0));
                    if (childObj) {
                        // Unlike competition rows, which use position + 1, these rows take their
                        // rank number from the data's ranking field.
                        SCAPI_SpecialRankingStageDetail.TopRankingList listItem = GetRankingData().TOP_RANKING_LIST [index];
                        SCAPI_SpecialRankingStageDetail.RankingStageData rankingData = GetRankingData().RANKING_STAGE_DATA;
                        RankingDetailListItem item = childObj.GetComponent<RankingDetailListItem>();
                        item.SetUserName(listItem.user_name);
                        item.SetScore(listItem.high_score);
                        item.SetUserRank(listItem.user_rank);
                        item.SetRanking(listItem.ranking);
                        item.SetGrade(listItem.user_grade_level);
                        item.SetFaceIcon(listItem.party_info.diver1.diverId);
                        item.SetMasterIcon(listItem.master_title_count.getMaxCnt());
                        // The click handler captures this row's user_id and the stage's ranking
                        // IDs to open that player's profile.
                        item.OnClick = () =>
                        {
                            this.popupInfo.initUserProfileForDreamMaster(rankingData.ranking_master_id, rankingData.ranking_number, listItem.user_id);
                        };
                        this.rankingPanel.ScrollView.UpdateScrollbars(true);

                    return childObj;
                }
                return null;
                }, null);
            }

            // The range label shows 1 to the ranking of the last top-list entry. For example, a
            // last entry ranked 20 gives 1 and 20 to the rank_to_rank_w_unit message. It uses the
            // top list even when the competition list was built.
            SCAPI_SpecialRankingStageDetail.TopRankingList lastItem = GetRankingData().TOP_RANKING_LIST.Last();
            string tmpRank = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_to_rank_w_unit");
            labelRankingRange.text = string.Format(tmpRank, 1, lastItem.ranking);//ランキングTOP20 1位から
        }

        //API取得後のPopup表示
        void ShowAPUpdatePopup() {
            // The end of the item-use and purchase chains. Its OK replays the banner button so
            // that OnClick_Start runs with the refreshed AP.
            if(!this.menuPopup.CreatePopup (this.gameObject, 10, false)) {
                return;//多重起動抑止
            }

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            MessageData message = SingletonMonoBehaviour<MessageData>.Instance;

            GameObject go = this.gameObject.transform.Find ("common_popup_1btn_small(Clone)").gameObject;
            MenuUtil.LabelText (go, "pos/title_txt", message.Get ("menu", "sr_recovery_ap_title"));
            MenuUtil.LabelText (go, "pos/txt", message.Get ("menu", "sr_recovery_ap_txt"));

            ButtonObject button = go.transform.Find ("pos/btn_ok").GetComponent<ButtonObject>();
            button.callBack = (int _, int __) => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                this.menuPopup.ClosePopup ();
                this.banner.GetComponent<ButtonObject>().callBack.Invoke (0,0);
            };

        }
        #endregion

        /// <summary>
        /// 強化画面へ遷移するコールバック
        /// </summary>
        IEnumerator CallbackPowerUp()
        {
            // Closes the card-over popup and waits until it is gone before it changes the menu.
            this.menuPopup.ClosePopup();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);

            while (this.menuPopup.Object != null) {
                yield return null;
            }
            Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.POWERUP_ROOT, false, 20);
        }

        /// <summary>
        /// ダイバーを売る場合の表示遷移コールバック
        /// </summary>
        IEnumerator CallbackSell()
        {
            this.menuPopup.ClosePopup();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);

            while (this.menuPopup.Object != null) {
                yield return null;
            }
            Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_NEW_DIVERLIST, false, 20);
            // Set after the ChangeMenu call so that the diver list opens in sell mode.
            Menu.Instance.bDiversViewSellMode = true; // ダイバー一覧を売るモードで開く
        }


        /// <summary>
        /// ダイバー枠拡張最大回数に達しているコールバック
        /// </summary>
        IEnumerator CallbackCanNotExtensionDiverFrames()
        {

            // Waits for the card-over popup, which its button closed, to disappear first.
            while (this.menuPopup.Object != null) {
                yield return null;
            }

            this.menuPopup.CreatePopup (this.gameObject, 10, false);

            GameObject go = this.gameObject.transform.Find("common_popup_1btn_small(Clone)").gameObject;
            MessageData message = SingletonMonoBehaviour<MessageData>.Instance;

            MenuUtil.LabelText (go, "pos/title_txt", message.Get ("menu", "sr_error_diver_count_over_title"));
            MenuUtil.LabelText (go, "pos/txt", message.Get ("menu", "sr_error_diver_count_over_txt"));

            ButtonObject button = go.transform.Find ("pos/btn_ok").GetComponent<ButtonObject>();
            button.callBack = (int _, int __) => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                this.menuPopup.ClosePopup();
            };
        }


        /// <summary>
        /// ドラゴンコインショップ画面へ遷移するコールバック。
        /// </summary>
        IEnumerator Callback_DC_Shop()
        {
            // Waits for the confirmation popup, which its yes handler closed, to disappear, then
            // opens the shop with bShopDCMode set.
            while (this.menuPopup.Object != null) {
                yield return null;
            }

            Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.SHOP_ROOT, false, 20);
            Menu.Instance.bShopDCMode = true;
        }

        /// <summary>
        /// 戻るコールバック。
        /// </summary>
        IEnumerator CallbackReturn()
        {
            // Closes the upgrade result popup, waits for it to go, then re-invokes the banner
            // button to retry the start.
            this.menuPopup.ClosePopup ();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("Menu", 2);

            while (this.menuPopup.Object != null) {
                yield return null;
            }

            this.banner.GetComponent<ButtonObject>().callBack.Invoke(0,0);
        }

        public void OnClickInfoButton()
        {
            // Opens the link from the active dataset's banner_info_link_url in a popup.
            Menu.MenuSubRoot.OpenPopup(15, GetRankingData().RANKING_STAGE_DATA.banner_info_link_url, true);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        }
    }
}
