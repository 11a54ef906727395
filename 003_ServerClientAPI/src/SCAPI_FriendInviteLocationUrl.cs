/*
 * Requests the friend-invite location URL for the configured game ID through
 * createConnectGet_Zero. Done stores the parsed reply in static Data and succeeds only when status
 * equals "ok".
 */
using UnityEngine;
using LitJson;

public class SCAPI_FriendInviteLocationUrl : SCAPI_Base {
	public static SCAPI_FriendInviteLocationUrl.Response Data;
	
	[System.Serializable()]
	public class Response
	{
	       public string status;
	       public string invite_location_url;
	       public string rid;
	       public int time;
	}
	
	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<SCAPI_FriendInviteLocationUrl.Response>(res);
		
		// 成功
		return Data.status == "ok";
	}
	
	public override ServerClient.SEQ Next ()
	{ 
		// The next step is always SESSION, whatever the response was.
		return ServerClient.SEQ.SESSION;
	}

	public override void Open ()
	{
		sc = ServerClient.Instance;

		// 招待案内URL取得リクエスト.
		sc.createConnectGet_Zero (string.Format ("/invite/apps/{0}/invite_location_url", sc.SYVERIO_GALLEREX_GAME_ID));
	}
}
