// Stands in for the OpenIAB plug-in's event manager: the billing answers queued by OpenIAB are
// raised from its Update, on the frame after the call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public class OpenIABEventManager : MonoBehaviour
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		static readonly List<Action> pending = new List<Action>();

		internal static void Raise(Action answer) { pending.Add(answer); }

		internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
		internal static void QueryInventorySucceeded(Inventory inventory) { queryInventorySucceededEvent?.Invoke(inventory); }
		internal static void PurchaseSucceeded(Purchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
		internal static void PurchaseFailed(int errorCode, string errorMessage) { purchaseFailedEvent?.Invoke(errorCode, errorMessage); }
		internal static void ConsumePurchaseSucceeded(Purchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
		internal static void ConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }

		void Update()
		{
			// Answers queued while these run wait for the next frame.
			var answers = pending.ToArray();
			pending.Clear();
			foreach (var answer in answers) answer();
		}
	}
}
