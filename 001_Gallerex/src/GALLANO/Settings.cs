using System;
using UnityEngine;

namespace Gallerex.GALLANO
{
	public enum ENV_TYPE
	{
		DEVELOPMENT,
		STAGING,
		PRODUCTION,
	}

	/// <summary>
	/// What every platform request carries. The game sets it through Initialize before each use of
	/// the SDK.
	/// </summary>
	public static class Settings
	{
		/// <summary>
		/// The platform server's base address. The host or a test sets it; GALLEREX_SERVER_URL gives
		/// it otherwise.
		/// </summary>
		public static string ServerURL = Environment.GetEnvironmentVariable("GALLEREX_SERVER_URL") ?? string.Empty;

		public static int GameID;
		public static string UserID;
		public static RuntimePlatform Platform;
		public static int CurrentAppVersion;
		public static int marketType;

		/// <summary>
		/// On, the store is skipped and purchases go to the server with debug values. Off unless the
		/// game sets it.
		/// </summary>
		public static bool DebugPurchase;

		public static void Initialize(int gameId, string userId, RuntimePlatform platform, ENV_TYPE env)
		{
			GameID = gameId;
			UserID = userId;
			Platform = platform;
		}
	}
}
