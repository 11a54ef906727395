/*
 * Posts the user rank update, with sc.currentStringParam appended to the path and no body. Done
 * parses the reply, updates time, token and result code, and returns true whatever RESULT holds.
 */
using System;
using ServerClientAPI.ResponseData;
using LitJson;

public class SCAPI_UserRank : SCAPI_Base
{
	public static UserRank Data;

	[Serializable]
	public class UserRank
	{
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	};

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/profile/update/userRank/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<UserRank>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		return true;
	}
}
