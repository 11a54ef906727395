/*
 * Fetches goddess skill data, parsing with LitJson's JsonMapper rather than JsonUtility. On
 * success, while the connection is active, it passes the data to
 * goddessData.LoadGoddessSkillDataJson. The return value tells whether RESULT was SUCCESS.
 */
using UnityEngine;

public class SCAPI_GameDataGoddessSkill : SCAPI_Base
{
    public static GoddessesData.JSON_GoddessSkillData Data = null;

    public SCAPI_GameDataGoddessSkill() : base()
    {
    }

    public override bool Done(string res)
    {
        Data = LitJson.JsonMapper.ToObject<GoddessesData.JSON_GoddessSkillData>(res);

        if (Data.RESULT == (int)ServerClientAPI.ResultCode.SUCCESS)
        {
            if (ServerClient.Instance.ConnectActive)
            {
                RootController.Instance.goddessData.LoadGoddessSkillDataJson(Data);
            }
            return true;
        }
        return false;
    }

    public override void Open()
    {
        ServerClient.Instance.createConnectGet("/config/gamedata/goddess_skill", null);
    }
}
