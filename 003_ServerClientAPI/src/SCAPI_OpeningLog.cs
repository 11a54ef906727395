/*
 * Posts a log entry for the opening scenario, then on reply updates time and token and reports the
 * result code.
 */
using System;
using LitJson;

public class SCAPI_OpeningLog : SCAPI_Base
{
	// Json
	[Serializable]
	public class OpeningLog
	{
		public int RESULT = 1;
		public string ACCESS_TOKEN_REGEN;

		public Int64 CURRENT_TIME;

	}

	public static OpeningLog Data = new OpeningLog();

	public override void Open()
	{
		Data = new OpeningLog();

		sc = ServerClient.Instance;
		sc.createConnectPost_SID("/game/specialstage/list/set/scenario/op/log/"
			+ sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<OpeningLog>(res);

		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);

		ResultCode(Data.RESULT);

		// Returns true whatever RESULT is; the code is only passed to ResultCode above.
		return true;
	}
}
