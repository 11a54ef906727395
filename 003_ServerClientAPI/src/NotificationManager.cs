/// <summary>
/// Where a notice (a banner link) opens: the screen number (Constant.SUB_MENU) that
/// MenuHomeRoot.webViewCallback takes.
/// </summary>
public static class NotificationManager
{
	public enum OpenScreenType
	{
		GACHA_LIST	= (int)Constant.SUB_MENU.GACHA_ROOT,
		FESSHOP		= (int)Constant.SUB_MENU.SHOP_ROOT,
		SPECIALROOM	= (int)Constant.SUB_MENU.MENU_SPECIAL_ROOT,
	}
}
