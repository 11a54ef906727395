using System;

namespace Gallerex.GALLANO
{
	/// <summary>
	/// Compares the running app's version (Settings.CurrentAppVersion) with the versions the
	/// platform server gives for this game, platform and market.
	/// </summary>
	public static class Version
	{
		/// <summary>
		/// Answers 0 when the app is the latest version, 1 when a newer one exists and 2 when the
		/// app is older than the version required; failed gets the error code.
		/// </summary>
		public static void CheckUpdate(Action<int> success, Action<long> failed)
		{
			string api = string.Format("/version/check?app_id={0}&platform={1}&market={2}",
				Settings.GameID, Settings.Platform, Settings.marketType);
			GallerexEventManager.Connect(api, null, delegate(string json) {
				ErrorDetail error = ErrorDTO.Check(json);
				if (error.Code != 0)
				{
					Logger.Log(error.Detail);
					failed(error.Code);
					return;
				}
				AppVersionDTO.setAppVersionStruct(json);
				AppVersion version = AppVersionDTO.getAppVersionStruct();
				if (Settings.CurrentAppVersion < version.must)
				{
					success(2);
				}
				else if (Settings.CurrentAppVersion < version.latest)
				{
					success(1);
				}
				else
				{
					success(0);
				}
			}, failed);
		}

		public static string GetMarketURL()
		{
			return AppVersionDTO.getAppVersionStruct().marketURL;
		}

		/// <summary>
		/// False while the running version is the one in review.
		/// </summary>
		public static bool IsReleased()
		{
			int? examination = AppVersionDTO.getAppVersionStruct().examination;
			return examination != Settings.CurrentAppVersion;
		}
	}
}
