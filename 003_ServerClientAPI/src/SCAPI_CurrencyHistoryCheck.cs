/*
 * Loads per-product purchase counts for currency products and uses them to decide which products
 * can still be bought and whether a sale is running. Done stores the list in the static Data and,
 * on RESULT 1 with an active connection, reruns the sale check. PurchasableCount and
 * IsAvailableProduct read Data directly, so Done must have filled it first.
 * CheckAvailableSaleProduct caches the sale state in isSale and raises onChangeSale only when that
 * state flips or an update is forced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

/*
	[Sample API Request]
	/user/zero/currency/history/check/(セッションID)@(アクセストークン)

	[Sample API Response - Success]
statusCode:200
{
  "RESULT": 1,
  "ZERO_CURRENCY_HISTORY_LIST": [
    {
      "group_id": 1,
      "currency_product_id": 1,
      "count": 1
    }
  ],
  "ACCESS_TOKEN_REGEN": "<ACCESS_TOKEN>",
  "CURRENT_TIME": 1432179025,
}

statusCode:401
{"RESULT":112,"CURRENT_TIME":1430276019}
*/

public class SCAPI_CurrencyHistoryCheck : SCAPI_Base
{
	[Serializable]
	public class Response
	{
		public int RESULT;
		/// <summary>
		/// Starts empty, so lookups still run if the reply has no history key.
		/// </summary>
		public List<ZERO_CURRENCY_HISTORY> ZERO_CURRENCY_HISTORY_LIST = new List<ZERO_CURRENCY_HISTORY>();
	}

	public class ZERO_CURRENCY_HISTORY
	{
		public int group_id;
		public int currency_product_id;
		public int count;
	}

	public static bool isSale; // セール中かどうか

	public static Response Data = null;

	public static event Action<Gallerex.GALLANO.Product> onChangeSale; // セール商品が変わった（商品が取得された場合、取得できるものが無くなった場合）

	public override bool Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<Response>(res);

		if (Data.RESULT == 1)
		{
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
				// セールチェック
				CheckAvailableSaleProduct();
			}

			return true;
		}
		else
		{
			return false;
		}
	}

	public override void Open()
	{
		sc = ServerClient.Instance;

		string tmp = "/user/zero/currency/history/check/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN;

		sc.createConnectGet(tmp, null);
	}

	// セール中かどうかを確認
	public static bool CheckAvailableSaleProduct(bool forcedUpdate = false)
	{
        SingletonMonoBehaviour<GlobalParamObject>.Instance.overrideAPICount = 19;
		var isSale = false;
		// With saleOnly true, only CURRENCY_FREE and CURRENCY_FREE_SALE products can pass.
		var availableProductList = GallerexBridge.ProductList.Where(x => IsAvailableProduct(x, true));
		if (availableProductList.Count() > 0)
		{
			isSale = true;
		}

		// セール商品が変わった（商品が取得された場合、取得できるものが無くなった場合）
		var updatedProduct = availableProductList
			.Where(x => x.Group.TypeCode == Gallerex.GALLANO.GROUP_TYPE.CURRENCY_FREE_SALE) // 時間限定を優先
			.OrderBy(x => x.Group.EndTime)
			.FirstOrDefault();
		var updatedProduct2 = availableProductList
			.Where(x => x.Group.TypeCode == Gallerex.GALLANO.GROUP_TYPE.CURRENCY_FREE) // 1度限り
			.FirstOrDefault();

		// 変化があった場合のみ変更
        SingletonMonoBehaviour<GlobalParamObject>.Instance.overrideAPICount = 18;
		// When the event fires, the time-limited product ending soonest is sent first, otherwise
		// the first once-only product, which may be null.
		if (isSale != SCAPI_CurrencyHistoryCheck.isSale || forcedUpdate)
		{
			SCAPI_CurrencyHistoryCheck.isSale = isSale;

			if (onChangeSale != null)
			{
				if (updatedProduct != null)
				{
					onChangeSale(updatedProduct);
				}
				else
				{
					onChangeSale(updatedProduct2); // 時間限定が無ければ１度限り(nullの場合は無し)
				}
			}
		}

        SingletonMonoBehaviour<GlobalParamObject>.Instance.overrideAPICount = 0;

		return SCAPI_CurrencyHistoryCheck.isSale;
	}

	public static int PurchasableCount(Gallerex.GALLANO.Product product)
	{
		var history = Data.ZERO_CURRENCY_HISTORY_LIST.Find(x => x.currency_product_id == product.Serial);
		var count = history != null ? history.count : 0; // カウント
		var maxCount = (int)product.Group.PaymentCount;

		// A PaymentCount of 0 means unlimited and gives -1; otherwise the remainder is clamped at
		// 0, e.g. limit 3 with 1 purchase gives 2, and with 5 purchases gives 0.
		return maxCount == 0 ? -1 : Mathf.Max(0, maxCount - count);
	}

	// salaOnlyの時はセール商品だけ（主観的なことだけど、メッセージや画像のことまで考えるとセール商品として扱うほうがいいかと・・）
	public static bool IsAvailableProduct(Gallerex.GALLANO.Product product, bool saleOnly = false)
	{
		// Ungrouped products are never sale items but are available when saleOnly is false.
		if(product.Group == null)
			return !saleOnly;
		
		var history = Data.ZERO_CURRENCY_HISTORY_LIST.Find(x => x.currency_product_id == product.Serial);
		var count = history != null ? history.count : 0; // カウント
		var maxCount = (int)product.Group.PaymentCount;

		switch (product.Group.TypeCode)
		{
			case Gallerex.GALLANO.GROUP_TYPE.CURRENCY_FREE:
				return count == 0; // 1度しか購入できない(ヘッダーも見えない）
			case Gallerex.GALLANO.GROUP_TYPE.CURRENCY_FREE_SALE:
				// Blocked only when a nonzero limit is reached, e.g. limit 2 with count 2; the
				// window check then uses local time and excludes both ends.
				var purchasable = !(maxCount != 0 && maxCount <= count); // 上限購入回数を超えていないか（0の場合は無制限）
				var now = DateTime.Now;
				return purchasable && (product.Group.StartTime < now && now < product.Group.EndTime); // 時間内か
			default:
				return !saleOnly;
		}
	}

    /// <summary>
    /// Records a purchase in the cached list without a server call: the entry matched by productId
    /// alone gains one, or a new entry starts at 1, then the sale state is rechecked. Does nothing
    /// before Data is loaded.
    /// </summary>
    public static void LocalUpdate(int groupId, int productId)
    {
        if (Data == null || Data.ZERO_CURRENCY_HISTORY_LIST == null) return;

        var history = Data.ZERO_CURRENCY_HISTORY_LIST.Find(x => x.currency_product_id == productId);
        if (history != null)
        {
            ++history.count;
        }
        else
        {
            Data.ZERO_CURRENCY_HISTORY_LIST.Add(new SCAPI_CurrencyHistoryCheck.ZERO_CURRENCY_HISTORY() {group_id= groupId, currency_product_id= productId, count=1});
        }
        CheckAvailableSaleProduct();
    }
}
