/*
 * Plays a dream box by POSTing, with no body, to a path ending in the id of the first box stored
 * by SCAPI_DreamBoxEntrance, then parses the reward reply into the static Data field. Done applies
 * the server time, reports the result code and returns true only when RESULT is 1.
 */
using System;
using System.Linq;
using LitJson;

public class SCAPI_DreamBoxReward : SCAPI_Base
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
		public ServerClientAPI.ResponseData.DreamBoxRewardItem DREAM_BOX_REWARD;
	}
	
	
	public static SCAPI_DreamBoxReward.Response Data;
	
	public SCAPI_DreamBoxReward() : base()
	{
		
	}
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;

		// Needs a prior successful entrance call; First() throws on an empty list.
		int id = SCAPI_DreamBoxEntrance.Data.DREAM_BOX_LIST.First().id;
		sc.createConnectPost_SID( "/game/dreambox/play/"+sc.SESSION_ID+"@"+ sc.ACCESS_TOKEN+"/"+id, null );
	}

	public override bool Done( string res )
	{		
		SCAPI_DreamBoxReward.Data = JsonMapper.ToObject<SCAPI_DreamBoxReward.Response>( res );	        

        UpdateTime(SCAPI_DreamBoxReward.Data.CURRENT_TIME);

        // Debug
        ResultCode( SCAPI_DreamBoxReward.Data.RESULT );

		//リザルト
		if ( SCAPI_DreamBoxReward.Data.RESULT == 1 )
		{		
			return true;
		}
		
		return false;
	}
}
