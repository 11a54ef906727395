/// <summary>
/// The collaboration (CroPro) screens. A MENU_ID stands for the screen's Constant.SUB_MENU number,
/// which MenuSubRoot.ChangeMenu takes.
/// </summary>
public static class Menu_New
{
	public struct MENU_ID
	{
		public static readonly MENU_ID CROPRO						= new MENU_ID(Constant.SUB_MENU.HOME_ROOT);
		public static readonly MENU_ID CROPRO_LIST					= new MENU_ID(Constant.SUB_MENU.CRO_PRO_LIST);
		public static readonly MENU_ID CROPRO_APP					= new MENU_ID(Constant.SUB_MENU.CRO_PRO_APP);
		public static readonly MENU_ID CROPRO_ACHIEVEMENT_REWARD	= new MENU_ID(Constant.SUB_MENU.CRO_PRO_ACHIEVE_REWARD);

		private readonly Constant.SUB_MENU menu;

		private MENU_ID(Constant.SUB_MENU menu)
		{
			this.menu = menu;
		}

		public static implicit operator int(MENU_ID id)
		{
			return (int)id.menu;
		}
	}
}
