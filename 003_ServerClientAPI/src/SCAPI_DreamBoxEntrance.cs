/*
 * Requests the dream box list with a GET whose path joins the session id and access token with
 * "@", then parses the JSON reply into the static Data field. Done applies the server time,
 * reports the result code and returns true only when RESULT is 1.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_DreamBoxEntrance : SCAPI_Base
{
	//---------------------------------------------
	/// <summary>
	/// Response情報
	/// XXX人分のResponse準備してたら通信がダサくなるからParameterクラスまるごと渡しちゃおう。
	/// </summary>
	//---------------------------------------------
	[Serializable]
	public class Response:ServerClientAPI.ResponseData.ResponseBase
	{
		public List<ServerClientAPI.ResponseData.DreamBoxData> DREAM_BOX_LIST;
	}
	
	
	/// <summary>
	/// Replaced by every Done, even a failing one; SCAPI_DreamBoxReward reads its list to choose
	/// the box to play.
	/// </summary>
	public static SCAPI_DreamBoxEntrance.Response Data;
	
	public SCAPI_DreamBoxEntrance() : base()
	{
		
	}
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID( "/game/dreambox/get/"+sc.SESSION_ID+"@"+ sc.ACCESS_TOKEN);
	}

	public override bool Done( string res )
	{		
		SCAPI_DreamBoxEntrance.Data = JsonMapper.ToObject<SCAPI_DreamBoxEntrance.Response>( res );	        

        UpdateTime( SCAPI_DreamBoxEntrance.Data.CURRENT_TIME);

        // Debug
        ResultCode( SCAPI_DreamBoxEntrance.Data.RESULT );

		//リザルト
		if ( SCAPI_DreamBoxEntrance.Data.RESULT == 1 )
		{		
			return true;
		}
		
		return false;
	}
}
