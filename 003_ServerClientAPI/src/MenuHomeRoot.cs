using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuHomeRoot : MonoBehaviour
{
    [SerializeField] GameObject _prefabPopupMissionLeft;
    //Sequence管理
    int Seq;        //現在
    int BackSeq;    //戻り先
    int SubSeq = 0; //サブモードSeq
    int SCSeq;      //搭乗した時の初期化Seq
    int WaitCount;  //ウェイトカウンター
    bool bCooperate = false;
    bool bGradeLevelUp = false;
    bool bSeasonChange = false;

    public enum HOME_SEQ
    {
        BACK_MENU   = -2,           //一つ前のメニューにもどる
        WAITE       = -1,           //ウェイト中

        HOME        = 0,            //ホーム処理中

        BANNER      = 10,           //バナー処理中
        INFORMATION = 10000,        //お知らせ表示中
        CB_POPUP    = 20000,        //協力者ボーナスポップアップ
        ACHIEVEMENT = 30000,        //アチーブメント関連処理中
        QUIT_POPUP  = 40000,        //終了ポップアップ
        GRADEUP_POPUP = 50000,      // グレードアップポップアップ
        SEASON_CHANGE_POPUP = 60000,// シーズン変更ポップアップ
        END         = 99999,        //終了
    };

    private string infoText_MQ = null;      // 情報MQ
    MenuHomeBanner banner = null;           // ホームバナー
    MenuLoginBonusCheck lbcheck = null;     // ログインボーナス
    MenuUserSummaryCheck uscheck = null;    // ユーザーサマリーチェック

    private bool bLock = false;

    // Use this for initialization
    void Awake()
    {
        Seq    = 0;
        SubSeq = 0;

        WaitCount = 0;

        SingletonMonoBehaviour<EventManager>.Instance.ResetExecuteEvent();
    }

    void Start()
    {
        // BGMを再生する
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(12, 30);

        UrlSchemeManager.CheckSerialCode();

        // 最終成功時から一定時間を過ぎていたらミッションを再取得
        long inteval = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime
                     - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.MQ);
        if (inteval > 300000L)
        {
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MQ);
        }

        // ホーム訪問回数・バージョンによって開くポップアップを選定してそれをリクエスト
        HomeOpening.RequestNShowHomeOpening();

        // ホームバナー用
        banner = new MenuHomeBanner(gameObject);

        // ログインボーナス用
        lbcheck = new MenuLoginBonusCheck();

        // ユーザーサマリーチェック用
        uscheck = new MenuUserSummaryCheck(gameObject);

        // 戻り先は ホーム
        Menu.MenuSubRoot.toBackTab = (int)Constant.SUB_MENU.MENU_HOME_ROOT;

        // メニューを操作できないようにする
        Menu.Instance.IsLock = true;

        //リストに画像を登録
        var go = NGUITools.AddChild(gameObject, homeDiverScrollPrefab);
        homeDiverScroll = go.GetComponent<HomeDiverScroll>();
        //リーダーチェック
        var pickupDiver = SaveData.Data.partySets
                              .SelectMany(x => x.partys)
                              .Select(x => SaveData.Data.diverList[x])
                              .Where(x => x.DiverID > 0)
                              .Select(x => SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[x.DiverID])
                              .ToList();
        //精霊チェック
        var pickupElementDiver = SaveData.Data.elementLeader
                                     .Select(SaveData.DiverInventoryIDToIndex)
                                     .Select(x => SaveData.Data.diverList[x])
                                     .Where(x => x.DiverID > 0)
                                     .Select(x => SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[x.DiverID])
                                     .ToList();
        var showDivers = new List<DiversData.DiverData>();
        showDivers.AddRange(pickupDiver);
        showDivers.AddRange(pickupElementDiver);
        showDivers = showDivers.OrderBy(x => UnityEngine.Random.value).ToList();
        homeDiverScroll.Initialize(showDivers);
        if (SCAPI_MissionList_Normal.Data == null || SCAPI_MissionList_Normal.Data.USER_MISSION_LIST.Count == 0)
        {
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_LIST_NORMAL);
        }
        if (SCAPI_MissionList_Term.Data == null || SCAPI_MissionList_Term.Data.USER_TERM_MISSION_LIST.Count == 0)
        {
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_LIST_TERM);
        }
    }

    void Update()
    {
        DreamBoxTimeUpdate();
        
        // バナーの表示更新
        banner.Update();

        // ユーザーサマリーチェックの表示更新
        uscheck.Update();

        switch (Seq)
        {
        case (int)HOME_SEQ.WAITE:
            if ((--WaitCount) < 0)
            {
                Seq = BackSeq;
                WaitCount = 0;
            }

            break;

        case (int)HOME_SEQ.HOME:
            UpdateHome();
            break;

        case (int)HOME_SEQ.INFORMATION:
            break;

        case (int)HOME_SEQ.CB_POPUP:
            UpdateCooperatorBonusPopup();
            break;

        case (int)HOME_SEQ.GRADEUP_POPUP:
            UpdateGradeLevelUpPopup();
            break;

        case (int)HOME_SEQ.SEASON_CHANGE_POPUP:
            UpdateSeasonChangePopup();
            break;

        case (int)HOME_SEQ.ACHIEVEMENT:
            if (SingletonMonoBehaviour<MenuSystem>.Instance.UpdateGooglePlay() == false)
            {
                Seq = (int)HOME_SEQ.HOME;
            }
            break;

        case (int)HOME_SEQ.QUIT_POPUP:
            if (SingletonMonoBehaviour<MenuSystem>.Instance.UpdateConfirmQuit() == false)
            {
                Seq = (int)HOME_SEQ.HOME;
            }
            break;
        }

        // お知らせ(API MQ)の更新確認
        if (infoText_MQ == null && !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() && SCAPI_MQ.Data != null && SCAPI_MQ.Data.MQ_NOTICE_LISTS != null)
        {
            foreach (var mq in SCAPI_MQ.Data.MQ_NOTICE_LISTS)
            {
                if (!string.IsNullOrEmpty(mq.notice_message))
                {
                    this.infoText_MQ += "\t\t\t\t\t\t\t\t\t" + mq.notice_message;
                }
            }

            var root = gameObject;

            MenuUtil.Active(root, "information", true);
            var label_1 = root.transform.Find("information/clipview/txt_1").GetComponent<LabelScrollController>();
            var label_2 = root.transform.Find("information/clipview/txt_2").GetComponent<LabelScrollController>();
            if (label_1 && label_2)
            {
                var VIEW_SIZE = root.transform.Find("information/clipview").GetComponent<UIPanel>().GetViewSize();
                label_1.SetAnother(label_2, false);
                label_2.SetAnother(label_1, true);
                label_1.SetScreenSize(VIEW_SIZE);
                label_2.SetScreenSize(VIEW_SIZE);
                label_1.SetString(this.infoText_MQ);
                label_2.SetString(this.infoText_MQ);
            }
        }

        bLock = false;

        // 起動時の処理(LGSL)
        // 報酬はおまけ。（コントロールされない処理）よって、報酬情報は一切とらない。
        switch (SCSeq)
        {
        case 0:
            Menu.Instance.IsLock = false;
            SCSeq++;
            break;
        case 1:
            SCSeq++;
            break;

        case 2:
            SCSeq++;
            break;

        case 3:
            if( lbcheck != null ) {
                lbcheck.Update();

                bLock = true;

                if (!lbcheck.IsBusy()) {
                    SaveData.UpdateLastAccessDate();
                    SCSeq++;
                }
            }
            break;
        case 4:
            if (!SaveData.bDisplayGradeLevelUp)
            {
                if (SCAPI_Login.Data != null && SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA != null)
                {
                    var gradeChangeData = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;

                    bGradeLevelUp = gradeChangeData.gradeLevelAfter - gradeChangeData.gradeLevelBefore > 0;

                    if (bGradeLevelUp)
                    {
                        Seq = (int)HOME_SEQ.GRADEUP_POPUP;
                        SubSeq = 0;
                        bLock = true;
                    }
                }
                SaveData.bDisplayGradeLevelUp = true;
            }
            else
            {
                if (!bGradeLevelUp)
                {
                    bLock = true;
                    SCSeq++;
                }
            }
            break;
        case 5:
            if (!SaveData.bDisplaySeasonChange)
            {
                if (SCAPI_Login.Data != null && SCAPI_Login.Data.IS_SEASON_CHANGED == 1)
                {
                    bSeasonChange = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA != null ? true : false;

                    if (bSeasonChange)
                    {
                        var gradeChangeData = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;
                        Seq = (int)HOME_SEQ.SEASON_CHANGE_POPUP;
                        SubSeq = 0;
                        bLock = true;
                    }
                }
                SaveData.bDisplaySeasonChange = true;
            }
            else
            {
                if (!bSeasonChange)
                {
                    bLock = true;
                    SCSeq++;
                }
            }
            break;
        case 6:
            if (!SaveData.bGetCooperatorBonus)
            {
                if (SCAPI_Login.Data != null && SCAPI_Login.Data.COOPERATE_INFO != null)
                {
                    bCooperate = SCAPI_Login.Data.COOPERATE_INFO.cooperate_reward_point > 0 ? true : false;
                    if (bCooperate)
                    {
                        Seq = (int)HOME_SEQ.CB_POPUP;
                        SubSeq = 0;
                        bLock = true;
                    }
                }
                SaveData.bGetCooperatorBonus = true;
            }
            else
            {
                if (!bCooperate)
                {
                    bLock = true;
                    SCSeq++;
                }
            }
            break;
        case 7:
            if (MenuUtil.IsUpdateNoticeTime())
            {
                openNoticeView();
                bLock = true;
            }

            SCSeq++;
            break;
        case 8:
            if ( Menu.MenuSubRoot.IsPopupActive() == false )
            {
                if (MenuUtil.IsUpdateMissionClosePopupUpdateTime())
                {
                    OpenMissionPopup( () =>
                    {
                        SCSeq++;
                    });
                }
                else
                {
                    SCSeq++;
                }
                SCSeq++;
            }
            break;
        case 9:
            break;
        case 10:
            if (Menu.MenuSubRoot.IsPopupActive() == false)
            {
                SCAPI_PreloadPlacement.ShowPlacement(SCAPI_PreloadPlacement.open_home);
                SCSeq++;
            }
            break;
        case 11:
        {
            if (SaveData.Data.bTutorialEnd && !string.IsNullOrEmpty(SaveData.Data.invitedInfo.InviteCode))
            {
                if (!SaveData.Data.invitedInfo.IsSavedOnAppServer)
                {
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.INVITEREGIST, SaveData.Data.invitedInfo.InviteCode);
                }

                if (!SaveData.Data.invitedInfo.IsSavedOnZeroServer
                    && SingletonMonoBehaviour<ServerClient>.Instance.ReleasedVersion
                    && SCAPI_Config.Data.GAME_CONFIG.friend_invite_flag == 1)
                {
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_INVITE_RESULT_NOTIFICATION);
                }
            }
            SCSeq++;
        }

            break;
        default:
            if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() && !bBackgroundApiCalled)
            {
                // ゲーム内で遷移した際は通信していない。ので、ポップアップが通信間違いのレベルになることは無い。
                SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable( false );

                banner.OnComplete = () => { StartCoroutine(initHomeBanner()); };
                banner.Initialize();
                
                // ユーザーサマリーチェックの初期化・リクエスト
                uscheck.Initialize();

                // ドリームボックスエントランスを呼ぶ
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DREAM_BOX_ENTRANCE);

                // ミッションリストもこの裏で取得
                // 最終成功時から一定時間を過ぎていたらミッションを再取得
                long inteval1 = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime
                     - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.MISSION_LIST_NORMAL);
                long inteval2 = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime
                     - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.MISSION_LIST_TERM);
                if (inteval1 > 60000L)
                {
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_LIST_NORMAL);
                }
                if (inteval2 > 60000L)
                {
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_LIST_TERM);
                }
                
                if (SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets.Count == 0)
                {
                    SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
                }
                bBackgroundApiCalled = true;
                
            }
            break;
        }
    }
    
    private void OpenMissionPopup( Action _callback = null )
    {
        var today = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime( SingletonMonoBehaviour<ServerClient>.Instance.ServerTime ).Day;
        var leftMissions = SCAPI_MissionList_Term.Data.USER_TERM_MISSION_LIST.Where( x => x.endAt.Day == today ).ToList();

        if( leftMissions.Count == 0 )
        {
            _callback.Call();
            return;
        }

        var go = NGUITools.AddChild( GameObject.Find("menu_sub_root"), _prefabPopupMissionLeft );
        MenuUtil.SetBool( go, null, "switch",  true );
        go.layer = _prefabPopupMissionLeft.layer;
        
        var btn = go.transform.Find( "pos/window/btn_ok" ).GetComponent<ButtonObject>();
        if ( btn != null )
        {
            btn.callBack = (_, __) => { _callback.Call(); };
            btn.enableBack();
        }

        var popup = go.GetComponent<PopupLeftMission>();
        popup.SetupMissionPopup( leftMissions );

        MenuUtil.UpdateMissionClosePopupUpdateTime();
    }

    /// <summary>
    /// バナー管理のCoroutine
    /// 初期化時にSetHomeBannerToFirst()を呼び出すと、日付を追跡して表示するため表示するバナーがわからない。
    /// 日付のズレなどによって空白を表示することが無いように事前にShowHomewが呼ばれるようにここに待ち合わせを一定時間だけ調整している
    /// </summary>
    /// <returns></returns>
    IEnumerator initHomeBanner()
    {
        yield return new WaitForSeconds( 0.1f );
        banner.SetHomeBannerToFirst();
        yield return null;
    }

    void InitHome()
    {
        var root = gameObject;
        // ドリームマスターズ促進ボタン
        MenuUtil.TextureASync(dreamMastersButton, "img", "button_dreammasters_menu");
        string str = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "masters_button_lock");
        MenuUtil.LabelText(dreamMastersButton, "lock/Label", string.Format(str, SaveData.Data.rankingStageUnlockUesrRank));
        UICompositeToggle uiTG = dreamMastersButton.GetComponent<UICompositeToggle>();
        if (uiTG)
        {
            uiTG.booleanValue = SaveData.Data.isUnlockMasters;
        }

        // サソウドボタン
        MenuUtil.TextureASync(specialButton, "img", "button_special_menu");
        var bo = root.transform.Find("buttons/btn_dc").GetComponent<ButtonObject>();
        if (bo != null)
        {
            bo.callBackParam = 5;
            bo.callBack      = selectCallback;
        }

        if (SingletonMonoBehaviour<ServerClient>.Instance.DebugOption)
        {
            root.transform.Find("buttons/btn_debug").gameObject.SetActive(true);
            bo = root.transform.Find("buttons/btn_debug").GetComponent<ButtonObject>();
            if (bo != null)
            {
                bo.callBackParam = 8;
                bo.callBack      = selectCallback;
            }
        }
        else
        {
            root.transform.Find("buttons/btn_debug").gameObject.SetActive(false);
        }

        // GooglePlay
        bo = root.transform.Find("buttons/btn_google").GetComponent<ButtonObject>();
        if (bo != null)
        {
            bo.callBackParam = (int)HOME_SEQ.ACHIEVEMENT;
            bo.callBack      = selectCallback;
        }

        // DC数の反映
        MenuUtil.LabelText(root, "buttons/btn_dc/img/txt/value", SaveData.GetDCNum().ToString());

        // インフォメーションとスペシャルのバッチと……
        Menu.Instance.CreateExclamation(root.transform.Find("buttons/btn_infomation/badge_pos").gameObject);
        MenuUtil.Active(root, "buttons/btn_infomation/badge_pos", false);
        Menu.Instance.CreateExclamation(root.transform.Find("buttons/btn_special/badge_pos").gameObject);
        MenuUtil.Active(root, "buttons/btn_special/badge_pos", false);

        // プレゼントボックスのバッチ見やすくするために後ろへ
        Menu.Instance.CreateBadge(root.transform.Find("buttons/btn_present/badge_pos").gameObject, 0);

        SetWait(Seq, 40);
        SubSeq++;
    }
    
    void UpdateHome()
    {
        switch (SubSeq)
        {
        case 0:
            SingletonMonoBehaviour<ForceUpdateCheck>.Instance.Request(() =>
            {
                SubSeq = 2;
            });

            SubSeq = 2;
            break;

        case 1:
            break;

        case 2:
            InitHome(); // HOME初期化
            break;

        case 3:
            // 協力者ボーナス表示中
            if (bCooperate)
            {
                break;
            }

            // 戻る操作
            if (!Menu.MenuSubRoot.IsPopupActive() && SingletonMonoBehaviour<MenuSystem>.Instance.IsPressBackKey_Android())
            {
                SingletonMonoBehaviour<MenuSystem>.Instance.CreateQuitPopup();
                Seq = (int)HOME_SEQ.QUIT_POPUP;
            }
            break;
        }
    }

    void InitCooperatorBonusPopup()
    {
        // ポップアップを開く
        Menu.MenuSubRoot.OpenPopup(4);

        var popup = transform.Find("../common_popup_1btn(Clone)").gameObject;

        // ポップアップボタンイベント追加
        var bo = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
        if (bo != null)
        {
            bo.callBackParam = (int)HOME_SEQ.CB_POPUP;
            bo.callBack      = selectCallback;
            bo.enableBack();
        }

        // テキスト入力
        MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","hr_coop_bonus_title"));
        string infoTxt = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "hr_coop_bonus_txt"), SCAPI_Login.Data.COOPERATE_INFO.cooperate_friend, SCAPI_Login.Data.COOPERATE_INFO.cooperate_guest, (SCAPI_Login.Data.COOPERATE_INFO.cooperate_friend + SCAPI_Login.Data.COOPERATE_INFO.cooperate_guest), SCAPI_Login.Data.COOPERATE_INFO.cooperate_reward_point);
        MenuUtil.LabelText(popup, "pos/txt", infoTxt);
        
        // 操作を抑制する
        Menu.Instance.IsLock = true;

        SubSeq++;
    }

    void UpdateCooperatorBonusPopup()
    {
        switch (SubSeq)
        {
        case 0:
            InitCooperatorBonusPopup();
            break;

        case 1:
            // 操作待ち中
            break;

        case 2:
            Menu.MenuSubRoot.ClosePopup();
            SubSeq++;
            SetWait((int)HOME_SEQ.CB_POPUP, 20);
            break;

        case 3:
            Menu.Instance.IsLock = false;
            bCooperate = false;
            Seq    = (int)HOME_SEQ.HOME;
            SubSeq = 1;
            break;
        }
    }

    void InitGradeLevelUpPopup()
    {
        var gradeChangeData = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;
        Menu.MenuSubRoot.OpenPopup((int)Constant.SUB_MENU.MENU_HOME_GRADEUP);

        // ポップアップを開く
        var popup = transform.Find("../login_greadup(Clone)").gameObject;

        // ポップアップボタンイベント追加
        var bo = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
        if (bo != null)
        {
            bo.callBackParam = (int)HOME_SEQ.GRADEUP_POPUP;
            bo.callBack = selectCallback;
            bo.enableBack();
        }

        // 獲得できる最大グレードレベルかどうか判定
        var maxGradeLevel = SCAPI_UserProfile.GetHighestGradeLevelAllOfSeason();
        if (maxGradeLevel == gradeChangeData.gradeLevelAfter)
        {
            var count = SCAPI_UserProfile.GetValidPointList().Where(_point => _point.grade_level == maxGradeLevel).Count();
            m_isExcuteGradeUpEvent = (count == 1);
        }

        MenuUtil.SpriteName(popup, "pos/emblem_before", "grade_" + string.Format("{0:D2}", gradeChangeData.gradeLevelBefore));
        MenuUtil.SpriteName(popup, "pos/emblem", "grade_" + string.Format("{0:D2}", gradeChangeData.gradeLevelAfter));
        if (gradeChangeData.gradeLevelUpRewardInfo.Count > 0)
        {
            SCAPI_Login._gradeLevelUpRewardInfo rewardInfo = gradeChangeData.gradeLevelUpRewardInfo[0];
            UILabel title = popup.transform.Find("pos/item_txt").GetComponent<UILabel>();

            switch (rewardInfo.item_category)
            {
                case (int)Constant.ItemCategory.EMERALD:
                {
                    title.text = string.Format("{0}×{1}", SaveData.GetItemCategoryName(rewardInfo.item_category), rewardInfo.game_gem); break;
                }
                case (int)Constant.ItemCategory.MONEY:
                {
                    title.text = string.Format("{0}×{1}", SaveData.GetItemCategoryName(rewardInfo.item_category), rewardInfo.game_coin); break;
                }
                case (int)Constant.ItemCategory.CASINO:
                {
                    title.text = string.Format("{0}×{1}", SaveData.GetItemCategoryName(rewardInfo.item_category), rewardInfo.gacha_point); break;
                }
                case (int)Constant.ItemCategory.CHARACTER:
                {
                    title.text = string.Format("{0}×{1}", rewardInfo.diver_info.name, rewardInfo.item_amount); break;
                }
                case (int)Constant.ItemCategory.EVO_ITEM:    //進化素材
                {
                    title.text = string.Format("{0}×{1}", rewardInfo.item_info.item_name, rewardInfo.item_amount); break;
                }
                default: break;
            }

            GameObject icon_pos = popup.transform.Find("pos/faceicon_pos/faceicon_for_list_simple").gameObject;
            if (rewardInfo.item_category == (int)Constant.ItemCategory.CHARACTER)     //ダイバー
            {
                var diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[rewardInfo.diver_info.id];

                if (icon_pos != null)
                {
                    var iconObj = icon_pos.GetComponent<FaceIconSimpleObject>();
                    iconObj.SetFaceIcon(diverData.image_id);
                    iconObj.SetAttribute((ELEMENT)diverData.attribution);
                    iconObj.SetSubAttribute((ELEMENT)diverData.attribution_sub);
                    iconObj.SetRarity(diverData.rarity);
                }
            }
            else if (rewardInfo.item_category == (int)Constant.ItemCategory.ENHANCE_ITEM)    // カスタムスキルアイテム
            {
                if (icon_pos != null)
                {
                    var iconObj = icon_pos.GetComponent<FaceIconSimpleObject>();
                    iconObj.MakeCustomSkillItem(rewardInfo.diver_info.id);
                }
            }
            else
            {
                // アイテムだった場合、一旦無効化
                MenuUtil.Active(icon_pos, "faceicon", false);
                MenuUtil.Active(icon_pos, "atb_icon", false);
                MenuUtil.Active(icon_pos, "atb_frame", false);
                MenuUtil.Active(icon_pos, "rare_frame", false);
                MenuUtil.SpriteName(icon_pos, "icon_mat", SaveData.GetIconSpriteName(rewardInfo.item_icon));
                MenuUtil.WidgetColor(icon_pos, "icon_mat", SaveData.GetIconSpriteColor(rewardInfo.item_icon));
            }
        }
        else
        {
            MenuUtil.Active(popup, "pos/info_txt", false);
            MenuUtil.Active(popup, "pos/info_txt2", false);
            MenuUtil.Active(popup, "pos/item_txt", false);
            MenuUtil.Active(popup, "pos/faceicon_pos", false);
        }

        // 操作を抑制する
        Menu.Instance.IsLock = true;

        SubSeq++;
    }

    void UpdateGradeLevelUpPopup()
    {
        switch (SubSeq)
        {
        case 0:
            InitGradeLevelUpPopup();
            break;

        case 1:
            // 操作待ち中
            break;

        case 2:
            if (m_isExcuteGradeUpEvent)
            {
                m_isExcuteGradeUpEvent = false;

                var eventManager = SingletonMonoBehaviour<EventManager>.Instance;
                string evenType = EventManager.TRIGGER_RANKING_GRADE_UP;
                int eventValue = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA.gradeLevelAfter;
                
                if (eventManager.Start(evenType, eventValue, 0, 0))
                {
                    SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
                    eventManager.reserveEventTrigger = evenType;
                    eventManager.Request(evenType, eventValue, 0);
                    SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpEvent", false);
                    SubSeq = 4;
                    break;
                }
            }

            Menu.MenuSubRoot.ClosePopup();
            SubSeq++;
            SetWait((int)HOME_SEQ.GRADEUP_POPUP, 20);
            break;

        case 3:
            Menu.Instance.IsLock = false;
            bGradeLevelUp = false;
            Seq = (int)HOME_SEQ.HOME;
            SubSeq = 1;
            break;
        case 4:

            break;
        }
    }

    void InitSeasonChangePopup()
    {
        var gradeChangeData = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;
        Menu.MenuSubRoot.OpenPopup((int)Constant.SUB_MENU.MENU_HOME_SEASON_CHANGE);

        // ポップアップを開く
        var popup = transform.Find("../login_season_change(Clone)").gameObject;

        // ポップアップボタンイベント追加
        var bo = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
        if (bo != null)
        {
            bo.callBackParam = (int)HOME_SEQ.SEASON_CHANGE_POPUP;
            bo.callBack = selectCallback;
            bo.enableBack();
        }

        var seasons = SCAPI_GameDataGradeSeason.Data.GAME_DATA.gameDataGradeSeason;

        var currentSeasonData = seasons.FirstOrDefault(data => data.season_id == gradeChangeData.seasonId);
        var prevSeasonData = seasons.FirstOrDefault(data => data.season_id == currentSeasonData.change_base_season_id);
        var gradeList = SCAPI_UserProfile.Data.USER_PROFILE.gradePointList;
        var gradeData = gradeList.FirstOrDefault(data => data.season_id == prevSeasonData.season_id);

        var api = SingletonMonoBehaviour<ServerClient>.Instance;
        var helper = popup.GetComponent<LoginSeasonChangePopup>();
        helper.Init
        (
            prevSeasonData.season_name,
            gradeData != null ? gradeData.grade_level : 0,
            currentSeasonData.season_name,
            gradeChangeData.gradeLevelAfter,
            api.GetDateTime(currentSeasonData.season_start_at).ToLocalTime(),
            api.GetDateTime(currentSeasonData.season_end_at).ToLocalTime()
        );
        

        // 操作を抑制する
        Menu.Instance.IsLock = true;

        SubSeq++;
    }

    void UpdateSeasonChangePopup()
    {
        switch (SubSeq)
        {
        case 0:
            InitSeasonChangePopup();
            break;

        case 1:
            // 操作待ち中
            break;

        case 2:
            Menu.MenuSubRoot.ClosePopup();
            SubSeq++;
            SetWait((int)HOME_SEQ.SEASON_CHANGE_POPUP, 20);
            break;

        case 3:
            Menu.Instance.IsLock = false;
            bSeasonChange = false;
            Seq = (int)HOME_SEQ.HOME;
            SubSeq = 1;
            break;
        }
    }

    // webview
    static public void webViewCallback(string msg, int _id, int _param)
    {
        MenuSubRoot Menu_ = Menu.MenuSubRoot;
        Menu_.ClosePopup();

        if (_id == -1) //ポップアップ×
        {
            return;
        }

        switch ((Constant.SUB_MENU)_id)
        {
        case Constant.SUB_MENU.MENU_SPECIAL_ROOT:
            switch( (Constant.SUB_MENU)Menu_.Tab ) {
            // サブストーリーのstampitの遷移が操作がディープリンクになったので、
            // m_isWebViewSpecialの値がいつまでも保持されており、
            // クリアしていないエリアⅡ以降のステージがクリア扱いになることがあったので条件追加
            case Constant.SUB_MENU.MENU_SPECIAL_SELECT:
            case Constant.SUB_MENU.MENU_SPECIAL_LEVEL:
            case Constant.SUB_MENU.MENU_SUBSTORY_ROOT:
            case Constant.SUB_MENU.MENU_SUBSTORY_LEVEL:
                Menu_.isWebViewSpecial = true;
                break;
            }
            Menu_.ChangeMenu( (int)Constant.SUB_MENU.MENU_SPECIAL_ROOT, false, 20 );

            if ( _param > 0 ) {
                SingletonMonoBehaviour<GlobalParamObject>.Instance.GameCleard    = true;
                SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID = _param;
                SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID  = 0;
            }
            else {
                SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType = 0;
                SingletonMonoBehaviour<GlobalParamObject>.Instance.GameCleard       = false;
                SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID    = 0;
                SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID     = 0;
            }
        break;

        case Constant.SUB_MENU.GACHA_ROOT:
            SingletonMonoBehaviour<GlobalParamObject>.Instance.gachaWebID = _param.ToString();
            Menu_.ChangeMenu( _id, false, 20 );
            break;

        default:
            Menu_.ChangeMenu( _id, false, 20 );
            break;
        }
    }

    void openNoticeView()
    {
        // WEBViewコントローラをセット
        Menu.MenuSubRoot.OpenPopup((int)Constant.SUB_MENU.MENU_NOTICE_ROOT, SCAPI_Config.Data.GAME_CONFIG.webview_url_notice, true);

        var go = MenuSubRoot.MPopup.Object.transform.Find("../webview(Clone)").gameObject;
        if (go != null)
        {
            // Webview返却用コールバックを指定
            var webview = go.GetComponentInChildren<WebViewController>();
            webview.callback = webViewCallback;
        }

        // 時刻を更新
        MenuUtil.UpdateNoticeTime();

        MenuUtil.Active(this.gameObject, "buttons/btn_infomation/badge_pos", false);
    }

    void SetWait( int nextSeq, int Count )
    {
        WaitCount = Count;
        BackSeq = nextSeq;
        Seq = (int)HOME_SEQ.WAITE;
    }

    //--------------------------------------------------
    // ボタンイベント
    // int idx      : ボタンのインデックス
    // int param    : ボタンイベントパラメータ
    void selectCallback( int idx, int param )
    {
        if (Menu.MenuSubRoot.IsMoveMenu() || Seq == (int)HOME_SEQ.WAITE) {
            return;
        }

        if( bLock == true ) {
            return;
        }

        if( param == (int)HOME_SEQ.BACK_MENU ) {
        }
        else
        if (param >= 0 && param < 10) {    //ホームページのボタン
            if (Seq != (int)HOME_SEQ.HOME) {
                return;
            }

            switch (param) {
            case 0:     // プレゼント
                break;
            case 4:     // ミッション
                break;
            case 5:     // ダイヤ情報
                Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.SHOP_LIST, false, 20);
                Menu.Instance.bShopDCMode = true;
                break;
            case 7:     // スターウェブページを開く
                Menu.MenuSubRoot.OpenPopup((int)Constant.SUB_MENU.MENU_NOTICE_ROOT, SCAPI_Config.Data.GAME_CONFIG.webview_url_stars_reward + "?num=" + SaveData.Data.TotalStars, true);

                {
                    var go = MenuSubRoot.MPopup.Object.transform.Find("../webview(Clone)").gameObject;
                    if (go != null)
                    {
                        // Webview返却用コールバックを指定
                        var webview = go.GetComponentInChildren<WebViewController>();
                        webview.callback = webViewCallback;
                    }
                }
                break;
            case 8:     /* デバック */
                if (SingletonMonoBehaviour<ServerClient>.Instance.DebugOption)
                {
                    SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpDebugOption", false);
                    SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = (int)Constant.SUB_MENU.MENU_HOME_ROOT;
                }
                break;
            }

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        }
        else
        if (param >= 10 && param < 10000)  //遷移できないボタン
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        }
        else
        if (param >= (int)HOME_SEQ.INFORMATION && param < (int)HOME_SEQ.CB_POPUP) // お知らせの確認ボタン
        {
            Menu.MenuSubRoot.ClosePopup();
            Seq    = (int)HOME_SEQ.HOME;
            SubSeq = 1;
        }
        else
        if (param >= (int)HOME_SEQ.CB_POPUP && param < (int)HOME_SEQ.ACHIEVEMENT)
        {
            if (SubSeq == 1)
            {
                SubSeq++;
            }
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        }
        else
        if (param == (int)HOME_SEQ.GRADEUP_POPUP)
        {
            if (SubSeq == 1)
            {
                SubSeq++;
            }
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        }
        else
        if (param == (int)HOME_SEQ.SEASON_CHANGE_POPUP)
        {
            if (SubSeq == 1)
            {
                SubSeq++;
            }
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        }
        else
        if (param >= (int)HOME_SEQ.ACHIEVEMENT && param < (int)HOME_SEQ.END)  // アチーブメント関連処理
        {
            SingletonMonoBehaviour<MenuSystem>.Instance.ShowAchievementList();
            Seq = (int)HOME_SEQ.ACHIEVEMENT;
            SubSeq = 1;
        }
    }
    
    private bool bBackgroundApiCalled = false;

    private bool m_isExcuteGradeUpEvent = false;

    /** ガチャバナー背景 */
    public GameObject GachaBannerObj;
    /** ガチャバナー背景(テーブル) */
    public GameObject GachaBannerTableObj;
    /** ガチャバナー背景(時間制限) */
    public GameObject GachaBannerTimeObj;

    /** ガチャバナー時間ラベル */
    public UILabel GachaBannerTimeLabel;

    [SerializeField] GameObject specialButton;
    [SerializeField] GameObject dreamMastersButton;

    [SerializeField]
    GameObject homeDiverScrollPrefab;

    HomeDiverScroll homeDiverScroll;

    [SerializeField]
    GameObject dreamBoxBadgeObject;

    [SerializeField]
    UILabel dreamBoxBadgeLabel;

    [SerializeField]
    UISprite dreamBoxSprite;

    [SerializeField]
    GameObject dreamBoxRootObject;

    [SerializeField]
    TweenRotation dreamBoxTweenRotation;

    [SerializeField]
    ParticleSystem dreamBoxParticle;

    void AnimationEvent_OnOut()
    {
        homeDiverScroll.Finish();
    }
    
    public void OpenDreamBoxPopup()
    {
        var response = SCAPI_DreamBoxEntrance.Data;

        var time = SingletonMonoBehaviour<ServerClient>.Instance.GetRemainTime(response.DREAM_BOX_LIST.First().next_play_at);
        if (time.TotalMilliseconds > 0)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            PopupFactory.DreamBoxPopup("dreambox_open");
        }
    }

    void DreamBoxTimeUpdate()
    {
        var response = SCAPI_DreamBoxEntrance.Data;
        if (response == null || response.DREAM_BOX_LIST.Count == 0)
        {
            dreamBoxRootObject.SetActive(false);
            return;
        }
        dreamBoxRootObject.SetActive(true);
        var time = SingletonMonoBehaviour<ServerClient>.Instance.GetRemainTime(response.DREAM_BOX_LIST.First().next_play_at);

        if (time.TotalSeconds <= 0)
        {
            dreamBoxBadgeObject.SetActive(false);
            dreamBoxSprite.color = Color.white;
            if(!dreamBoxTweenRotation.enabled)
            {
                dreamBoxTweenRotation.enabled = true;
                dreamBoxParticle.gameObject.SetActive(true);
                dreamBoxTweenRotation.tweenFactor = 0;
                dreamBoxParticle.time = 0;
            }
        }
        else
        {
            dreamBoxBadgeObject.SetActive(true);
            dreamBoxSprite.color = Color.gray;
            if(dreamBoxTweenRotation.enabled)
            {
                dreamBoxTweenRotation.enabled = false;
                dreamBoxParticle.gameObject.SetActive(false);
            }

            
            if (time.TotalMinutes > 1)
            {
                dreamBoxBadgeLabel.color = Color.white;
                string remainHMtext = string.Format("{0:00}:{1:00}",
                                                 time.Hours,
                                                 time.Minutes
                                     );
                dreamBoxBadgeLabel.text = remainHMtext;
            }
            else
            {
                dreamBoxBadgeLabel.color = Color.yellow;
                string remainStext = string.Format("00:{0:00}",
                                                         time.Seconds
                                     );
                dreamBoxBadgeLabel.text = remainStext;
            }
        }
    }
    
    void OnApplicationPause(bool status)
    {
        if(!status)
        {
            // ポーズから復帰したときのみ処理
            Screen.orientation = ScreenOrientation.Portrait;
        }
    }
    
    #region 各種ボタンのリスナー

    // お知らせボタンのリスナー
    public void OnClickInformationButton()
    {
        openNoticeView();
    }

    // スペシャルボタンのリスナー
    public void OnClickSpecialButton()
    {
        if (Menu.MenuSubRoot.IsPopupActive())
        {
            return;
        }

        Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_SPECIAL_ROOT, false, 20);
        SingletonMonoBehaviour<GlobalParamObject>.Instance.ClearStageInfo();
    }

    // ドリームマスターズボタンのリスナー
    public void OnClickDreamMastersButton()
    {
        if (Menu.MenuSubRoot.IsPopupActive())
        {
            return;
        }

        if (SaveData.Data.isUnlockMasters)
        {
            Menu.Instance.ActiveHeader(false);
            Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_DREAM_MASTERS_LIST, false, 20);
        }
    }

    // プレゼントボタンのリスナー
    public void OnClickPresentButton()
    {
        if (Menu.MenuSubRoot.IsPopupActive())
        {
            return;
        }
        
        Menu.Instance.ActiveHeader(false);
        Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_RECEIVEITEM_ROOT, false, 20);

        // Tapjoy
        SCAPI_PreloadPlacement.ShowPlacement(SCAPI_PreloadPlacement.open_presentbox);
    }

    #endregion // 各種ボタンのリスナー
}
