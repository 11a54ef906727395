/*
 * Asks the server for the player's AP, with the session id and access token in the path, and on
 * success stores AP and its maximum in SaveData.
 */
using LitJson;

/// <summary>
/// Fetches the player's current AP from the server.
/// </summary>
public class SCAPI_ApUpdate : SCAPI_Base
{
	[System.Serializable]
	public class ApUpdate
	{
		public int RESULT;
		public SCAPI_ShopAP._USER_PROFILE_DATA USER_PROFILE_DATA = null;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	public static ApUpdate Data = new ApUpdate();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/user/ap/update/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ApUpdate>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		if (Data.RESULT == RESULT_OK) {
			// SaveData is written only while ServerClient.ConnectActive is set; a success reply
			// still returns true without it.
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
				SaveData.Data.ap = Data.USER_PROFILE_DATA.ap;
				SaveData.Data.apMax = Data.USER_PROFILE_DATA.ap_max;
			}
			return true;
		}
		return false;
	}
}
