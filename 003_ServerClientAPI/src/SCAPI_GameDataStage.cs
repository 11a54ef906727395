/*
 * Fetches stage info and parses it into the static Data field. On a success result, while the
 * connection is active, it loads that info into RootController's mapData.
 */
using UnityEngine;

public class SCAPI_GameDataStage : SCAPI_Base
{
    public static MapData.JSON_StageInfo Data = null;

    public SCAPI_GameDataStage() : base() 
    {
    }

    public override bool Done(string res)
    {
        Data = JsonUtility.FromJson<MapData.JSON_StageInfo>(res);

        if (Data.RESULT == (int)ServerClientAPI.ResultCode.SUCCESS)
        {
            if (ServerClient.Instance.ConnectActive)
            {
                RootController.Instance.mapData.LoadStageInfoJson(Data);
            }
            return true;
        }
        return false;
    }

    public override void Open()
    {
        ServerClient.Instance.createConnectGet("/config/gamedata/stage", null);
    }
}
