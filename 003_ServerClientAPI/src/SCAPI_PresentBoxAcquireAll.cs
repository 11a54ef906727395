/*
 * Claims every present-box entry in one request, so the path ends after the token with no extra
 * parameter. Done stores the reply in static Data, refreshes time and token before judging RESULT,
 * and returns true only on RESULT_OK.
 */
using UnityEngine;
using LitJson;

public class SCAPI_PresentBoxAcquireAll : SCAPI_Base
{
	public static BaseResult Data;
	
	public SCAPI_PresentBoxAcquireAll () {}
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID ("/user/presentbox/acquire/multiple/all/"+ sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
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
