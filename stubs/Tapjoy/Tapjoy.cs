// Stands in for the Tapjoy analytics and offer-wall plug-in: calls are logged; it is connected from
// the start, as the plug-in connects itself with the app's settings; a placement's requested
// content is ready at once and stays so; no reward is ever delivered.
using UnityEngine;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static bool IsConnected { get { return true; } }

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
		bool ready;

		public static TJPlacement CreatePlacement(string placementName)
		{
			return new TJPlacement { name = placementName };
		}

		public void RequestContent()
		{
			Tapjoy.Log("RequestContent " + name);
			ready = true;
		}

		public bool IsContentReady() { return ready; }
		public bool IsContentAvailable() { return ready; }

		public void ShowContent() { Tapjoy.Log("ShowContent " + name); }
	}
}
