/*
 * Runs the sub-menu screens of the menu scene: it loads each screen prefab by its
 * Constant.SUB_MENU number, tracks the live ones in MenuList, and plays the switch between them.
 * ChangeMenu starts a switch by letting outMenu send end animations and move leaving objects into
 * deleteList. Update then waits moveWait frames, destroys that list through deleteTab, waits while
 * the ServerClient is busy, loads the new screen through inMenu, and counts another 30 frames
 * before raising OnMoveEnd. Child screens share a root object that inMenu loads first and outMenu
 * drops only when the destination lies outside the group. The class also owns the single popup
 * slot guarded by bPopupActive, the profile popups built on it, the lazily loaded menu background,
 * the item-count bar, the shared diver scroll view and a touch blocker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one current screen number in Tab. ChangeMenu and CloseActiveMenu only start a switch; the
/// new screen is created later by the Update state machine, so a caller sees the old screen until
/// those frames have passed.
/// </summary>
public class MenuSubRoot : MonoBehaviour
{
	/// <summary>
	/// The screens the header and footer test for, by their Constant.SUB_MENU number. -2 stands
	/// for a screen this version does not have, so no Tab equals it.
	/// </summary>
	public enum TAB
	{
		/// <summary>
		/// Each value is the integer of a Constant.SUB_MENU member, so a TAB cast to int can be
		/// compared directly with the Tab field and with the keys of MenuList.
		/// </summary>
		QUEST_TOP				= (int)Constant.SUB_MENU.MAP_SELECT,
		DIVER_LIST				= (int)Constant.SUB_MENU.PARTY_SELECT,
		GACHA_DIVER_LIST		= (int)Constant.SUB_MENU.GACHA_ROOT,
		GACHA_GROUPTOP			= (int)Constant.SUB_MENU.GACHA_RESULT_ROOT,
		SHOP_TOP				= (int)Constant.SUB_MENU.SHOP_ROOT,
		SHOP_SELECT				= (int)Constant.SUB_MENU.SHOP_SELECT,
		PRESENT					= (int)Constant.SUB_MENU.PRESENTBOX_ROOT,
		MENU_SELECT				= (int)Constant.SUB_MENU.MENU_SELECT,
		MENU_TROPHY_SELECT		= (int)Constant.SUB_MENU.MENU_MISSION,
		/// <summary>
		/// Takes its number from MenuScript.ANCHOR, not from Constant.SUB_MENU, so whether it
		/// matches Tab depends on how that other enum is numbered.
		/// </summary>
		POPUP_STAR_CROWN		= (int)MenuScript.ANCHOR.POPUP_WEBVIEW_IOS,
		/// <summary>
		/// C# permits several members with one shared value: all the -2 members are equal to each
		/// other, so a comparison cannot tell them apart, and a name lookup for -2 returns only one
		/// of these names.
		/// </summary>
		GACHA_EXT_DIVER_LIST	= -2,
		GACHA_EXT_DIVER_SELECT	= -2,
		GACHA_SPAWN_DIVER_LIST	= -2,
		GACHA_SPAWN_DIVER_SELECT = -2,
		GACHA_STEPUP_TOP		= -2,
		GACHA_STEPUP_RESULT		= -2,
		GACHA_EXT_SUB1			= -2,
		GACHA_EXT_SUB2			= -2,
		PRESENT_DETAIL			= -2,
		MENU_PLAYER_INFO		= -2,
	}

	/// <summary>
	/// Static popup manager used by every popup method here. Start replaces it with a new MenuPopup
	/// each time a MenuSubRoot starts.
	/// </summary>
	public static MenuPopup MPopup = null;
	/// <summary>
	/// Screen number that the pending switch will load, or -1 for none. Update's idle phase resets
	/// it to -1 every frame, so it only holds a value while a switch runs.
	/// </summary>
	public int ChangeTab = -1;

	/// <summary>
	/// Live screen objects keyed by their Constant.SUB_MENU number; a key here means the screen was
	/// created and is not yet queued for deletion. outMenu indexes group roots directly, so a root
	/// must stay here while any of its children is shown.
	/// </summary>
	public Dictionary<int, GameObject> MenuList = new Dictionary<int, GameObject>();
	/// <summary>
	/// Objects already taken out of MenuList that wait for deleteTab. They are destroyed only after
	/// the first wait of a switch, which gives their end animations time to play.
	/// </summary>
	public List<GameObject> deleteList = new List<GameObject>();
	/// <summary>
	/// Number of the current screen as set at the end of inMenu, after any redirection to a first
	/// child or to the episode map.
	/// </summary>
	public int Tab;
	/// <summary>
	/// Value Tab held before the most recent inMenu call.
	/// </summary>
	public int BackTab;
	public GameObject MenuBG;
	public Menu MenuObj;

	/// <summary>
	/// Null until the asynchronously loaded background has been created. The background setters
	/// test it to decide whether to apply a value or to store it for later.
	/// </summary>
	private Animator MenuBGAnimator = null;
	/// <summary>
	/// Menu number requested before the background existed; -1 means no request is waiting.
	/// </summary>
	private int menuBG_menu = -1;

	/// <summary>
	/// Frames left in the current phase of a switch. ChangeMenu sets it to its wait argument and
	/// Update lowers it by one per frame.
	/// </summary>
	private int moveWait;

	/// <summary>
	/// Phase of the switch state machine in Update: 0 idle, 1 waiting to delete and load, 2 waiting
	/// for the new screen to settle.
	/// </summary>
	private int moveTab;
	/// <summary>
	/// CashCount starts at CASH_COUNT_MAX and drops by one for each switch that destroyed objects.
	/// When it reaches zero, unused assets are unloaded and the count restarts, so with 10 every
	/// tenth such switch triggers the unload.
	/// </summary>
	private int CASH_COUNT_MAX = 10;
	private int CashCount;

	/// <summary>
	/// True from the start of a switch until phase 2 ends; IsMoveMenu reads it.
	/// </summary>
	private bool bMove;
	/// <summary>
	/// Local record that a popup is open. The open methods set it and test it, ClosePopup relies on
	/// it, and Update overwrites it each frame with the result of MPopup.Update.
	/// </summary>
	private bool bPopupActive = false;

	/// <summary>
	/// オブジェクト移動終了時 コールバック
	/// </summary>
	public Action OnMoveEnd;
	
	/// <summary>
	/// 画面遷移情報 Parameters
	/// </summary>
	public Dictionary<string, object> parameters = null;
	
	
	/// <summary>
	/// Screen to which a back request for HOME_ROOT is redirected. Its default is HOME_ROOT itself,
	/// so the redirect changes nothing until another value is assigned. NonSerialized keeps Unity
	/// from storing it with the object.
	/// </summary>
	[NonSerialized] public int toBackTab = (int)Constant.SUB_MENU.HOME_ROOT;
	public int prevTab;

	/// <summary>
	/// When true, leaving any special-menu child also drops the special root, even if the
	/// destination is another special screen. outMenu resets it to false at that point.
	/// </summary>
	[HideInInspector] public bool isWebViewSpecial = false;
	
	// アイテム所持数表示系
	private const string strItemResources = "item_resources";
	/// <summary>
	/// Start overwrites this with the item_resources prefab loaded from Resources, so any value set
	/// in the inspector is replaced.
	/// </summary>
	[SerializeField] private GameObject prefabItemResources = null;
	/// <summary>
	/// Item-count bar created once in Start. ChangeMenu hides it on every switch, and only
	/// showItemResources brings it back.
	/// </summary>
	private ItemResources _itemResources = null;
	
	// ダイバーリスト共通表示系
	private const string strDiverScrollview = "MenuDiverScrollView";
	/// <summary>
	/// Shared diver list created once by InitDiverScrollView. It is hidden on every switch, and
	/// outMenu also hides it for the list-based screens.
	/// </summary>
	public MenuDiverScrollView DiverScrollView;

	// タッチブロック系
	private const string strBlockTouch = "menu/menu_common/blockTouch";
	/// <summary>
	/// Created on the first write to BlockTouch and kept afterwards; later writes only change its
	/// active state.
	/// </summary>
	private GameObject blockTouch = null;

	public HashSet<string> croproConnected = new HashSet<string>();

	/// <summary>
	/// Maps each screen number to the Resources path of its prefab. For a number with no entry,
	/// LoadMenuStart and showMenu return without creating anything. Several numbers share one
	/// prefab such as diver_select, and each of them gets its own instance.
	/// </summary>
	private Dictionary<Constant.SUB_MENU, string> dicPrefabNames = new Dictionary<Constant.SUB_MENU, string>()
	{
		{ Constant.SUB_MENU.MAP_SELECT                     , "menu/menu_map/StageSelectRoot" },
		{ Constant.SUB_MENU.PARTY_SELECT                   , "menu_diver_root" },
		{ Constant.SUB_MENU.POWERUP_ROOT                   , "menu_powerup_root" },
		{ Constant.SUB_MENU.POWERUP_BASE_SELECT            , "diver_select" },
		{ Constant.SUB_MENU.POWERUP_CHECK                  , "powerup_check" },
		{ Constant.SUB_MENU.POWERUP_MATERIAL_SELECT        , "powerup_material_select" },
		{ Constant.SUB_MENU.POWERUP_EVENT                  , "powerup_event" },
		{ Constant.SUB_MENU.POWERUP_RESULT                 , "powerup_result" },
		{ Constant.SUB_MENU.FORMATION_ROOT                 , "menu_formation_root" },
		{ Constant.SUB_MENU.FORMATION_CHECK                , "formation_party_check" },
		{ Constant.SUB_MENU.FORMATION_LEADER_SELECT        , "leader_select" },
		{ Constant.SUB_MENU.FORMATION_DIVER_SELECT         , "diver_select" },
		{ Constant.SUB_MENU.EVOLVE_ROOT                    , "menu_evolve_root" },
		{ Constant.SUB_MENU.EVOLVE_BASE_SELECT             , "diver_select" },
		{ Constant.SUB_MENU.EVOLVE_CHECK                   , "evolve_check" },
		{ Constant.SUB_MENU.EVOLVE_DETAIL                  , "evolve_detail" },
		{ Constant.SUB_MENU.EVOLVE_EVENT                   , "evolve_event" },
		{ Constant.SUB_MENU.EVOLVE_RESULT                  , "evolve_result" },
		{ Constant.SUB_MENU.GACHA_ROOT                     , "menu_gacha_root" },
		{ Constant.SUB_MENU.GACHA_SELECT                   , "menu_gacha_select2" },
		{ Constant.SUB_MENU.GACHA_STANDBY_ACTION           , "gacha_standby_action" },
		{ Constant.SUB_MENU.GACHA_IN_ROOT                  , "gacha_in_root" },
		{ Constant.SUB_MENU.GACHA_RESULT_ROOT              , "gacha_result_root" },
		{ Constant.SUB_MENU.GODDESS_ROOT                   , "menu_goddess_root" },
		{ Constant.SUB_MENU.GODDESS_SELECT                 , "megami_select" },
		{ Constant.SUB_MENU.GODDESS_PROFILE                , "megami_detail" },
		{ Constant.SUB_MENU.BRIEFING_ROOT                  , "menu_briefing_root" },
		{ Constant.SUB_MENU.BRIEFING_FRIEND_SELECT         , "briefing_friend_select" },
		{ Constant.SUB_MENU.BRIEFING_PARTY_CHECK           , "briefing_party_check" },
		{ Constant.SUB_MENU.BRIEFING_PARTY_SELECT          , "diver_select" },
		{ Constant.SUB_MENU.FRIEND_ROOT                    , "menu/menu_friend/friend_header" },
		{ Constant.SUB_MENU.FRIEND_LIST                    , "menu/menu_friend/friend_window_list" },
		{ Constant.SUB_MENU.FRIEND_NOTICE                  , "menu/menu_friend/friend_window_notice" },
		{ Constant.SUB_MENU.FRIEND_INVITE                  , "menu/menu_friend/friend_window_invite" },
		{ Constant.SUB_MENU.SHOP_ROOT                      , "menu_shop_root" },
		{ Constant.SUB_MENU.SHOP_SELECT                    , "menu_shop_select" },
		{ Constant.SUB_MENU.DC_SHOP_ROOT                   , "menu_dc_shop_root" },
		{ Constant.SUB_MENU.HOME_ROOT                      , "menu/menu_home/home_root" },
		{ Constant.SUB_MENU.PRESENTBOX_ROOT                , "menu_presentbox" },
		{ Constant.SUB_MENU.CRO_PRO_LIST                   , "menu_cropro_list" },
		{ Constant.SUB_MENU.CRO_PRO_APP                    , "menu_cropro_app" },
		{ Constant.SUB_MENU.CRO_PRO_ACHIEVE_REWARD         , "menu_cropro_achieve_reward" },
		
		// menu_option
		{ Constant.SUB_MENU.MENU_SELECT                    , "menu/menu_option/menu_option_select" },
		{ Constant.SUB_MENU.MENU_ITEMSVIEW                 , "menu/menu_option/option_itemlist_select" },
		{ Constant.SUB_MENU.MENU_GALLERY                   , "menu/menu_option/option_gallery" },
		{ Constant.SUB_MENU.MENU_EVENT_GALLERY             , "menu/menu_option/option_gallery_event" },
		{ Constant.SUB_MENU.MENU_SCENARIO_GALLERY          , "menu/menu_option/option_gallery_scenario" },
		{ Constant.SUB_MENU.MENU_SCENARIO_GALLERY_DETAIL   , "menu/menu_option/option_gallery_scenario_detail" },
		{ Constant.SUB_MENU.MENU_CAMPAIGN                  , "menu/menu_option/option_campaign_select" },
		{ Constant.SUB_MENU.MENU_USERNAMECHANGE            , "menu/menu_option/option_username_change" },
		{ Constant.SUB_MENU.MENU_INVITECODEINPUT           , "menu/menu_option/option_invite_select" },
		{ Constant.SUB_MENU.MENU_DATATRANSFER              , "menu/menu_option/option_transfer" },
		{ Constant.SUB_MENU.MENU_OPTION                    , "menu/menu_option/option_option" },

		{ Constant.SUB_MENU.MENU_SPECIAL_ROOT                , "menu/menu_special/menu_special_root" },
		{ Constant.SUB_MENU.MENU_SPECIAL_SELECT              , "menu/menu_special/special_root" },
		{ Constant.SUB_MENU.MENU_SPECIAL_LEVEL               , "menu/menu_special/special_level_root" },

		{ Constant.SUB_MENU.MENU_SPECIAL_RANKING_ROOT        , "menu/menu_special_ranking/ranking_root" },
		{ Constant.SUB_MENU.MENU_SPECIAL_RANKING_DETAIL      , "menu/menu_special_ranking/ranking_detail" },
		{ Constant.SUB_MENU.MENU_SPECIAL_RANKING_REWARD      , "menu/menu_special_ranking/ranking_reward" },
		{ Constant.SUB_MENU.MENU_SPECIAL_PAST_RANKING        , "menu/menu_special_ranking/past_ranking" },
		
		{ Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT          , "menu/menu_national/menu_score_ranking_root" },
		{ Constant.SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT  , "menu/menu_national/national_stage_select" },
		{ Constant.SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_OLD,"menu/menu_national/national_stage_select_pastranking" },
		{ Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER        , "menu/menu_national/national_header" },
		{ Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD    , "menu/menu_national/national_header_pastranking" },
		{ Constant.SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST   , "menu/menu_national/national_window" },
		{ Constant.SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST_OLD,"menu/menu_national/national_window_pastranking" },
		{ Constant.SUB_MENU.MENU_SCORE_RANKING_REWARD        , "menu/menu_national/national_reward" },

		{ Constant.SUB_MENU.POWERUP_CHECK_PARAM           , "powerup_check_param" },

		{ Constant.SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION  , "menu/menu_special/special_level_recollection_root" },
		{ Constant.SUB_MENU.MENU_SPECIAL_RANKING_RECOLLECTION, "menu/menu_special_ranking/ranking_recollection" },

		{ Constant.SUB_MENU.MENU_LOGIN_BONUS             , "menu/menu_option/menu_login_bonus" },

		{ Constant.SUB_MENU.EXCHANGE_CARDS_SELECT             , "menu_exchange_items" },
		{ Constant.SUB_MENU.MENU_MISSION             , "menu_mission" },

		{ Constant.SUB_MENU.MENU_SPECIAL_TOP                , "menu/menu_special/menu_special_top" },
		{ Constant.SUB_MENU.MENU_SUBSTORY_ROOT              , "menu/menu_special/substory/substory_root" },
		{ Constant.SUB_MENU.MENU_SUBSTORY_LEVEL             , "menu/menu_special/substory/substory_level_root" },

		{ Constant.SUB_MENU.MENU_POINT_RANKING             , "ranking_base" },
		{ Constant.SUB_MENU.MENU_POINT_REWARD              , "reward_base" },
		
		{ Constant.SUB_MENU.MENU_CHALLENGE_LIST				, "menu/menu_special/special_challenge_root" },

		{ Constant.SUB_MENU.MENU_RAILMAP_EP2_ROOT              , "Railmap/RailmapRoot" },
		{Constant.SUB_MENU.MENU_NEW_DIVERLIST,"menu_new_diverslist"},
		{Constant.SUB_MENU.MENU_NEW_CSITEMLIST,"menu_new_csitemlist"},
		{Constant.SUB_MENU.MENU_NEW_CSOPENSLOT, "menu_cs_openslot"},
	};

	/// <summary>
	/// Exposes the frame counter of the current phase, so a caller can lengthen or shorten a switch
	/// that is already running.
	/// </summary>
	public int MoveWait
	{
		get { return this.moveWait; }
		set { this.moveWait = value; }
	}

	public bool BlockTouch
	{
		// Reports false while the blocker has not been created yet, and reading does not create
		// it.
		get { return null != this.blockTouch ? this.blockTouch.activeSelf : false; }
		set
		{
			// ブロックタッチ生成
			if (null == this.blockTouch)
			{
				// The blocker is loaded and attached on the first write, even when that write is
				// false, and the prefab's layer is copied onto the new child.
				var prefab = Resources.Load(strBlockTouch) as GameObject;
				this.blockTouch = NGUITools.AddChild(this.gameObject, prefab);
				this.blockTouch.layer = prefab.layer;
			}
			// ブロックタッチ ON/OFF
			if (null != blockTouch)
			{
				blockTouch.SetActive(value);
			}
		}
	}

	void Awake()
	{
		// Starts the unload countdown full, so the first unload comes after CASH_COUNT_MAX
		// switches that destroyed something.
		CashCount = CASH_COUNT_MAX;
	}


	void InitDiverScrollView()
	{
		// The early return keeps a second call from adding another copy of the list.
		if (null != DiverScrollView)
		{
			return;
		}

		var prefab = Resources.Load(strDiverScrollview) as GameObject;
		GameObject diverScrollView = NGUITools.AddChild(this.gameObject, prefab);
		if (null != diverScrollView)
		{
			DiverScrollView = diverScrollView.GetComponent<MenuDiverScrollView>();
		}

		// Fills the list from SaveData.Data.diverList in the default mode with no callbacks,
		// builds its items, then hides it until some screen shows it.
		DiverScrollView.InitDiverListWithDiverInfo(
			SaveData.Data.diverList,
			Constant.MENU_DIVER_SCROLL.DEFAULT,
			null,
			null,
			null
		);

		DiverScrollView.UpdateScrollViewWithDiverList(false);
		DiverScrollView.Hide();
	}

	// Use this for initialization
	void Start()
	{
		// アイテム所持数表示系
		prefabItemResources = Resources.Load(strItemResources) as GameObject;
		// The item bar is attached under this object rather than under menu_sub_root. Its
		// component is kept only when the instance was created.
		var itemResources = NGUITools.AddChild(this.gameObject, prefabItemResources);
		if (null != itemResources)
		{
			this._itemResources = itemResources.GetComponent<ItemResources>();
		}
		
		// ダイバーリスト共通表示系
		InitDiverScrollView();
		
		// The blocker, popup manager and cleared lists must be ready before inMenu loads the first
		// screen, because inMenu fills MenuList and uses the header and footer through MenuObj.
		BlockTouch = false;
		bPopupActive = false;
		MenuObj = Menu.Instance;
		MPopup = new MenuPopup();

		this.MenuList.Clear();
		this.deleteList.Clear();
		
		this.isWebViewSpecial = false;

		// inMenu does not set the background menu. On first entry the background therefore shows
		// HOME_ROOT, unless ChangeMenu asked for another number before the load finished.
		this.CreateMenuBG();
		// Enters the screen GlobalParamObject asks for, then zeroes that request so a later start
		// does not reuse it.
		this.inMenu(SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen, true);
		SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 0;

		// Requests AP_UPDATE from the ServerClient once per start, after the first screen has been
		// entered.
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);
	}

	// Update is called once per frame
	void Update()
	{
		switch (this.moveTab)
		{
			// Phase 0 keeps ChangeTab at -1 and bMove false every frame while no switch runs.
			case 0:				// メニューボタン管理外処理
				this.ChangeTab = -1;
				this.bMove = false;
				break;

			case 1:				// メニュー ローディング待ち
				// Counts down the wait given to ChangeMenu or CloseActiveMenu. For example, a wait
				// of 20 lets the leaving screens animate for 20 frames before they are destroyed.
				if ((this.moveWait -= 1) <= 0)
				{
					// Objects are destroyed before the busy check. While the server is busy, the
					// phase stays 1 and moveWait stays at or below zero, so deleteTab and the
					// check repeat each frame with an empty list until the server is free.
					this.deleteTab();
					if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
						break;

					// Creates the target screen, then gives it 30 frames before the switch counts
					// as finished.
					this.inMenu(this.ChangeTab, false);
					this.moveWait = 30;
					this.moveTab += 1;
				}
				break;

			case 2:				// メニュー移動待ち
				if ((this.moveWait -= 1) <= 0)
				{
					// Ends the switch. OnMoveEnd runs after bMove is already false.
					this.moveWait = 0;
					this.moveTab = 0;
					this.bMove = false;
					
					if (null != this.OnMoveEnd)
					{
						this.OnMoveEnd();
					}
				}
		   		break;
		}

		if (null != MPopup)
		{
			// bPopupActive follows whatever MPopup.Update returns each frame, which overrides the
			// value set by the open methods.
			bPopupActive = MPopup.Update();
		}
	}


	/// <summary>
	/// Starts a switch from Tab to tabID. The new screen appears after wait frames plus any busy
	/// wait in Update, and the switch ends 30 frames after that. Example:
	/// ChangeMenu((int)HOME_ROOT, true) while toBackTab holds SHOP_ROOT loads SHOP_ROOT instead.
	/// </summary>
	public void ChangeMenu(int tabID, bool bBackMenu = false, int wait = 20, Dictionary<string, object> parameters = null)
	{
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(true);
		if (true == bBackMenu)
		{
			if ((int)Constant.SUB_MENU.HOME_ROOT == tabID)
			{
				tabID = this.toBackTab;				// 戻り先に切り替える
			}
		}

		// Hides the item bar and the diver list on every switch, so a screen that needs them must
		// show them again.
		if (_itemResources)
		{
			_itemResources.Hide();
		}
		
		if (DiverScrollView)
		{
			DiverScrollView.Hide();
		}

		// outMenu runs with the old Tab before ChangeTab is overwritten, so it can use the
		// destination to decide whether a shared root stays.
		this.outMenu(Tab, tabID);
		this.ChangeTab = tabID;
		this.moveWait = wait;
		this.moveTab = 1;
		this.bMove = true;
		this.parameters = parameters;
		
		// The background follows the requested number at once. If the background is still loading,
		// the value is stored and applied after the load.
		this.SetMenuBGAnimator_menu((Constant.SUB_MENU) tabID);
	}
	
	
	/// <summary>
	/// Sends the current screen out with -1 as destination and schedules a 20-frame switch with
	/// ChangeTab -1. It keeps the previous parameters and leaves the background unchanged. The
	/// score ranking children test for -1 explicitly and keep their root and headers.
	/// </summary>
	public void CloseActiveMenu()
	{
		this.outMenu(Tab, -1);
		this.ChangeTab = -1;
		this.moveWait = 20;
		this.moveTab = 1;
		this.bMove = true;
	}


	public bool IsMoveMenu()
	{
	   // Reports movement while the popup manager is moving a popup, or while a switch is between
	   // its start and the end of phase 2.
	   if ((null != MPopup) && (true == MPopup.bPopMove))
		  return(true);
		return (false == this.bMove) ? false : true;
	}
	


	public void StageSelectRoot_HideMenu()
	{
		// Acts only when the current screen is the quest map or the episode rail map. It indexes
		// MenuList directly, so that screen must already be loaded.
		if ((int)Constant.SUB_MENU.MAP_SELECT == Tab)
		{
			MenuUtil.SetBool(MenuList[(int)Constant.SUB_MENU.MAP_SELECT], null, "hideMenu", true);
		}
		if ((int)Constant.SUB_MENU.MENU_RAILMAP_EP2_ROOT == Tab)
		{
			MenuUtil.SetBool(MenuList[(int)Constant.SUB_MENU.MENU_RAILMAP_EP2_ROOT], null, "hideMenu", true);
		}
	}
	public void StageSelectRoot_ShowMenu()
	{
		// Clears the same hideMenu flag that StageSelectRoot_HideMenu sets, under the same Tab
		// checks.
		if ((int)Constant.SUB_MENU.MAP_SELECT == Tab)
		{
			MenuUtil.SetBool(MenuList[(int)Constant.SUB_MENU.MAP_SELECT], null, "hideMenu", false);
		}
		if ((int)Constant.SUB_MENU.MENU_RAILMAP_EP2_ROOT == Tab)
		{
			MenuUtil.SetBool(MenuList[(int)Constant.SUB_MENU.MENU_RAILMAP_EP2_ROOT], null, "hideMenu", false);
		}
	}

	/// <summary>
	/// Like LoadMenuStart, but an existing object is reused: the screen is created only when
	/// missing, and the start trigger then always fires, even on an object that was already shown.
	/// </summary>
	public void showMenu(GameObject parent, int inTab, bool bAnimStart)
	{
		if (MenuList.ContainsKey(inTab) == false)
		{
			var sub_menu = (Constant.SUB_MENU) inTab;
			// An unknown screen number returns before the final trigger, which would otherwise
			// look up a key that does not exist.
			if (false == dicPrefabNames.ContainsKey(sub_menu))
			{
				return;
			}
			var prefab_name = dicPrefabNames[sub_menu];
			var prefab = Resources.Load(prefab_name) as GameObject;
			GameObject newRes = NGUITools.AddChild(parent, prefab);
			
			if (newRes != null)
			{
				// The current switch parameters reach only newly created objects that implement
				// IScreenTransition.
				var screenTransition = (IScreenTransition) newRes.GetComponent(typeof(IScreenTransition));
				if (null != screenTransition)
				{
					screenTransition.SetParameters(this.parameters);
				}
				this.MenuList.Add(inTab, newRes);
			}
		}
		
		MenuUtil.SetTrigger(this.MenuList[inTab], null, "start");
		
	}

	/// <summary>
	/// Creates one screen under parent and returns true only when it made a new object. It returns
	/// false for a number without a prefab entry and for a screen already in MenuList, leaving the
	/// existing object untouched. With bAnimStart false, the object is added with no trigger;
	/// inMenu uses this for group roots.
	/// </summary>
	bool LoadMenuStart(GameObject parent, int inTab, bool bAnimStart)
	{
		var sub_menu = (Constant.SUB_MENU)inTab;
		if (false == dicPrefabNames.ContainsKey(sub_menu))
		{
			return false;
		}

		var prefab_name = dicPrefabNames[sub_menu];
		if (MenuList.ContainsKey(inTab) == false)
		{
			var prefab = Resources.Load(prefab_name) as GameObject;
			GameObject newRes = NGUITools.AddChild(parent, prefab);

			if (newRes != null)
			{
				// NGUITools.AddChild puts the new object on the parent's layer, so the goddess
				// profile is set back to its prefab's own layer.
				if(sub_menu == Constant.SUB_MENU.GODDESS_PROFILE)
				{
					MenuUtil.SetLayer(newRes, prefab.layer);
				}
				
				var screenTransition = (IScreenTransition)newRes.GetComponent(typeof(IScreenTransition));
				if (null != screenTransition)
				{
					screenTransition.SetParameters(this.parameters);
				}

				this.MenuList.Add(inTab, newRes);

				if (true == bAnimStart)
				{
					// Screens in this list enter by setting a switch bool to true, and every other
					// screen gets the start trigger. The choice must match the prefab's animator,
					// and outMenu mirrors it by clearing switch or firing end.
					switch (sub_menu)
					{
					case Constant.SUB_MENU.FRIEND_ROOT:
					case Constant.SUB_MENU.FRIEND_LIST:
					case Constant.SUB_MENU.FRIEND_NOTICE:
					case Constant.SUB_MENU.FRIEND_INVITE:
					case Constant.SUB_MENU.SHOP_ROOT:
					case Constant.SUB_MENU.DC_SHOP_ROOT:
					case Constant.SUB_MENU.HOME_ROOT:
					case Constant.SUB_MENU.MENU_SELECT:
					case Constant.SUB_MENU.MENU_ITEMSVIEW:
					case Constant.SUB_MENU.MENU_GALLERY:
					case Constant.SUB_MENU.MENU_EVENT_GALLERY:
					case Constant.SUB_MENU.MENU_FACEBOOKVIEW:
					case Constant.SUB_MENU.MENU_CAMPAIGN:
					case Constant.SUB_MENU.MENU_USERNAMECHANGE:
					case Constant.SUB_MENU.MENU_INVITECODEINPUT:
					case Constant.SUB_MENU.MENU_DATATRANSFER:
					case Constant.SUB_MENU.MENU_OPTION:
					case Constant.SUB_MENU.MENU_SPECIAL_ROOT:
					case Constant.SUB_MENU.MENU_SPECIAL_SELECT:
					case Constant.SUB_MENU.MENU_SPECIAL_LEVEL:
					case Constant.SUB_MENU.MENU_SPECIAL_RANKING_REWARD:
					case Constant.SUB_MENU.MENU_SPECIAL_PAST_RANKING:
					case Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT:
					case Constant.SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT:
					case Constant.SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_OLD:
					case Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER:
					case Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD:
					case Constant.SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST:
					case Constant.SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST_OLD:
					case Constant.SUB_MENU.MENU_SCORE_RANKING_REWARD:
					case Constant.SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION:
					case Constant.SUB_MENU.MENU_SPECIAL_RANKING_RECOLLECTION:
					case Constant.SUB_MENU.MENU_LOGIN_BONUS:
					case Constant.SUB_MENU.MENU_MISSION:
					case Constant.SUB_MENU.MENU_SPECIAL_TOP:
					case Constant.SUB_MENU.MENU_SUBSTORY_ROOT:
					case Constant.SUB_MENU.MENU_SUBSTORY_LEVEL:
					case Constant.SUB_MENU.MENU_POINT_RANKING:
					case Constant.SUB_MENU.MENU_POINT_REWARD:
					case Constant.SUB_MENU.MENU_SCENARIO_GALLERY:
					case Constant.SUB_MENU.MENU_SCENARIO_GALLERY_DETAIL:
					case Constant.SUB_MENU.MENU_CHALLENGE_LIST:
					case Constant.SUB_MENU.MENU_RAILMAP_EP2_ROOT:
						MenuUtil.SetBool(this.MenuList[inTab], null, "switch", true);
						break;
					default:
						MenuUtil.SetTrigger(this.MenuList[inTab], null, "start");
						break;
					}
				}
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Coroutine used only for the special ranking root. On the first visit it starts the ranking
	/// event and marks it shown before waiting 0.5 s, so the event runs once. It then hides the
	/// header, selects the menu footer tab and waits another 0.5 s before loading. inMenu has
	/// already set Tab while this runs, but MenuList gains the screen only at the end.
	/// </summary>
	private IEnumerator checkTutorial(GameObject parent, int tabID)
	{
		if (!SaveData.Data.isShownRankingTutorial)
		{
			SingletonMonoBehaviour<EventManager>.Instance.Start("ranking", EventManager.TRIGGER_RANKING_ID);
			SaveData.Data.isShownRankingTutorial = true;

			yield return new WaitForSeconds(0.5f);
		}
		
		MenuObj.ActiveHeader(false);
		MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
		yield return new WaitForSeconds(0.5f);
		
		LoadMenuStart(parent, tabID, true);

		yield return null;
	}


	/// <summary>
	/// Loads a screen after waitSeconds of scaled time. inMenu uses it with 0.5 s for the tutorial
	/// loading screen and the collaboration screens.
	/// </summary>
	private IEnumerator WaitAndLoadMenu(float waitSeconds, GameObject parent, int tabID)
	{
		yield return new WaitForSeconds(waitSeconds);
		LoadMenuStart(parent, tabID, true);
	}


	/// <summary>
	/// True while the screen object exists and is not queued for deletion. inMenu uses it so that a
	/// group root is loaded only once.
	/// </summary>
	public bool IsMenuTask(int tabID)
	{
		return(MenuList.ContainsKey(tabID));
	}


	/// <summary>
	/// Shows screen tabID, sets the header and footer, and loads the group root first when a child
	/// is requested directly. FORMATION_ROOT, GODDESS_ROOT, BRIEFING_ROOT and FRIEND_ROOT also load
	/// their first child, and that child's number becomes Tab. A number with no case only updates
	/// BackTab and Tab.
	/// </summary>
	void inMenu(int tabID, bool bFirst = false)
	{
		// Each call looks up menu_sub_root by name, and every screen and group root is created
		// under it.
		var uiRoot = GameObject.Find("menu_sub_root");
		switch ((Constant.SUB_MENU)tabID)
		{
			case Constant.SUB_MENU.MAP_SELECT:				// クエスト ステージマップ
				// Before the tutorial ends, the map calls DisableFooter(false).
				if (false == SaveData.Data.bTutorialEnd)
				{
					// メニュー無効
					MenuObj.DisableFooter(false);
				}
				// With showEpisodeId 2 the quest map is replaced by the episode 2 rail map. The
				// rail map case sends episode 1 back here, so each setting settles after at most
				// one redirect.
				if (SaveData.Data.showEpisodeId == 2)
				{
					tabID = (int)Constant.SUB_MENU.MENU_RAILMAP_EP2_ROOT;
					inMenu(tabID, bFirst);
				}
				else
				{
					MenuObj.ActiveHeader(true);
					MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_QUEST);
					this.LoadMenuStart(uiRoot, tabID, true);
				}
				break;

			case Constant.SUB_MENU.PARTY_SELECT:				// ダイバー 一覧
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
				LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.POWERUP_ROOT:            // パワーアップルート
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
				// The power-up root loads without an entrance animation, and its children animate
				// in over it.
				LoadMenuStart(uiRoot, tabID, false);
				break;

			case Constant.SUB_MENU.POWERUP_MATERIAL_SELECT:       // 素材ダイバー選択
				// Raises the item bar to y -285. This screen uses showMenu, so revisiting it while
				// its object still exists replays the start trigger instead of doing nothing.
				showItemResources(-285f,ItemResources.ViewType.Default);
				showMenu(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.POWERUP_BASE_SELECT:       // ベースダイバー選択
			case Constant.SUB_MENU.POWERUP_CHECK:
			case Constant.SUB_MENU.POWERUP_EVENT:
			case Constant.SUB_MENU.POWERUP_RESULT:
			case Constant.SUB_MENU.POWERUP_CHECK_PARAM:

				// パワーアップルートをロード
				if (IsMenuTask((int)Constant.SUB_MENU.POWERUP_ROOT) == false)
				{
					LoadMenuStart(uiRoot, (int)Constant.SUB_MENU.POWERUP_ROOT, false);
				}
				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.FORMATION_ROOT:              // 編成選択メニュー
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
				// Loads the formation root without animation and then its check screen, which
				// becomes Tab, so leaving later is handled as leaving a child.
				this.LoadMenuStart(uiRoot, tabID, false);
				tabID = (int)Constant.SUB_MENU.FORMATION_CHECK;
				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.FORMATION_CHECK:
			case Constant.SUB_MENU.FORMATION_LEADER_SELECT:
			case Constant.SUB_MENU.FORMATION_DIVER_SELECT:
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
				// 編成選択メニュー体をロード
				if (IsMenuTask((int)Constant.SUB_MENU.FORMATION_ROOT) == false)
				{
					LoadMenuStart(uiRoot, (int)Constant.SUB_MENU.FORMATION_ROOT, false);
				}

				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.EVOLVE_ROOT:
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
				this.LoadMenuStart(uiRoot, tabID, false);
				break;

			case Constant.SUB_MENU.EVOLVE_BASE_SELECT:
			case Constant.SUB_MENU.EVOLVE_CHECK:
			case Constant.SUB_MENU.EVOLVE_DETAIL:
			case Constant.SUB_MENU.EVOLVE_EVENT:
			case Constant.SUB_MENU.EVOLVE_RESULT:
				if (IsMenuTask((int)Constant.SUB_MENU.EVOLVE_ROOT) == false)
				{
					LoadMenuStart(uiRoot, (int)Constant.SUB_MENU.EVOLVE_ROOT, false);
				}
				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.SHOP_ROOT:
			case Constant.SUB_MENU.EXCHANGE_CARDS_SELECT:
			case Constant.SUB_MENU.SHOP_SELECT:
				// Shop, card exchange and shop select share the shop footer tab and have no shared
				// root.
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_SHOP);
				LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.MENU_NEW_DIVERLIST:
			case Constant.SUB_MENU.MENU_NEW_CSITEMLIST:
			case Constant.SUB_MENU.MENU_NEW_CSOPENSLOT:
				// These list screens sit on the diver footer tab and load on their own, with no
				// root.
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.GACHA_ROOT:              // ガチャ
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_GACHA);
				LoadMenuStart(uiRoot, tabID, false);
				break;

			case Constant.SUB_MENU.GACHA_SELECT:
			case Constant.SUB_MENU.GACHA_STANDBY_ACTION:
			case Constant.SUB_MENU.GACHA_IN_ROOT:
			case Constant.SUB_MENU.GACHA_RESULT_ROOT:
				// ガチャ
				if (IsMenuTask((int)Constant.SUB_MENU.GACHA_ROOT) == false)
				{
					LoadMenuStart(uiRoot, (int)Constant.SUB_MENU.GACHA_ROOT, false);
				}
				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.GODDESS_ROOT:
				// GODDESS_ROOT changes neither the header nor the footer, then loads its select
				// screen as Tab.
				LoadMenuStart(uiRoot, tabID, false);
				tabID = (int)Constant.SUB_MENU.GODDESS_SELECT;
				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.GODDESS_SELECT:
			case Constant.SUB_MENU.GODDESS_PROFILE:
				if (IsMenuTask((int)Constant.SUB_MENU.GODDESS_ROOT) == false)
				{
					LoadMenuStart(uiRoot, (int)Constant.SUB_MENU.GODDESS_ROOT, false);
				}
				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.BRIEFING_ROOT:
				// The briefing root hides the header but leaves the footer as it was; the party
				// check screen becomes Tab.
				MenuObj.ActiveHeader(false);
				LoadMenuStart(uiRoot, tabID, false);
				tabID = (int)Constant.SUB_MENU.BRIEFING_PARTY_CHECK;
				LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.BRIEFING_PARTY_CHECK:
			case Constant.SUB_MENU.BRIEFING_PARTY_SELECT:
			case Constant.SUB_MENU.BRIEFING_FRIEND_SELECT:
				// Before the tutorial ends, these briefing screens call DisableFooter(true), while
				// the map passes false.
				if (false == SaveData.Data.bTutorialEnd)
				{
					MenuObj.DisableFooter(true);
				}
				MenuObj.ActiveHeader(false);
				if (IsMenuTask((int)Constant.SUB_MENU.BRIEFING_ROOT) == false)
				{
					LoadMenuStart(uiRoot, (int)Constant.SUB_MENU.BRIEFING_ROOT, false);
				}
				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.FRIEND_ROOT:
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_FRIEND);
				// The friend root loads with its entrance animation, unlike the other roots, and
				// the friend list then becomes Tab.
				LoadMenuStart(uiRoot, tabID, true);
				tabID = (int)Constant.SUB_MENU.FRIEND_LIST;
				LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.FRIEND_LIST:
			case Constant.SUB_MENU.FRIEND_NOTICE:
			case Constant.SUB_MENU.FRIEND_INVITE:
				MenuObj.ActiveHeader(false);
				if (IsMenuTask((int)Constant.SUB_MENU.FRIEND_ROOT) == false)
				{
					// A friend child requested directly also loads the root with its animation.
					this.LoadMenuStart(uiRoot, (int)Constant.SUB_MENU.FRIEND_ROOT, true);
				}
				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.DC_SHOP_ROOT:
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_SHOP);
				LoadMenuStart(uiRoot, tabID, false);
				break;

			case Constant.SUB_MENU.DC_DIAMOND_VIEW:
			case Constant.SUB_MENU.DC_PACK_VIEW:
				// The diamond and pack views load over the DC shop root, which is created silently
				// first when missing.
				if (IsMenuTask((int)Constant.SUB_MENU.DC_SHOP_ROOT) == false)
				{
					LoadMenuStart(uiRoot, (int)Constant.SUB_MENU.DC_SHOP_ROOT, false);
				}
				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.HOME_ROOT:
				MenuObj.ActiveHeader(true);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_HOME);
				LoadMenuStart(uiRoot, tabID, true);
				break;
			case Constant.SUB_MENU.TUTORIAL_LOADING:
				// The tutorial loading screen leaves the header untouched and loads after half a
				// second.
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);

				// とりあえずディレイ入れ込む
				this.StartCoroutine(this.WaitAndLoadMenu(0.5f, uiRoot, tabID));
				break;

			case Constant.SUB_MENU.CRO_PRO_LIST:
            case Constant.SUB_MENU.CRO_PRO_APP:
			case Constant.SUB_MENU.CRO_PRO_ACHIEVE_REWARD:
				// The collaboration screens load only when GAME_CONFIG.enabledCroProCollaboration
				// equals 1. With another value nothing is created, but Tab still takes the number.
				// outMenu applies the same test when leaving.
				if(SCAPI_Config.Data.GAME_CONFIG.enabledCroProCollaboration == 1)
				{
					MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
					// とりあえずディレイ入れ込む
					this.StartCoroutine(this.WaitAndLoadMenu(0.5f, uiRoot, tabID));
				}
				break;

			case Constant.SUB_MENU.MENU_SELECT:
			case Constant.SUB_MENU.PRESENTBOX_ROOT:
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
				LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.MENU_ITEMSVIEW:
			case Constant.SUB_MENU.MENU_GALLERY:
			case Constant.SUB_MENU.MENU_EVENT_GALLERY:
			case Constant.SUB_MENU.MENU_CAMPAIGN:
			case Constant.SUB_MENU.MENU_USERNAMECHANGE:
			case Constant.SUB_MENU.MENU_INVITECODEINPUT:
			case Constant.SUB_MENU.MENU_DATATRANSFER:
			case Constant.SUB_MENU.MENU_OPTION:
			case Constant.SUB_MENU.MENU_LOGIN_BONUS:
			case Constant.SUB_MENU.MENU_SCENARIO_GALLERY:
			case Constant.SUB_MENU.MENU_SCENARIO_GALLERY_DETAIL:
				// These option screens hide the header and keep the footer as it is.
				MenuObj.ActiveHeader(false);
				LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.MENU_MISSION:
				MenuObj.ActiveHeader(false);
				LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.MENU_SPECIAL_ROOT:
				// The special root shows the header and loads silently; its children animate in
				// over it.
				MenuObj.ActiveHeader(true);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
				this.LoadMenuStart(uiRoot, tabID, false);
				break;

			case Constant.SUB_MENU.MENU_SPECIAL_SELECT:
			case Constant.SUB_MENU.MENU_SPECIAL_LEVEL:
			case Constant.SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION:
			case Constant.SUB_MENU.MENU_SPECIAL_TOP:
			case Constant.SUB_MENU.MENU_SUBSTORY_ROOT:
			case Constant.SUB_MENU.MENU_SUBSTORY_LEVEL:
				if (IsMenuTask((int)Constant.SUB_MENU.MENU_SPECIAL_ROOT) == false)
				{
					LoadMenuStart(uiRoot, (int)Constant.SUB_MENU.MENU_SPECIAL_ROOT, false);
				}
				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT:
				// The score ranking root loads silently, and its header and list screens load over
				// it.
				MenuObj.ActiveHeader(false);
				LoadMenuStart(uiRoot, tabID, false);
				break;

			case Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER:
			case Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD:
				if (IsMenuTask((int)Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT) == false)
				{
					LoadMenuStart(uiRoot, (int)Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT, false);
				}
				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT:
			case Constant.SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_OLD:
			case Constant.SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST:
			case Constant.SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST_OLD:
			case Constant.SUB_MENU.MENU_SCORE_RANKING_REWARD:
				if (IsMenuTask((int)Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT) == false)
				{
					LoadMenuStart(uiRoot, (int)Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT, false);
				}
				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.MENU_SPECIAL_RANKING_ROOT:
			case Constant.SUB_MENU.MENU_SPECIAL_RANKING_DETAIL:
			case Constant.SUB_MENU.MENU_SPECIAL_RANKING_REWARD:
			case Constant.SUB_MENU.MENU_SPECIAL_PAST_RANKING:
			case Constant.SUB_MENU.MENU_SPECIAL_RANKING_RECOLLECTION:
				// Only the special ranking root goes through checkTutorial; the other special
				// ranking screens load at once.
				if (tabID == (int)Constant.SUB_MENU.MENU_SPECIAL_RANKING_ROOT)
				{
					this.StartCoroutine(this.checkTutorial(uiRoot, tabID));
				}
				else
				{
					MenuObj.ActiveHeader(false);
					MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
					LoadMenuStart(uiRoot, tabID, true);
				}
				break;

			case Constant.SUB_MENU.MENU_POINT_RANKING:
			case Constant.SUB_MENU.MENU_POINT_REWARD:
			case Constant.SUB_MENU.MENU_CHALLENGE_LIST:
				// These screens leave the header and footer unchanged.
				this.LoadMenuStart(uiRoot, tabID, true);
				break;

			case Constant.SUB_MENU.MENU_RAILMAP_EP2_ROOT:
				if (SaveData.Data.showEpisodeId == 1)
				{
					tabID = (int)Constant.SUB_MENU.MAP_SELECT;
					inMenu(tabID, bFirst);
				}
				else
				{
					MenuObj.ActiveHeader(true);
					MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_QUEST);
					this.LoadMenuStart(uiRoot, tabID, true);
				}
				break;
		}

		// The old and new numbers are recorded last, so Tab holds the redirected number, for
		// example FORMATION_CHECK after a request for FORMATION_ROOT.
		this.BackTab = this.Tab;
		this.Tab = tabID;
	}


	/// <summary>
	/// Destroys every queued object and empties the list. Only a non-empty batch counts toward the
	/// unload countdown. With CASH_COUNT_MAX at 10, the tenth such batch calls
	/// Resources.UnloadUnusedAssets and resets the count to 10.
	/// </summary>
	void deleteTab()
	{
		if (this.deleteList.Count > 0)
		{
			for (int ix = 0; ix < this.deleteList.Count; ix++)
			{
				Destroy(this.deleteList[ix]);
			}
			if ((this.CashCount -= 1) <= 0)
			{
				Resources.UnloadUnusedAssets();
				this.CashCount = CASH_COUNT_MAX;
			}
		}
		this.deleteList.Clear();
	}


	/// <summary>
	/// Plays the exit of outTab and moves its object from MenuList to deleteList, and inTab decides
	/// whether a shared group root stays. Group membership is tested by ranges of Constant.SUB_MENU
	/// numbers, so these tests depend on each group being numbered in one run from its root. Does
	/// nothing when outTab has no live object.
	/// </summary>
	void outMenu(int outTab, int inTab)
	{
		if (MenuList.ContainsKey(outTab) == false)
			return;

		switch ((Constant.SUB_MENU)outTab)
		{
			case Constant.SUB_MENU.MAP_SELECT:				// クエスト ステージマップ
			case Constant.SUB_MENU.PARTY_SELECT:				// ダイバー 一覧
				// Besides the end trigger, the map also sets hideMenu. Leaving either the map or
				// the diver list hides the shared diver scroll view.
				if (outTab == (int)Constant.SUB_MENU.MAP_SELECT)
				{
					MenuUtil.SetBool(MenuList[outTab], null, "hideMenu", true);
				}
				MenuUtil.SetTrigger(MenuList[outTab], null, "end");
				this.deleteList.Add(MenuList[outTab]);
				this.MenuList.Remove(outTab);
				this.DiverScrollView.Hide();
				break;

			case Constant.SUB_MENU.POWERUP_ROOT:                // パワーアップルート
				// Leaving the power-up root for one of its own screens keeps it. Any other
				// destination queues it without an end animation.
				if ((inTab >= (int)Constant.SUB_MENU.POWERUP_ROOT) && (inTab <= (int)Constant.SUB_MENU.POWERUP_RESULT))
				{
					// ok not do.
				}
				else if (inTab == (int)Constant.SUB_MENU.POWERUP_CHECK_PARAM)
				{
					// ok not do.
				}
				else
				{
					this.deleteList.Add(MenuList[outTab]);
					this.MenuList.Remove(outTab);
				}
				break;

			case Constant.SUB_MENU.POWERUP_BASE_SELECT:           // パワーアップ ベースダイバー選択
			case Constant.SUB_MENU.POWERUP_CHECK:               // パワーアップ 確認
			case Constant.SUB_MENU.POWERUP_MATERIAL_SELECT:	   // パワーアップ 素材ダイバー選択
			case Constant.SUB_MENU.POWERUP_EVENT:			   // パワーアップ イベント
			case Constant.SUB_MENU.POWERUP_RESULT:			   // パワーアップ 結果
			case Constant.SUB_MENU.POWERUP_CHECK_PARAM:
				MenuUtil.SetTrigger(MenuList[outTab], null, "end");
				this.deleteList.Add(MenuList[outTab]);
				this.MenuList.Remove(outTab);
				// Leaving base select calls Menu.Instance.ResetNewFlag.
				if (outTab == (int)Constant.SUB_MENU.POWERUP_BASE_SELECT)
				{
					Menu.Instance.ResetNewFlag();
				}

				if ((inTab >= (int)Constant.SUB_MENU.POWERUP_ROOT) && (inTab <= (int)Constant.SUB_MENU.POWERUP_RESULT))
				{
					// ok not do.
				}
				else if (inTab == (int)Constant.SUB_MENU.POWERUP_CHECK_PARAM)
				{
					// ok not do.
				}
				else
				{
					// Leaving the power-up group also queues a material select screen that is
					// still live, drops the root, and sets MenuPowerUpRoot.BaseDiverIndex to -1,
					// so the next visit starts with no base diver. The root must be live here,
					// which inMenu ensures when it loads a child.
					this.CheckMaterialSelect();
					this.deleteList.Add(MenuList[(int)Constant.SUB_MENU.POWERUP_ROOT]);
					this.MenuList.Remove((int)Constant.SUB_MENU.POWERUP_ROOT);
					MenuPowerUpRoot.BaseDiverIndex = -1;
				}
				break;

			case Constant.SUB_MENU.FORMATION_ROOT:			   // 一括編成ルート
			case Constant.SUB_MENU.FORMATION_CHECK:			   // 一括編成確認
			case Constant.SUB_MENU.FORMATION_LEADER_SELECT:    // 編成パーティーリーダー選択
			case Constant.SUB_MENU.FORMATION_DIVER_SELECT:		   // 一括編成ダイバー
				// Before the check screen leaves, the root's MenuFormationRoot receives EndStart.
				if (outTab == (int)Constant.SUB_MENU.FORMATION_CHECK) 
				{
					var menu = this.MenuList[(int)Constant.SUB_MENU.FORMATION_ROOT];
					if (null != menu)
					{
						var formationComp = menu.GetComponent<MenuFormationRoot>();
						formationComp.EndStart();
					}
				}

				this.DiverScrollView.Hide();
				MenuUtil.SetTrigger(MenuList[outTab], null, "end");
				this.deleteList.Add(MenuList[outTab]);
				this.MenuList.Remove(outTab);
				if (outTab == (int)Constant.SUB_MENU.FORMATION_DIVER_SELECT)
				{
					Menu.Instance.ResetNewFlag();
				}
				// A move to a screen inside FORMATION_ROOT..FORMATION_DIVER_SELECT keeps the root
				// and sends nothing.
				if ((inTab >= (int)Constant.SUB_MENU.FORMATION_ROOT) && (inTab <= (int)Constant.SUB_MENU.FORMATION_DIVER_SELECT))
				{
					// ok not do.
				}
				else
				{
					// Party and element leader edits are sent and saved only when leaving the whole
					// formation group, not when moving between its screens. Briefing sends the parties too.
					SaveData.RequestPartyAllUpdate();
					// The element leaders are joined with colons; for example, a leader list of 3,
					// 7 and 12 is sent as the text 3:7:12.
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.ELEMENT_LEADER_UPDATE, string.Join(":", SaveData.GetElementLeader()));
					// Saves locally after both requests are queued, then queues the root.
					SaveData.Save();
					this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.FORMATION_ROOT]);
					this.MenuList.Remove((int)Constant.SUB_MENU.FORMATION_ROOT);
				}
				break;

			case Constant.SUB_MENU.SHOP_ROOT:
			case Constant.SUB_MENU.EXCHANGE_CARDS_SELECT:
			case Constant.SUB_MENU.SHOP_SELECT:
			case Constant.SUB_MENU.MENU_NEW_DIVERLIST:
			case Constant.SUB_MENU.MENU_NEW_CSITEMLIST:
			case Constant.SUB_MENU.MENU_NEW_CSOPENSLOT:
				MenuUtil.SetTrigger(MenuList[outTab], null, "end");
				this.DiverScrollView.Hide();
				this.deleteList.Add(MenuList[outTab]);
				this.MenuList.Remove(outTab);
				break;

			case Constant.SUB_MENU.EVOLVE_ROOT:
				// Applies the same keep-or-drop rule to the evolve root, over the range
				// EVOLVE_ROOT..EVOLVE_RESULT.
				if ((inTab >= (int)Constant.SUB_MENU.EVOLVE_ROOT) && (inTab <= (int)Constant.SUB_MENU.EVOLVE_RESULT))
				{
					// ok not do.
				}
				else
				{
					this.deleteList.Add(MenuList[outTab]);
					this.MenuList.Remove(outTab);
				}
				break;

			case Constant.SUB_MENU.EVOLVE_BASE_SELECT:
			case Constant.SUB_MENU.EVOLVE_CHECK:
			case Constant.SUB_MENU.EVOLVE_DETAIL:
			case Constant.SUB_MENU.EVOLVE_EVENT:
			case Constant.SUB_MENU.EVOLVE_RESULT:
				MenuUtil.SetTrigger(MenuList[outTab], null, "end");
				this.deleteList.Add(MenuList[outTab]);
				this.MenuList.Remove(outTab);
				// Leaving the evolve check screen calls ResetNewFlag. Leaving the whole group also
				// resets MenuEvolveRoot.BaseDiverIndex to -1.
				if (outTab == (int)Constant.SUB_MENU.EVOLVE_CHECK)
				{
					Menu.Instance.ResetNewFlag();
				}
				if ((inTab >= (int)Constant.SUB_MENU.EVOLVE_ROOT) && (inTab <= (int)Constant.SUB_MENU.EVOLVE_RESULT))
				{
					// ok not do.
				}
				else
				{
					this.deleteList.Add(MenuList[(int)Constant.SUB_MENU.EVOLVE_ROOT]);
					this.MenuList.Remove((int)Constant.SUB_MENU.EVOLVE_ROOT);
					MenuEvolveRoot.BaseDiverIndex = -1;
				}
				break;

			case Constant.SUB_MENU.GACHA_ROOT:            // ガチャ
				if ((inTab >= (int)Constant.SUB_MENU.GACHA_ROOT) && (inTab <= (int)Constant.SUB_MENU.GACHA_RESULT_ROOT))
				{
					// ok not do.
				}
				else
				{
					this.deleteList.Add(MenuList[outTab]);
					this.MenuList.Remove(outTab);
				}
				break;

			case Constant.SUB_MENU.GACHA_SELECT:
			case Constant.SUB_MENU.GACHA_STANDBY_ACTION:
			case Constant.SUB_MENU.GACHA_IN_ROOT:
			case Constant.SUB_MENU.GACHA_RESULT_ROOT:
				MenuUtil.SetTrigger(MenuList[outTab], null, "end");
				this.deleteList.Add(MenuList[outTab]);
				this.MenuList.Remove(outTab);

				if ((inTab >= (int)Constant.SUB_MENU.GACHA_ROOT) && (inTab <= (int)Constant.SUB_MENU.GACHA_RESULT_ROOT))
				{
					// ok not do.
				}
				else
				{
					var gachaRoot = this.MenuList[(int)Constant.SUB_MENU.GACHA_ROOT];
					// Before it is queued, the gacha root receives hideView through SendMessage,
					// which calls that method on each script of the root object that defines it.
					gachaRoot.SendMessage("hideView");
					this.deleteList.Add(gachaRoot);
					this.MenuList.Remove((int)Constant.SUB_MENU.GACHA_ROOT);
				}
				break;

			case Constant.SUB_MENU.GODDESS_ROOT:
			case Constant.SUB_MENU.GODDESS_SELECT:
			case Constant.SUB_MENU.GODDESS_PROFILE:
				// In the goddess group, the end trigger fires for the leaving screen whichever
				// member it is.
				MenuUtil.SetTrigger(MenuList[outTab], null, "end");
				this.deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);

				if ((inTab >= (int)Constant.SUB_MENU.GODDESS_ROOT) && (inTab <= (int)Constant.SUB_MENU.GODDESS_PROFILE))
				{
					// ok not do.
				}
				else
				{
					this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.GODDESS_ROOT]);
					this.MenuList.Remove((int)Constant.SUB_MENU.GODDESS_ROOT);
				}
				break;

			case Constant.SUB_MENU.BRIEFING_ROOT:            // ブリーフィング
			case Constant.SUB_MENU.BRIEFING_PARTY_CHECK:        // ブリーフィング編成
			case Constant.SUB_MENU.BRIEFING_PARTY_SELECT:        // ブリーフィング編成
			case Constant.SUB_MENU.BRIEFING_FRIEND_SELECT:        // ブリーフィング編成
				// Before the party select screen leaves, the briefing root's DiverSelect component
				// receives EndStart.
				if (outTab == (int)Constant.SUB_MENU.BRIEFING_PARTY_SELECT)
				{
					var menu = this.MenuList[(int)Constant.SUB_MENU.BRIEFING_ROOT];
					if (null != menu)
					{
						var briefingComp = menu.GetComponent<DiverSelect>();
						briefingComp.EndStart();
					}
				}
				MenuUtil.SetTrigger(MenuList[outTab], null, "end");
				this.deleteList.Add(MenuList[outTab]);
				this.MenuList.Remove(outTab);
				if (outTab == (int)Constant.SUB_MENU.BRIEFING_FRIEND_SELECT)
				{
					Menu.Instance.ResetNewFlag();
				}

				// Leaving the briefing range sends the party update and saves, as the formation
				// group does, but without the element leader request.
				if ((inTab >= (int)Constant.SUB_MENU.BRIEFING_ROOT) && (inTab <= (int)Constant.SUB_MENU.BRIEFING_PARTY_SELECT))
				{
					// ok not do.
				}
				else
				{
					this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.BRIEFING_ROOT]);
					this.MenuList.Remove((int)Constant.SUB_MENU.BRIEFING_ROOT);
					SaveData.RequestPartyAllUpdate();
					SaveData.Save();
				}
				break;

			case Constant.SUB_MENU.FRIEND_ROOT:
			case Constant.SUB_MENU.FRIEND_LIST:
			case Constant.SUB_MENU.FRIEND_NOTICE:
			case Constant.SUB_MENU.FRIEND_INVITE:
				// Friend screens leave by clearing their switch bool, matching how LoadMenuStart
				// brought them in. The friend root is cleared the same way when the destination
				// lies outside FRIEND_ROOT..FRIEND_INVITE.
				MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
				this.deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				if ((inTab >= (int)Constant.SUB_MENU.FRIEND_ROOT) && (inTab <= (int)Constant.SUB_MENU.FRIEND_INVITE))
				{
					// ok not do.
				}
				else
				{
					MenuUtil.SetBool(MenuList[(int)Constant.SUB_MENU.FRIEND_ROOT], null, "switch", false);
					this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.FRIEND_ROOT]);
					this.MenuList.Remove((int)Constant.SUB_MENU.FRIEND_ROOT);
				}
				break;

			case Constant.SUB_MENU.DC_SHOP_ROOT:
				// The DC shop root stays for any destination from DC_SHOP_ROOT to DC_PACK_VIEW.
				if ((inTab >= (int)Constant.SUB_MENU.DC_SHOP_ROOT) && (inTab <= (int)Constant.SUB_MENU.DC_PACK_VIEW))
				{
					// ok not do.
				}
				else
				{
					this.deleteList.Add(MenuList[outTab]);
					this.MenuList.Remove(outTab);
				}
				break;

			case Constant.SUB_MENU.DC_DIAMOND_VIEW:
			case Constant.SUB_MENU.DC_PACK_VIEW:
				// The pack view exits through its switch bool, and the diamond view through the
				// end trigger.
				if (outTab == (int)Constant.SUB_MENU.DC_PACK_VIEW)
				{
					MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
				}
				else
				{
					MenuUtil.SetTrigger(MenuList[outTab], null, "end");
				}
				this.deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				// This range starts above DC_SHOP_ROOT, so going from a view back to the DC shop
				// root also queues the root. LoadMenuStart then finds no key and creates a fresh
				// root for the new screen.
				if ((inTab > (int)Constant.SUB_MENU.DC_SHOP_ROOT) && (inTab <= (int)Constant.SUB_MENU.DC_PACK_VIEW))
				{
					// ok not do.
				}
				else
				{
					this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.DC_SHOP_ROOT]);
					this.MenuList.Remove((int)Constant.SUB_MENU.DC_SHOP_ROOT);
				}
				break;

			case Constant.SUB_MENU.HOME_ROOT:
				// The home screen leaves by clearing its switch bool and has no root to consider.
				MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
				this.deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				break;

			case Constant.SUB_MENU.TUTORIAL_LOADING:
				// Queues seven ServerClient requests, from PLAYER_INFO to USER_ITEM_LIST, before
				// the end trigger. Update then waits while the client is busy before it loads the
				// next screen.
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PLAYER_INFO);
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_HISTORY);
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CUSTOM_SKILL_LIST);
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_ITEM_LIST);
				MenuUtil.SetTrigger(MenuList[outTab], null, "end");
				this.deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				break;
			
			case Constant.SUB_MENU.CRO_PRO_LIST:
            case Constant.SUB_MENU.CRO_PRO_APP:
			case Constant.SUB_MENU.CRO_PRO_ACHIEVE_REWARD:
				// Uses the same config flag as inMenu; with the flag off, nothing was created for
				// these screens.
				if(SCAPI_Config.Data.GAME_CONFIG.enabledCroProCollaboration == 1)
				{
					MenuUtil.SetTrigger(MenuList[outTab], null, "end");
					this.deleteList.Add(this.MenuList[outTab]);
					this.MenuList.Remove(outTab);
				}
				break;
			
			// These option and box screens have no root and leave by clearing their switch bool.
			case Constant.SUB_MENU.MENU_SELECT:
            case Constant.SUB_MENU.MENU_ITEMSVIEW:
            case Constant.SUB_MENU.MENU_GALLERY:
            case Constant.SUB_MENU.MENU_EVENT_GALLERY:
            case Constant.SUB_MENU.PRESENTBOX_ROOT:
            case Constant.SUB_MENU.MENU_CAMPAIGN:
            case Constant.SUB_MENU.MENU_USERNAMECHANGE:
            case Constant.SUB_MENU.MENU_INVITECODEINPUT:
            case Constant.SUB_MENU.MENU_DATATRANSFER:
            case Constant.SUB_MENU.MENU_OPTION:
            case Constant.SUB_MENU.MENU_LOGIN_BONUS:
            case Constant.SUB_MENU.MENU_MISSION:
            case Constant.SUB_MENU.MENU_SCENARIO_GALLERY:
            case Constant.SUB_MENU.MENU_SCENARIO_GALLERY_DETAIL:
				// メニュートップで終了組
				MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
				this.deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				break;

			case Constant.SUB_MENU.MENU_SPECIAL_ROOT:
				// The special root stays while the destination is any screen that
				// IsSpecialMenuRoot accepts.
				if (!IsSpecialMenuRoot(inTab))
				{
					this.deleteList.Add(this.MenuList[outTab]);
					this.MenuList.Remove(outTab);
				}
				break;

			case Constant.SUB_MENU.MENU_SPECIAL_SELECT:
			case Constant.SUB_MENU.MENU_SPECIAL_LEVEL:
			case Constant.SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION:
			case Constant.SUB_MENU.MENU_SPECIAL_TOP:
			case Constant.SUB_MENU.MENU_SUBSTORY_ROOT:
			case Constant.SUB_MENU.MENU_SUBSTORY_LEVEL:
				// Records whether the root was already queued in this call, so the web view rule
				// below does not queue it a second time.
				bool isDeleteSpecialMenuRoot = false;
				MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
				this.deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				if (!IsSpecialMenuRoot(inTab))
				{
					this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.MENU_SPECIAL_ROOT]);
					this.MenuList.Remove((int)Constant.SUB_MENU.MENU_SPECIAL_ROOT);
					isDeleteSpecialMenuRoot = true;
				}

				// With isWebViewSpecial set, the root is dropped even for a special destination.
				// The flag is cleared whether or not the root was still live.
				if (isWebViewSpecial)
				{
					isWebViewSpecial = false;
					if (this.MenuList.ContainsKey((int)Constant.SUB_MENU.MENU_SPECIAL_ROOT) && !isDeleteSpecialMenuRoot)
					{
						this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.MENU_SPECIAL_ROOT]);
						this.MenuList.Remove((int)Constant.SUB_MENU.MENU_SPECIAL_ROOT);
					}
				}
				break;

			case Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT:
				// Leaving the score ranking root for a screen outside ROOT..RANKINGLIST_OLD also
				// takes down whichever header is live, current or past, and then the root.
				if ((inTab < (int)Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT) || (inTab > (int)Constant.SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST_OLD))
				{
					if (IsMenuTask((int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER))
					{
						MenuUtil.SetBool(MenuList[(int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER], null, "switch", false);
						this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER]);
						this.MenuList.Remove((int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER);
					}
					if (IsMenuTask((int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD))
					{
						MenuUtil.SetBool(MenuList[(int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD], null, "switch", false);
						this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD]);
						this.MenuList.Remove((int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD);
					}
					this.deleteList.Add(MenuList[outTab]);
					this.MenuList.Remove(outTab);
				}
				break;

			case Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER:
			case Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD:
				// A header leaving for a screen outside the group removes itself and the root.
				// Inside the group nothing is removed, so the header stays live.
				if ((inTab < (int)Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT) || (inTab > (int)Constant.SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST_OLD))
				{
					if (IsMenuTask(outTab))
					{
						MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
						this.deleteList.Add(this.MenuList[outTab]);
						this.MenuList.Remove(outTab);
					}
					this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT]);
					this.MenuList.Remove((int)Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT);
				}
				break;

			case Constant.SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT:
			case Constant.SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_OLD:
			case Constant.SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST:
			case Constant.SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST_OLD:
			case Constant.SUB_MENU.MENU_SCORE_RANKING_REWARD:
				MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
				this.deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				// A destination of -1 comes from CloseActiveMenu. In that case only the leaving
				// screen goes, and the root and headers stay.
				if (inTab != -1)
				{
					// For a destination outside ROOT..REWARD, the live headers and the root are
					// all queued in this one call, together with the leaving screen.
					if ((inTab < (int)Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT) || (inTab > (int)Constant.SUB_MENU.MENU_SCORE_RANKING_REWARD))
					{
						if (IsMenuTask((int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER))
						{
							MenuUtil.SetBool(MenuList[(int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER], null, "switch", false);
							this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER]);
							this.MenuList.Remove((int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER);
						}
						if (IsMenuTask((int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD))
						{
							MenuUtil.SetBool(MenuList[(int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD], null, "switch", false);
							this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD]);
							this.MenuList.Remove((int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD);
						}
						this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT]);
						this.MenuList.Remove((int)Constant.SUB_MENU.MENU_SCORE_RANKING_ROOT);
					}
					else if ((inTab == (int)Constant.SUB_MENU.MENU_SCORE_RANKING_REWARD)
						|| (inTab == (int)Constant.SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT)
						|| (inTab == (int)Constant.SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_OLD))
					{
						if (IsMenuTask((int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER))
						{
							MenuUtil.SetBool(MenuList[(int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER], null, "switch", false);
							this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER]);
							this.MenuList.Remove((int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER);
						}
						if (IsMenuTask((int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD))
						{
							MenuUtil.SetBool(MenuList[(int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD], null, "switch", false);
							this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD]);
							this.MenuList.Remove((int)Constant.SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD);
						}
					}
				}
				break;

			case Constant.SUB_MENU.MENU_SPECIAL_RANKING_ROOT:
			case Constant.SUB_MENU.MENU_SPECIAL_RANKING_DETAIL:
			case Constant.SUB_MENU.MENU_SPECIAL_RANKING_REWARD:
			case Constant.SUB_MENU.MENU_SPECIAL_PAST_RANKING:
			case Constant.SUB_MENU.MENU_SPECIAL_RANKING_RECOLLECTION:
			case Constant.SUB_MENU.MENU_POINT_RANKING:
			case Constant.SUB_MENU.MENU_POINT_REWARD:
			case Constant.SUB_MENU.MENU_CHALLENGE_LIST:
				// These ranking, point and challenge screens have no root and leave by clearing
				// their switch bool.
				MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
				this.deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				break;

			case Constant.SUB_MENU.MENU_RAILMAP_EP2_ROOT:
				// The rail map clears switch and sets hideMenu before it is queued.
				MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
				MenuUtil.SetBool(MenuList[outTab], null, "hideMenu", true);				
				this.deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				break;
		}
	}


	public void CheckMaterialSelect()
	{
		// Queues the power-up material select screen if it is still live. outMenu calls this when
		// the power-up group is left.
		if (MenuList.ContainsKey((int)Constant.SUB_MENU.POWERUP_MATERIAL_SELECT) == true)
		{
			this.deleteList.Add(this.MenuList[(int)Constant.SUB_MENU.POWERUP_MATERIAL_SELECT]);
			this.MenuList.Remove((int)Constant.SUB_MENU.POWERUP_MATERIAL_SELECT);
		}
	}

	private bool IsSpecialMenuRoot(int inTab)
	{
		// Lists the screens that keep the special root alive: the root, its select and level
		// screens, the recollection level, the top screen and both substory screens.
		switch ((Constant.SUB_MENU)inTab)
		{
		case Constant.SUB_MENU.MENU_SPECIAL_ROOT:
		case Constant.SUB_MENU.MENU_SPECIAL_SELECT:
		case Constant.SUB_MENU.MENU_SPECIAL_LEVEL:
		case Constant.SUB_MENU.MENU_SUBSTORY_ROOT:
		case Constant.SUB_MENU.MENU_SUBSTORY_LEVEL:
		case Constant.SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION:
		case Constant.SUB_MENU.MENU_SPECIAL_TOP:
			return(true);
		}
		return(false);
	}
	/// <summary>
	/// ポップアップ表示 生成
	/// </summary>
	/// <param name="popID">Constant.POPUP_XXXX</param>
	/// <returns></returns>
	public PopupParts OpenPopup(int popID, string param = null, bool selfClose = false)
	{
		// Only one popup may be open. While bPopupActive is set, the call returns null and creates
		// nothing.
		if (bPopupActive)
		{
			return null;
		}
		// The popup goes under menu_sub_root. On success the slot is marked busy and the new
		// object's PopupParts is returned, which is null if that object has no such component.
		if (MPopup.CreatePopup(GameObject.Find("menu_sub_root"), popID, false, param))
		{
			bPopupActive = true;

			if (selfClose)
			{
				// For popup numbers 14 and 15 with selfClose, the close button of the
				// webview(Clone) object, found by a path relative to the popup, is wired to
				// ClosePopupDelegate and enabled.
				if (popID == 14 || popID == 15)
				{
					GameObject webview = MPopup.Object.transform.Find ("../webview(Clone)").gameObject;
					var button = webview.transform.Find ("pos/btn_close").GetComponent<ButtonObject>();
					if (button != null)
					{
						button.callBack = ClosePopupDelegate;
						button.enableBack();
					}
				}
			}
			return(MPopup.Object.GetComponent<PopupParts>());
		}
		return(null);
	}

	/// <summary>
	/// 獲得オーバーダイブポップアップ
	/// </summary>
	/// <returns></returns>
	public GetOverDiveSkillPopup OpenGetOverDiveSkillPopup(string param = null)
	{

		if (bPopupActive)
		{
			return null;
		}
		// Uses the same guard as OpenPopup, always with popup number 21, and returns the
		// GetOverDiveSkillPopup component.
		if (MPopup.CreatePopup(GameObject.Find("menu_sub_root"), 21, false, param))
		{
			bPopupActive = true;
			return(MPopup.Object.GetComponent<GetOverDiveSkillPopup>());
		}
		return(null);
	}


	/// <summary>
	/// ポップアップ表示 強制生成
	/// </summary>
	/// <param name="popID">Constant.POPUP_XXXX</param>
	/// <returns></returns>
	public PopupParts ForceOpenPopup(int popID, string param = null, bool selfClose = false)
	{
		// Clears the busy flag first, so OpenPopup proceeds even while another popup is recorded.
		// This method does not close the earlier popup itself.
		this.bPopupActive = false;
		return(this.OpenPopup(popID, param, selfClose));
	}


	/// <summary>
	/// ポップアップ表示 終了
	/// </summary>
	/// <returns></returns>
	public void ClosePopup()
	{
		// Does nothing while no popup is recorded. bPopupActive is not cleared here; it changes
		// only when Update copies MPopup.Update's result or an open call sets it.
		if (bPopupActive == false)	return;

		if (MPopup != null)
			MPopup.ClosePopup();
	}

	/// <summary>
	/// ポップアップ表示 終了(デリゲート用)
	/// </summary>
	/// <returns></returns>
	/// <param name="idx">buttonIndex</param>
	/// <param name="param">param</param>
	public void ClosePopupDelegate(int idx, int param)
	{
		// Closes first, then plays the system NG button sound.
		this.ClosePopup();
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}
	
	
	// ダイバー選択スクロールビュー
	public bool OpenProfileUserIndex(int diverIndex, bool bScrollSide = true, bool lockDisp = true,  DiverProfileWindow.callbackProfile callback = null)
	{
		// Shows the owned diver at diverIndex in popup number 3 under menu_sub_root/scroll_side,
		// passes bScrollSide to CreatePopup, and points the side scroller at the same index.
		// Returns false when a popup is recorded or creation fails.
		if (bPopupActive)	return(false);
		GameObject sideScrollView = GameObject.Find ("menu_sub_root/scroll_side");
		if (MPopup.CreatePopup( sideScrollView , 3, bScrollSide))
		{
			bPopupActive = true;
			
			// ポップアップ構成
			var DiverProfileWindow = MPopup.Object.GetComponent<DiverProfileWindow>();
			// The saved info of the diver is combined with RootController's master data for its
			// DiverID to build the profile.
			var diverInfo = SaveData.GetDiverInfoIndex(diverIndex);
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
			DiverProfile diverProfile = DiverProfileWindow.makeDiverProfileWithDiverInfoData(diverInfo, diverData);
			DiverProfileWindow.initWithDiverProfile(diverProfile);
			
			// callback 設定
			if(null == callback)
			{
				// Without a callback, the window gets callBackProfile, which only closes the
				// popup.
				DiverProfileWindow.callBack = callBackProfile;
			}
			else
			{
				DiverProfileWindow.callBack = callback;
			}
			
			
			// side view 更新
			var scroller = sideScrollView.GetComponent<DiverProfileScroller>();
			scroller.SetDiverIndex(diverIndex, MPopup);
			return true;
		}
		return(false);
	}

	// ダイバー選択スクロールビュー
	public void OpenProfileUserIndex_AddPowerup(int diverIndex, int curMenuID, bool lockDisp = true,  DiverProfileWindow.callbackProfile callback = null)
	{
		// Works like OpenProfileUserIndex, but always passes true as the side scroll flag, passes
		// the current menu on, and may add power-up and evolve buttons.
		if (bPopupActive)	return;
		GameObject sideScrollView = GameObject.Find ("menu_sub_root/scroll_side");
		if (MPopup.CreatePopup( sideScrollView , 3, true))
		{
			bPopupActive = true;

			// ポップアップ構成
			var DiverProfileWindow = MPopup.Object.GetComponent<DiverProfileWindow>();
			var diverInfo = SaveData.GetDiverInfoIndex(diverIndex);
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
			DiverProfile diverProfile = DiverProfileWindow.makeDiverProfileWithDiverInfoData(diverInfo, diverData);
			DiverProfileWindow.initWithDiverProfile(diverProfile);

			// callback 設定
			if(null == callback)
			{
				DiverProfileWindow.callBack = callBackProfile;
			}
			else
			{
				DiverProfileWindow.callBack = callback;
			}

			// 種類系統ダイバーならボタン表示
			if (MenuUtil.isDiverCategory(diverInfo.DiverID, 1) == true)
			{
				// 強化ボタン
				if ((MenuUtil.canPowerup(diverIndex) == true) && (IsMenuTask((int)Constant.SUB_MENU.POWERUP_ROOT) == false))
				{
					DiverProfileWindow.setDiverPowerup(true, curMenuID);
				}	
				// 進化ボタン
				if ((MenuUtil.IsEvolve(diverIndex) == true) && (IsMenuTask((int)Constant.SUB_MENU.EVOLVE_ROOT) == false))
				{
					DiverProfileWindow.setDiverEvolve(true, curMenuID);
				}
				
			}
				
			// side view 更新
			var scroller = sideScrollView.GetComponent<DiverProfileScroller>();
			scroller.SetDiverIndex(diverIndex, MPopup,curMenuID);
		}
	}

	// ダイバー選択スクロールビュー
	public void OpenProfileUserInventoryID_AddPowerup(int inventoryid, int curMenuID, bool bScrollSide = true, DiverProfileWindow.callbackProfile callback = null)
	{
		if (bPopupActive)	return;
		GameObject sideScrollView = GameObject.Find ("menu_sub_root/scroll_side");
		// side view 更新
		if (MPopup.CreatePopup( sideScrollView , 3, bScrollSide))
		{
			bPopupActive = true;
			// The inventory ID is converted to a list index only after the popup exists. The rest
			// follows OpenProfileUserIndex_AddPowerup, except that the side scroller is updated
			// only when bScrollSide is true.
			var diverIndex = SaveData.DiverInventoryIDToIndex(inventoryid);

			// ポップアップ構成
			var DiverProfileWindow = MPopup.Object.GetComponent<DiverProfileWindow>();
			var diverInfo = SaveData.GetDiverInfoIndex(diverIndex);
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
			DiverProfile diverProfile = DiverProfileWindow.makeDiverProfileWithDiverInfoData(diverInfo, diverData);
			DiverProfileWindow.initWithDiverProfile(diverProfile);

			// callback 設定
			if(null == callback)
			{
				DiverProfileWindow.callBack = callBackProfile;
			}
			else
			{
				DiverProfileWindow.callBack = callback;
			}

			// 種類系統ダイバーならボタン表示
			if (MenuUtil.isDiverCategory(diverInfo.DiverID, 1) == true)
			{
				// 強化ボタン
				if ((MenuUtil.canPowerup(diverIndex) == true) && (IsMenuTask((int)Constant.SUB_MENU.POWERUP_ROOT) == false))
				{
					DiverProfileWindow.setDiverPowerup(true, curMenuID);
				}
				// 進化ボタン
				if ((MenuUtil.IsEvolve(diverIndex) == true) && (IsMenuTask((int)Constant.SUB_MENU.EVOLVE_ROOT) == false))
				{
					DiverProfileWindow.setDiverEvolve(true, curMenuID);
				}
			}
			// side view 更新
			if(true == bScrollSide){
				var scroller = sideScrollView.GetComponent<DiverProfileScroller>();
				scroller.SetDiverIndex(diverIndex, MPopup,curMenuID);
			}
		}
	}

	// ダイバー IDスクロールビュー
	public bool OpenProfileDiverID(int diverID, bool bScrollSide = true, DiverProfileWindow.callbackProfile callback = null, bool hideSound = false)
	{
		// Builds a profile from a diver ID alone, with no saved entry of the player's behind it.
		if (bPopupActive)	return(false);
		GameObject sideScrollView = GameObject.Find ("menu_sub_root/scroll_side");
		if (MPopup.CreatePopup( sideScrollView , 3, bScrollSide))
		{
			bPopupActive = true;
			
			// ポップアップ構成
			var DiverProfileWindow = MPopup.Object.GetComponent<DiverProfileWindow>();
			SaveData.DiverInfo diverInfo = new SaveData.DiverInfo();
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverID];
			// ID and level 1 are set before ServerClientDB.GetDiverInfo. The lock, inventory,
			// skill level and overlap values are written after it, so they replace anything that
			// call filled in.
			diverInfo.DiverID = diverID;
			diverInfo.Level = 1;
			SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(diverInfo);
			diverInfo.bLock = false;
			diverInfo.InventoryDID = 0;
			diverInfo.SkillLevel = 1;
			diverInfo.overlap_count = 0;
			
			DiverProfile diverProfile = DiverProfileWindow.makeDiverProfileWithDiverInfoData(diverInfo, diverData);
			DiverProfileWindow.initWithDiverProfile(diverProfile);
			
			// 試聴ボタン削除
			if (hideSound == true)
			{
				DiverProfileWindow.hideSound();
			}
			
			// ロックボタン削除
			DiverProfileWindow.hideLock();
			
			// callback 設定
			if(null == callback)
			{
				DiverProfileWindow.callBack = callBackProfile;
			}
			else
			{
				DiverProfileWindow.callBack = callback;
			}
			
			// side view 更新
			if (true == bScrollSide)
			{
				var scroller = sideScrollView.GetComponent<DiverProfileScroller>();
				// hideSound is passed to the side scroller as well.
				scroller.SetDiverID(diverID, MPopup, hideSound);
			}
			return true;
		}
		return(false);
	}


	// フレンドスクロールビュー
	public bool OpenProfileFriendID(int friendIndex)
	{
		if (bPopupActive)	return(false);
		GameObject sideScrollView = GameObject.Find ("menu_sub_root/scroll_side");
		if (MPopup.CreatePopup( sideScrollView, 3, true))
		{
			bPopupActive = true;
			
			// ポップアップ構成
			var DiverProfileWindow = MPopup.Object.GetComponent<DiverProfileWindow>();
			// Friend data is converted to diver info, the friend's user name replaces the diver
			// name, and the lock and sound buttons are hidden. The fixed callback closes the
			// popup.
			var friendInfo = SaveData.GetFriendIndex(friendIndex);
			var diverInfo = SaveData.GetFriendInfoToDiverInfo(friendInfo);
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
			DiverProfile diverProfile = DiverProfileWindow.makeDiverProfileWithDiverInfoData(diverInfo, diverData);
			DiverProfileWindow.initWithDiverProfile(diverProfile);
			
			// callback 設定
			DiverProfileWindow.callBack = callBackProfile;
			DiverProfileWindow.setDiverName(friendInfo.UserName);
			DiverProfileWindow.hideLock();
			DiverProfileWindow.hideSound();
			
			// side view 更新
			var scroller = sideScrollView.GetComponent<DiverProfileScroller>();
			scroller.SetFriendID(friendIndex, MPopup);
			return true;
		}
		
		return(false);
	}

	// フレンド申請スクロールビュー
	public bool OpenProfileFriendNoticeID(int noticeIndex)
	{
		if (bPopupActive)	return(false);
		GameObject sideScrollView = GameObject.Find ("menu_sub_root/scroll_side");
		if (MPopup.CreatePopup( sideScrollView, 3, true))
		{
			bPopupActive = true;
			
			// ポップアップ構成
			var DiverProfileWindow = MPopup.Object.GetComponent<DiverProfileWindow>();
			// Works like OpenProfileFriendID, but for the pending friend request at noticeIndex.
			var noticeInfo = SaveData.GetFriendNoticeIndex(noticeIndex);
			var diverInfo = SaveData.GetFriendInfoToDiverInfo(noticeInfo);
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
			DiverProfile diverProfile = DiverProfileWindow.makeDiverProfileWithDiverInfoData(diverInfo, diverData);
			DiverProfileWindow.initWithDiverProfile(diverProfile);
			
			// callback 設定
			DiverProfileWindow.callBack = callBackProfile;
			DiverProfileWindow.setDiverName(noticeInfo.UserName);
			DiverProfileWindow.hideLock();
			DiverProfileWindow.hideSound();
			
			// side view 更新
			var scroller = sideScrollView.GetComponent<DiverProfileScroller>();
			scroller.SetFriendNoticeID(noticeIndex, MPopup);
			return true;
		}
		
		return(false);
	}
	// 交換所スクロールビュー
	public bool OpenProfileExchangeItem(ExchangeItemInfo exchangeItemInfo, DiverProfileWindow.callbackProfile callback = null)
	{
		if (bPopupActive)	return(false);
		GameObject sideScrollView = GameObject.Find ("menu_sub_root/scroll_side");
		// Passes false as the side scroll flag and never updates the side scroller.
		if (MPopup.CreatePopup( sideScrollView , 3, false))
		{
			bPopupActive = true;
			
			// ポップアップ構成
			var DiverProfileWindow = MPopup.Object.GetComponent<DiverProfileWindow>();
			SaveData.DiverInfo diverInfo = new SaveData.DiverInfo();
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[exchangeItemInfo.diverID];
			diverInfo.DiverID = exchangeItemInfo.diverID;
			diverInfo.Level = exchangeItemInfo.diverLevel;
			diverInfo.diver_life_promote = exchangeItemInfo.diverParamPromoteLife;
			diverInfo.diver_attack_promote = exchangeItemInfo.diverParamPromoteAtk;
			diverInfo.diver_heal_promote = exchangeItemInfo.diverParamPromoteHeal;
			// Level and promote values are set before GetDiverInfo, and the skill, overdive and
			// custom skill values after it, so those later fields keep the exchange item's values.
			SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(diverInfo);
			diverInfo.bLock = false;
			diverInfo.InventoryDID = 0;
			diverInfo.SkillLevel = exchangeItemInfo.diverSkillLevel;
			diverInfo.overlap_count = exchangeItemInfo.diverOverdiveCount;
			diverInfo.custom_od_skill_release_count = exchangeItemInfo.custom_od_skill_release_count;
			diverInfo.overDiveSkill = exchangeItemInfo.overdiveSkill;
			diverInfo.customOverDiveSkill = exchangeItemInfo.customOverdiveSkill;
			
			DiverProfile diverProfile = DiverProfileWindow.makeDiverProfileWithDiverInfoData(diverInfo, diverData);
			DiverProfileWindow.initWithDiverProfile(diverProfile);
			
			// ロック削除
			DiverProfileWindow.hideLock();
			
			// 試聴削除
			DiverProfileWindow.hideSound();
			
			// callback 設定
			if(null == callback)
			{
				DiverProfileWindow.callBack = callBackProfile;
			}
			else
			{
				DiverProfileWindow.callBack = callback;
			}
			
			return true;
		}
		return(false);
	}
	
	// ミッション報酬スクロールビュー
	public bool OpenProfileMissionReward(MissionReward reward)
	{
		if (bPopupActive)	return(false);
		GameObject sideScrollView = GameObject.Find ("menu_sub_root/scroll_side");
		if (MPopup.CreatePopup( sideScrollView, 3, false))
		{
			bPopupActive = true;
			
			// ポップアップ構成
			var DiverProfileWindow = MPopup.Object.GetComponent<DiverProfileWindow>();
			SaveData.DiverInfo diverInfo = new SaveData.DiverInfo();
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[reward.diver_info.id];
			diverInfo.DiverID = reward.diver_info.id;
			diverInfo.Level = reward.reward_item_level;
			diverInfo.bLock = false;
			diverInfo.InventoryDID = 0;
			diverInfo.SkillLevel = reward.diver_info.diver_skill_level;
			diverInfo.overlap_count = reward.diver_info.diver_overdive;
			diverInfo.diver_attack_promote = reward.diver_info.diver_param_promote_atk;
			diverInfo.diver_life_promote = reward.diver_info.diver_param_promote_life;
			diverInfo.diver_heal_promote = reward.diver_info.diver_param_promote_heal;
			// Each stat is the base plus its promote value; for example, base attack 1000 with
			// promote 50 gives atk 1050. There is no ServerClientDB call here, so these fields
			// come only from the reward.
			diverInfo.atk = reward.diver_info.base_attack + diverInfo.diver_attack_promote;
			diverInfo.heal = reward.diver_info.base_heal + diverInfo.diver_heal_promote;
			diverInfo.hp = reward.diver_info.base_life + diverInfo.diver_life_promote;
			diverInfo.custom_od_skill_release_count = reward.diver_info.custom_od_skill_release_count;
			diverInfo.overDiveSkill = reward.diver_info.overdiveSkill;
			diverInfo.customOverDiveSkill = reward.diver_info.customOverdiveSkill;
			
			DiverProfile diverProfile = DiverProfileWindow.makeDiverProfileWithDiverInfoData(diverInfo, diverData);
			DiverProfileWindow.initWithDiverProfile(diverProfile);
			
			// callback 設定
			DiverProfileWindow.hideSound();
			DiverProfileWindow.hideLock();
			DiverProfileWindow.callBack = callBackProfile;

			return true;
		}
		
		return(false);
	}


	// ダイバースクロールビュー ガチャ排出率確認用
	public bool OpenProfileGachaProbabilityWithDiverInfo(SaveData.DiverInfo diverInfo)
	{
		// Shows a diver from the gacha rate list using the given info as it stands; the sound,
		// lock and wiki buttons are hidden.
		if (bPopupActive)	return(false);
		GameObject sideScrollView = GameObject.Find ("menu_sub_root/scroll_side");
		if (MPopup.CreatePopup( sideScrollView , 3, true))
		{
			bPopupActive = true;
			
			// ポップアップ構成
			var diverProfileWindow = MPopup.Object.GetComponent<DiverProfileWindow>();
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
			DiverProfile diverProfile = diverProfileWindow.makeDiverProfileWithDiverInfoData(diverInfo, diverData);
			diverProfileWindow.initWithDiverProfile(diverProfile);
			
			// 試聴、ロック、ウィキボタン削除
			diverProfileWindow.hideSound();
			diverProfileWindow.hideLock();
			diverProfileWindow.HideWikiButton();
			
			// callback 設定
			diverProfileWindow.callBack = callBackProfile;
			
			// side view 更新
			var scroller = sideScrollView.GetComponent<DiverProfileScroller>();
			scroller.SetDiverIDForGachaProbability(diverInfo, MPopup);
			return true;
		}
		return(false);
	}



	/// <summary>
	/// Default profile callback: it ignores both arguments and closes the popup.
	/// </summary>
	private void callBackProfile(int idx, int param)
	{
		ClosePopup();
	}




	/// <summary>
	/// ポップアップ状態 取得
	/// </summary>
	/// <returns>true:ポップアップ表示中</returns>
	public bool IsPopupActive()
	{
		// Reports bPopupActive, the same flag the open methods test.
		return(bPopupActive);
	}
	/// <summary>
	/// ポップアップ状態 無効
	/// </summary>
	/// <remarks>
	/// ポップアップ継続中に、別メニューからフッターを操作された場合などにPopupを無効にするために使用
	/// </remarks>
	public void SetPopupActive(bool flag) {
		// Writes the popup manager's own flag and leaves bPopupActive untouched; this class sees
		// the change only through whatever MPopup.Update returns next.
		MPopup.bPopActive = flag;
	}

	/// <summary>
	/// アイテム所持数表示
	/// </summary>
	public void showItemResources(float height,ItemResources.ViewType viewType = ItemResources.ViewType.Default){
		if (_itemResources)
		{
			// Places the bar at x 0 and the given height in local coordinates, for example -285
			// for material select, then shows it in viewType.
			_itemResources.gameObject.transform.localPosition = new Vector3(0f, height,0f);
			_itemResources.Show(viewType);
		}
	}

	/// <summary>
	/// アイテム所持数非表示
	/// </summary>
	public void hideItemResources()
	{
		if (_itemResources)
		{
			_itemResources.Hide();
		}
	}

	private void CreateMenuBG(Action callback = null)
	{
		var uiRoot = GameObject.Find("menu_sub_root");
		// Loads menu_bg through GameResourceManager and builds the background inside the load
		// callback, so MenuBG and the animator stay null until then.
		GameResourceManager.Instance.LoadPrefab("menu_bg",
		 delegate
	  	 {
			var menu_bg = GameResourceManager.Instance.Prefab("menu_bg");
			MenuBG = NGUITools.AddChild(uiRoot, menu_bg);
			MenuBGAnimator = MenuBG.GetComponent<Animator>();

			// Every particle system in the background gets the Unlit/Transparent Colored shader
			// through SetShader.
			var shader = Shader.Find("Unlit/Transparent Colored");
			var particleList = MenuBG.GetComponentsInChildren<ParticleSystem>();
			foreach (var particle in particleList)
			{
				particle.SetShader(shader);
			}

			if(RootViewController.aspect5x8)
			{
				// Only in the 5x8 aspect mode, the background widgets are resized to the frame
				// size times 1.109375 and fr. For example, fw 640 with fr 1 gives 710 after the
				// int cast.
				float scale = 1.109375f  * RootViewController.fr;
				float fw = (float)RootViewController.fw * scale;
				float fh = (float)RootViewController.fh * scale;
				SetWidgetSize((int)fw, (int)fh);
			}

			// Applies the menu requested while loading, or HOME_ROOT when none was requested, then
			// clears the request.
			SetMenuBGAnimator_menu(menuBG_menu != -1 ? menuBG_menu : (int)Constant.SUB_MENU.HOME_ROOT);
	  		menuBG_menu = -1;
		  
			// Start calls CreateMenuBG without a callback.
			callback.Call();
		 }
		);
	}

	public void SetWidgetSize(int fw, int fh)
	{
		// Sets Base/black, Base/mat and every UITexture below the background, inactive ones
		// included, to fw by fh. Returns without effect before the background has loaded.
		if(MenuBGAnimator == null)
		{
			return;
		}
		
		MenuUtil.WidgetSize(MenuBG, "Base/black", fw, fh);
		MenuUtil.WidgetSize(MenuBG, "Base/mat", fw, fh);

		UITexture[] components = MenuBG.GetComponentsInChildren<UITexture>(true);
		foreach(UITexture com in components)
		{
			MenuUtil.WidgetSize(com.gameObject, null, fw , fh );
		}		
	}

	public void SetMenuBGAnimator_menu(Constant.SUB_MENU menuType)
	{
		// Public entry taking the enum; it forwards the number to the int overload.
		SetMenuBGAnimator_menu((int)menuType);
	}	
	private void SetMenuBGAnimator_menu(int menuType)
	{
		// Stores the value while the background is not ready; only the latest request is kept.
		if(MenuBGAnimator == null)
		{
			menuBG_menu = menuType;
			return;
		}
		MenuBGAnimator.SetInteger("menu", menuType);
	}

	public void SetMenuBGAnimator_state_in_menu(int state)
	{
		// Unlike the menu value, a state requested before the background exists is dropped.
		if(MenuBGAnimator == null)
		{
			return;
		}
		MenuBGAnimator.SetInteger("state_in_menu", state);
	}

	// popup閉じるまで待つ汎用コルーチン
	public IEnumerator PopupCloseWait()
	{
		// Yields once per frame, at end of frame, while bPopupActive is true, and then one more
		// frame after it clears.
		while(bPopupActive)
		{
			yield return new WaitForEndOfFrame();
		}

		yield return null;
	}
}
