/// <summary>
/// The power-up screens' shared choice: the diver index to power up (-1: none chosen) and the menu
/// to go back to.
/// </summary>
public static class MenuPowerUpRoot
{
	public static int BaseDiverIndex = -1;
	public static int BaseDiverIndexPrevMenu = -1;
}
