/*
 * Claims present-box entries through the multiple/item endpoint, sending only the session id and
 * token. Done keeps the parsed reply in static Data, refreshes time and token before judging
 * RESULT, and fires OnSuccessOneShot and returns true only on RESULT_OK.
 */
using UnityEngine;
using LitJson;

public class SCAPI_PresentBoxAcquireItemAll : SCAPI_Base
{
	public static BaseResult Data;
	
	public SCAPI_PresentBoxAcquireItemAll () {}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID ("/user/presentbox/acquire/multiple/item/"+ sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
	}

	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<BaseResult>(res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		
		ResultCode (Data.RESULT);
		if (Data.RESULT == RESULT_OK) {
			OnSuccessOneShot();
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
			}
			return true;
		}
		
		return false;
	}

	[System.Serializable]
	public class BaseResult : ServerClientAPI.ResponseData.ResponseBase
	{
	}
}
