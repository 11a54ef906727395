// Stands in for the Tapjoy analytics and offer-wall plug-in: calls are logged; it never connects,
// so no placement content or reward is ever delivered.
using UnityEngine;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static bool IsConnected { get { return false; } }

		public static void SetDebugEnabled(bool enable) { Log("SetDebugEnabled " + enable); }
		public static void SetAppDataVersion(string version) { Log("SetAppDataVersion " + version); }
		public static void SetUserID(string userId) { Log("SetUserID " + userId); }
		public static void SetUserLevel(int level) { Log("SetUserLevel " + level); }
		public static void SetUserFriendCount(int count) { Log("SetUserFriendCount " + count); }
		public static void SetUserCohortVariable(int index, string value) { Log("SetUserCohortVariable " + index + " " + value); }
		public static void TrackEvent(string name, long value) { Log("TrackEvent " + name + " " + value); }
		public static void TrackEvent(string category, string name, long value) { Log("TrackEvent " + category + " " + name + " " + value); }

		public static void TrackPurchase(string productId, string currencyCode, double price, string campaignId)
		{
			Log("TrackPurchase " + productId + " " + price + " " + currencyCode);
		}

		internal static void Log(string text) { Debug.Log("[Tapjoy] " + text); }
	}

	public class TJPlacement
	{
		string name;

		public static TJPlacement CreatePlacement(string placementName)
		{
			return new TJPlacement { name = placementName };
		}

		public void RequestContent() { Tapjoy.Log("RequestContent " + name); }
		public bool IsContentReady() { return false; }
		public bool IsContentAvailable() { return false; }
		public void ShowContent() { Tapjoy.Log("ShowContent " + name); }
	}
}
