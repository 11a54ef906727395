/*
 * Displays one purchasable currency product and passes purchase taps on through onClickPurchase.
 * SetupItem stores the product and fills the static texts, and for timed limited-sale groups it
 * starts a repeating countdown. UpdateItem reads the stored product, so it must run after
 * SetupItem; it sets the sale stamp, remaining purchase count, spending-limit cover and
 * visibility. UpdateTimer rewrites the sale title until the end time passes, then shows the
 * finished text, covers the item and stops repeating.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Gallerex.GALLANO;


public class UIViewDCItem : MonoBehaviour
{
	#region variable
	[Serializable]
	public class ProductCallback : UnityEvent<Product> {};
	public ProductCallback onClickPurchase = new ProductCallback();
	[SerializeField] UILabel labelTitle = null;
	[SerializeField] UILabel labelDescription = null;
	[SerializeField] UILabel labelAmount = null;
	[SerializeField] UILabel labelPrice = null;
	[SerializeField] UILabel labelPurchaseLimit = null;
	[SerializeField] UILabel labelSaleTitle = null;
	[SerializeField] UICompositeToggle toggleSale = null;
	[SerializeField] UICompositeToggle toggleLimit = null;
	[SerializeField] GameObject goDisableCover = null;
	Product product = null;
	#endregion

	#region public
	public void SetupItem(Product product) {
		var messageData = SingletonMonoBehaviour<MessageData>.Instance;
		this.product = product;
		labelTitle.text = messageData.Get("menu", "item_drop");
		// The shown amount is paid plus free, e.g. 100 paid and 20 free shows 120.
		labelAmount.text = string.Format(messageData.Get("menu", "iv_item_num"), product.Amount + product.Free);
		labelPrice.text = string.Format(messageData.Get("menu", "money_unit"), product.Price);
		labelDescription.text = (0 < product.Free) ? string.Format(messageData.Get("menu", "dc_detail"), product.Amount, product.Free) : string.Empty;
		// Stops a countdown left from a product set up earlier on this view; CancelInvoke clears
		// every pending invoke on this behaviour.
		if(IsInvoking()) CancelInvoke();
			
		if(product.Group != null) {
			switch(product.Group.TypeCode){
			default:
				labelSaleTitle.text = string.Empty;
				break;
			case GROUP_TYPE.TIMER_LIMITED_TIME:
				labelSaleTitle.text = messageData.Get("menu", "dc_sale_first");
				break;
			case GROUP_TYPE.TIMER_LIMITED_TIME_LIMIT:
				// Runs once at once and then every 5 seconds, and UpdateTimer writes the title
				// here.
				InvokeRepeating("UpdateTimer", 0f, 5f);
				break;
			}
		}
	}

	public void UpdateItem(int monthlyLimit) {
		// セールスタンプ
		toggleSale.booleanValue = (product.Group != null) && (product.Group.TypeCode != GROUP_TYPE.NORMAL);
		// 残り購入回数
		var purchasableCount = SCAPI_CurrencyHistoryCheck.PurchasableCount(product);
		labelPurchaseLimit.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dc_sale_rest"), purchasableCount);
		toggleLimit.booleanValue = 0 < purchasableCount;
		// 支払上限金額
		bool isLockedPrice = (0 < monthlyLimit) && (monthlyLimit < (Bank.ReadMonthlyPurchase() + product.Price));
		goDisableCover.SetActive(isLockedPrice);
		// 表示の切替え
		var isAvailable = SCAPI_CurrencyHistoryCheck.IsAvailableProduct(product, false);
		gameObject.SetActive(isAvailable);
	}

	public void OnClick_Purchase() {
		onClickPurchase.Invoke(product);
	}
	#endregion

	#region private
	void UpdateTimer() {
		// Unity's overloaded bool check catches destroyed objects, since the repeating call can
		// outlive them.
		if(!gameObject
			|| !labelSaleTitle
			|| (product == null))
			return;

		var messageData = SingletonMonoBehaviour<MessageData>.Instance;
			
		TimeSpan limitTime = product.Group.EndTime - DateTime.Now;
		// Shows the largest nonzero unit: 2 days 5 hours shows 2 days; 0 days 3 hours shows 3
		// hours; 30 seconds left shows Max(1, 0) = 1 minute, so the last minute never reads zero.
		if(0 < limitTime.Days) {
			labelSaleTitle.text = string.Format(messageData.Get("menu", "dc_sale_days"), limitTime.Days);
		}else if(0 < limitTime.Hours) {
			labelSaleTitle.text = string.Format(messageData.Get("menu", "dc_sale_hours"), limitTime.Hours);
		}else if(0 < limitTime.TotalSeconds) {
			labelSaleTitle.text = string.Format(messageData.Get("menu", "dc_sale_minutes"), Mathf.Max(1, limitTime.Minutes));
		}else{
			labelSaleTitle.text = messageData.Get("menu", "dc_sale_finish");
			if(goDisableCover)
				goDisableCover.SetActive(true);
			if(IsInvoking()) CancelInvoke();
		}
	}
	#endregion
}
