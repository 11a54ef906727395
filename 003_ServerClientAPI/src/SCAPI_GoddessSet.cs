using LitJson;

/// <summary>
/// Sets a goddess (by inventory id) on a party; party id -1 sets it on every party.
/// </summary>
public class SCAPI_GoddessSet : SCAPI_Base
{
	public static ServerClientAPI.ResponseData.ResponseBase Data = new ServerClientAPI.ResponseData.ResponseBase();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/party/goddess/update/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ServerClientAPI.ResponseData.ResponseBase>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		if (Data.RESULT == RESULT_OK) {
			OnSuccessOneShot();
			return true;
		}
		return false;
	}
}
