/// <summary>
/// The screens (Constant.SUB_MENU) the diver menu's buttons open.
/// </summary>
public static class MenuList
{
	/// <summary>
	/// Being const, these follow Constant.SUB_MENU at compile time. Renumbering SUB_MENU changes
	/// them with it.
	/// </summary>
	public const int diver_powerup			= (int)Constant.SUB_MENU.POWERUP_ROOT;
	public const int party_formation		= (int)Constant.SUB_MENU.FORMATION_ROOT;
	public const int menu_element_leader	= (int)Constant.SUB_MENU.FORMATION_LEADER_SELECT;
	public const int diver_evolve			= (int)Constant.SUB_MENU.EVOLVE_ROOT;
	public const int menu_party_megami		= (int)Constant.SUB_MENU.GODDESS_ROOT;
	public const int menu_top				= (int)Constant.SUB_MENU.HOME_ROOT;
	public const int diverlist				= (int)Constant.SUB_MENU.MENU_NEW_DIVERLIST;
	public const int customskill			= (int)Constant.SUB_MENU.MENU_NEW_CSITEMLIST;
}
