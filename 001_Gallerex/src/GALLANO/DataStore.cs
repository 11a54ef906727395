using System;
using UnityEngine;

namespace Gallerex.GALLANO
{
	/// <summary>
	/// Where a purchase stands: NONE when none is open, PURCHASED once the store has been paid,
	/// TRANSACTION_EXCHANGED while it is being reported to the platform server.
	/// </summary>
	public enum TransactionStatus
	{
		NONE,
		PURCHASED,
		TRANSACTION_EXCHANGED,
	}

	/// <summary>
	/// The open purchase and this month's spend, kept on the device so that a purchase cut off
	/// before the server heard of it can be sent again.
	/// </summary>
	public static class DataStore
	{
		private const string KEY_STATUS = "GallerexStatus";
		private const string KEY_TRANSACTION = "GallerexTransaction";
		private const string KEY_PURCHASE = "GallerexPurchase";
		private const string KEY_PRODUCT_ID = "GallerexPurchaseProductID";
		private const string KEY_STORE_TOKEN = "GallerexAndroidStoreToken";
		private const string KEY_STORE_ORDER_ID = "GallerexAndroidStoreOrderID";
		private const string KEY_MONTH = "GallerexPurchaseMonth";
		private const string KEY_MONTHLY_PURCHASE = "GallerexMonthlyPurchase";

		public static void WriteStatus(TransactionStatus status)
		{
			PlayerPrefs.SetInt(KEY_STATUS, (int)status);
		}

		public static TransactionStatus ReadStatus()
		{
			return (TransactionStatus)PlayerPrefs.GetInt(KEY_STATUS, (int)TransactionStatus.NONE);
		}

		public static void WriteTransaction(string transactionID)
		{
			PlayerPrefs.SetString(KEY_TRANSACTION, transactionID);
		}

		public static string ReadTransaction()
		{
			return PlayerPrefs.GetString(KEY_TRANSACTION);
		}

		public static void WritePurchase(string purchase)
		{
			PlayerPrefs.SetString(KEY_PURCHASE, purchase);
		}

		public static string ReadPurchase()
		{
			return PlayerPrefs.GetString(KEY_PURCHASE);
		}

		public static void WritePurchaseProductID(int serial)
		{
			PlayerPrefs.SetInt(KEY_PRODUCT_ID, serial);
		}

		public static int ReadPurchaseProductID()
		{
			return PlayerPrefs.GetInt(KEY_PRODUCT_ID);
		}

		public static void WriteAndroidStoreToken(string token)
		{
			PlayerPrefs.SetString(KEY_STORE_TOKEN, token);
		}

		public static string ReadAndroidStoreToken()
		{
			return PlayerPrefs.GetString(KEY_STORE_TOKEN);
		}

		public static void WriteAndroidStoreOrderID(string orderID)
		{
			PlayerPrefs.SetString(KEY_STORE_ORDER_ID, orderID);
		}

		public static string ReadAndroidStoreOrderID()
		{
			return PlayerPrefs.GetString(KEY_STORE_ORDER_ID);
		}

		/// <summary>
		/// The amount bought in the current month; a total kept from an earlier month reads as 0.
		/// </summary>
		public static int ReadMonthlyPurchase()
		{
			if (PlayerPrefs.GetString(KEY_MONTH) != CurrentMonth())
			{
				return 0;
			}
			return PlayerPrefs.GetInt(KEY_MONTHLY_PURCHASE);
		}

		public static void WriteMonthlyPurchase(int amount)
		{
			PlayerPrefs.SetString(KEY_MONTH, CurrentMonth());
			PlayerPrefs.SetInt(KEY_MONTHLY_PURCHASE, amount);
		}

		public static void AddMonthlyPurchase(int price)
		{
			WriteMonthlyPurchase(ReadMonthlyPurchase() + price);
		}

		private static string CurrentMonth()
		{
			return DateTime.Now.ToString("yyyyMM");
		}
	}
}
