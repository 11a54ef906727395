/*
 * Fetches the custom skill reinforce table and publishes it on the RootController as a dictionary
 * keyed by level. Open resets Data and sends a GET. Done parses the reply and, on result 1 with an
 * active connection, builds and assigns the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class SCAPI_GameDataCustomSkillReinforce : SCAPI_Base {

	/// <summary>
	/// カスタムスキル強化テーブルを取得します.
	/// </summary>
	public override void Open() {
        // Until Done runs, Data holds an empty table rather than the previous one.
        Data = new CustomSkillReinforceTable();
        ServerClient.Instance.createConnectGet( "/config/gamedata/diver_custom_skill_reinforce", null);
	}

	/// <summary>
	/// JSONを受け取った時の処理.
	/// </summary>
	/// <param name="res"> JSON. </param>
	/// <returns> 処理が終了した時 true. </returns>
	public override bool Done( string res ) {
		Data = LitJson.JsonMapper.ToObject<CustomSkillReinforceTable>( res );

		if ( Data.RESULT == 1 ) {
			if ( ServerClient.Instance.ConnectActive == true ) {
				Dictionary<int, ServerClientAPI.ResponseData.CustomSkillReinforce>	dic = new Dictionary<int, ServerClientAPI.ResponseData.CustomSkillReinforce>();
				// Entries that share a level overwrite earlier ones, so the last one in the list
				// wins.
				Data.GAME_DATA.gameDataDiverCustomSkillReinforce.ForEach( x => dic[x.level] = x );

				SingletonMonoBehaviour<RootController>.Instance.overDiveSkillReinforceDictionary = dic;
			}
			return true;
		} else {
			return false;
		}
	}

	[System.Serializable]
	public class _GAME_DATA {
		public List<ServerClientAPI.ResponseData.CustomSkillReinforce>	gameDataDiverCustomSkillReinforce;
	}
	[System.Serializable]
	public class CustomSkillReinforceTable : ServerClientAPI.ResponseData.ResponseBase {
		public _GAME_DATA	GAME_DATA;
	}
	public static CustomSkillReinforceTable	Data = new CustomSkillReinforceTable();
}
