/*
 * Fetches the diver experience table with a GET request. Done parses the reply into the static
 * Data field even when the call fails, and copies it into ServerClientDB only on a success result
 * while the connection is active.
 */
using UnityEngine;
using LitJson;

public class SCAPI_GameDataDiverExpTable : SCAPI_Base
{
    public static ServerClientDB._gameDataDiverExpTable Data = null;

    public SCAPI_GameDataDiverExpTable() : base() 
    {
    }

    #region Implementation
    public override bool Done(string res)
    {
        Data = JsonUtility.FromJson<ServerClientDB._gameDataDiverExpTable>(res);

        if (Data.RESULT == (int)ServerClientAPI.ResultCode.SUCCESS)
        {
			if (ServerClient.Instance.ConnectActive)
			{
				ServerClientDB.Instance.gameDataDiverExpTable = Data;
			}
            return true;
        }
        return false;
    }

    public override void Open()
    {
        ServerClient.Instance.createConnectGet("/config/gamedata/diver_exp_table", null);
    }
    #endregion
}
