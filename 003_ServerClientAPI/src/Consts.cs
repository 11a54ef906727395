/// <summary>
/// Screen numbers (Constant.SUB_MENU) the diver profile goes to.
/// </summary>
public static class Consts
{
	public static class MENU
	{
		public const int MENU_UNIT							= (int)Constant.SUB_MENU.PARTY_SELECT;
		public const int MENU_UNIT_POWERUP_SELECT_MATERIAL	= (int)Constant.SUB_MENU.POWERUP_BASE_SELECT;
		public const int MENU_UNIT_EVOLVE_SELECT_MATERIAL	= (int)Constant.SUB_MENU.EVOLVE_BASE_SELECT;
		public const int MENU_SHOP							= (int)Constant.SUB_MENU.SHOP_ROOT;
	}
}
