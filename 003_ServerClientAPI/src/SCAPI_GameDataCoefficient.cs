/*
 * Fetches game coefficient configuration, such as the home-view interval for the opening scenario,
 * into static Data, and passes on the server time and result code.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_GameDataCoefficient : SCAPI_Base
{
	
	public static GameDataCoefficient Data;

    [System.Serializable]
    public class GAMEDATA_COFFICIENT
    {
        public int op_scenario_home_view_interval;
    }
    
	[System.Serializable]
	public class _GAME_DATA_
	{
        public System.Collections.Generic.List<GAMEDATA_COFFICIENT> gameDataCoefficient = new System.Collections.Generic.List<GAMEDATA_COFFICIENT>();
	}
	
	[System.Serializable]
	public class GameDataCoefficient
	{
		public int RESULT = 0;
		public _GAME_DATA_ GAME_DATA = null;
		public long CURRENT_TIME;
	}


	public override void Open ()
	{
		// Replaced with an empty object before the request, so a read before the reply arrives
		// sees RESULT 0 and a null GAME_DATA.
		Data = new GameDataCoefficient();

		sc = ServerClient.Instance;

		sc.createConnectGet ("/config/gamedata/coefficient", null);

	}

	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<GameDataCoefficient> (res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode (Data.RESULT);
		
		// Returns true whatever RESULT is, so a failure shows only through ResultCode.
		return true;
	}


}
