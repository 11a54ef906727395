/*
 * Checks whether the installed app needs updating through the GALLANO SDK rather than an ordinary
 * request. Open raises wwwAccessDummy, initialises the SDK Settings and starts CheckUpdate with
 * success and error callbacks. Each callback stores RESULT, sets bDone, lowers wwwAccessDummy and
 * fires a one-shot notifier. Done only reports bDone, so it stays false until a callback has run.
 */
using System;
using ServerClientAPI.ResponseData;
using LitJson;
using UnityEngine;
using Gallerex.GALLANO;

public class SCAPI_VersionCheck : SCAPI_Base
{
	public static int RESULT = (int)SCAPIError.SUCCESS;
	public static string UpdateURL;

	private bool bDone = false;
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.wwwAccessDummy = true;

		bDone = false;
		int currAppVersion = ServerClient.AppVersion;
		int syverio_game_id = sc.SYVERIO_GALLEREX_GAME_ID;
		Gallerex.GALLANO.ENV_TYPE syverio_env = sc.gallerexEnvType;
		RuntimePlatform platform = sc.sdkPlatform;
		string user_id = string.Empty;
		// A user ID of 0 sends an empty user id; otherwise the prefix is joined to the ID.
		if (SaveData.Data.USER_ID != 0) {
			user_id = sc.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID;
		}

		Settings.Initialize(syverio_game_id, user_id, platform, syverio_env);
		Settings.CurrentAppVersion = currAppVersion;
		Settings.marketType = sc.marketType;
		Gallerex.GALLANO.Version.CheckUpdate(
			delegate(int param) {
				string market_url = Gallerex.GALLANO.Version.GetMarketURL();
				UpdateURL = market_url;

				// Values 0 and 1 both count as success and 2 requires an update; any other value
				// leaves the static RESULT from before.
				switch (param) {
				case 0:
					RESULT = (int)SCAPIError.SUCCESS;
					break;
				case 1:
					RESULT = (int)SCAPIError.SUCCESS;
					break;
				case 2:
					RESULT = (int)SCAPIError.NEED_APPLICATION_UPDATE;
					break;
				}
				sc.ReleasedVersion = Gallerex.GALLANO.Version.IsReleased();
				bDone = true;
				sc.wwwAccessDummy = false;
				OnSuccessOneShot();
				return;
			},
			delegate(long errorCode) {
				RESULT = (int)SCAPIError.SERVER_ERROR_OTHER;
				bDone = true;
				sc.wwwAccessDummy = false;
				OnErrorOneShot();
				return;
			}
		);
	}

	public override bool Done(string res)
	{
		return bDone;
	}
}
