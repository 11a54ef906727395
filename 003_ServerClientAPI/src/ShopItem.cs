/*
 * Fills the labels of one shop entry: setDescription writes every text at once, and setHave later
 * refreshes only the owned amount.
 */
using UnityEngine;
public class ShopItem : MonoBehaviour {
	[SerializeField]
	UILabel _itemDescription;
	[SerializeField]
	UILabel _itemHaveTitle;
	[SerializeField]
	UILabel _itemHave;
	[SerializeField]
	UILabel _itemHaveCount;
	[SerializeField]
	UILabel _itemPrice;
	[SerializeField]
	GameObject _saleIcon;
	// アイテムのアイコン
	public GameObject itemIcon;
	/// <summary>
	/// 項目説明の文章をセットする
	/// </summary>
	/// <param name="desc"></param>
	public void	setDescription(string desc, string title, int have, string count, int price) {
		// 項目説明
		_itemDescription.text = desc;
		// Every label except the description is skipped when unassigned in the inspector.
		if(null != _itemHaveTitle) {
			_itemHaveTitle.text = title;
		}
		if(null != _itemHave) {
			// The n0 format adds group separators and drops decimals, e.g. 12345 shows as "12,345"
			// under an English culture.
			_itemHave.text = string.Format("{0:n0}", have);
		}
		// 所持切片
		if(null != _itemHaveCount) {
			_itemHaveCount.text = count;
		}
		// 価格
		if(null != _itemPrice) {
			_itemPrice.text = string.Format("{0:n0}", price);
		}
		if (null != _saleIcon) {
			// The sale icon follows one static flag, not a per-item value.
			_saleIcon.SetActive (SCAPI_CurrencyHistoryCheck.isSale);
		}
	}
	public void setHave(int have) {
		if(null != _itemHave) {
			_itemHave.text = string.Format("{0:n0}", have);
		}
	}
}
