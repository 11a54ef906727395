/// <summary>
/// Frames a shop screen change waits (MenuSubRoot.ChangeMenu's wait).
/// </summary>
public static class DATA
{
	public enum MENU_ID_TYPE_SHOP
	{
		SHP_BOTTOM = 20,
	}
}
