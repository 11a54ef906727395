/// <summary>
/// Menu ids the option screens return to.
/// </summary>
public static class SceneDefine
{
	public static class eMenuType
	{
		public const int DebugMenu = (int)Constant.SUB_MENU.MENU_OPTION;
	}
}
