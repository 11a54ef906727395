// The engine's part for the game: the server stand-in, the settings that point at it, and each
// scene's root objects (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;

public static class Scenes
{
	// The program's own classes that each scene holds, read from the code that changes to it.
	static readonly Dictionary<string, Type[]> Classes = new Dictionary<string, Type[]>
	{
		{ "MpLogo", new[] { typeof(Logo) } },
		{ "MpTitle", new[] { typeof(Title) } },
		{ "MpLogin", new[] { typeof(LoginBonusRoot) } },
		{ "MpMenu", new[] { typeof(Menu), typeof(MenuSubRoot), typeof(ForceUpdateCheck) } },
		{ "MpEvent", new[] { typeof(EventManager), typeof(EventRoot) } },
		// The battle: its managers, each on its own object named after its class (the enemies' two
		// are found by that name), before the field that reads them in Awake.
		{ "MpStage", new[] { typeof(GameSystem), typeof(GameFieldParam), typeof(GameFieldGemManager), typeof(GameFieldInputManager),
			typeof(GameFieldEffectManager), typeof(GameFieldTreasureManager), typeof(GameFieldGoddessManager),
			typeof(GameFieldBackgroundManager), typeof(GameFieldCutInManager), typeof(GameFieldDiverManager),
			typeof(GameFieldStageGimmickManager), typeof(GameFieldUIManager), typeof(GameFieldDebugManager),
			typeof(GameFieldOverDiveSkillManager), typeof(GameFieldBattleTextManager), typeof(GameFieldDataAggregationManager),
			typeof(GameFieldFieldBuffManager), typeof(GameFieldDamageManager), typeof(GameFieldPuzzleScoreManager),
			typeof(EnemyManager), typeof(EnemyAttackManager), typeof(FieldBuffPane), typeof(GameFieldObject) } },
		{ "MpResult", new[] { typeof(ResultRoot) } },
		{ "MpDebugOption", new[] { typeof(DebugOption), typeof(MpDebugOption.SessionManagerWindow), typeof(MpDebugOption.SessionManager),
			typeof(MpDebugOption.DeletePlayedOpeningList), typeof(MpDebugOption.DownloadedPatchList), typeof(FPSDisplay), typeof(UniFPSCounter) } },
	};

	// The program's own classes that a screen's prefab holds at its root, by the path the code
	// loads it from: the class that the code then gets, sends to or keeps in a field of that type.
	// Screens with no class in the program stay blank (see README).
	static readonly Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>
	{
		// MenuSubRoot's screens: home, quest map, rail map
		{ "menu/menu_home/home_root", new[] { typeof(MenuHomeRoot) } },
		{ "menu/menu_map/StageSelectRoot", new[] { typeof(MenuStageSelect) } },
		{ "Railmap/RailmapRoot", new[] { typeof(RailmapRoot), typeof(RailmapRoot_UI) } },
		// divers, formation, evolve, power-up, custom skills, goddesses
		{ "menu_diver_root", new[] { typeof(MenuDiverRoot) } }, { "menu_diver_item", new[] { typeof(MenuDiverItem) } },
		{ "menu_new_diverslist", new[] { typeof(MenuNewDiversList) } },
		{ "menu_new_csitemlist", new[] { typeof(MenuNewCSItemList) } },
		{ "menu_cs_openslot", new[] { typeof(MenuCSItemOpenSlot) } },
		{ "diver_select", new[] { typeof(MenuDiverSelect) } },
		{ "menu_formation_root", new[] { typeof(MenuFormationRoot) } }, { "leader_select", new[] { typeof(MenuLeaderSelect) } },
		{ "menu_evolve_root", new[] { typeof(MenuEvolveRoot) } }, { "menu_powerup_root", new[] { typeof(MenuPowerUpRoot) } },
		{ "powerup_check_param", new[] { typeof(PowerupCheckParam) } },
		{ "menu_goddess_root", new[] { typeof(MenuGoddessRoot) } },
		{ "megami_select", new[] { typeof(GoddessListController) } }, { "megami_detail", new[] { typeof(GoddessDetail) } },
		// briefing, friends
		{ "menu_briefing_root", new[] { typeof(DiverSelect) } },
		{ "briefing_friend_select", new[] { typeof(BriefingFriendSelect) } }, { "cooperator_list", new[] { typeof(MenuCooperatorList) } },
		{ "menu/menu_friend/friend_header", new[] { typeof(MenuFriendRoot) } },
		{ "menu/menu_friend/friend_window_notice", new[] { typeof(FriendNoticeBulkActions) } },
		// gacha, shop, presents, missions, exchange, cross promotion
		{ "menu_gacha_root", new[] { typeof(GachaRoot) } },
		{ "menu_shop_root", new[] { typeof(MenuDCShopRoot) } }, { "menu_dc_shop_root", new[] { typeof(MenuDCShopRoot) } },
		{ "menu_presentbox", new[] { typeof(MenuPresentBoxRoot) } },
		{ "menu_mission", new[] { typeof(MenuMission) } },
		{ "menu_exchange_items", new[] { typeof(MenuExchangeItems) } },
		{ "menu_cropro_list", new[] { typeof(MenuCroProList) } }, { "menu_cropro_app", new[] { typeof(MenuCroProApp) } },
		{ "menu_cropro_achieve_reward", new[] { typeof(MenuCroProAchievementReward) } },
		// the option menu's screens
		{ "menu/menu_option/menu_option_select", new[] { typeof(MenuMenuSelect) } },
		{ "menu/menu_option/option_gallery", new[] { typeof(MenuGalleryView) } },
		{ "menu/menu_option/option_gallery_scenario", new[] { typeof(MenuScenarioGalleryView) } },
		{ "menu/menu_option/option_gallery_scenario_detail", new[] { typeof(MenuScenarioGalleryDetailView) } },
		{ "menu/menu_option/option_campaign_select", new[] { typeof(MenuCampaignRoot) } },
		{ "menu/menu_option/option_transfer", new[] { typeof(MenuDataTransferRoot) } },
		{ "menu/menu_option/option_option", new[] { typeof(MenuOption) } },
		{ "menu/menu_option/option_username_change", new[] { typeof(UserName), typeof(EventObject) } },
		// special quests, substories, challenges, rankings
		{ "menu/menu_special/menu_special_root", new[] { typeof(MenuSpecialRoot) } },
		{ "menu/menu_special/menu_special_top", new[] { typeof(MenuSpecialTop) } },
		{ "menu/menu_special/special_level_root", new[] { typeof(MenuLevelParts) } },
		{ "menu/menu_special/special_level_recollection_root", new[] { typeof(MenuSpecialRecollection) } },
		{ "menu/menu_special/substory/substory_root", new[] { typeof(MenuSubstory) } },
		{ "menu/menu_special/substory/substory_level_root", new[] { typeof(MenuLevelParts) } },
		{ "menu/menu_special/special_challenge_root", new[] { typeof(MenuChallengeRoot) } },
		{ "menu/menu_special_ranking/ranking_root", new[] { typeof(MenuSpecialRanking.RankingRoot) } },
		{ "menu/menu_special_ranking/ranking_detail", new[] { typeof(MenuSpecialRanking.RankingDetail) } },
		{ "menu/menu_special_ranking/ranking_reward", new[] { typeof(MenuSpecialRanking.RankingReward) } },
		{ "menu/menu_special_ranking/past_ranking", new[] { typeof(MenuSpecialRanking.PastRanking) } },
		{ "menu/menu_special_ranking/ranking_recollection", new[] { typeof(MenuSpecialRanking.RankingRecollection) } },
		{ "ranking_base", new[] { typeof(RankingDetail) } }, { "reward_base", new[] { typeof(RankingReward) } },

		// The popups that MenuPopup.CreatePopup, PopupFactory and the battle's UI manager load.
		{ "menu/menu_common/common_popup_1btn", new[] { typeof(PopupParts) } }, { "menu/menu_common/common_popup_2btn", new[] { typeof(PopupParts) } },
		{ "menu/menu_common/common_popup_3btn", new[] { typeof(PopupParts) } },
		{ "menu/menu_common/common_popup_1btn_small", new[] { typeof(PopupParts) } }, { "menu/menu_common/common_popup_2btn_small", new[] { typeof(PopupParts) } },
		{ "menu/menu_common/common_popup_1btn_variable", new[] { typeof(PopupParts) } }, { "menu/menu_common/common_popup_2btn_variable", new[] { typeof(PopupParts) } },
		{ "menu/menu_common/webview", new[] { typeof(WebViewController) } },
		{ "menu/menu_common/webview_2btn", new[] { typeof(WebViewController), typeof(PopupParts) } },
		{ "menu/menu_common/puzzle_score_detail_popup", new[] { typeof(PuzzleScoreDetailPopup) } },
		{ "menu/menu_common/get_over_dive_skill_popup", new[] { typeof(GetOverDiveSkillPopup) } },
		{ "menu/menu_login_bonus/login_season_change", new[] { typeof(LoginSeasonChangePopup) } },
		{ "diver_profile_window", new[] { typeof(DiverProfileWindow) } },
		{ "mission_detail", new[] { typeof(PopupMissionDetail) } },
		{ "EvolutionPopup", new[] { typeof(EvolutionPopup) } },
		{ "popup/common_popup", new[] { typeof(CommonPopup) } }, { "popup/common_popup_1btn", new[] { typeof(CommonPopup) } },
		{ "popup/common_popup_2btn", new[] { typeof(CommonPopupYesNo) } },
		{ "popup/popup_field_buff", new[] { typeof(FieldBuffPopup) } }, { "popup/popup_gem_rate", new[] { typeof(GemRatePopup) } },
		{ "popup/dreambox_popup", new[] { typeof(DreamBoxPopup) } }, { "popup/dreambox_reward_popup", new[] { typeof(DreamBoxRewardPopup) } },
		{ "popup/popup_group_ranking", new[] { typeof(ScrollViewPopup) } },
		{ "popup/cs_popup_openslot", new[] { typeof(PopupOpenSlot) } }, { "popup/cs_popup_sort", new[] { typeof(CustomSkillPopupSort) } },
		{ "popup/cs_popup_max", new[] { typeof(PopupCustomSkillMax) } },
		{ "popup/PopupInGame1Btn", new[] { typeof(PopupInGame2Btn) } }, { "popup/PopupInGame2Btn", new[] { typeof(PopupInGame2Btn) } },
		{ "popup/PopupInGameGameOver", new[] { typeof(PopupInGameGameOver) } }, { "popup/PopupInGamePause", new[] { typeof(PopupInGamePause) } },
		{ "popup/PopupInGameOverDiveSKill", new[] { typeof(PopupInGameOverDiveSkill) } }, { "popup/PopupInGameLoseAnim", new[] { typeof(PopupInGameLoseAnim) } },
		{ "popup_gacha_probability", new[] { typeof(PopupGachaProbability) } },
		{ "popup_user_info", new[] { typeof(PopUserInfo) } },
		// The tutorial's steps, added by the events' prefabEx: the battle's and the menus'.
		{ "event/TutorialEvent", new[] { typeof(EventObject), typeof(TutorialEvent) } },
		{ "event/TutorialButton", new[] { typeof(EventObject), typeof(TutorialButton) } },

		// The result pages that ResultRoot loads.
		{ "result/result_report", new[] { typeof(ResultPage) } }, { "result/result_diver_lv", new[] { typeof(ResultPage) } },
		{ "result/result_friend_demand", new[] { typeof(ResultPage) } }, { "result/result_megami", new[] { typeof(ResultPage) } },
		{ "result/result_gift", new[] { typeof(ResultPage) } }, { "result/result_get_diver_root", new[] { typeof(ResultPage) } },
		{ "result/result_complete", new[] { typeof(ResultPage) } }, { "result/result_luck_gift", new[] { typeof(ResultPage) } },
		{ "result/result_score", new[] { typeof(result_score_detail), typeof(ResultPage) } }, { "result/result_score_ep2", new[] { typeof(result_score_detail), typeof(ResultPage) } },
		{ "result/result_score_ranking", new[] { typeof(result_score_detail), typeof(ResultPage) } },
		{ "result_ranking_reward", new[] { typeof(ResultRankingReward), typeof(ResultPage) } },

		// The battle's parts that an enemy adds: the mark that hides its element.
		{ "chara/element_hide", new[] { typeof(EnemyHideDispController) } },

		// The parts that the screens add: the area map, headers, windows, rows and icons.
		{ "menu/menu_map/map_area01", new[] { typeof(RailMap.MapRoot) } },
		{ "map_root/map_root_end", new[] { typeof(RailMap.RailMapEnd) } },
		{ "gacha_header", new[] { typeof(GachaHeader) } },
		{ "gacha_window", new[] { typeof(GachaWindow) } },
		{ "dc_shop_select", new[] { typeof(DCShopSelect) } },
		{ "formation_party_list", new[] { typeof(MenuPartyListCommon) } },
		{ "menu/menu_diver/diver_info", new[] { typeof(MenuDiverInfo) } },
		{ "menu/menu_common/faceicon_for_list_v2", new[] { typeof(MenuFaceIcon) } },
		{ "menu/menu_common/faceicon_for_list_simple", new[] { typeof(FaceIconSimpleObject) } },
		{ "SimpleItemForMenu", new[] { typeof(SimpleItemForMenu) } },
		{ "item_resources", new[] { typeof(ItemResources) } },
		{ "MenuDiverScrollView", new[] { typeof(MenuDiverScrollView) } },
		{ "tooltip/Tooltip", new[] { typeof(Tooltip) } },
	};

	// The parts of a prefab that the code indexes, as the prefab holds them: `count` parts named
	// after `names` and their index ("{0}", a path under the prefab's root), in the list `field`
	// (or the field itself, for one part) of the prefab's class `type` (none: the parts are only
	// children; "a.b": the list b of its [Serializable] holder a), each holding the list's element
	// class (or `holds`), a widget `height` high where the code reads one; `at`, the object under
	// the prefab's root that holds the class and the parts (a part that a field names).
	sealed class Part
	{
		public Type Type, Holds;
		public string Field, Names, At;
		public int Count, Height;
		public bool Template;
	}

	static Part List(Type type, string field, int count, string names = null, int height = 0, string at = null)
	{
		return new Part { Type = type, Field = field, Count = count, Names = names ?? field + "{0}", Height = height, At = at };
	}

	// Children under the prefab's root; a template the code copies (a list's row) stays hidden, as
	// a prefab of its own would, and the code shows its copies.
	static Part Under(string names, int count, Type holds, bool template = false)
	{
		return new Part { Names = names, Count = count, Holds = holds, Template = template };
	}

	static readonly Dictionary<string, Part[]> Parts = new Dictionary<string, Part[]>
	{
		// The area map's stage buttons (the ninth is the tutorial's speech balloon) and its
		// background, whose height places the area and keeps it and its buttons shown.
		{ "menu/menu_map/map_area01", new[] { List(typeof(RailMap.MapRoot), "m_buttons", 9), List(typeof(RailMap.MapRoot), "m_backgrounds", 1, null, 2000) } },
		// The common popups' buttons, which PopupParts.SetButtonCallback wires by index.
		{ "menu/menu_common/common_popup_1btn", new[] { List(typeof(PopupParts), "m_UiButton", 1) } },
		{ "menu/menu_common/common_popup_2btn", new[] { List(typeof(PopupParts), "m_UiButton", 2) } },
		{ "menu/menu_common/common_popup_3btn", new[] { List(typeof(PopupParts), "m_UiButton", 3) } },
		{ "menu/menu_common/common_popup_1btn_small", new[] { List(typeof(PopupParts), "m_UiButton", 1) } },
		{ "menu/menu_common/common_popup_2btn_small", new[] { List(typeof(PopupParts), "m_UiButton", 2) } },
		{ "menu/menu_common/common_popup_1btn_variable", new[] { List(typeof(PopupParts), "m_UiButton", 1) } },
		{ "menu/menu_common/common_popup_2btn_variable", new[] { List(typeof(PopupParts), "m_UiButton", 2) } },
		// The gacha header's three tabs, one button each (GachaRoot.callBackChangeTab).
		{ "gacha_header", new[] { Under("tabs/pos/tab_rare", 1, typeof(UIButton)), Under("tabs/pos/tab_normal", 1, typeof(UIButton)),
			Under("tabs/pos/tab_ticket", 1, typeof(UIButton)) } },
		// A gacha offer's draw buttons, one or two (GachaItem.setButton).
		{ "gacha_window", new[] { Under("_gachaItem/buttons/onebutton/button{0}", 1, typeof(UIButton)),
			Under("_gachaItem/buttons/twobuttons/button{0}", 2, typeof(UIButton)) } },
		// The probability popup's two tabs and its seven rarities' rates, each on its own button.
		{ "popup_gacha_probability", new[] { List(typeof(PopupGachaProbability), "tabList", 2),
			List(typeof(PopupGachaProbability), "probabilityList", 7, "rarities/rarity{0}/probability"),
			Under("grid/cellPrefab", 1, typeof(GachaProbabilityItem)) } },
		// The user info popup that the friend rows share under their root, found by its clone's name
		// (MenuFriendList.setParent), where a blank would answer in its place.
		{ "menu/menu_friend/friend_header", new[] { Under("popup_user_info(Clone)", 1, typeof(PopUserInfo)),
			// the rows' diver icon, which shows the user's leader (MenuFriendList.initWithFriendInfo)
			Under("prefabFriendList/prefabDiverMain", 1, typeof(MenuDiverInfo)) } },
		// The diver and custom skill lists' row (the grid's cell prefab): a header or five icons.
		{ "MenuDiverScrollView", new[] { Under("grid/cellPrefab", 1, typeof(UIReuseScrollViewCell), true),
			List(typeof(UIReuseScrollViewCell), "cellItem.ItemsList", 5, "ItemObject/icon{0}", at: "grid/cellPrefab") } },
		// The profile's background particle for each rarity, 0 to 6.
		{ "diver_profile_window", new[] { List(typeof(DiverProfileWindow), "_ptclList", 7),
			// its custom skill window's two slots
			List(typeof(CustomSkillWindow), "customSkillItemList", 2, "slot{0}", at: "customSkillWindow") } },
		// The multi-evolve popup's places for the five material icons.
		{ "EvolutionPopup", new[] { List(typeof(EvolutionPopup), "materialDiverList", 5) } },
		// The goddess list's two layouts: one list, and the episodes' tabs.
		{ "megami_select", new[] { List(typeof(GoddessListController), "_posList", 2) } },
		// The battle's popups' tweens, which play them in and, once played back, take them away.
		{ "popup/PopupInGame1Btn", new[] { List(typeof(PopupInGame2Btn), "tweens", 1) } }, { "popup/PopupInGame2Btn", new[] { List(typeof(PopupInGame2Btn), "tweens", 1) } },
		{ "popup/PopupInGameGameOver", new[] { List(typeof(PopupInGame2Btn), "tweens", 1) } }, { "popup/PopupInGamePause", new[] { List(typeof(PopupInGame2Btn), "tweens", 1) } },
		{ "popup/PopupInGameLoseAnim", new[] { List(typeof(PopupInGameLoseAnim), "tweenOnHide", 1) } },
		// The special quests' five banners' effects: term, key, week, substory, challenge.
		{ "menu/menu_special/menu_special_top", new[] { List(typeof(MenuSpecialTop), "m_questEffects", 5) } },
		// The exchange's four tabs (shop, exchange points, gem pieces, event points) and its sort
		// popup's six filters (all, liked, and the four diver kinds).
		{ "menu_exchange_items", new[] { List(typeof(UICompositeToggle), "toggleList", 4, "tab{0}", at: "toggleExchangeType"),
			List(typeof(PopupSortExchange), "_exchangeList", 6, "filter{0}", at: "_prefabSort") } },
		// The two-button web page's buttons: accept (0) and decline (1), as the title's terms page sets them.
		{ "menu/menu_common/webview_2btn", new[] { List(typeof(PopupParts), "m_UiButton", 2, "pos/btn{0}") } },
		// The event ranking's window with the own diver's icon, and the point reward's rows.
		{ "ranking_base", new[] { Under("_prefabRankingDetailWindow", 1, typeof(RankingDetailWindow)),
			Under("_prefabRankingDetailWindow/prefabDiverInfo", 1, typeof(MenuDiverInfo)) } },
		{ "reward_base", new[] { Under("_prefabPointRewardItem", 1, typeof(PointRewardItem)) } },
		// The ranking stages' two groups, the masters and the minor rankings; a ranking's info
		// button's image and its banner's cost and time, in frames that the code hides; its ranking
		// panel with the frame's two colours and the own diver's icon.
		{ "menu/menu_special_ranking/ranking_root", new[] { Under("accordion/group{0}", 2, typeof(UIAccordionElement)),
			List(typeof(MenuSpecialRanking.RankingStageBanner), "apCost", 1, "ap/apCost", at: "prefabAccordionElement") } },
		{ "menu/menu_special_ranking/ranking_detail", new[] { List(typeof(MenuSpecialRanking.RankingDetail), "infoButtonImage", 1, "btn_ranking_info/infoButtonImage"),
			List(typeof(MenuSpecialRanking.RankingStageBanner), "apCost", 1, "ap/apCost", at: "prefabgBanner"),
			List(typeof(MenuSpecialRanking.RankingStageBanner), "remainingTime", 1, "time/remainingTime", at: "prefabgBanner"),
			Under("prefabRankingPanel", 1, typeof(MenuSpecialRanking.RankingDetailPanel)),
			List(typeof(UICompositeToggle), "toggleList", 2, at: "prefabRankingPanel/m_rightFrameToggle"),
			Under("prefabRankingPanel/prefabDiverInfo", 1, typeof(MenuDiverInfo)) } },
		// A ranking's rewards: a row for one to six rewards of a rank band.
		{ "menu/menu_special_ranking/ranking_reward", new[] { List(typeof(MenuSpecialRanking.RankingReward), "prefabListItem", 6) } },
		// The special quests' event and level rows: their marks (new, clear, ranking or lock, ...).
		{ "menu/menu_special/menu_special_root", new[] { List(typeof(SpecialListTop), "m_objects", 7, at: "masterListObj"),
			List(typeof(SpecialListDifficulty), "m_objects", 5, at: "levelListObj") } },
	};

	// Serialized values a prefab gives its class, where the class's own are in the engine's world
	// units: NGUI's root scales the UI to 2 units a screen height (720), the stand-in does not, so
	// the mission list keeps its rows shown within the same span in pixels (MenuMission.Update).
	// A field after a path ("a/b/field") is of the class on that part of the prefab.
	static readonly Dictionary<string, (Type type, string field, object value)[]> Values = new Dictionary<string, (Type, string, object)[]>
	{
		{ "menu_mission", new[] { (typeof(MenuMission), "itemActiveRangeYMin", (object)-720f), (typeof(MenuMission), "itemActiveRangeYMax", (object)720f) } },
		// The formation's party pages, 700 apart as MenuFormationRoot lays and scrolls them.
		{ "formation_party_check", new[] { (typeof(UIWrapContent), "page_scrollview_offset/page_scrollview/ListPanel/itemSize", (object)700) } },
	};

	// The singletons the code finds through SingletonMonoBehaviour<T>.Instance, made with the first
	// scene, one object each, named after its first class; the object's first class keeps it
	// with DontDestroyOnLoad, the others ride along. ServerClient comes before RootController,
	// whose Awake reads it; MessageData and the other data holders are RootController's own
	// fields.
	static readonly Type[][] Persistent =
	{
		new[] { typeof(ServerClient), typeof(ServerClientDB) },
		new[] { typeof(SoundManager) },
		new[] { typeof(TimeScaleController) },
		new[] { typeof(GlobalParamObject) },
		new[] { typeof(GameSystem) },
		new[] { typeof(EventManager) },
		new[] { typeof(MenuSystem), typeof(PopupManager) },
		new[] { typeof(WebFileManager), typeof(AssetFileManager) },
		new[] { typeof(AndroidUtilManager), typeof(UrlSchemeManager) },
		new[] { typeof(RootController) },
		new[] { typeof(RootViewController) },
	};

	// The buttons that the prefabs wire to a method in the inspector (UIButton.onClick): the
	// screens' public handlers that no code calls, by the name a tap gives; a name stands for the
	// button of the live object of its class (classes share a name where their screens are never
	// live together).
	static readonly (string name, Type type, string method)[] Buttons =
	{
		// the footer's tabs, the header, a web page's close button
		("tab_home", typeof(FooterRoot), "OnClickTabHome"), ("tab_quest", typeof(FooterRoot), "OnClickTabQuest"),
		("tab_diver", typeof(FooterRoot), "OnClickTabDiver"), ("tab_gacha", typeof(FooterRoot), "OnClickTabGacha"),
		("tab_friend", typeof(FooterRoot), "OnClickTabFriend"), ("tab_shop", typeof(FooterRoot), "OnClickTabShop"),
		("btn_menu", typeof(HeaderRoot), "OnClickButtonMenu"), ("btn_mission", typeof(HeaderRoot), "OnClickButtonMission"),
		("btn_grade", typeof(HeaderRoot), "OnClickButtonGrade"), ("btn_crown", typeof(HeaderRoot), "OnClickButtonCrown"),
		("btn_community", typeof(HeaderRoot), "OnClickButtonCommunity"), ("btn_dc", typeof(HeaderRoot), "OnClickButtonDc"),
		("webview_close", typeof(WebViewController), "Close"),
		// home, quest map, rail map
		("btn_present", typeof(MenuHomeRoot), "OnClickPresentButton"), ("btn_infomation", typeof(MenuHomeRoot), "OnClickInformationButton"),
		("btn_special", typeof(MenuHomeRoot), "OnClickSpecialButton"), ("btn_dream_masters", typeof(MenuHomeRoot), "OnClickDreamMastersButton"),
		("btn_dreambox", typeof(MenuHomeRoot), "OpenDreamBoxPopup"),
		("btn_map_crown", typeof(MenuStageSelect), "OnClickButtonCrown"), ("btn_normal_mode", typeof(MenuStageSelect), "ChangeNormalMode"),
		("btn_hard_mode", typeof(MenuStageSelect), "ChangeHardMode"), ("btn_episode2", typeof(MenuStageSelect), "ChangeEpisode2"),
		("btn_map_end", typeof(RailMap.RailMapEnd), "WebViewOpen"), ("btn_episode1", typeof(RailmapRoot), "ChangeEpisode1"),
		("btn_special", typeof(RailmapRoot_UI), "OnClickSpecialButton"), ("btn_dream_masters", typeof(RailmapRoot_UI), "OnClickDreamMastersButton"),
		("btn_total_star", typeof(RailmapRoot_UI), "OnClickTotalStarButton"),
		("btn_go_substory", typeof(RailMap.StageInfoSubstory), "OnClick_GoSubStory"),
		("btn_substory_left", typeof(RailMap.StageInfoSubstory), "OnClick_LeftArrow"), ("btn_substory_right", typeof(RailMap.StageInfoSubstory), "OnClick_RightArrow"),
		// presents, missions, campaigns, dream box, cross promotion
		("btn_back", typeof(MenuPresentBoxRoot), "OnClickBackButton"),
		("btn_acquire_items", typeof(MenuPresentBoxRoot), "OnClickAcquireMultipleItemButton"), ("btn_acquire_all", typeof(MenuPresentBoxRoot), "OnClickAcquireMultipleAllButton"),
		("btn_present_ok", typeof(present_list), "OnClickOkButton"),
		("btn_cropro", typeof(MenuMission), "OnClickCroProButton"), ("btn_mission_mode", typeof(MenuMission), "OnClick_ChangeMissionMode"),
		("btn_view_mode", typeof(MenuMission), "OnClick_ChangeViewMode"), ("btn_mission_close", typeof(PopupMissionDetail), "OnClick_Close"),
		("btn_campaign_back", typeof(MenuCampaignRoot), "OnClickBackButton"), ("btn_campaign_ok", typeof(option_campaign_list), "OnClickOkButton"),
		("btn_dreambox_yes", typeof(DreamBoxPopup), "OnClickYesButton"),
		("btn_popup_yes", typeof(CommonPopupYesNo), "ClickYesButton"), ("btn_popup_no", typeof(CommonPopupYesNo), "ClickNoButton"),
		("btn_bulk_actions", typeof(FriendNoticeBulkActions), "StateToBulkActions"), ("btn_bulk_ok", typeof(FriendNoticeBulkActions), "BulkActionsOK"),
		("btn_bulk_reset", typeof(FriendNoticeBulkActions), "Reset"), ("btn_all_reject", typeof(FriendNoticeBulkActions), "AllRejects"),
		("btn_friend_select", typeof(MenuFriendList), "onSelect"),
		("btn_back", typeof(MenuCroProList), "OnClickBackButton"), ("btn_cropro_app", typeof(CroProAppItem), "OnClickAppButton"),
		("btn_cropro_item_reward", typeof(CroProAppItem), "OnClickRewardButton"),
		("btn_back", typeof(MenuCroProApp), "OnClickBackButton"), ("btn_cropro_reward", typeof(MenuCroProApp), "OnClickRewardButton"),
		("btn_app_download", typeof(MenuCroProApp), "OnClickAppDownloadButton"), ("btn_app_list", typeof(MenuCroProApp), "OnClickAppListButton"),
		("btn_connect", typeof(MenuCroProApp), "OnClickConnectButton"),
		("btn_back", typeof(MenuCroProAchievementReward), "OnClickBackButton"), ("btn_view_mode_toggle", typeof(MenuCroProAchievementReward), "OnClickViewModeToggle"),
		("btn_achieve", typeof(CroProAchieveItem), "OnButtonTap"),
		// divers, custom skills, profiles, goddesses
		("btn_to_sell_mode", typeof(MenuNewDiversList), "OnButtonToSellMode"), ("btn_to_list_mode", typeof(MenuNewDiversList), "OnButtonToListMode"),
		("btn_sell_ok", typeof(MenuDiverSellController), "OnButtonOK"),
		("btn_cs_to_sell_mode", typeof(MenuNewCSItemList), "OnButtonToSellMode"), ("btn_cs_to_list_mode", typeof(MenuNewCSItemList), "OnButtonToListMode"),
		("btn_cs_sell_ok", typeof(MenuCSItemSellController), "OnButtonOK"),
		("btn_openslot_reset", typeof(MenuCSItemOpenSlot), "OnButtonReset"), ("btn_openslot_powerup", typeof(MenuCSItemOpenSlot), "OnButtonPowerup"),
		("btn_param_reset", typeof(PowerupCheckParam), "OnButtonReset"), ("btn_sort", typeof(MenuDiverScrollView), "OnButtonSort"),
		("btn_cs_sort_attack", typeof(CustomSkillPopupSort), "OnButtonAttack"), ("btn_cs_sort_grade", typeof(CustomSkillPopupSort), "OnButtonGrade"),
		("btn_cs_sort_id", typeof(CustomSkillPopupSort), "OnButtonID"), ("btn_cs_sort_use", typeof(CustomSkillPopupSort), "OnButtonUse"),
		("btn_cs_powerup", typeof(CustomSkillProfileWindow), "OnClickPowerup"),
		("btn_cs_open_slot", typeof(CustomSkillWindow), "OnClickOpenSlot"), ("btn_cs_set", typeof(CustomSkillWindow), "OnClickSetCustomSkill"),
		("btn_promote_count_reset", typeof(DiverProfileWindow), "onButtonPromoteCountReset"), ("btn_profile_yes", typeof(DiverProfileWindow), "onButtonYes"),
		("btn_profile_cancel", typeof(DiverProfileWindow), "onButtonCancel"), ("btn_profile_evolve", typeof(DiverProfileWindow), "onButtonEvolve"),
		("btn_profile_powerup", typeof(DiverProfileWindow), "onButtonPowerup"), ("btn_od_skill", typeof(MenuPartyListCommon), "OnODSkillBtnClick"),
		("btn_evolution_yes", typeof(EvolutionPopup), "OnYesButtonCkickCallback"), ("btn_evolution_no", typeof(EvolutionPopup), "OnNoButtonCkickCallback"),
		("btn_evolution_minus", typeof(EvolutionPopup), "OnButtonMinus"), ("btn_evolution_plus", typeof(EvolutionPopup), "OnNoButtonPlus"),
		("btn_tab_first", typeof(GoddessListController), "OnButtonTabFirst"), ("btn_tab_second", typeof(GoddessListController), "OnButtonTabSecond"),
		("btn_profile_message", typeof(PopUserInfo), "OnButtonChangeProfileMessage"), ("btn_copy_invite_id", typeof(PopUserInfo), "OnButtonCopyInviteID"),
		// gacha, shop, exchange
		("btn_percent", typeof(GachaItem), "OnButtonPercent"), ("btn_gacha_shop", typeof(GachaHeader), "onButtonShop"),
		("btn_tab_normal", typeof(PopupGachaProbability), "OnButtonTabNormal"), ("btn_tab_special", typeof(PopupGachaProbability), "OnButtonTabSpecial"),
		("btn_rarity1", typeof(PopupGachaProbability), "OnButtonRarity1"), ("btn_rarity2", typeof(PopupGachaProbability), "OnButtonRarity2"),
		("btn_rarity3", typeof(PopupGachaProbability), "OnButtonRarity3"), ("btn_rarity4", typeof(PopupGachaProbability), "OnButtonRarity4"),
		("btn_rarity5", typeof(PopupGachaProbability), "OnButtonRarity5"), ("btn_rarity6", typeof(PopupGachaProbability), "OnButtonRarity6"),
		("btn_rarity7", typeof(PopupGachaProbability), "OnButtonRarity7"),
		("btn_purchase", typeof(UIViewDCItem), "OnClick_Purchase"),
		("btn_settlement_law", typeof(DCShopSelect), "OnClickSettlementLawButton"), ("btn_commercial_law", typeof(DCShopSelect), "OnClickCommercialLawButton"),
		("btn_exchange_sort", typeof(MenuExchangeItems), "OnSortButton"), ("toggle", typeof(MenuExchangeItems), "OnChangeExchangeType"), ("btn_exchange_purchase", typeof(PopupExchange), "purchaseItem"),
		("btn_exchange_minus", typeof(PopupExchange), "onButtonMinus"), ("btn_exchange_plus", typeof(PopupExchange), "onButtonPlus"),
		("btn_confirm_ok", typeof(PopupConfirm), "onClickOK"),
		// special quests, rankings, galleries
		("btn_quest_term", typeof(MenuSpecialTop), "QuestToTerm"), ("btn_quest_key", typeof(MenuSpecialTop), "QuestToKey"),
		("btn_quest_week", typeof(MenuSpecialTop), "QuestToWeek"), ("btn_quest_substory", typeof(MenuSpecialTop), "QuestToSubstory"),
		("btn_quest_challenge", typeof(MenuSpecialTop), "QuestToChallenge"), ("btn_quest_recommend", typeof(MenuSpecialTop), "QuestToRecommend"),
		("btn_quest_dream_masters", typeof(MenuSpecialTop), "QuestToDreamMasters"),
		("btn_challenge_body", typeof(SpecialListChallenge), "OnClickBody"), ("btn_challenge_list", typeof(SpecialListChallenge), "OnClickListButton"),
		("btn_challenge_reward", typeof(SpecialListChallenge), "OnClickRewardButton"),
		("_rewardButtonObj", typeof(RankingDetail), "callBackPointReward"),
		("btn_event_schedule", typeof(MenuSpecialRanking.RankingRoot), "OnClick_EventSchedule"), ("btn_help", typeof(MenuSpecialRanking.RankingRoot), "OnClick_Help"),
		("btn_past_ranking", typeof(MenuSpecialRanking.RankingRoot), "OnClick_PastRanking"), ("btn_story", typeof(MenuSpecialRanking.RankingRoot), "OnClick_Story"),
		("btn_ranking_info", typeof(MenuSpecialRanking.RankingDetail), "OnClickInfoButton"), ("btn_info", typeof(MenuSpecialRanking.RankingDetail), "OnClick_Info"),
		("btn_conditions", typeof(MenuSpecialRanking.RankingDetail), "OnClick_Conditions"),
		("btn_condition_close", typeof(MenuSpecialRanking.RankingDetailCondition), "OnClick_Close"),
		("btn_group", typeof(MenuSpecialRanking.RankingDetailPanel), "OnClick_Group"), ("btn_overall", typeof(MenuSpecialRanking.RankingDetailPanel), "OnClick_Overall"),
		("btn_episode", typeof(MenuSpecialRanking.RankingRecollection), "OnEpisodeButtonTap"),
		("btn_reward_overall", typeof(MenuSpecialRanking.RankingReward), "CallbackOverall"), ("btn_reward_group", typeof(MenuSpecialRanking.RankingReward), "CallbackGroup"),
		("btn_group_ranking", typeof(CompetitionRankingDetailListItem), "ShowGroupRankingPopup"),
		("btn_scenario", typeof(MenuScenarioGalleryCellView), "OnButtonSelect"),
		// title, maintenance, battle, result
		("btn_info_ok", typeof(SYVERIO_Title.InfoRoot), "OnClickOK"), ("btn_info_cancel", typeof(SYVERIO_Title.InfoRoot), "OnClickCancel"),
		("btn_maintenance_cs", typeof(MaintenancePopup), "OnClickCSButton"), ("btn_official_site", typeof(MaintenancePopup), "OnClickOfficialSiteButton"),
		("btn_pause_back", typeof(PopupInGamePause), "OnClick_Back"), ("btn_give_up", typeof(PopupInGamePause), "OnClick_GiveUp"),
		("btn_pause_odskill", typeof(PopupInGamePause), "OnClick_ODSkill"), ("btn_pause_option", typeof(PopupInGamePause), "OnClick_Option"),
		("btn_switch_atb", typeof(PopupInGamePause), "OnClick_SwitchAtb"), ("btn_switch_gem_rate", typeof(PopupInGamePause), "OnClick_SwitchGemRate"),
		("btn_faceicon", typeof(FaceIconObject), "TouchClick"), ("btn_counter_trap", typeof(CounterAttackController), "OnTapEvent"), ("btn_gem_multi", typeof(GameFieldDebugManager), "OnClickGem_Multi"),
		("btn_heal_hp", typeof(GameFieldDebugManager), "HealHP"), ("btn_set_hp", typeof(GameFieldDebugManager), "SetHP"),
		("btn_stage_restart", typeof(GameFieldDebugManager), "StageRestart"), ("btn_wave_add", typeof(GameFieldDebugManager), "OnWaveAdd"),
		("btn_wave_sub", typeof(GameFieldDebugManager), "OnWaveSub"), ("btn_wave_change", typeof(GameFieldDebugManager), "WaveChange"),
		("btn_score_detail", typeof(result_score_detail), "OnClickDetail"), ("btn_score_detail_close", typeof(PuzzleScoreDetailPopup), "OnButtonClick"),
		// debug options
		("btn_debug_ok", typeof(DebugOption), "OnClick_OK"), ("btn_add_app_version", typeof(DebugOption), "AddAppVersion"),
		("btn_add_sub_version", typeof(DebugOption), "AddSubVersion"), ("btn_skip_tutorial", typeof(DebugOption), "SkipTutorial"),
		("btn_skip_message", typeof(DebugOption), "SkipMessage"), ("btn_ab_internal", typeof(DebugOption), "AssetBundleUseInternal"),
		("btn_ab_external", typeof(DebugOption), "AssetBundleUseExternal"), ("btn_ab_delete", typeof(DebugOption), "AssetBundleDeleteData"),
		("btn_ab_first_download", typeof(DebugOption), "AssetBundleFirstDownload"), ("btn_clear_stage", typeof(DebugOption), "ClearStage"),
		("btn_debug_button", typeof(MpDebugOption.DebugButtonTemplate), "OnClickButton"),
		("btn_session_manager", typeof(MpDebugOption.SessionManager), "OnClickButton"), ("btn_session_close", typeof(MpDebugOption.SessionManagerWindow), "Close"),
		("btn_delete_played_opening", typeof(MpDebugOption.DeletePlayedOpeningList), "OnClickButton"),
		("btn_patch_list", typeof(MpDebugOption.DownloadedPatchList), "OnClickButton"),
		("btn_session1", typeof(MpDebugOption.SessionManagerSessionData), "OnClickButton1Method"),
		("btn_session2", typeof(MpDebugOption.SessionManagerSessionData), "OnClickButton2Method"),
		("btn_ad_initialize", typeof(MenuOptionDebugVideoAdTest), "OnClickInitializeButton"), ("btn_ad_play", typeof(MenuOptionDebugVideoAdTest), "OnClickPlayButton"),
		("btn_event_test_ok", typeof(MenuOptionDebugEventTest), "OnOkButton"),
	};

	// The rows' buttons that a prefab wires in the inspector to its screen's handler, with the row
	// as the handler's argument: by tap name, the row's class, the screen's class and its method.
	static readonly (string name, Type row, Type screen, string method)[] RowButtons =
	{
		("btn_mission_item", typeof(UIViewMissionItem), typeof(MenuMission), "OpenPopup"),
	};

	// Objects that hold children of their own class, as the code adds them (NGUITools.AddChild) or
	// gathers them (the field buff pane's panes), and the title's maintenance notice, which opens
	// its pages beside it.
	static readonly Dictionary<Type, Type[]> Children = new Dictionary<Type, Type[]>
	{
		{ typeof(RootController), new[] { typeof(MenuDiverInventory) } },
		{ typeof(Title), new[] { typeof(MaintenancePopup) } },
		{ typeof(FieldBuffPane), new[] { typeof(DropRatePane), typeof(BreakAroundPane), typeof(GemColorPane) } },
	};

	// Scene objects named as the code finds them (GameObject.Find), not after their class.
	static readonly Dictionary<Type, string> Names = new Dictionary<Type, string> { { typeof(MenuSubRoot), "menu_sub_root" } };

	// Classes whose references the code sets itself (GameFieldObject.Initialize and Start fill
	// GameSystem's): their objects are plain, with no placeholders.
	static readonly Type[] Plain = { typeof(GameSystem) };

	// Scene objects that the code looks up by name (GameObject.Find): blank placeholders made on
	// the first ask, their children too ("menu_sub_root/scroll_side").
	static readonly string[] Named =
	{
		"RootViewCamera", "free_buy", "Panel_Center_Center", "menu_sub_root", "TopInfo",
		"Label_AppVersion", "Label_TutorialSkip", "Label_MessageSkip", "Label_Ab", "Label_IsCompleteFirstDL",
		"CameraCalc", "RootGameObject", "FirstMask", "Panel_Top", "Panel_TopBottom", "Panel_Bottom",
		"Panel_BottomLeft", "Panel_Over_Mask", "Anchor_Top", "Anchor_Center", "Anchor_Bottom",
		"PanelGemTop", "PanelGemBottom", "GemLine", "count_connect", "Stage_Mask", "Effect_shuffle", "Enemy_Connecters",
		"Boss_Connecters", "Enemy_Connect_02", "score_root", "score_value", "01_Flame_left", "01_Flame_right",
		"Panel_TopBottom_Left", "Panel_TopBottom_Right", "faceicon_connect_1", "faceicon_connect_2", "faceicon_connect_3",
		"faceicon_connect_4", "faceicon_connect_5", "faceicon_connect_6",
	};

	// Prefabs whose particle system plays from the start, as the engine plays it on awake: the
	// divers' attack effects, which fly their frames before they land on the enemy.
	static readonly string[] Playing =
	{
		"INGame/PtclMoveAttack_w", "INGame/PtclMoveAttack_r", "INGame/PtclMoveAttack_b", "INGame/PtclMoveAttack_g",
		"INGame/PtclMoveAttack_p", "INGame/PtclMoveAttack_h",
	};

	// Children of a prefab that it holds hidden until the code shows them: the reward screen's
	// two tabs' contents, which its tab switch turns on.
	static readonly Dictionary<string, string[]> Hidden = new Dictionary<string, string[]>
	{
		{ "reward_base", new[] { "_enableRanking", "_enableReward" } },
	};

	// The player's start: a fresh engine, the data folder (null: the engine stand-in's default under
	// the home folder) with the cache in it, the server stand-in with the settings pointed at it and
	// its replies overlaid (null: none; several folders, comma-separated, the later over the
	// earlier), then the scenes.
	public static StubServer Start(string dataPath, string replies = null)
	{
		EngineHost.Reset();
		if (dataPath != null)
		{
			EngineHost.PersistentDataPath = dataPath;
			EngineHost.TemporaryCachePath = Path.Combine(dataPath, "cache");
		}
		var server = new StubServer(0);
		server.Start();
		if (replies != null)
			foreach (string dir in replies.Split(','))
				Overlay(server, dir);
		PointAt(server.Url);
		Begin();
		return server;
	}

	// The reply files in the folder (a path, or a folder beside the player such as "returning")
	// answer their paths, and the paths beneath them, in place of the server's own files.
	public static void Overlay(StubServer server, string dir)
	{
		if (!Directory.Exists(dir))
			dir = Path.Combine(AppContext.BaseDirectory, dir);
		foreach (string file in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories))
			server.SetReply(Path.ChangeExtension(Path.GetRelativePath(dir, file), null).Replace('\\', '/'), File.ReadAllText(file));
	}

	// The game's server setting and the platform's.
	public static void PointAt(string url)
	{
		ServerClient.ServerURL = url;
		Gallerex.GALLANO.Settings.ServerURL = url;
	}

	// The engine's part on a fresh engine, and MpLogo asked for, which loads in the first frame.
	public static void Begin()
	{
		Host();
		Application.LoadLevel("MpLogo");
	}

	// The engine's part on a fresh engine: the scenes' objects as each loads, the objects found by
	// name, the fade and the prefabs.
	public static void Host()
	{
		if (string.IsNullOrEmpty(EngineHost.ResourcesPath))
			EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		EngineHost.FindMissing = FindNamed;
		EngineHost.AnimatorParameterSet += Fade;
		EngineHost.AnimatorParameterSet += CutIn;
		EngineHost.SceneLoadRequested += Load;
		foreach (var p in Prefabs)
		{
			var prefab = (GameObject)Resources.Load(p.Key);
			foreach (Type t in p.Value)
				Relink(EngineHost.AddSceneComponent(prefab, t), new List<MonoBehaviour>());
			EngineHost.ResourceAssets[p.Key] = prefab;
			Part[] parts;
			if (Parts.TryGetValue(p.Key, out parts))
				foreach (Part part in parts)
					AddParts(prefab, part);
		}
		foreach (var p in Values)
			foreach (var v in p.Value)
			{
				int slash = v.field.LastIndexOf('/');
				var prefab = (GameObject)Resources.Load(p.Key);
				GameObject at = slash < 0 ? prefab : prefab.transform.Find(v.field.Substring(0, slash)).gameObject;
				v.type.GetField(v.field.Substring(slash + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(at.GetComponent(v.type), v.value);
			}
		foreach (var h in Hidden)
			foreach (string child in h.Value)
				((GameObject)Resources.Load(h.Key)).transform.Find(child).gameObject.SetActive(false);
		foreach (string path in Playing)
			((GameObject)Resources.Load(path)).GetComponent<ParticleSystem>().Play();
	}

	// A prefab's parts as the table gives them, set in the list of its class that holds them.
	static void AddParts(GameObject prefab, Part part)
	{
		if (part.At != null)
			prefab = prefab.transform.Find(part.At).gameObject;
		object holder = part.Type == null ? null : prefab.GetComponent(part.Type);
		FieldInfo field = null;
		foreach (string name in part.Type == null ? new string[0] : part.Field.Split('.'))
		{
			if (field != null)
				holder = field.GetValue(holder);
			field = holder.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}
		bool single = field != null && !field.FieldType.IsArray && !field.FieldType.IsGenericType;
		Type element = field == null ? typeof(GameObject) : field.FieldType.IsArray ? field.FieldType.GetElementType()
			: single ? field.FieldType : field.FieldType.GetGenericArguments()[0];
		var items = Array.CreateInstance(element, part.Count);
		for (int i = 0; i < part.Count; i++)
		{
			// A clone's name is not made up by a blank's Find: the part is made under the prefab.
			string name = string.Format(part.Names, i);
			items.SetValue(NewPart(element, prefab.transform.Find(name) ?? EngineHost.Placeholder(name, prefab.transform).transform, part), i);
		}
		if (field != null)
			field.SetValue(holder, field.FieldType.IsArray ? items : single ? items.GetValue(0) : Activator.CreateInstance(field.FieldType, items));
	}

	// One part, at its place under the prefab: the object, its class (a blank that fills itself),
	// or a [Serializable] holder whose references are the part's children.
	static object NewPart(Type element, Transform at, Part part)
	{
		if (part.Holds != null)
			EngineHost.AddSceneComponent(at.gameObject, part.Holds);
		if (part.Template)
			at.gameObject.SetActive(false);
		if (element == typeof(GameObject))
			return at.gameObject;
		if (typeof(Component).IsAssignableFrom(element))
		{
			Component c = at.GetComponent(element);
			if (part.Height > 0)
				((UIWidget)c).height = part.Height;
			return c;
		}
		object holder = Activator.CreateInstance(element);
		foreach (FieldInfo f in element.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (f.FieldType == typeof(GameObject))
				f.SetValue(holder, at.Find(f.Name).gameObject);
			else if (typeof(Component).IsAssignableFrom(f.FieldType))
				f.SetValue(holder, at.Find(f.Name).GetComponent(f.FieldType));
		}
		return holder;
	}

	static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

	// The battle's debug manager, its wave label reading the first wave as the scene holds it. It
	// hides its own object as it starts; a build with the debug setting holds its controls in the
	// scene's UI, outside that object.
	static GameFieldDebugManager debugManager;

	// The live objects of the class, and the hidden debug manager under the debug setting.
	static UnityEngine.Object[] Live(Type type)
	{
		UnityEngine.Object[] live = UnityEngine.Object.FindObjectsOfType(type);
		if (live.Length == 0 && type == typeof(GameFieldDebugManager) && debugManager != null && SingletonMonoBehaviour<ServerClient>.Instance.DebugOption)
			return new UnityEngine.Object[] { debugManager };
		return live;
	}

	static GameObject FindNamed(string path)
	{
		string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
		if (Array.IndexOf(Named, parts[0]) < 0)
			return null;
		GameObject root;
		if (!named.TryGetValue(parts[0], out root) || root == null)
			named[parts[0]] = root = EngineHost.Placeholder(parts[0]);
		return parts.Length == 1 ? root : root.transform.Find(parts[1])?.gameObject;
	}

	// The singletons kept across scenes, as MpLogo makes them the first time.
	public static void AddPersistent()
	{
		foreach (Type[] types in Persistent)
			Add(null, types);
	}

	static void Load(string scene)
	{
		Console.WriteLine("scene: " + scene);
		if (scene == "MpLogo" && SingletonMonoBehaviour<RootViewController>.Instance == null)
			AddPersistent();
		var ui = EngineHost.Placeholder("NGUIRoot");
		var cam = new GameObject("NGUICamera");
		cam.transform.SetParent(ui.transform, false);
		cam.AddComponent<Camera>();
		cam.AddComponent<UICamera>();
		Type[] classes;
		if (Classes.TryGetValue(scene, out classes))
		{
			var holder = new GameObject(scene);
			holder.SetActive(false);
			var objects = classes.Select(t => Add(holder.transform, t)).ToList();
			if (scene == "MpStage")
			{
				objects.Add(StageParts(holder.transform));
				debugManager = holder.GetComponentInChildren<GameFieldDebugManager>(true);
				((UILabel)typeof(GameFieldDebugManager).GetField("wave", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(debugManager)).text = "1";
			}
			Link(holder, objects);
		}
	}

	// The battle's parts that the code indexes: the goddess banner's three digit sprites, the
	// divers' skill cut-in's lists by element, and the chain gauge (found by name) with its cells
	// 01 to 18, two widgets each.
	static GameObject StageParts(Transform holder)
	{
		const BindingFlags field = BindingFlags.Instance | BindingFlags.NonPublic;
		var banner = (GameObject)typeof(GameFieldGoddessManager).GetField("goddessAppearPrefab", field)
			.GetValue(holder.GetComponentInChildren<GameFieldGoddessManager>(true));
		var digits = (List<UISprite>)typeof(goddes_advent).GetField("digitList", field).GetValue(banner.GetComponent<goddes_advent>());
		for (int i = 0; i < 3; i++)
			digits.Add(EngineHost.AddSceneComponent<UISprite>(EngineHost.Placeholder("digit" + i, banner.transform)));
		// The divers' skill cut-in: a star and a line particle and four colours for each element.
		var cutIn = typeof(GameFieldCutInManager).GetField("cutIn", field).GetValue(holder.GetComponentInChildren<GameFieldCutInManager>(true));
		var all = (Component)typeof(prd_Skill_CutIn).GetField("diverAllRoot", field).GetValue(cutIn);
		foreach (string list in new[] { "starParticleList", "lineParticleList", "backgroundMatColorList", "lineColorList", "lineAddColorList", "skillnameMatColorList" })
			AddParts(all.gameObject, List(typeof(prd_Skill_Cutin.DiverAllRoot), list, 5));
		GameObject gauge = EngineHost.Placeholder("BG_Flame_Gauge", holder);
		for (int i = 1; i <= 18; i++)
		{
			Transform cell = EngineHost.Placeholder(i.ToString("D2"), gauge.transform).transform;
			for (int j = 0; j < 2; j++)
				EngineHost.AddSceneComponent<UISprite>(EngineHost.Placeholder("gauge" + j, cell));
		}
		return gauge;
	}

	// A root object named after the first class (or as the code finds it), holding the classes as
	// the scene would (their empty serialized fields blank placeholders, unless the object is
	// plain), the child's class first; under a parent, it wakes with it.
	static GameObject Add(Transform parent, params Type[] types)
	{
		bool plain = Array.IndexOf(Plain, types[0]) >= 0;
		string name;
		if (!Names.TryGetValue(types[0], out name))
			name = types[0].Name;
		var go = plain ? new GameObject(name) : EngineHost.Placeholder(name);
		go.transform.SetParent(parent, false);
		Type[] children;
		if (Children.TryGetValue(types[0], out children))
			foreach (Type child in children)
				EngineHost.AddSceneComponent(EngineHost.Placeholder(child.Name, go.transform), child);
		foreach (Type t in types)
		{
			if (plain)
				go.AddComponent(t);
			else
				EngineHost.AddSceneComponent(go, t);
		}
		return go;
	}

	// The scene's objects, their references relinked, wake together, as the engine wakes a scene's
	// objects once all are there, and stand at the root.
	static void Link(GameObject holder, List<GameObject> objects)
	{
		var held = objects.SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
		foreach (var c in held)
			Relink(c, held);
		holder.SetActive(true);
		foreach (var o in objects)
			o.transform.SetParent(null, false);
		UnityEngine.Object.Destroy(holder);
	}

	// A reference to a class that a scene or a prefab holds at its root is not a blank of its own:
	// it is the scene's object (MenuSubRoot.MenuObj is the scene's Menu), or empty where the code
	// sets it (GachaHeader.gRoot, from its parent).
	static void Relink(Component c, List<MonoBehaviour> scene)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			var blank = f.GetValue(c) as Component;
			if (blank == null || scene.Contains(blank) || !Classes.Values.Concat(Prefabs.Values).Any(types => types.Contains(f.FieldType)))
				continue;
			UnityEngine.Object.DestroyImmediate(blank.gameObject);
			f.SetValue(c, scene.FirstOrDefault(h => h.GetType() == f.FieldType));
		}
	}

	// A button of the table, as its prefab holds it under the n-th live object of its class that it
	// calls: the blank object of that name that a Find made there, else a child of that name; or
	// the button of that name on the n-th live row of the row buttons' table; null if none is live.
	// A path (PARENT/NAME) names one of several such buttons, which must be there; a toggle (a tab of
	// a bar) is one. A handler that takes an object gets the button's own, as the inspector gives it.
	static GameObject Button(string name, int n)
	{
		string[] path = name.Split('/');
		foreach (var b in Buttons)
		{
			UnityEngine.Object[] targets = b.name == path[path.Length - 1] ? Live(b.type) : new UnityEngine.Object[0];
			if (targets.Length < n)
				continue;
			var target = (MonoBehaviour)targets[n - 1];
			var call = new EventDelegate(target, b.method);
			GameObject go = target.GetComponentsInChildren<Transform>().Select(t => t.gameObject).FirstOrDefault(g => At(g.transform, path)
				&& (g.GetComponents<UIButton>().Any(u => u.onClick.Contains(call)) || g.GetComponent<UIToggle>() != null || !Answers(g)));
			if (go == null && path.Length > 1)
				continue;
			if (go == null)
			{
				go = new GameObject(name);
				go.transform.SetParent(target.gameObject.activeInHierarchy ? target.transform : null, false);
			}
			UIButton button = go.GetComponents<UIButton>().FirstOrDefault() ?? go.AddComponent<UIButton>();
			if (!button.onClick.Contains(call))
			{
				foreach (EventDelegate.Parameter p in call.parameters)
					p.obj = go;
				button.onClick.Add(call);
			}
			return go;
		}
		foreach (var b in RowButtons)
		{
			UnityEngine.Object[] rows = b.name == name ? UnityEngine.Object.FindObjectsOfType(b.row) : new UnityEngine.Object[0];
			var screen = UnityEngine.Object.FindObjectOfType(b.screen);
			if (rows.Length < n || screen == null)
				continue;
			var row = (Component)rows[n - 1];
			Transform at = row.transform.Find(name);
			GameObject go = at != null ? at.gameObject : new GameObject(name);
			go.transform.SetParent(row.transform, false);
			UIButton button = go.GetComponents<UIButton>().FirstOrDefault() ?? go.AddComponent<UIButton>();
			if (button.onClick.Count == 0)
				button.onClick.Add(new EventDelegate(() => b.screen.GetMethod(b.method).Invoke(screen, new object[] { row })));
			return go;
		}
		return null;
	}

	// The table's buttons that their screen hides: the button is the screen's part of that name (a
	// session row's two, off on the live session's row), or lies under the mat of that name after
	// '!' while the mat shows (the open slot's OK and reset, until a material is chosen).
	static readonly Dictionary<string, string> Covers = new Dictionary<string, string>
	{
		{ "btn_session1", "button1" }, { "btn_session2", "button2" },
		{ "btn_openslot_powerup", "!btnOkMat" }, { "btn_openslot_reset", "!btnResetMat" },
	};

	// Whether the screen that holds a button of the table has hidden it or shows its mat over it.
	static bool Covered(GameObject go)
	{
		string part;
		if (!Covers.TryGetValue(go.name, out part) || go.transform.parent == null)
			return false;
		foreach (MonoBehaviour screen in go.transform.parent.GetComponents<MonoBehaviour>())
		{
			FieldInfo f = screen.GetType().GetField(part.TrimStart('!'), BindingFlags.Instance | BindingFlags.NonPublic);
			if (f != null)
				return ((GameObject)f.GetValue(screen)).activeInHierarchy == part.StartsWith("!");
		}
		return false;
	}

	// Whether an object answers a click: one of its classes takes NGUI's press or click (a
	// UIButton, a ButtonObject, a listener), or it holds a collider that the camera's ray hits.
	static bool Answers(GameObject go)
	{
		foreach (Component c in go.GetComponents<Component>())
		{
			if (c is BoxCollider)
				return true;
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				if (t.GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null
					|| t.GetMethod("OnPress", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null)
					return true;
		}
		return false;
	}

	// The n-th live object (1 the first) at the path: its name, after the names of its parents
	// ("pos/btn_yes"); the objects that answer a click come before blank ones of the same name.
	static GameObject Find(string path, int n)
	{
		string[] names = path.Split('/');
		var found = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(g => At(g.transform, names)).ToList();
		var answering = found.Where(Answers).ToList();
		if (answering.Count > 0)
			found = answering;
		return n <= found.Count ? found[n - 1] : null;
	}

	static bool At(Transform t, string[] names)
	{
		for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
			if (t == null || t.name != names[i])
				return false;
		return true;
	}

	// What the battle's screen shows, printed as it plays: each cut-in with its name (a leader
	// skill, a diver's skill, an over-dive skill, the goddess's skill, an enemy's attack), by the
	// trigger that plays it and the label that names it.
	static readonly Dictionary<string, string> CutIns = new Dictionary<string, string>
	{
		{ "ls_player", "leaderSkillNameUILabel" }, { "ls_friend", "leaderSkillNameUILabel" }, { "d_skill_play", "diverAllRoot.skillNameUILabel" },
		{ "overdive_play", "labelOverDiveSkill" }, { "goddess_play", "goddessSkillNameUILabel" },
		{ "enemy_skill", "enemySkillNameUILabel" }, { "enemy_skill_with_image", "enemySkillWithImageNameUILabel" },
	};

	static void CutIn(Animator animator, string parameter)
	{
		const BindingFlags field = BindingFlags.Instance | BindingFlags.NonPublic;
		GameFieldCutInManager manager = SingletonMonoBehaviour<GameFieldCutInManager>.Instance;
		string label;
		if (manager == null || !CutIns.TryGetValue(parameter, out label))
			return;
		object o = typeof(GameFieldCutInManager).GetField("cutIn", field).GetValue(manager);
		if (((Component)o).gameObject != animator.gameObject)
			return;
		foreach (string name in label.Split('.'))
			o = o.GetType().GetField(name, field).GetValue(o);
		string text = ((UILabel)o).text;
		Console.WriteLine("cut-in: " + parameter + (string.IsNullOrEmpty(text) ? "" : " " + text));
	}

	static GameFieldObject.GAME_STATUS shown;

	// The battle's board each time it waits for the finger: the enemies' and the party's life, the
	// over-dive skills in force and the field buffs' messages.
	public static void Board()
	{
		GameFieldObject field = SingletonMonoBehaviour<GameFieldObject>.Instance;
		GameFieldObject.GAME_STATUS status = field == null ? GameFieldObject.GAME_STATUS.NONE : field.GameStatus;
		if (status == shown || (shown = status) != GameFieldObject.GAME_STATUS.INPUT)
			return;
		DiverManager party = field.diverManager.diver_manager;
		Console.WriteLine("board: enemies " + string.Join(" ", field.enemy_manager.enemy_list.Select(e => e.Hitpoint + "/" + e.MaxHitpoint))
			+ ", party " + party.Hitpoint + "/" + party.MaxHitpoint
			+ string.Concat(SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.overDiveSkillList.Select(s => ", over-dive " + s.prog_id + " " + s.skill_parameter))
			+ string.Concat(SingletonMonoBehaviour<GameFieldFieldBuffManager>.Instance.GetActiveBuff().Select(b => ", " + b.GetPopupMessage())));
	}

	// The fade's animation controller: "show" off plays the hidden state that RootViewController
	// waits for before it loads the next scene.
	static void Fade(Animator animator, string parameter)
	{
		if (animator.gameObject.name == "Fade" && parameter == "show")
			animator.Play(animator.GetBool("show") ? "fadeShow" : "fadeHide");
	}

	// A tap on the named object, as the engine's input hands it to NGUI: press, release, click.
	// NAME, or a path PARENT/NAME; NAME#N for the N-th of several (1 the first). A name of the
	// buttons' table taps that button of its class's live object, none that the screen hides.
	public static bool Tap(string name)
	{
		int n = 1, hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n) && n > 0)
			name = name.Substring(0, hash);
		else
			n = 1;
		var go = Button(name, n) ?? Find(name, n);
		if (go == null || Covered(go))
			return false;
		UICamera.Notify(go, "OnPress", true);
		UICamera.Notify(go, "OnPress", false);
		UICamera.Notify(go, "OnClick", null);
		return true;
	}
}
