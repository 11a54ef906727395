/*
 * Fetches goddess game data and parses it with JsonUtility. On a success result, while the
 * connection is active, it hands the parse to RootController's goddessData loader. It returns
 * whether RESULT equals SUCCESS.
 */
using UnityEngine;

public class SCAPI_GameDataGoddess : SCAPI_Base
{
    public static GoddessesData.JSON_GoddessData Data = null;

    public SCAPI_GameDataGoddess() : base()
    {
    }

    public override bool Done(string res)
    {
        Data = JsonUtility.FromJson<GoddessesData.JSON_GoddessData>(res);

        if (Data.RESULT == (int)ServerClientAPI.ResultCode.SUCCESS)
        {
            if (ServerClient.Instance.ConnectActive)
            {
                RootController.Instance.goddessData.LoadGoddessDataJson(Data);
            }
            return true;
        }
        return false;
    }

    public override void Open()
    {
        ServerClient.Instance.createConnectGet("/config/gamedata/goddess", null);
    }
}
