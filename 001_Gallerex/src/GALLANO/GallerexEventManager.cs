using System;
using System.Collections;
using System.Collections.Generic;
using Gallerex.Sdk.Util;
using UnityEngine;

namespace Gallerex.GALLANO
{
	/// <summary>
	/// Carries the SDK's results to the game: the static events below, which the game sets or adds
	/// to, and the onPurchaseCancel/onPurchaseError messages the bridge sends. The SDK's requests
	/// to the platform server run as coroutines on it.
	/// </summary>
	public class GallerexEventManager : UnitySingleton<GallerexEventManager>
	{
		public static Action<string> purchaseSuccessEvent;
		public static Action<long> purchaseCancelEvent;
		public static Action<long> purchaseErrorEvent;
		public static Action<List<Product>> getPurchaseProductSuccessEvent;
		public static Action<long> getPurchaseProductErrorEvent;
		public static Action<Balance[]> getBalanceSuccessEvent;
		public static Action<long> getBalanceErrorEvent;

		private void onPurchaseCancel(long errorCode)
		{
			purchaseCancelEvent?.Invoke(errorCode);
		}

		private void onPurchaseError(long errorCode)
		{
			purchaseErrorEvent?.Invoke(errorCode);
		}

		/// <summary>
		/// Sends a request to the platform server (a POST when form is given) and hands the reply's
		/// text to done, or NETWORK_ERROR to failed when no reply came.
		/// </summary>
		internal static void Connect(string api, WWWForm form, Action<string> done, Action<long> failed)
		{
			Instance.StartCoroutine(Send(Settings.ServerURL.TrimEnd('/') + api, form, done, failed));
		}

		private static IEnumerator Send(string url, WWWForm form, Action<string> done, Action<long> failed)
		{
			Logger.Log(url);
			WWW www = (form == null) ? new WWW(url) : new WWW(url, form);
			yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				Logger.Log(www.error);
				failed(ErrorCode.NETWORK_ERROR);
				yield break;
			}
			done(www.text);
		}
	}
}
