// DCショップの呼び出し元(MenuDCShopRoot.callBackParam)
public enum DCSHOP_CALL
{
	MENU,
	CONTINUE,	// バトルのコンティニュー
}
