/*
 * Claims one present-box entry. Open posts the session id and token joined by '@', then
 * sc.currentStringParam, which must be set before Open runs. Done stores the parsed reply in
 * static Data, refreshes time and token, and returns true only on RESULT_OK.
 */
using UnityEngine;
using LitJson;

public class SCAPI_PresentBoxAcquire : SCAPI_Base
{
	public static BaseResult Data;

	public SCAPI_PresentBoxAcquire () {}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID (
			"/user/presentbox/acquire/"+ sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/"
			+ sc.currentStringParam,
			null
			);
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
		public ServerClientAPI.ResponseData.PresentCount PRESENT_COUNT = null;
	}
}
