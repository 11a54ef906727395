/*
 * Sends the invitation registration request and records whether the server took it. Open builds
 * the path from the session id, the access token and the client's current string parameter. Done
 * parses the reply into the static Data, passes its time, token and result code to the base class,
 * and then decides success.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_InviteRegist : SCAPI_Base {

	public static InviteRegistResult			Data = new InviteRegistResult();

	[Serializable]
	public class _REWARD_DATA
	{
		public int	invite_master_id;
		public int	invite_type;
		public int	item_category;
		public int	item_id;
		public int	item_level;
		public int	item_amount;
		public int	game_gem;
		public int	game_coin;
		public int	game_pcoin;
	}

	[Serializable]
	public class _USER_DATA
	{
		public int	user_id;
	}

	[Serializable]
	public class InviteRegistResult
	{
		public	int			RESULT;
		public List<_REWARD_DATA> REWARD_DATA = new List<_REWARD_DATA>();
		public	_USER_DATA	USER_DATA = new _USER_DATA();
		public	string		ACCESS_TOKEN_REGEN;
		public	long		CURRENT_TIME;
	}
	
	public override void Open()
	{
		sc = ServerClient.Instance;
		// The parameter is URL-escaped because it is appended as the last path segment.
		sc.createConnectPost_Enc_SID("/user/invitation/regist/" +
		                   sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" +
		                   UnityEngine.WWW.EscapeURL(sc.currentStringParam), null);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<InviteRegistResult>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		
		switch(Data.RESULT)
		{
		case 1:
			SaveData.Data.invitedInfo.IsSavedOnAppServer = true;
			return true;

		// 出来ればプレイヤー側で回避したかったが、ユニークID当てる方法が存在しない為対処
		// ユニークID乱数で流し込んだ時に発生する可能性があるエラーですので基本出ません。
		case -9002:
		// These error codes are handled exactly like result 1: the saved flag is set on
		// invitedInfo and true is returned.
		case -9001:
		case -1332:
		case -1331:
		case -9999:
		case -9112:
		case -1342:
			SaveData.Data.invitedInfo.IsSavedOnAppServer = true;
			return true;

		default :
			return false;
		}
	}

}
