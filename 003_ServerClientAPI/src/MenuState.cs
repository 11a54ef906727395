/// <summary>
/// The menu screen (Constant.SUB_MENU) an event returns to.
/// </summary>
public enum MenuState
{
	Map					= (int)Constant.SUB_MENU.MAP_SELECT,
	Home				= (int)Constant.SUB_MENU.HOME_ROOT,
	SpecialStageMenu	= (int)Constant.SUB_MENU.MENU_SPECIAL_ROOT,
	RankingStageMenu	= (int)Constant.SUB_MENU.MENU_SPECIAL_RANKING_ROOT,
	RankingAchievement	= (int)Constant.SUB_MENU.MENU_SPECIAL_RANKING_ROOT,
	ScenarioGalleryTop	= (int)Constant.SUB_MENU.MENU_SCENARIO_GALLERY,
}
