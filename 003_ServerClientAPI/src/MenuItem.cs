/// <summary>
/// Screen numbers (Constant.SUB_MENU) of the galleries' and the challenge list's buttons.
/// </summary>
public static class MenuItem
{
	public const int MENU_ID_PAUSE							= (int)Constant.SUB_MENU.MENU_SELECT;
	public const int MENU_ID_SCENARIO_GALLERY				= (int)Constant.SUB_MENU.MENU_SCENARIO_GALLERY;
	public const int MENU_ID_SCENARIO_GALLERY_DETAIL		= (int)Constant.SUB_MENU.MENU_SCENARIO_GALLERY_DETAIL;
	public const int MENU_ID_SPECIAL_CHALLENGE_REWARD		= (int)Constant.SUB_MENU.MENU_POINT_REWARD;
	public const int MENU_ID_SPECIAL_QUEST					= (int)Constant.SUB_MENU.MENU_SPECIAL_ROOT;
}
