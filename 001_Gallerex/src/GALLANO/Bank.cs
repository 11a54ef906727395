using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Gallerex.GALLANO
{
	/// <summary>
	/// The platform's paid currency: its products and their groups, the user's balances, and a
	/// purchase from the transaction the server opens for it to the report of the store's payment.
	/// Every request names the game and user of Settings.
	/// </summary>
	public static class Bank
	{
		public static void getProductIDs(Action<List<Product>> success, Action<long> failed)
		{
			GallerexEventManager.Connect("/bank/products?" + UserQuery(), null, delegate(string json) {
				IDictionary data = Read(json, failed);
				if (data == null)
				{
					return;
				}
				List<Product> products = new List<Product>();
				foreach (IDictionary element in (IList)data["products"])
				{
					Product product = new Product();
					product.Serial = (long)element["serial"];
					product.ProductID = (string)element["product_id"];
					product.Name = (string)element["name"];
					product.Price = (long)element["price"];
					product.Amount = (long)element["amount"];
					product.Free = (long)element["free"];
					product.GroupID = (long)element["group_id"];
					products.Add(product);
				}
				success(products);
			}, failed);
		}

		public static void getProductGroupInfo(List<string> groupIDs, Action<List<ProductGroup>> success, Action<long> failed)
		{
			string api = "/bank/groups?" + UserQuery() + "&group_ids=" + string.Join(",", groupIDs);
			GallerexEventManager.Connect(api, null, delegate(string json) {
				IDictionary data = Read(json, failed);
				if (data == null)
				{
					return;
				}
				List<ProductGroup> groups = new List<ProductGroup>();
				foreach (IDictionary element in (IList)data["groups"])
				{
					ProductGroup group = new ProductGroup();
					group.GroupID = (long)element["group_id"];
					group.TypeCode = (GROUP_TYPE)(long)element["type_code"];
					group.StartTime = LocalTime((long)element["start_time"]);
					group.EndTime = LocalTime((long)element["end_time"]);
					group.PaymentCount = (long)element["payment_count"];
					groups.Add(group);
				}
				success(groups);
			}, failed);
		}

		/// <summary>
		/// Opens a transaction on the server for the next purchase and keeps its ID. Refused with
		/// PURCHASE_NOT_FINISH_ERROR while an earlier purchase is still open.
		/// </summary>
		public static void createTransaction(Action<string> success, Action<long> failed)
		{
			if (DataStore.ReadStatus() != TransactionStatus.NONE)
			{
				failed(ErrorCode.PURCHASE_NOT_FINISH_ERROR);
				return;
			}
			GallerexEventManager.Connect("/bank/transaction", UserForm(), delegate(string json) {
				TransactionDTO transaction = new TransactionDTO(json);
				if (transaction.error.Code != 0)
				{
					Logger.Log(transaction.error.Detail);
					failed(transaction.error.Code);
					return;
				}
				DataStore.WriteTransaction(transaction.TransactionID);
				success(transaction.TransactionID);
			}, failed);
		}

		/// <summary>
		/// Reports the store's payment for the product with this serial under the open transaction:
		/// the Android token and order ID, or the iOS receipt with no order ID. The answer comes
		/// through purchaseSuccessEvent (with the transaction ID) or purchaseErrorEvent. The purchase
		/// stays open while the server cannot be reached, so that ContinuePurchase can send it again.
		/// </summary>
		public static void startPurchase(long serial, string token, string orderID)
		{
			DataStore.WriteStatus(TransactionStatus.TRANSACTION_EXCHANGED);
			WWWForm form = UserForm();
			form.AddField("transaction_id", DataStore.ReadTransaction());
			form.AddField("serial", serial.ToString());
			form.AddField("token", token ?? string.Empty);
			if (orderID != null)
			{
				form.AddField("order_id", orderID);
			}
			GallerexEventManager.Connect("/bank/purchase", form, delegate(string json) {
				TransactionDTO transaction = new TransactionDTO(json);
				DataStore.WriteStatus(TransactionStatus.NONE);
				if (transaction.error.Code != 0)
				{
					Logger.Log(transaction.error.Detail);
					GallerexEventManager.purchaseErrorEvent?.Invoke(transaction.error.Code);
					return;
				}
				GallerexEventManager.purchaseSuccessEvent?.Invoke(transaction.TransactionID);
			}, delegate(long errorCode) {
				GallerexEventManager.purchaseErrorEvent?.Invoke(errorCode);
			});
		}

		/// <summary>
		/// Sends the open purchase kept on the device to the server again. With none open it answers
		/// through purchaseCancelEvent with PURCHASE_NOT_FOUND.
		/// </summary>
		public static void ContinuePurchase()
		{
			if (DataStore.ReadStatus() == TransactionStatus.NONE)
			{
				GallerexEventManager.purchaseCancelEvent?.Invoke(ErrorCode.PURCHASE_NOT_FOUND);
				return;
			}
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				startPurchase(DataStore.ReadPurchaseProductID(), receiptBinder.getReceiptID(), null);
			}
			else
			{
				startPurchase(DataStore.ReadPurchaseProductID(), DataStore.ReadAndroidStoreToken(), DataStore.ReadAndroidStoreOrderID());
			}
		}

		/// <summary>
		/// Answers through getBalanceSuccessEvent or getBalanceErrorEvent.
		/// </summary>
		public static void GetBalances()
		{
			Action<long> failed = delegate(long errorCode) {
				GallerexEventManager.getBalanceErrorEvent?.Invoke(errorCode);
			};
			GallerexEventManager.Connect("/bank/balances?" + UserQuery(), null, delegate(string json) {
				IDictionary data = Read(json, failed);
				if (data == null)
				{
					return;
				}
				List<Balance> balances = new List<Balance>();
				foreach (IDictionary element in (IList)data["balances"])
				{
					Balance balance = new Balance();
					balance.free = (long)element["free"];
					balance.charge = (long)element["charge"];
					balances.Add(balance);
				}
				GallerexEventManager.getBalanceSuccessEvent?.Invoke(balances.ToArray());
			}, failed);
		}

		/// <summary>
		/// The amount the user has bought this month.
		/// </summary>
		public static int ReadMonthlyPurchase()
		{
			return DataStore.ReadMonthlyPurchase();
		}

		/// <summary>
		/// Takes this month's amount bought from the server in place of the one counted on the
		/// device.
		/// </summary>
		public static void RequestMonthlyPurchaseLimit()
		{
			Action<long> failed = delegate(long errorCode) {
				Logger.Log(ErrorCode.GetErrorMessage(errorCode));
			};
			GallerexEventManager.Connect("/bank/monthly_purchase?" + UserQuery(), null, delegate(string json) {
				IDictionary data = Read(json, failed);
				if (data != null)
				{
					DataStore.WriteMonthlyPurchase((int)(long)data["amount"]);
				}
			}, failed);
		}

		private static string UserQuery()
		{
			return string.Format("app_id={0}&appuid={1}&platform={2}&market={3}",
				Settings.GameID, Uri.EscapeDataString(Settings.UserID ?? string.Empty), Settings.Platform, Settings.marketType);
		}

		private static WWWForm UserForm()
		{
			WWWForm form = new WWWForm();
			form.AddField("app_id", Settings.GameID.ToString());
			form.AddField("appuid", Settings.UserID ?? string.Empty);
			form.AddField("platform", Settings.Platform.ToString());
			form.AddField("market", Settings.marketType.ToString());
			return form;
		}

		/// <summary>
		/// The reply's data, or null after handing its error code to failed.
		/// </summary>
		private static IDictionary Read(string json, Action<long> failed)
		{
			IDictionary data = (IDictionary)Json.Deserialize(json);
			ErrorDetail error = ErrorDTO.Check(data);
			if (error.Code != 0)
			{
				Logger.Log(error.Detail);
				failed(error.Code);
				return null;
			}
			return data;
		}

		private static DateTime LocalTime(long unixTime)
		{
			return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
		}
	}
}
