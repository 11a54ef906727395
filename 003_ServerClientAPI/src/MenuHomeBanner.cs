/*
 * Loads the home screen's scrolling banner list from the server and routes banner taps to web
 * views, external links or in-game screens. It is a plain class: the owner builds it with the
 * banner root object, calls Initialize to start, and must call Update each frame, which walks
 * STANDBY, PREPARE, EXECUTION and COMPLETE. PREPARE sends a BANNER_LIST request only when the last
 * one is old enough. EXECUTION waits for the response and builds one prefab instance per banner,
 * and COMPLETE clears the busy flag that IsBusy reports. Each banner button's parameter is its
 * index in banners, which selectCallback and the wrap-content callback use to find the link and
 * image.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class MenuHomeBanner {
    private enum Sequence {
        STANDBY,
        PREPARE,
        EXECUTION,
        COMPLETE
    }

    /// <summary>
    /// Copy of one server banner entry plus the instance created for it; entries in banners keep
    /// the order of the server list.
    /// </summary>
    private class BannerInfo {
        public int id = 0;	                    // バナーID
        public int app_market_id = 0;	        // アプリマーケットID
        public string banner_image = null;	    // バナー画像パス
        public int banner_link_type = 0;	    // リンクタイプ
        public string banner_link_url = null;	// リンク先URLorアプリ内遷移先パラメータ
        public long enabled_at = 0;					// 表示開始時間
        public GameObject obj = null;               // バナー画像オブジェクト
    }

    //--------
    private List<BannerInfo> banners = new List<BannerInfo>();

    /// <summary>
    /// Invoked after banners are built from a successful response; it is not invoked when the
    /// connection is down or the request fails.
    /// </summary>
    public Action OnComplete;

    private Sequence Seq;
    /// <summary>
    /// True from construction until COMPLETE is reached in Update, so it stays true while a
    /// response is missing or has a RESULT other than 1.
    /// </summary>
    private bool bBusy;

    private GameObject bannerObject;
    private GameObject gameObject;
    private GameObject loadingObject;


    //--------
    public MenuHomeBanner(GameObject parent) {
        bannerObject = (GameObject)Resources.Load("menu/menu_home/banner_list_home");
        gameObject = parent;

        Seq = Sequence.STANDBY;
        bBusy = true;
        banners.Clear();

        // Table and frame stay hidden, with the loading indicator shown, until createBanner
        // decides from the banner count.
        MenuUtil.Active(gameObject, "scroll_offset/scrollview/Table", false);
        MenuUtil.Active(gameObject, "scroll_offset/Sprite", false);
        loadingObject = gameObject.transform.Find("scroll_offset/loading").gameObject;
        loadingObject.SetActive(true);
    }

    ~MenuHomeBanner() {
    }

    // Update
    public void Update() {
        switch (Seq) {
            // Stays here until Initialize moves the sequence to PREPARE.
            case Sequence.STANDBY:
                //--- 起動待ち
                break;

            case Sequence.PREPARE:
                //--- 起動準備
                if (!SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
                    Seq = Sequence.COMPLETE;
                    bBusy = false;
                    break;
                }

                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
                    // Time elapsed since the last BANNER_LIST request, in the server client's time
                    // units.
                    long rest_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.BANNER_LIST);

                    // とりあえず、バナーのリクエストは5分に1回とさせる
                    if (rest_time > 300000) {
                        // A new request goes out only when more than 300000 has elapsed; otherwise
                        // EXECUTION reuses whatever SCAPI_BannerList.Data already holds.
                        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.BANNER_LIST);
                    }

                    // Moves on once the client is idle, whether or not a request was sent.
                    Seq = Sequence.EXECUTION;
                }

                break;

            case Sequence.EXECUTION:
                //--- テキストファイル情報受信待ち
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
                    // On error the list is hidden and OnComplete is not invoked; the loading
                    // indicator is left as it is.
                    if (SingletonMonoBehaviour<ServerClient>.Instance.IsError()) {
                        //--- 取得に失敗
                        MenuUtil.Active(gameObject, "scroll_offset/scrollview/Table", false);
                        MenuUtil.Active(gameObject, "scroll_offset/Sprite", false);
                        Seq = Sequence.COMPLETE;
                        break;
                    }

                    // A null response, or a RESULT other than 1, leaves the sequence here to poll
                    // again next frame with bBusy still true.
                    if (SCAPI_BannerList.Data != null) {
                        if (SCAPI_BannerList.Data.RESULT == 1) {
                            //--- 取得に成功
                            loadingObject.SetActive(false);
                            createBanner();
                            Seq = Sequence.COMPLETE;
                            ActionExtension.Call(OnComplete);
                        }
                    }
                }
                break;

            case Sequence.COMPLETE:
                //--- 完了
                bBusy = false;
                break;
        }
    }

    //--
    private void createBanner() {
        // The Table child is required: Transform.Find returns null for a missing path, and the
        // .gameObject access below would then throw.
        GameObject body = gameObject;

        //--- Createするテーブル用のgameObjectを検索し、無ければ追加
        GameObject table = body.transform.Find("scroll_offset/scrollview/Table").gameObject;

        // バナー情報を生成する
        BannerInfo banner_data = null;
        ButtonObject button;
        int i = 0;
        foreach (var item in SCAPI_BannerList.Data.BANNER_LISTS) {
            banner_data = new BannerInfo();
            banner_data.id = item.id;
            banner_data.app_market_id = item.app_market_id;
            banner_data.banner_image = item.banner_image;
            banner_data.banner_link_type = item.banner_link_type;
            banner_data.banner_link_url = item.banner_link_url;
            banner_data.enabled_at = item.enabled_at;

            // バナー画像オブジェクトを作成にする
            banner_data.obj = NGUITools.AddChild(table, bannerObject);

            button = banner_data.obj.GetComponent<ButtonObject>();
            if (button != null)
            {
                // The parameter equals the entry's index in banners, because the entry is added
                // below under the same counter i.
                button.callBackParam = i;
                button.callBack = new ButtonObject.callbackButton(selectCallback);
            }

            // NEWタグ表示
            TimeSpan difference_time = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeSpan(item.enabled_at);
            // NEW shows when the whole-day part of the span is below 1; for example, 23 hours
            // gives Days 0, since TimeSpan.Days truncates.
            MenuUtil.Active(banner_data.obj, "new", (difference_time.Days < 1));

            // バナー画像を設定
            UITexture banner_texture = banner_data.obj.GetComponent<UITexture>();
            // Cleared first so the prefab's own texture is not shown while WebFileManager fetches
            // the banner image for this object.
            banner_texture.mainTexture = null;
            SingletonMonoBehaviour<WebFileManager>.Instance.Texture(banner_data.obj, null, item.banner_image, WebFileManager.TYPE.BANNER);

            banners.Add(banner_data);

            i++;

            //---
            table.GetComponent<UITable>().repositionNow = true;
        }

        // i counts the banners created, so 0 means the server list was empty.
        if (i == 0) {
            // バナーがなければ非表示
            MenuUtil.Active(body, "scroll_offset/scrollview/Table", false);
            MenuUtil.Active(body, "scroll_offset/Sprite", false);
        } else {
            // バナーが存在すれば表示
            MenuUtil.Active(body, "scroll_offset/scrollview/Table", true);
            MenuUtil.Active(body, "scroll_offset/Sprite", true);

            // When the table wraps children, the second object takes over the first one's callback
            // and parameter and loads the image of banners at that parameter, so a wrapped copy
            // acts and looks like the banner it mirrors.
            table.GetComponent<UIAutoScrollOnChild>().SetupWrapContent((t1, t2) => {
                var btn1 = t1.GetComponent<ButtonObject>();
                var btn2 = t2.GetComponent<ButtonObject>();
                btn2.callBack = btn1.callBack;
                btn2.callBackParam = btn1.callBackParam;
                SingletonMonoBehaviour<WebFileManager>.Instance.Texture(t2.gameObject, null, banners[btn2.callBackParam].banner_image, WebFileManager.TYPE.BANNER);
            });
        }
    }

    // Initialize
    public void Initialize() {
        // Only arms the sequencer; the request and banner creation happen in later Update calls.
        Seq = Sequence.PREPARE;
    }

    //--
    public void SetHomeBannerToFirst() {
        // Does nothing before any banner exists.
        if (banners.Count > 0) {
            gameObject.transform.Find("scroll_offset/scrollview/Table").GetComponent<UIAutoScrollOnChild>().CenterOn(banners[0].obj.transform);
        }
    }

    //--
    private void selectCallback(int idx, int param) {
        // param is the banner index set in createBanner; values at or beyond the count are
        // ignored.
        if (param < banners.Count) {
            var replacer = new Dictionary<string, string>{
                {"inviteCode", SaveData.Data.INVITE_CODE },
                {"sessionId",  SingletonMonoBehaviour<ServerClient>.Instance.SESSION_ID }
            };
            // webViewUrl is the link with the inviteCode and sessionId replacements applied; type
            // 1 works from the unreplaced link instead.
            var webViewUrl = URLReplace.ForceChange(banners[param].banner_link_url, replacer);
            switch (banners[param].banner_link_type) {
                case 1: // in-game
                    inGameTransition(banners[param]);
                    break;
                case 2: // web
                    // An empty link opens nothing for type 2, but the confirm sound below still
                    // plays.
                    if (!string.IsNullOrEmpty(webViewUrl)) {
                        Menu.MenuSubRoot.OpenPopup(Menu.POPUP_ID.WEBVIEW, webViewUrl, true);
                        // ウェブビューコールバック設定
                        GameObject webView = MenuSubRoot.MPopup.Object.transform.Find("../webview(Clone)").gameObject;
                        // Hooks the home root's web view callback onto the controller of the popup
                        // just opened.
                        if (webView) {
                            WebViewController webviewController = webView.GetComponentInChildren<WebViewController>();
                            webviewController.callback = MenuHomeRoot.webViewCallback;
                        }
                    }
                    break;
                case 3: // external
                    SYVERIOApplication.OpenURL(webViewUrl);
                    break;
                case 4:
                    // Type 4 opens the headerless web view without checking for an empty link.
                    Menu.MenuSubRoot.OpenPopup(Menu.POPUP_ID.WEBVIEW_NO_HEADER, webViewUrl, true);
                    break;
            }
            // Plays for every in-range banner, including link types that match no case.
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        }
    }

    //--
    public bool IsBusy() {
        return bBusy;
    }

    //--
    private void inGameTransition(BannerInfo banner) {
        // The link is parsed as a UniWebView message whose args choose the destination; a link
        // without an action does nothing.
        var parser = new UniWebViewMessage(banner.banner_link_url);

        if (!parser.args.ContainsKey("action"))
            return;

        switch (parser.args["action"]) {
            case "go_to_page": {
                    // Missing param or id values stay -1; present values go through int.Parse,
                    // which throws on non-numeric text.
                    int param = -1;
                    int detail = -1;
                    if (parser.args.ContainsKey("param"))
                        param = int.Parse(parser.args["param"]);
                    if (parser.args.ContainsKey("id"))
                        detail = int.Parse(parser.args["id"]);

                    // For SHOP_SUB the main menu switches to the DC shop, and the sub-menu change
                    // below still runs because SHOP_SUB is not GACHA_LIST_SUB.
                    if (param == (int)Menu.MENU_SUB_ID.SHOP_SUB) {
                        Menu.Instance.ChangeMenu(Menu.MENU_ID.SHOP);
                        Menu.Instance.bShopDCMode = true;
                    }

                    // A gacha list target needs an id; without one, param goes to the sub-menu
                    // change, even when it is -1.
                    if(param == (int)Menu.MENU_SUB_ID.GACHA_LIST_SUB && detail != -1) {
                        MenuHomeRoot.webViewCallback(string.Empty, (int)NotificationManager.OpenScreenType.GACHA_LIST, detail);
                    } else {
                        Menu.MenuSubRoot.ChangeMenu(param, false);
                    }
                    break;
                }
            case "go_url": {
                    if (parser.args.ContainsKey("param")) {
                        string url = parser.args["param"];
                        SYVERIOApplication.OpenURL(url);
                    }
                    break;
                }

            case "gacha": {
                    // With an id the specific gacha list opens; without one, the main gacha menu
                    // opens.
                    if (parser.args.ContainsKey("id")) {
                        MenuHomeRoot.webViewCallback(string.Empty, (int)NotificationManager.OpenScreenType.GACHA_LIST, int.Parse(parser.args["id"]));
                    } else {
                        Menu.Instance.ChangeMenu(Menu.MENU_ID.GACHA);
                    }
                    break;
                }

            case "shop": {
                    MenuHomeRoot.webViewCallback(string.Empty, (int)NotificationManager.OpenScreenType.FESSHOP, 0);
                    break;
                }

            case "dcshop": {
                    Menu.Instance.ChangeMenu(Menu.MENU_ID.SHOP);
                    Menu.Instance.bShopDCMode = true;
                    break;
                }

            case "special": {
                    // Stage globals are set only when an id is present: type keylocked or
                    // challenge selects that stage type, anything else selects Normal, and
                    // schedule_id is optional.
                    if (parser.args.ContainsKey("id")) {
                        SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType = 2;
                        if(parser.args.ContainsKey("type") && parser.args["type"] == "keylocked") {
                            SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType = TermStageType.KeyLocked;
                        } else if(parser.args.ContainsKey("type") && parser.args["type"] == "challenge") {
                            SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType = TermStageType.Challenge;
                        } else {
                            SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType = TermStageType.Normal;
                        }
                        if (parser.args.ContainsKey("schedule_id")) {
                            SingletonMonoBehaviour<GlobalParamObject>.Instance.ScheduleMasterID = int.Parse(parser.args["schedule_id"]);
                        }
                        MenuHomeRoot.webViewCallback(string.Empty, (int)NotificationManager.OpenScreenType.SPECIALROOM, int.Parse(parser.args["id"]));
                    } else {
                        MenuHomeRoot.webViewCallback(string.Empty, (int)NotificationManager.OpenScreenType.SPECIALROOM, 0);
                    }
                    break;
                }
            case "masters": {
                    Menu.Instance.ActiveHeader(false);
                    Menu.MenuSubRoot.ChangeMenu((int)Menu.MENU_SUB_ID.MENU_COMMUNITY_ROOM_MASTER, false);
                } break;

            case "cropro": { // クロプロ導線
                    // Followed only when the config enables the collaboration; campaign_id and
                    // pair_app_id_android are read directly, so the link must carry both.
                    if (SCAPI_Config.Data.GAME_CONFIG.enabledCroProCollaboration == 1) {
                        string campaign_id = parser.args["campaign_id"];
                        string pair_app_id_android = parser.args["pair_app_id_android"];

                        Menu.Instance.ActiveHeader(false);
                        MenuCroProApp.CampaignID = campaign_id;
                        MenuCroProApp.PairAppID = pair_app_id_android;
                        Menu.MenuSubRoot.ChangeMenu((int)Menu.MENU_SUB_ID.MENU_CROPROAPP_URL, false);
                    }
                }
                break;
        }
    }
}
