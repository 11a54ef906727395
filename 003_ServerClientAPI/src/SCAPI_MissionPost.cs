/*
 * Posts to the mission report path with the session id, access token and sc.currentStringParam,
 * then Done parses the reply into the shared static Data for callers.
 */
using LitJson;

/// <summary>
/// Reports a mission of the given kind and id as done.
/// </summary>
public class SCAPI_MissionPost : SCAPI_Base
{
	public static ServerClientAPI.ResponseData.ResponseBase Data = new ServerClientAPI.ResponseData.ResponseBase();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/mission/post/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ServerClientAPI.ResponseData.ResponseBase>(res);
		// Time and token are updated before the result check, so a failed reply still applies
		// them.
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		return Data.RESULT == RESULT_OK;
	}
}
