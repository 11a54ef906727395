/*
 * Posts a friend request creation call with currentStringParam as the last path segment, then
 * parses the reply's result, time and token into the static Data.
 */
using System;
using LitJson;
using ServerClientAPI.ResponseData;
using UnityEngine;

public class SCAPI_FriendRequest : SCAPI_Base
{
	[Serializable]
	public class BaseResult
	{
		public int RESULT;
		
		public string ACCESS_TOKEN_REGEN;
		
		public long CURRENT_TIME;
	}

	public static SCAPI_FriendRequest.BaseResult Data;

	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		this.sc.createConnectPost_SID("/friend/request/create/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null);
	}
	
	public override bool Done(string res)
	{
		SCAPI_FriendRequest.Data = JsonMapper.ToObject<SCAPI_FriendRequest.BaseResult>(res);
		this.UpdateTime(SCAPI_FriendRequest.Data.CURRENT_TIME);
		this.UpdateToken(SCAPI_FriendRequest.Data.ACCESS_TOKEN_REGEN);
		this.ResultCode(SCAPI_FriendRequest.Data.RESULT);
		// Only result -9991 reports failure; 1 and every other code count as handled.
		switch (SCAPI_FriendRequest.Data.RESULT)
		{
		case 1:
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
			}
			return true;
		case -9991:
			return false;
		default:
			return true;
		}
	}
}
