/*
 * Asks the server to set a new transfer password by encrypted POST and parses the reply into the
 * static Data; on success the returned transfer code is stored on the ServerClient.
 */
using UnityEngine;
using System;

// transfer code
public class SCAPI_TransferCode : SCAPI_Base {
	
	public static TransferCode Data;
		
	public SCAPI_TransferCode() {	
	}
	
	public override void Open() {
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_Enc_SID("/user/transfer/update/password/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+WWW.EscapeURL(sc.TRANSFER_PASSWORD));
	}
	
	public override bool Done(string res) {	
		Data = LitJson.JsonMapper.ToObject<TransferCode>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		// Result 1 fires the success callback and the listed error codes fire the error callback,
		// both returning true; other codes return false with no callback.
		switch( Data.RESULT ) {	
		case 1:
			sc.TRANSFER_CODE = Data.TRANSFER_CODE;
			
			if(OnSuccess != null)
			{
				OnSuccessOneShot();
			}
			
			return true;
		case -9002:
		case -9001:
		case -9999:
		case -9112:
		case -1312:
			if( OnError != null )
			{
				OnErrorOneShot();
			}
			return true;
		}		
		
		return false;
	}
	
	[Serializable]
	public class TransferCode {
		public int RESULT;
		public string TRANSFER_CODE;
		public long TRANSFER_EXPIRE;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
}
