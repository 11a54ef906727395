/*
 * Fetches auto-skill game data with JsonUtility into static Data. On RESULT 1 it loads the data
 * into the root controller's skill data, but only while the connection is active.
 */
using UnityEngine;

public class SCAPI_GameDataAutoSkill : SCAPI_Base 
{
    public static SkillsData.JSON_LeaderSkillData	Data;
	public override bool Done (string res)
	{
        Data = JsonUtility.FromJson<SkillsData.JSON_LeaderSkillData>(res);

		if( Data.RESULT == 1 ){
			
			if (ServerClient.Instance.ConnectActive) {
                RootController.Instance.skillData.LoadLeaderSkillDataJson( Data );
			}
			// Still returns true when the connection is inactive and nothing was loaded.
			return true;
		}

		return false;
	}

	public override void Open ()
	{
		ServerClient.Instance.createConnectGet ("/config/gamedata/autoskill", null);
	}
}
