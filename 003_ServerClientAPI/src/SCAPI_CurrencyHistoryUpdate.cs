/*
 * Posts a currency history update for the session and reports success when the reply's RESULT is
 * 1; Done passes no time, token or result code to the base class.
 */
using System;

public class SCAPI_CurrencyHistoryUpdate : SCAPI_Base
{
	[Serializable]
	public class Response
	{
		public int RESULT;
	}

	public static SCAPI_CurrencyHistoryUpdate.Response Data;

	public override bool Done(string res)
	{
		SCAPI_CurrencyHistoryUpdate.Data = LitJson.JsonMapper.ToObject<SCAPI_CurrencyHistoryUpdate.Response>(res);
		if (SCAPI_CurrencyHistoryUpdate.Data.RESULT == 1)
		{
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
			}
			return true;
		}
		return false;
	}

	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// Here a slash separates the access token from currentStringParam.
		this.sc.createConnectPost_SID("/user/zero/currency/history/update/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null);
	}
}
