using UnityEngine;

/// <summary>
/// Links this account to a Gallerex account, from the mapping data of the app's URL.
/// </summary>
public class SCAPI_GallerexConnectRegister : SCAPI_Base
{
	public class Response
	{
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public System.Int64 CURRENT_TIME;
	}

	public static Response Data = null;

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;

		// The encrypted payload is sent in a JSON body under the key encryptData.
		string cepData = "{\"encryptData\":\"" + sc.currentStringParam + "\"}";
		sc.createConnectPost("/gallerex/connect/register/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null, cepData, null, null);
	}

	public override bool Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<Response>(res);

		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		// Title shows the result either way.
		return true;
	}
}
