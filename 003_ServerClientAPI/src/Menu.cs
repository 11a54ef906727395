/*
 * Acts as the menu singleton: it owns the header and footer controllers and switches top-level
 * menus by passing a sub-menu number to the static MenuSubRoot and highlighting the matching
 * footer tab. Awake publishes Instance and MenuSubRoot, resets the mode flags and loads the
 * user-info prefab, and Start then shows the footer and header. Each frame, Update refreshes the
 * profile-popup flag from MenuPopup, runs any new-mark reset requested through ResetNewFlag, and
 * counts down the automatic release of the scene button lock set by WaitButtonLock. Pausing saves
 * data, and resuming may request an AP update from the server.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu : MonoBehaviour {
    public static Menu Instance = null;

	/// <summary>
	/// Awake also assigns this from the object named menu_sub_root, so every later use through
	/// Menu.MenuSubRoot depends on a Menu having awoken first.
	/// </summary>
	public static MenuSubRoot MenuSubRoot;	// ※Assembly-CSharpの方で初期化

	int Seq;
	/// <summary>
	/// Set true when the info popup is built, and overwritten every frame in Update with
	/// MPopup.Update's result; while true, OpenPlayerInfoPopup returns early.
	/// </summary>
	bool bPopupProfile;
	MenuPopup MPopup;

	public GameObject map_user_info;
    public GameObject map_user_window;

	// メニューの大枠
	private UIPanel m_MyPanel;
	public UIPanel MyPanel { get { return m_MyPanel; } }

	// メニュー制御情報
	[SerializeField]
	private HeaderRoot m_HeaderRoot;
	[SerializeField]
	private FooterRoot m_FooterRoot;

    public Dictionary<string, GameObject> badges = new Dictionary<string, GameObject>();


	/// <summary>
	/// ChangeMenu's switch handles only the first eight values (0 to 7); the sub-menu numbers below
	/// fall to default, which leaves the tag empty so only the placement "open_" is shown.
	/// </summary>
	public enum MENU_ID
	{
		HOME	= 0,	// ホーム
		QUEST,			// クエスト
		DIVER,			// 派遣
		GACHA,			// 交換所
		FRIEND,			// 追加学生達
		FRIEND_INVITE,	// 追加学生達(招待状受け取り)
		SHOP,			// ショップ
		MENU,			// その他

		// 以下は MenuSubRoot.ChangeMenu へ渡すサブメニュー番号(Constant.SUB_MENU)
		LOBY			= 41,	// ホーム(戻り)
		SHOP_ROOT1		= 38,	// ショップ
		SPECIAL			= 53,	// 特別ステージ
		RANKING_REWARD	= 58,	// マスターステージ報酬ランキング
		CRO_PRO_MISSION	= 103,	// コラボミッション
	}

	// 画面の番号(Constant.SUB_MENU)
	public static class Display
	{
		/// <summary>
		/// DIVER_LIST and DIVERSELL share 100, so the value alone cannot tell them apart; the sell
		/// flag on Menu does.
		/// </summary>
		public const int MY_MYPAGE		= 41;	// ホーム
		public const int DIVER_LIST		= 100;	// ダイバー一覧
		public const int DIVERSELL		= 100;	// ダイバー一覧(売却は bDiversViewSellMode)
		public const int SHOP_DC		= 38;	// ショップ(割引は bShopDCMode)
	}

	public static class MENU
	{
		public const int MAGIC_STONE_EVOLUTION_MENU = 101;	// カスタムスキル一覧(売却は bCustomSkillViewSellMode)
	}

	public enum MENU_SUB_ID
	{
		GACHA_LIST_SUB				= 18,	// ガチャ
		SHOP_SUB					= 39,	// ショップ選択
		MENU_HOME					= 41,	// ホーム
		MENU_COMMUNITY_ROOM_MASTER	= 56,	// ドリームマスターズ
		MENU_CROPROAPP_URL			= 104,	// コラボアプリ
	}

	public enum MENU_TYPE
	{
		SHOP_SELECT			= 39,
		SHOP_DCSHOP_SELECT	= 39,
	}

	// ダイバー一覧を出す画面
	public enum WINDOW_TAB
	{
		REINFORCE_CHECK		= 4,	// 強化確認
		PARAMETER_INSPECT	= 69,	// パラメータ強化確認
	}

	/// <summary>
	/// The base and sell names share values 100 and 101, so a switch on this enum can take only one
	/// case per pair.
	/// </summary>
	public enum GAME_MENU
	{
		TEAMEDIT		= 11,	// 編成のダイバー選択
		DIVER_LIST_BASE	= 100,
		DIVER_LIST_SELL	= 100,
		CUSTOM_SKILL	= 102,	// カスタムスキル枠の開放
		CSLIST_BASE		= 101,
		CSLIST_SELL		= 101,
	}

	// ポップアップの番号(MenuScript.ANCHOR)
	public enum POPUP
	{
		SORT_DIVER = (int)MenuScript.ANCHOR.POPUP_DIVER_SORT,
	}

	/// <summary>
	/// NORMAL and WEBVIEW both resolve to POPUP_WEBVIEW.
	/// </summary>
	public static class POPUP_ID
	{
		public const int CONFIRM			= (int)MenuScript.ANCHOR.POPUP_NORMAL_1BTN;
		public const int SMALL_MISSION		= (int)MenuScript.ANCHOR.MISSION_DETAIL;
		public const int NORMAL				= (int)MenuScript.ANCHOR.POPUP_WEBVIEW;
		public const int WEBVIEW			= (int)MenuScript.ANCHOR.POPUP_WEBVIEW;
		public const int WEBVIEW_NO_HEADER	= (int)MenuScript.ANCHOR.POPUP_WEBVIEW_IOS;
	}

	// シーン切替情報
	public enum SceneTransition
	{
		Normal = 0,
		DiveFormation,
		TeamFormation,
		NON,
	}
	/// <summary>
	/// Every ChangeMenu call resets this to Normal before switching.
	/// </summary>
	public SceneTransition m_SceneTransition = SceneTransition.Normal;	// シーン切替で使用

	// ダイバー売却画面開閉情報
	[HideInInspector, SerializeField]
	public bool bDiversViewSellMode = false;
	/// <summary>
	/// Hidden in the inspector but serialized; Awake forces both sell flags back to false, so no
	/// saved value carries into play.
	/// </summary>
	[HideInInspector, SerializeField]
	public bool bCustomSkillViewSellMode = false;

	// ショップ 割引 表示制御
	[HideInInspector, SerializeField]
	public bool bShopDCMode = false;


    //新着マークをリセットする処理、初回にロード後、とった追加ダイバーを一時保持する場所
    [HideInInspector, SerializeField]
    public bool bNewFlagReset = false;

    //ButtonObjectのボタンロック期間を制御するカウンタ
    private int buttonLockCount = -1;


	// Use this for initialization
	void Awake () {
		// Instance is static, so a later Menu's Awake replaces it.
		Instance = this.gameObject.GetComponent<Menu>();

		// GameObject.Find returns null when no active object has this name, and GetComponent then
		// throws, so the scene must contain an active menu_sub_root.
		MenuSubRoot = GameObject.Find( "menu_sub_root" ).GetComponent<MenuSubRoot>();

		// 最初にメニュー大枠を取得
		m_MyPanel = this.gameObject.GetComponent<UIPanel>();

		// popup制御
		MPopup = new MenuPopup();

		//ダイバー売却画面情報の初期化
		bDiversViewSellMode = false;
		bCustomSkillViewSellMode = false;

		//ショップ割引表示制御初期化
		bShopDCMode = false;

		//リセットフラグオフ
		bNewFlagReset = false;

        //lock init
        IsLock = false;

		// プレイヤー情報画面呼び出し
		map_user_info = Resources.Load("popup_user_info") as GameObject;
        // Kept null so OpenPlayerUserInfoPopup instantiates the window on first use and reuses it
        // afterwards.
        map_user_window = null;
	}

	/// <summary>
	/// The getter is true only when both header and footer are locked; the setter writes both.
	/// Awake uses the setter, so both serialized roots must be assigned.
	/// </summary>
	public bool IsLock{
		get{ return m_HeaderRoot.IsLock && m_FooterRoot.IsLock; }
		set{ m_HeaderRoot.IsLock = value; m_FooterRoot.IsLock = value; }
	}

	public FooterRoot.TAB_ID currentTab {
		get { return m_FooterRoot.m_RootTabID; }
	}

	// Use this for initialization
	void Start () {
		ActiveFooter(true);
		ActiveHeader(true);
	}

	// Update is called once per frame
	void Update () {
		if ( MPopup != null ) {
			// The flag takes whatever MPopup.Update returns, so the true set by
			// OpenPlayerInfoPopup lasts only until the next frame overwrites it.
			bPopupProfile = MPopup.Update();
		}

        //新着マークのリセット処理
        if (bNewFlagReset)
        {
            // The data is saved only when UpdateDisableNewFlag reports a change, but the request
            // flag is cleared either way, so each ResetNewFlag call gives one attempt.
            if (SaveData.UpdateDisableNewFlag())
            {
                SaveData.Save();
            }
            bNewFlagReset = false;
        }
        // A positive count releases the lock on that many Updates later: WaitButtonLock(true, 3)
        // goes 3→2→1→0 and unlocks on the third frame. With -1 the counter stays negative, and
        // with 0 it drops to -1 without reaching 0, so neither releases automatically.
        if (buttonLockCount >= 0)
        {
            if (--buttonLockCount == 0)
            {
                ButtonObject.ButtonLockScene = false;
            }
        }
    }

	// 復帰時はAP更新確認、中断時は保存
	void OnApplicationPause(bool pauseStatus)
	{
		// A false pauseStatus means the app is resuming.
		if (!pauseStatus)
		{
			SaveData.GameData D = SaveData.Data;
			D.playTimeNow = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
			double elapsed = D.playTimeNow - D.ap_recovery_at;
			// An AP update is requested only when server time minus ap_recovery_at is at least
			// 60000.
			if (elapsed >= 60000d)
			{
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);
			}
		}
		else
		{
			SaveData.Save();
		}
	}

	// 画面遷移ボタンロック
	public void WaitButtonLock(bool block, int autoCount = -1){
        // Nothing changes when the lock is already in the requested state, so a repeated call does
        // not restart an earlier countdown.
        if (ButtonObject.ButtonLockScene != block)
        {
            ButtonObject.ButtonLockScene = block;

            buttonLockCount = autoCount;
        }
	}

	// フッター、ヘッダー制御
	public void DisableFooter(bool enable)
	{
		m_FooterRoot.DisableTab(enable);
	}
	public void ActiveFooter(bool flag)
	{
		m_FooterRoot.ActiveTab(flag);
	}
	public void ActiveFooterTab(FooterRoot.TAB_ID tabID)
	{
		m_FooterRoot.ActiveMenuTabButton(tabID);
	}
	public void ActiveHeader(bool flag)
	{
		m_HeaderRoot.ActiveParts(flag);
	}
	public void ActiveHeader()
	{
		ActiveHeader(true);
	}

	// ステージ選択画面用コールバック設定
	public void ActiveStageSelectRoot_Menu(bool flag)
	{
		if (flag)
		{
			MenuSubRoot.StageSelectRoot_ShowMenu();
		}
		else
		{
			MenuSubRoot.StageSelectRoot_HideMenu();
		}
	}



	/// <summary>
	/// メニュー切り替え処理
	/// </summary>
	public void ChangeMenu(MENU_ID id)
	{
		string tag = string.Empty;

		// デフォルト
		m_SceneTransition = SceneTransition.Normal;

		switch( id )
		{
		// ホーム
		case MENU_ID.HOME:
			tag = "home";
			// The menu cases all follow the same pattern: change the sub-menu, show or hide the
			// header, and highlight the footer tab. Only HOME and QUEST keep the header visible.
			MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.HOME_ROOT);
			ActiveHeader(true);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_HOME);
			break;
		// クエスト
		case MENU_ID.QUEST:
			tag = "map";
            // After the tutorial, clearing stage 173 before episode 2 has started moves the map to
            // episode 2 in normal grade.
            if (SaveData.Data.bTutorialEnd)
            {
                SaveData.StageInfo stage = SaveData.Stage(173);
                if (SaveData.IsClearStage(stage) && !SaveData.Data.isStartedEpisode2)
                {
                    SaveData.Data.showEpisodeId = 2;
                    SaveData.Data.showGradeMode = GradeMode.NORMAL;
                }
            }

            // Episode 1 opens the map select screen; any other episode id opens the episode 2 rail
            // map.
            if (SaveData.Data.showEpisodeId == 1)
            {
                MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MAP_SELECT);
            }
            else
            {
                MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_RAILMAP_EP2_ROOT);
            }
			ActiveHeader(true);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_QUEST);

			break;
		// 派遣
		case MENU_ID.DIVER:
			tag = "party";
			MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.PARTY_SELECT);
			ActiveHeader(false);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
			break;
		// 交換所
		case MENU_ID.GACHA:
			tag = "gacha";
			MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.GACHA_ROOT);
			ActiveHeader(false);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_GACHA);
			break;
		// 追加学生達
		case MENU_ID.FRIEND:
			tag = "friend";
			MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.FRIEND_LIST);
			ActiveHeader(false);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_FRIEND);
			break;
		//追加学生達（招待状受け取り）
		case MENU_ID.FRIEND_INVITE:
			tag = "friend_invite";
			MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.FRIEND_INVITE);
			ActiveHeader(false);
			// The invitation screen reuses the friend footer tab.
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_FRIEND);
			break;
		// ショップ
		case MENU_ID.SHOP:
			tag = "shop";
			MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.SHOP_ROOT);
			ActiveHeader(false);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_SHOP);
			break;
		// その他
		case MENU_ID.MENU:
			tag = "menu";
			MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_SELECT);
			ActiveHeader(false);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
			break;
		default:
			break;
		}

        // The placement name is built from the tag, e.g. "open_shop" for SHOP.
        SCAPI_PreloadPlacement.ShowPlacement("open_" + tag);
	}


	// ユーザー情報ダイアログから画面遷移
	public void OpenPlayerUserInfoPopup()
    {
		if (map_user_window == null)
        {
            // The window becomes a child of this menu object and takes the prefab's layer.
            map_user_window = NGUITools.AddChild(this.gameObject, map_user_info);
            MenuUtil.SetLayer(map_user_window, map_user_info.layer);
        }

        map_user_window.SendMessage("initUserProfile", SaveData.Data.USER_ID);
    }

	// プレイヤー情報画面呼び出し
	public void OpenPlayerInfoPopup()
	{
		if ( bPopupProfile ) {
			return;
		}

		MPopup.CreatePopup( this.gameObject, 7, true, null );

		// Looks up the clone by its instantiated name under this object, so CreatePopup must have
		// added it as a direct child with that name.
		GameObject infoPopup = this.gameObject.transform.Find("player_info_root(Clone)").gameObject;

		ButtonObject btnObj = infoPopup.transform.Find("window/btn_ok").GetComponent<ButtonObject>();
		if ( btnObj != null ) {
			// The OK button closes through ClosePlayerInfoPopup, which acts only while
			// bPopupProfile is still true.
			btnObj.callBack = delegate( int idx, int param ) {
				ClosePlayerInfoPopup();
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			};
			btnObj.enableBack();
		}

		// プレイヤーの情報をセットする
		SaveData.GameData D = SaveData.Data;

		// ランク
		MenuUtil.LabelText( infoPopup, "window/rank/rank_value", D.playerRank.ToString(), false );
		MenuUtil.LabelText( infoPopup, "window/rank/max_rank_value", "/" + SaveData.Data.playerRankMax.ToString(), false );
		// ランク次値
		MenuUtil.LabelText( infoPopup, "window/rank/next_value", D.rankupRemainExp.ToString(), false );
		// 所持jewel
		int totalJewel = D.GiftPoint + D.BuyPoint;
		MenuUtil.LabelText( infoPopup, "window/jem/value", totalJewel.ToString(), false );
		// 所持gold
		int totalGold = (int)D.Money;
		MenuUtil.LabelText( infoPopup, "window/gold/value", totalGold.ToString(), false );
		// 交換こん[ガチャポイント]
		int getPoint = D.GachaPoint;
		MenuUtil.LabelText( infoPopup, "window/point/value", getPoint.ToString(), false );
		// 学生こん
		int getDiver = D.diverList.Count - 1;
		int maxDiver = D.CardMax;
		MenuUtil.LabelText( infoPopup, "window/diver/value", string.Format( "{0}/{1}", getDiver, maxDiver ), false );
		// 女神
		int getGoddess = SaveData.Data.goddessList.Count;
		MenuUtil.LabelText( infoPopup, "window/goddess/value", getGoddess.ToString(), false );
		// 星こん
		int totalStar = SaveData.Data.TotalStars;
		// The star count is followed by a unit suffix from the message data.
		MenuUtil.LabelText( infoPopup, "window/crown/value", totalStar.ToString()+SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ko_unit"), false );

		bPopupProfile = true;
	}
	private void ClosePlayerInfoPopup()
	{
		if(bPopupProfile)
		{
			MPopup.ClosePopup();
		}
	}

	//通信ウィンドウ表示制御
	public void ActiveConnect(bool flag)
	{
		if(flag)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
		}
		else
		{
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
		}
	}


    /// <summary>
    /// Returns null when parent is null. Counts are capped for display (150 shows "99"). A count of
    /// 0 or less still creates the badge but leaves it inactive.
    /// </summary>
    public GameObject CreateBadge(GameObject parent, int num)
    {

        if (parent != null)
        {
            GameObject badge = NGUITools.AddChild(parent, Resources.Load("menu/menu_badge/badge_root") as GameObject);
            // 99を超えた場合は99を表示する
            num = num > 99 ? 99 : num;
            MenuUtil.LabelText(badge, "pos/value", num.ToString(),false);

            MenuUtil.Active(badge, null, num > 0 ? true : false);
            return badge;
        }
        return null;
    }

    /// <summary>
    /// Unlike CreateBadge, this badge is always made active.
    /// </summary>
    public GameObject CreateExclamation(GameObject parent)
    {
        if (parent != null)
        {
            GameObject badge = NGUITools.AddChild(parent, Resources.Load("menu/menu_badge/badge_exclamation_root") as GameObject);
            badge.SetActive(true);
            return badge;
        }
        return null;
    }

    public void SetFooterTabBadgeValue(FooterRoot.TAB_ID tabID, int num)
    {
        m_FooterRoot.SetBadgeValue(tabID, num);
    }

	public void ActiveFooterTabExclamationBage(FooterRoot.TAB_ID tabID, bool flag)
	{
		m_FooterRoot.ActiveExclamation(tabID, flag);
	}


    //新着マーク一時フラグがついていれば、ダイバー情報から新着マークを消す
    public void ResetNewFlag()
    {
        // Only sets a request; the save-data work happens in the next Update.
        bNewFlagReset = true;
    }

    /// <summary>
    /// アクティブでない<== 全てのポップアップが死んでいる<== 一つでもポップアップが生きている==>アクティブ
    /// falseの時は、何もポップアップがでていない
    /// </summary>
    /// <returns></returns>
    public bool IsPopupActive()
    {
        return MPopup.IsActive();
    }

	/// <summary>
	/// These toggle only the footer's enableFooterBadgeUpdate field; the footer decides what the
	/// flag suppresses.
	/// </summary>
	public void EnableFooterBadgeUpdate()
	{
		m_FooterRoot.enableFooterBadgeUpdate = true;
	}
    public void DisableFooterBadgeUpdate()
	{
		m_FooterRoot.enableFooterBadgeUpdate = false;
	}
}
