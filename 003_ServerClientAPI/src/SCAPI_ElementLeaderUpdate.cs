/*
 * Saves a new attribute leader setting by sending a GET whose last path segment is
 * sc.currentStringParam, which the caller must set before Open. Done parses the status-only reply
 * into the static Data, applies the server time and regenerated token, reports the result code and
 * returns true only when RESULT is 1.
 */
using System;
using LitJson;


//---------------------------------------------
/// <summary>
/// 属性リーダー更新
/// </summary>
//---------------------------------------------

public class SCAPI_ElementLeaderUpdate : SCAPI_Base
{
	//---------------------------------------------
	/// <summary>
	/// Response情報
	/// </summary>
	//---------------------------------------------	
	[Serializable]
	public class Result
	{
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	public static SCAPI_ElementLeaderUpdate.Result Data = new SCAPI_ElementLeaderUpdate.Result();

	public SCAPI_ElementLeaderUpdate() : base()
	{
		
	}

	//---------------------------------------------
	/// <summary>
	/// 設定参照API接続
	/// </summary>
	//---------------------------------------------

	public override void Open()
	{	
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet("/user/attributeleader/update/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
		
		// Resets the status so an earlier success isn't read as this one's before Done replaces
		// Data.
		Data.RESULT = 0;
	}

	public override bool Done( string res )
	{		
		// JsonMapperで取り出し
		Data = LitJson.JsonMapper.ToObject<SCAPI_ElementLeaderUpdate.Result>( res );
		
        UpdateTime(SCAPI_ElementLeaderUpdate.Data.CURRENT_TIME);
        UpdateToken(SCAPI_ElementLeaderUpdate.Data.ACCESS_TOKEN_REGEN);

        // Debug
        ResultCode(SCAPI_ElementLeaderUpdate.Data.RESULT);

		//リザルト
		if (SCAPI_ElementLeaderUpdate.Data.RESULT == 1)
		{		
			return true;
		}
		
		return false;
	}
}
