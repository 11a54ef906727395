/*
 * Posts an invite result notification to the separate invite server through
 * createConnectPost_Zero, sending the stored invite access token, the prefixed user id and the
 * invite code. Done parses the reply and marks the invite as saved on that server.
 */
using LitJson;

public class SCAPI_FriendInviteResultNotification : SCAPI_Base
{
	[System.Serializable]
	public class Response
	{
		public string status;
		public string rid;
		public int time;
	}

	public static Response Data;
	
	public SCAPI_FriendInviteResultNotification() {}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<Response>(res);
		// The flag is set for any reply; the status field is never checked.
		SaveData.Data.invitedInfo.IsSavedOnZeroServer = true;
		return true;
	}

	public override void Open()
	{
		sc = ServerClient.Instance;
		
		var postFields = new System.Collections.Generic.Dictionary<string, string>()
		{
			{"access_token",	SaveData.Data.invitedInfo.AccessToken},
			{"appuid_to", 		sc.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID},
			{"invite_code",		SaveData.Data.invitedInfo.InviteCode},
		};
		
		sc.createConnectPost_Zero(
			string.Format("/invite/apps/{0}/result_notification", sc.SYVERIO_GALLEREX_GAME_ID),
			postFields
			);
	}
}
