/*
 * Fetches the diver skill-rate reinforce table with a GET request. Done always stores the parse in
 * the static Data field. On a success result, while the connection is active, it also publishes
 * the table to ServerClientDB.Instance.diverSkillRateReinforceTable.
 */
using UnityEngine;
using LitJson;

public class SCAPI_GameDataDiverSkillRateReinforceTable : SCAPI_Base
{
    public static ServerClientDB._diverSkillRateReinforceTable Data = null;

    public SCAPI_GameDataDiverSkillRateReinforceTable() : base() 
    {
    }

    #region Implementation
    public override bool Done(string res)
    {
        Data = JsonUtility.FromJson<ServerClientDB._diverSkillRateReinforceTable>(res);

        if (Data.RESULT == (int)ServerClientAPI.ResultCode.SUCCESS)
        {
			if (ServerClient.Instance.ConnectActive)
			{
	            ServerClientDB.Instance.diverSkillRateReinforceTable = Data;
	        }
            return true;
        }
        return false;
    }

    public override void Open()
    {
        ServerClient.Instance.createConnectGet("/config/gamedata/diverSkillRateReinforceTable", null);
    }
    #endregion
}
