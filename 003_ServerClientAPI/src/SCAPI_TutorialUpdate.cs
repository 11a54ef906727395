/*
 * Posts a tutorial update with the session ID and access token, parses the reply, passes time,
 * regenerated token and result code to base helpers, and returns true only for RESULT 1.
 */
using UnityEngine;
using System;

public class SCAPI_TutorialUpdate : SCAPI_Base {	
	public static TutorialUpdate Data;
	
	public SCAPI_TutorialUpdate() {	
	}
	
	public override void Open() {
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/tutorial/update/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN);
	}	
	
	public override bool Done(string res) {	
		Data = LitJson.JsonMapper.ToObject<TutorialUpdate>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);		
		switch( Data.RESULT ) {
		case 1:
			if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) 
			{
			}
			return true;					
		}
		return false;
	}	
	
	[Serializable]
	public class TutorialUpdate {
		public int RESULT;	
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;		
	}		
}
