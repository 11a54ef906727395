/*
 * Sends the saved user name, URL-escaped, to the server by encrypted POST and parses the reply
 * into the static Data.
 */
using UnityEngine;
using System;

// user name
public class SCAPI_UserName : SCAPI_Base {
	public static UserName Data = new UserName();
	
	public SCAPI_UserName() {	
	}
	
	public override void Open() {
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		var param = WWW.EscapeURL(SaveData.Data.UserName);
		sc.createConnectPost_Enc_SID("/user/profile/update/userName/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+param);
	}
	
	public override bool Done(string res) {	
		Data = LitJson.JsonMapper.ToObject<UserName>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		
		// Only -9991 yields false; success, the named codes and any unknown code all return true,
		// so Done fails on that one code alone.
		switch( Data.RESULT ) {	
		case 1:
			return true;				
		case -9991:
			return false;
		case -9112:
		case -9005:
		default:
			return true;
		}
	}
	
	[Serializable]
	public class UserName {
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
}
