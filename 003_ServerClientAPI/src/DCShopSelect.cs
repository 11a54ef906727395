/*
 * Button handlers that each open popup 15 with a URL from the game config, passing true.
 */
using UnityEngine;

public class DCShopSelect : MonoBehaviour
{
	public void OnClickSettlementLawButton()
	{
		// 資金決済法
		Menu.MenuSubRoot.OpenPopup (15, SCAPI_Config.Data.GAME_CONFIG.webview_url_settlement_law,true);
	}
	
	public void OnClickCommercialLawButton()
	{
		// 特商法
		Menu.MenuSubRoot.OpenPopup (15,  SCAPI_Config.Data.GAME_CONFIG.webview_url_commercial_law,true);
	}
}
