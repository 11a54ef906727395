/*
 * Fetches diver skill data with a GET request and parses it with JsonUtility. On a success result,
 * while the connection is active, it passes the data to RootController's skillData loader.
 */
using UnityEngine;

public class SCAPI_GameDataSkill : SCAPI_Base
{
    public static SkillsData.JSON_DiverSkillData Data = null;

    public SCAPI_GameDataSkill() : base()
    {
    }

    public override bool Done(string res)
    {   
        Data = JsonUtility.FromJson<SkillsData.JSON_DiverSkillData>(res);

        if (Data.RESULT == (int)ServerClientAPI.ResultCode.SUCCESS)
        {
            if (ServerClient.Instance.ConnectActive)
            {
                RootController.Instance.skillData.LoadDiverSkillDataJson(Data);
            }
            return true;
        }
        return false;
    }

    public override void Open()
    {
        ServerClient.Instance.createConnectGet("/config/gamedata/skill", null);
    }
}
