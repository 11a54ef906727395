/*
 * Requests a new access token for the current session with a POST and keeps the parsed reply in
 * the static Data. Done hands the new token to UpdateToken only when RESULT is 1, and returns that
 * success as its result.
 */
using UnityEngine;
using System;

// token
public class SCAPI_Token : SCAPI_Base {
	public static AccessToken Data;

	public SCAPI_Token()	{	
	}
	
	public override void Open() {
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/accessToken/create/"+sc.SESSION_ID,null);
	}

	public override bool Done(string res) {	
		Data = LitJson.JsonMapper.ToObject<AccessToken>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);

		if( Data.RESULT == 1 )
		{
			UpdateToken(Data.ACCESS_TOKEN_DATA.access_token);
			return true;		
		}			
		
		return false;
	}

	[Serializable]
	public class _ACCESS_TOKEN_DATA {
		public string session_id;
		public string access_token;
	}

	[Serializable]
	public class AccessToken {
		public int RESULT;
		public _ACCESS_TOKEN_DATA ACCESS_TOKEN_DATA;
		public long CURRENT_TIME;
	}
}
