/// <summary>
/// Screen numbers (Constant.SUB_MENU) the menu opens on after a stage.
/// </summary>
public static class MenuScreen
{
	public static class Eum
	{
		public const int StageScoreGet = (int)Constant.SUB_MENU.MAP_SELECT;
	}
}
