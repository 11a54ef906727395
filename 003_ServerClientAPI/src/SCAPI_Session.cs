/*
 * Creates a server session. Open posts the device id, language, market, device UUID and push
 * registration id as path segments, using the plain post call because no session exists yet. Next
 * hands the sequence on to TOKEN. On success, Done stores SESSION_ID both in ServerClient and in
 * the file at SessionDataPath, overwriting that file.
 */
using UnityEngine;
using System.IO;
using LitJson;

public class SCAPI_Session : SCAPI_Base
{

	[System.Serializable]
	public class _SESSION_DATA{
		public int user_id;
		public string session_id;
	}

	[System.Serializable]
	public class SessionCreate
	{
		public int RESULT;
		public string SESSION_ID;
		public _SESSION_DATA SESSION_DATA;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	public static SessionCreate Data;

	public SCAPI_Session () {}

	public override ServerClient.SEQ Next() {
		return ServerClient.SEQ.TOKEN;
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;

		int deviceId = DeviceID();
		int market = MarketID();
		string language = LanguageID();

		sc.createConnectPost ("/session/create/" + deviceId + "/" + language + "/" + market  + "/" + DeviceUUID() + "/" + PushRegistrationID(),
		                      null ,null,null,null);

	}

	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<SessionCreate>(res);
		// Only the time is refreshed here, and ACCESS_TOKEN_REGEN is not applied.
		UpdateTime (Data.CURRENT_TIME);
		
		ResultCode (Data.RESULT);
		if (Data.RESULT == RESULT_OK) {
			sc.SESSION_ID = Data.SESSION_ID;
			var sw = new StreamWriter(sc.SessionDataPath);
			sw.WriteLine(sc.SESSION_ID);
			sw.Close();
			sw.Dispose();
			if (SingletonMonoBehaviour<ServerClient>.Instance.ReleasedVersion) {
				// Reads the static Data of the config and invite-URL calls, so in released builds
				// both must already hold replies.
				if (SCAPI_Config.Data.GAME_CONFIG.friend_invite_flag == 1) {
					Application.OpenURL(SCAPI_FriendInviteLocationUrl.Data.invite_location_url);
				}
			}
			return true;
		}
		
		return false;
	}
}
