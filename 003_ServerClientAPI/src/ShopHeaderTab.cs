/*
 * On a header tab tap, plays a sound, switches to the shop root menu, selects the tapped toggle
 * and saves its index in global parameters.
 */
using UnityEngine;
public class ShopHeaderTab : MonoBehaviour {
	[SerializeField]
	UICompositeToggle	toggleExchangeType = null;
	public void	OnChangeExchangeType (GameObject tapObject) {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		
		Menu.MenuSubRoot.ChangeMenu((int)Menu.MENU_ID.SHOP_ROOT1, false, 20, null);
		toggleExchangeType.indexValue = toggleExchangeType.toggleList.FindIndex(t=>t.toggle.gameObject == tapObject);

		SingletonMonoBehaviour<GlobalParamObject>.Instance.shopHeaderTab = toggleExchangeType.indexValue;
	}
}
