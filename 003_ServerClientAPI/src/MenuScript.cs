/// <summary>
/// The menu's popups, by the number MenuPopup.CreatePopup and MenuSubRoot.OpenPopup take.
/// </summary>
public static class MenuScript
{
	public enum ANCHOR
	{
		POPUP_DIVER_SORT			= 1,	// popup_diver_sort
		POPUP_NORMAL_CHECK			= 2,	// normal_check_popup
		POPUP_SCROLL				= 3,	// diver_profile_window
		POPUP_NORMAL_1BTN			= 4,	// common_popup_1btn
		POPUP_NORMAL_2BTN			= 5,	// common_popup_2btn
		POPUP_NORMAL_3BTN			= 6,	// common_popup_3btn
		POPUP_PLAYER_INFO			= 7,	// player_info_root
		POPUP_FRIEND_SORT			= 8,	// friend_sort_popup
		POPUP_COOPERATOR_SORT		= 9,	// cooperator_sort_popup
		POPUP_NORMAL_1BTN_SMALL		= 10,	// common_popup_1btn_small
		POPUP_NORMAL_2BTN_SMALL		= 11,	// common_popup_2btn_small
		POPUP_NORMAL_2BTN_VARIABLE	= 12,	// common_popup_2btn_variable
		POPUP_NORMAL_1BTN_VARIABLE	= 13,	// common_popup_1btn_variable
		POPUP_WEBVIEW				= 14,	// webview
		POPUP_WEBVIEW_IOS			= 15,	// webview (UniWebview)
		POPUP_WEBVIEW_2BTN			= 16,	// webview_2btn
		LOGIN_SEASON_CHANGE			= 17,	// login_season_change
		MISSION_DETAIL				= 18,	// mission_detail
		POPUP_GREADUP				= 19,	// login_greadup
		POPUP_PUZZLEDETAIL			= 20,	// puzzle_score_detail_popup
		POPUP_GET_OVER_DIVESKILL	= 21,	// get_over_dive_skill_popup
		POPUP_EVOLUTION				= 22,	// EvolutionPopup
	}
}
