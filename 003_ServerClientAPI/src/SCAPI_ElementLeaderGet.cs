/*
 * Fetches the user's five attribute leader slots, each a diver inventory id, with a GET on the
 * session id and access token. Done parses the reply into the static Data, applies the server time
 * and any regenerated access token, and reports the result code. On RESULT 1 it copies the five
 * ids into SaveData.Data.elementLeader and returns true; any other result leaves the saved list
 * untouched and returns false.
 */
using System;
using System.Collections.Generic;
using LitJson;


//---------------------------------------------
/// <summary>
/// 属性リーダー取得
/// </summary>
//---------------------------------------------

public class SCAPI_ElementLeaderGet : SCAPI_Base
{
	//---------------------------------------------
	/// <summary>
	/// Response情報
	/// </summary>
	//---------------------------------------------
	[Serializable]
	public class _USER_ATTRIBUTE_LEADER {
		public int diver_inventory_id_0;
		public int diver_inventory_id_1;
		public int diver_inventory_id_2;
		public int diver_inventory_id_3;
		public int diver_inventory_id_4;
	}
	
	[Serializable]
	public class ElementLeader
	{
		public int RESULT;
		public _USER_ATTRIBUTE_LEADER USER_ATTRIBUTE_LEADER;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	public static SCAPI_ElementLeaderGet.ElementLeader Data = new SCAPI_ElementLeaderGet.ElementLeader();

	public SCAPI_ElementLeaderGet() : base()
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
		sc.createConnectGet("/user/attributeleader/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
		
		// Marks the request as not yet succeeded; Done later replaces the whole object.
		Data.RESULT = 0;
	}

	public override bool Done( string res )
	{		
		// JsonMapperで取り出し
		Data = LitJson.JsonMapper.ToObject<SCAPI_ElementLeaderGet.ElementLeader>( res );
		
        UpdateTime(SCAPI_ElementLeaderGet.Data.CURRENT_TIME);
        UpdateToken(SCAPI_ElementLeaderGet.Data.ACCESS_TOKEN_REGEN);

        // Debug
        ResultCode(SCAPI_ElementLeaderGet.Data.RESULT);

		//リザルト
		if (SCAPI_ElementLeaderGet.Data.RESULT == 1)
		{		
			// Builds a new list whose index matches the field suffix, e.g. diver_inventory_id_3
			// lands at index 3.
			SaveData.Data.elementLeader = new List<int>
			{
				Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_0,
				Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_1,
				Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_2,
				Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_3,
				Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_4
			};
			return true;
		}
		
		return false;
	}
}
