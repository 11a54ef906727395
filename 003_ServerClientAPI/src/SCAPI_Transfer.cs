/*
 * Sends a device-transfer request by encrypted POST, with the transfer code, password and device
 * details as URL path segments, and parses the reply into the static Data. On success Done adopts
 * the new session ID and writes it to the session file.
 */
using UnityEngine;
using System;
using System.IO;

// transfer
public class SCAPI_Transfer : SCAPI_Base {
	public static Transfer Data;
		
	public SCAPI_Transfer()	{	
	}
	
	public override void Open() {
		sc = SingletonMonoBehaviour<ServerClient> .Instance;
		// Code and password pass through EscapeURL so reserved characters in them cannot split the
		// path.
		sc.createConnectPost_Enc_SID ("/user/transfer/" + 
			sc.SESSION_ID + 
			"@" + 
			sc.ACCESS_TOKEN + 
			"/" +
			WWW.EscapeURL (sc.TRANSFER_CODE) + 
			"/" +
			WWW.EscapeURL (sc.TRANSFER_PASSWORD) + 
			"/" +
			DeviceID () +
			"/" +
			LanguageID () +
			"/" +
			MarketID () + 
			"/" +
			DeviceUUID () +
			"/" +
			PushRegistrationID ());
	}

	public override bool Done(string res) {	
		Data = LitJson.JsonMapper.ToObject<Transfer> (res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);

		// Result 1 and the listed error codes return true; any other code returns false.
		switch (Data.RESULT) {
		case 1:
			sc.SESSION_ID = Data.NEW_SESSION_ID;
			StreamWriter sw = new StreamWriter (sc.SessionDataPath);
			sw.WriteLine (sc.SESSION_ID);
			sw.Close ();
			sw.Dispose ();
			return true;
		case -1305:	//機種連携一回きり
		case -1304:	//引き継ぎコード有効期限切れ
		case -1301:	//引き継ぎコードもしくはパスワードが一致しない
		case -9002:
		case -9001:	//server errorの場合は、最新に
		case -9112:
		case -1312:	// 同じアカウント
			return true;
		default:
			break;
		}
				
		return false;
	}
	
	[Serializable]
	public class Transfer {
		public int RESULT;
		public string NEW_SESSION_ID;
		public int USER_ID;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
}
