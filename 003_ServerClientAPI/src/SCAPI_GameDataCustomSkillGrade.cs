/*
 * Fetches the custom skill grade table and publishes it on the RootController as a dictionary
 * keyed by grade. Open clears Data before sending the GET. Done parses the reply and, on result 1
 * with an active connection, builds the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class SCAPI_GameDataCustomSkillGrade : SCAPI_Base {

	/// <summary>
	/// スキルグレードテーブルを取得します.
	/// </summary>
	public override void Open() {
        Data = new CustomSkillGradeTable();
		ServerClient.Instance.createConnectGet( "/config/gamedata/diver_custom_skill_grade", null );
	}

	/// <summary>
	/// JSONを受け取った時の処理.
	/// </summary>
	/// <param name="res"> JSON. </param>
	/// <returns> 処理が終了した時 true. </returns>
	public override bool Done( string res ) {
		Data = LitJson.JsonMapper.ToObject<CustomSkillGradeTable>( res );

		if ( Data.RESULT == 1 ) {
			if ( ServerClient.Instance.ConnectActive == true ) {
				Dictionary<int, ServerClientAPI.ResponseData.CustomSkillGrade>	dic = new Dictionary<int, ServerClientAPI.ResponseData.CustomSkillGrade>();

				// Entries that share a grade overwrite earlier ones, so the last one in the list
				// wins.
				Data.GAME_DATA.gameDataDiverCustomSkillGrade.ForEach( x => dic[x.grade] = x );
				// The RootController dictionary is replaced as a whole, not merged.
				SingletonMonoBehaviour<RootController>.Instance.overDiveSkillGradeDictionary = dic;
			}
			return true;
		} else {
			return false;
		}
	}

	[System.Serializable]
	public class _GAME_DATA {
		public List<ServerClientAPI.ResponseData.CustomSkillGrade>	gameDataDiverCustomSkillGrade;
	}
	[System.Serializable]
	public class CustomSkillGradeTable : ServerClientAPI.ResponseData.ResponseBase {
		public _GAME_DATA	GAME_DATA;
	}
	public static CustomSkillGradeTable	Data = new CustomSkillGradeTable();
}
