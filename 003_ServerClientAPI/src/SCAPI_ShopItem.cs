using LitJson;

/// <summary>
/// Buys a shop item by its shop id (the purchase kind after the token).
/// </summary>
public class SCAPI_ShopItem : SCAPI_Base
{
	public static ServerClientAPI.ResponseData.ResponseBase Data = new ServerClientAPI.ResponseData.ResponseBase();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/shop/purchase/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ServerClientAPI.ResponseData.ResponseBase>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		// A shortage or a usage limit is an answer the caller shows from Data.RESULT.
		switch ((ResultCode)Data.RESULT) {
		case ResultCode.SUCCESS:
		case ResultCode.DIVER_GEM_LACK:
		case ResultCode.INVALID_COUNT:
		case ResultCode.MAX_USAGE:
			return true;
		}
		return false;
	}
}
