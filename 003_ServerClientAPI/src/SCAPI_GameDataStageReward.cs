/*
 * Fetches stage reward data. On a success result, while the connection is active, it drives the
 * rest of map setup from that point.
 */
using UnityEngine;

public class SCAPI_GameDataStageReward : SCAPI_Base
{
    public static MapData.JSON_StageReward Data = null;

    public SCAPI_GameDataStageReward() : base() 
    {
    }

    public override bool Done(string res)
    {
        Data = JsonUtility.FromJson<MapData.JSON_StageReward>(res);

        if (Data.RESULT == (int)ServerClientAPI.ResultCode.SUCCESS)
        {
            if (ServerClient.Instance.ConnectActive)
            {
                // The rewards are loaded first, then the stage XML, then both area XML sets.
                // SetupStageInfo runs last, after every map loader has finished.
                RootController.Instance.mapData.LoadStageRewardJson(Data);
                RootController.Instance.mapData.LoadStageDataXML();
                RootController.Instance.mapData.LoadAreaDataXML();
                RootController.Instance.mapData.LoadAreaDataXML_Episode2();
                GlobalParamObject.Instance.SetupStageInfo();
            }
            return true;
        }
        return false;
    }

    public override void Open()
    {
        ServerClient.Instance.createConnectGet("/config/gamedata/stage_reward", null);
    }
}
