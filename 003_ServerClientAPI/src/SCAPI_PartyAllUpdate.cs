/*
 * Posts a party update to the same member/update path as SCAPI_PartyMemberUpdate, using
 * sc.currentStringParam as the last segment. It then passes the reply's time, token and result to
 * the base helpers. Local save data is not changed.
 */
using UnityEngine;

public class SCAPI_PartyAllUpdate : SCAPI_Base
{
	[System.Serializable]
	public class PartyMemberUpdate
	{
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public System.Int64 CURRENT_TIME;
	}

	public static PartyMemberUpdate Data;
	
	public SCAPI_PartyAllUpdate() : base()
	{
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID(
			"/user/party/member/update/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null );
	}

	public override bool Done( string res )
	{
		Data = LitJson.JsonMapper.ToObject<PartyMemberUpdate>( res );

		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode( Data.RESULT );

		// Returns true only when RESULT is SUCCESS, whether or not ConnectActive is set.
		if( Data.RESULT == (int)EResult.SUCCESS )
		{
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				// 現在は何も更新しない
			}
			return true;
		}

		return false;
	}
}
