/// <summary>
/// Screen numbers (Constant.SUB_MENU) the ranking and reward screens go back to.
/// </summary>
public static class MenuScene
{
	public const int SPECIAL_STAGE_TOP		= (int)Constant.SUB_MENU.MENU_SPECIAL_ROOT;
	public const int MenuSpecial			= (int)Constant.SUB_MENU.MENU_SPECIAL_ROOT;
	public const int RANKING_REWARD			= (int)Constant.SUB_MENU.MENU_POINT_RANKING;
	public const int MenuPointReward		= (int)Constant.SUB_MENU.MENU_POINT_REWARD;
	public const int CHALLENGE_TOP_SW		= (int)Constant.SUB_MENU.MENU_CHALLENGE_LIST;
	public const int ChallengeAreaSelect	= (int)Constant.SUB_MENU.MENU_CHALLENGE_LIST;
}
