/*
 * Fetches the diver reinforcement experience table. On RESULT 1, while the connection is active,
 * it stores the table in ServerClientDB, and it returns true even if the table was not stored.
 */
using UnityEngine;

/// <summary>
/// ダイバー強化 経験値テーブル
/// </summary>
public class SCAPI_GameDataDiverExpReinforceTable : SCAPI_Base {

	public static ServerClientDB._diverExpReinforceTable	Data;
	public override bool Done (string res)
	{
		Data = JsonUtility.FromJson<ServerClientDB._diverExpReinforceTable>(res);

		if( Data.RESULT == 1 ){
			
			if (ServerClient.Instance.ConnectActive) {
                ServerClientDB.Instance.diverExpReinforceTable = Data;
			}
			return true;
		}
		
		return false;
	}
	
	public override void Open ()
	{
        ServerClient.Instance.createConnectGet ("/config/gamedata/diverExpReinforceTable", null);
	}
}
