/*
 * Posts the encrypted transfer payload to the connect/transfer endpoint and, on success, adopts
 * and saves the new session ID. Open wraps sc.currentStringParam in a JSON body under
 * "encryptData" and builds the path from the session, the token and the device fields. Done parses
 * the reply and passes its time, token and result to the base helpers before it checks RESULT.
 */
using UnityEngine;

public class SCAPI_GallerexConnectTransfer : SCAPI_Base
{
	public class Response
	{
		public int RESULT;
		public string NEW_SESSION_ID;
		public int USER_ID;
		public string ACCESS_TOKEN_REGEN;
		public System.Int64 CURRENT_TIME;
	}
	
	/// <summary>
	/// Stays null until the first Done call parses a reply.
	/// </summary>
	public static Response Data = null;
	
	public SCAPI_GallerexConnectTransfer() : base()
	{
	}
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		
		string cepData = "{\"encryptData\":\"" + sc.currentStringParam + "\"}";
		sc.createConnectPost( "/gallerex/connect/transfer/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + DeviceID() + "/" + LanguageID() + "/" + MarketID() + "/" + DeviceUUID() + "/" + PushRegistrationID() , null, cepData, null, null );
		return;
	}
	
	public override bool Done( string res )/// レスポンスの値が来ているので好きに使ってくだされ
	{
		Data = LitJson.JsonMapper.ToObject<Response>( res );
		
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode( Data.RESULT );
		
		if( Data.RESULT == (int)EResult.SUCCESS )
		{
			sc.SESSION_ID = Data.NEW_SESSION_ID;
			
			// Overwrites the file at SessionDataPath with the new session ID as a single line.
			System.IO.StreamWriter sw = new System.IO.StreamWriter( sc.SessionDataPath );
			sw.WriteLine( sc.SESSION_ID );
			sw.Close();
			sw.Dispose();
		}
		
		return true;
	}
}
