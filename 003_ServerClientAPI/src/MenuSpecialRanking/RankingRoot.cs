/*
 * Builds the special ranking top screen. On Start it wires the back button and requests the
 * ranking list, then fills a masters accordion and a minor accordion with one banner per stage
 * when the list arrives. Each banner has two handlers. Its conditions button requests that stage's
 * detail and shows the participation popup. The banner itself moves to the detail screen with the
 * stage's master id, number and group flag. Empty sections are hidden, and a no-ranking message
 * appears when both lists are empty.
 */
using MenuSpecialRanking;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace MenuSpecialRanking {
    /// <summary>
    /// スペシャルランキングのトップ画面。
    /// </summary>
    public class RankingRoot : MenuSpecialRankingBase
    {
        #region SerializeField

        // 開催規約.
        [SerializeField]
        ButtonObject buttonRankingDescription;

        // 称号規約.
        [SerializeField]
        ButtonObject buttonGradeDescription;

        // 過去ランキング.
        [SerializeField]
        ButtonObject buttonPastRankings;

        [SerializeField]
        GameObject BannerMasters;

        [SerializeField]
        GameObject BannerMinor;

        [SerializeField]
        UIAccordionPanel accordion;

        [SerializeField]
        GameObject prefabAccordionElement;

        #endregion

        /// <summary>
        /// A stage whose ranking_play_condition_id equals this value gets no conditions button on
        /// its banner.
        /// </summary>
        private const int CONDITION_NONE = 10000;

        [SerializeField]
        GameObject noMastersTxt;

        [SerializeField]
        GameObject storyObject;

        [SerializeField]
        GameObject plateMasters;

        [SerializeField]
        GameObject plateMinor;

        [SerializeField]
        GameObject scheduleButton;

        [SerializeField]
        UISprite gradeSprite;

        [SerializeField]
        UILabel seasonLabel;


        /// <summary>
        /// Both API objects are looked up in ServerClient.Instance.APIs on first use and then
        /// reused. Every call reassigns their OnSuccess handler.
        /// </summary>
        SCAPI_Base RankingListAPI = null;   // ランキング一覧取得API.
        SCAPI_Base RankingDetailAPI = null; // ランキング状況取得API.

        SCAPI_SpecialRankingStageList.RankingList rankingList = null;   // ランキング一覧情報.
        /// <summary>
        /// 初期化処理
        /// </summary>
        void Start()
        {
            SoundManager.Instance.PlayBGM(71, 30);
            SetEvents();                // ボタンイベント登録.

            CallRankingListAPI();       // ランキング一覧取得API.

            SetBackgroundAspect();      // 背景画像をデバイスに合わせる.

            // If the "ranking_grade_up" event does not start, the story object is turned off.
            if (!EventManager.Instance.Start("ranking_grade_up", 1, 0, 0, false, null))
            {
                storyObject.SetActive(false);
            }
            // The sprite name is "grade_" plus the grade level as two digits, so level 3 gives
            // "grade_03". It is only reassigned when it differs from the current name.
            string gradeLevel = string.Format("grade_{0:00}", SaveData.Data.GradeLevel);
            if (gradeSprite.spriteName != gradeLevel)
            {
                gradeSprite.spriteName = gradeLevel;
            }
            seasonLabel.text = SCAPI_UserProfile.Data.USER_PROFILE.season_name;

            //過去ランScheduleボタン背景画像
            MenuUtil.TextureASync(scheduleButton, null, "btn_dream_schedule", null, ".png");
        }

        void Update()
        {
        }

        void OnAnimationEnded()
        {
        }

        #region API
        
        
        /// <summary>
        /// ランキング一覧取得APIを呼ぶ.
        /// </summary>
        void CallRankingListAPI()
        {
            if (RankingListAPI == null) RankingListAPI = ServerClient.Instance.APIs[ServerClient.SEQ.SPECIAL_RANKING_LIST];

            // OnSuccess is assigned after the request is issued, so the response must be handled
            // later than Request returns for this handler to run.
            ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_LIST);       // ランキング一覧取得.

            RankingListAPI.OnSuccess = () =>
            {
                MenuUtil.SetBool(this.gameObject, null, "switch", true);

                var Data = SCAPI_SpecialRankingStageList.Data;
                SetTopBanner(BannerMasters, Data.RANKING_STAGE_CATEGORY_BANNER.MASTERS.banner_url);
                SetTopBanner(BannerMinor, Data.RANKING_STAGE_CATEGORY_BANNER.MINOR.banner_url);
                // Accordion entry 0 holds the masters stages and entry 1 the minor stages.
                // SetAccordionElementChildren deactivates an entry whose list is empty.
                SetAccordionElementChildren(accordion[0], Data.RANKING_STAGE_MASTERS_LIST_DATA);
                SetAccordionElementChildren(accordion[1], Data.RANKING_STAGE_MINOR_LIST_DATA);

                // With no masters stages, the masters plate is hidden and the minor plate is moved
                // to its position, so the minor section takes the top slot. Otherwise the masters
                // section is expanded.
                if (Data.RANKING_STAGE_MASTERS_LIST_DATA.Count <= 0)
                {
                    plateMasters.SetActive(false);
                    plateMinor.transform.localPosition = plateMasters.transform.localPosition;
                }
                else
                {
                    accordion[0].Expand(0.4f);
                }

                // An empty minor list only hides its plate and moves nothing, because the masters
                // plate above it keeps its place.
                if (Data.RANKING_STAGE_MINOR_LIST_DATA.Count <= 0)
                {
                    plateMinor.SetActive(false);
                }
                else
                {
                    accordion[1].Expand(0.4f);
                }

                // 実施中/開催予定のドリームマスターズランキングが1件もない場合.
                if (Data.RANKING_STAGE_MASTERS_LIST_DATA.Count <= 0 &&
                    Data.RANKING_STAGE_MINOR_LIST_DATA.Count <= 0)
                {
                    // ランキングなし表示.
                    noMastersTxt.SetActive(true);
                }
            };
        }

        /// <summary>
        /// ランキング状況取得APIを呼ぶ.
        /// </summary>
        void CallRankingDetailAPI(int rankingMasterID, int rankingNumber, Action OnSuccess)
        {
            // Uses the same lazy lookup as the list API, so one shared API object serves every
            // banner's conditions button.
            if (RankingDetailAPI == null) RankingDetailAPI = ServerClient.Instance.APIs[ServerClient.SEQ.SPECIAL_RANKING_DETAIL];

            ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_DETAIL, rankingMasterID, rankingNumber, 0);       // ランキング状況取得.
            // Each call overwrites the shared OnSuccess, so only the callback passed by the most
            // recent tap is kept.
            RankingDetailAPI.OnSuccess = () => { OnSuccess.Exec(); };
        }

        void SetTopBanner(GameObject go, string url)
        {
            // When there is a URL, the banner texture is loaded through WebFileManager and the
            // UISprite on the same object is set fully transparent. The UITexture is enabled only
            // when a URL exists. A null or empty URL leaves the sprite's colour unchanged.
            bool hasURLEmpty = string.IsNullOrEmpty(url);
            if (!hasURLEmpty)
            {
                WebFileManager.Instance.Texture(go, null, url, WebFileManager.TYPE.BANNER);
                go.GetComponent<UISprite>().color = new Color(0f, 0f, 0f, 0f);
            }
            go.GetComponent<UITexture>().enabled = !hasURLEmpty;
        }

        private void SetAccordionElementChildren(UIAccordionElement element, List<SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList> list)
        {
            // A null element is skipped. An empty list deactivates the element and adds no
            // children.
            if (element == null) return;

            if (list.Count <= 0)
            {
                element.gameObject.SetActive(false);
                return;
            }

            element.gameObject.SetActive(true);

            // Pairs each entry with its position in the list. The conditions-button closure
            // captures that index and reads list[index] when tapped.
            foreach (var vi in list.Select((v, i) => new { v, i }))
            {
                SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList listData = vi.v;
                int index = vi.i;

                // Each entry adds one prefabAccordionElement instance under the element and
                // configures its RankingStageBanner from the entry's fields.
                GameObject go = element.Add(prefabAccordionElement);
                RankingStageBanner banner = go.GetComponent<RankingStageBanner>();

                banner.SetBannerImage(listData.banner_url);
                banner.SetRankingTypeIcon(listData.ranking_type, listData.ranking_type_attribution);
                banner.SetRemainingTime(listData.ranking_end_at);
                banner.SetConditionsButtonEvent(() =>
                {
                    SoundManager.Instance.PlaySE_ButtonSysOK();
                    // Call：ランキング状況取得API.
                    CallRankingDetailAPI(
                        list[index].ranking_master_id,
                        list[index].ranking_number,
                        () =>
                        {
                            var Data = SCAPI_SpecialRankingStageDetail.Data;
                            // 参加条件表示.
                            ScoreRankingArchivedManager.ShowParticipationConditionsPopup(Data);
                        });
                });

                if (listData.ranking_play_condition_id == CONDITION_NONE)
                {
                    banner.HideConditionButton();
                }
                //Ap消費値の表示はgetAp値に依存して不確定なので非アクティブにしておく
                banner.TextApCostActive(false);

                // Only an unlock_key_flag of exactly 1 passes true to SetKeyLock; any other value
                // passes false.
                banner.SetKeyLock((listData.unlock_key_flag == 1), listData.unlock_key_id);
                if (listData.event_ap.event_on)
                {
                    banner.AddApDownIcon(listData.event_ap.effective_amount);
                }
                if (listData.event_exp.event_on)
                {
                    banner.AddExpUpIcon(listData.event_exp.effective_amount);
                }
                if (listData.event_coin.event_on)
                {
                    banner.AddCoinUpIcon(listData.event_coin.effective_amount);
                }
                // ゴールド交換P UP.
                if (listData.event_reward_rate_mid.event_on)
                {
                    banner.AddRewardUpIcon(1);
                }
                else if (listData.event_reward_rate_big.event_on)
                {
                    banner.AddRewardUpIcon(2);
                }
                // ボーナスBOX UP.
                if (listData.event_treasurebox_drop_rate.event_on)
                {
                    banner.AddDropUpIcon(1);
                }
                else if (listData.event_treasurebox_drop_rate_big.event_on)
                {
                    banner.AddDropUpIcon(2);
                }

                // listData is declared inside the loop, so each banner's closure keeps its own
                // entry and not the last one.
                go.GetComponent<ButtonObject>().callBack = (cnt, num) =>
                {
                    SoundManager.Instance.PlaySE_ButtonSysOK();
                    SelectButtonCallback(listData);   // 選択したランキングの詳細画面へ遷移.
                };
            }
        }
        #endregion

        /// <summary>
        /// Declared virtual, so a derived class can replace the back button wiring.
        /// </summary>
        protected virtual void SetBackButtonEvent()
        {
            // Taps are ignored while Menu.MenuSubRoot.IsMoveMenu() is true. Otherwise the screen
            // returns to HOME_ROOT with true as the third argument, while the other screen changes
            // here pass false.
            buttonBack.callBack = (int _, int __) => {
                if (Menu.MenuSubRoot.IsMoveMenu()) return;
                SoundManager.Instance.PlaySE("Menu", 2);
                ChangeScreen(Constant.SUB_MENU.HOME_ROOT, null, true);
            };

            // 物理キー.
            buttonBack.enableBack();
        }

        /// <summary>
        /// Registers the back button only. The other buttons call the public OnClick methods
        /// directly.
        /// </summary>
        void SetEvents()
        {
            // 前の画面へ.
            SetBackButtonEvent();
        }

        /// <summary>
        /// ボタン：「過去ランキングを見る」.
        /// </summary>
        public void OnClick_PastRanking()
        {
            SoundManager.Instance.PlaySE_ButtonSysOK();
            // 過去ランキング.
            ChangeScreen(Constant.SUB_MENU.MENU_SPECIAL_PAST_RANKING, null, false);
        }

        /// <summary>
        /// ボタン：「ドリームマスターズランキング」.
        /// </summary>
        public void OnClick_Help()
        {
            SoundManager.Instance.PlaySE_ButtonSysOK();
            // 周知ページ展開.
            Menu.MenuSubRoot.OpenPopup(15, SCAPI_Config.Data.GAME_CONFIG.webview_url_masters_help, true);
        }

        /// <summary>
        /// ボタン：「過去のドリームマスターズストーリー」.
        /// </summary>
        public void OnClick_Story()
        {
            SoundManager.Instance.PlaySE_ButtonSysOK();
            // おはなしリストへ.
            ChangeScreen(Constant.SUB_MENU.MENU_SPECIAL_RANKING_RECOLLECTION, null, false);
        }

        /// <summary>
        /// ボタン：「ドリームマスターズランキング」.
        /// </summary>
        public void OnClick_EventSchedule()
        {
            // Opens the same popup type as OnClick_Help, but with the event schedule URL from the
            // game config.
            SoundManager.Instance.PlaySE_ButtonSysOK();
            // 周知ページ展開.
            Menu.MenuSubRoot.OpenPopup(15, SCAPI_Config.Data.GAME_CONFIG.webview_url_masters_event_schedule, true);
        }

        /// <summary>
        /// ランキングリストボタン選択時コールバック.
        /// </summary>
        /// <param name="RankingData">選択したランキングデータ.</param>
        void SelectButtonCallback(SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList RankingData)
        {
            // 情報なしは終了.
            if (RankingData == null) return;

            // 遷移先シーンへ引数を設定.
            var winData = new Dictionary<string, object>()
            {
                { "RankingMasterID",       RankingData.ranking_master_id },
                { "RankingNumber",         RankingData.ranking_number },
                { RANKING_TYPE, RankingData.group_flag }
            };
            // ランキング詳細画面へ遷移.
            SoundManager.Instance.PlaySE_ButtonSysOK();
            // The detail screen receives the master id and ranking number under fixed string keys,
            // and group_flag under the RANKING_TYPE key.
            ChangeScreen(Constant.SUB_MENU.MENU_SPECIAL_RANKING_DETAIL, winData, false);
        }
    }   // RankingRoot class

} //MenuSpecialRanking namespace
