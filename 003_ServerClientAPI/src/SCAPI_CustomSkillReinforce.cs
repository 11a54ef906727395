/*
 * Sends a custom skill reinforce request for a diver and applies the server's reply. Open posts to
 * a path built from the session ID, the access token and the current string parameter. Done parses
 * the JSON into the static Data and updates time and result handling. On success it stores the new
 * coin total and refreshes the skill inventory.
 */
using UnityEngine;
using System;

public class SCAPI_CustomSkillReinforce : SCAPI_Base {

	/// <summary>
	/// ダイバーのカスタムスキルを強化します.
	/// </summary>
	public override void Open() {
		sc = ServerClient.Instance;

		sc.createConnectPost_SID(
			string.Concat(
				"/user/diver/custom/reinforce/",
				sc.SESSION_ID + "@" + sc.ACCESS_TOKEN,
				"/",
				sc.currentStringParam ), null );
	}

	/// <summary>
	/// JSONを受け取った時の処理.
	/// </summary>
	/// <param name="res"> JSON. </param>
	/// <returns> 処理が終了した時 true. </returns>
	public override bool Done( string res ) {
		Data = LitJson.JsonMapper.ToObject<Response>( res );

		UpdateTime( Data.CURRENT_TIME );

		ResultCode( Data.RESULT );

		// Done reports true for result 1 even when ConnectActive is false; the local updates and
		// the success callback are then skipped.
		if ( Data.RESULT == 1 ) {
			if ( ServerClient.Instance.ConnectActive == true ) {
				SaveData.Data.Money = Data.USER_COIN;
				//装備スロット２以上のカスタムスキルの値も更新する
				SCAPI_CustomSkillList.SetCustomSkillWithInventoryID( Data.REINFORCE_CUSTOM_SKILL.skill_id, Data.REINFORCE_CUSTOM_SKILL.id );

				OnSuccessOneShot();
			}
			return true;
		} else {
			return false;
		}
	}

	[System.Serializable]
	public class Response : ServerClientAPI.ResponseData.ResponseBase {
		public ServerClientAPI.ResponseData.CustomSkillInventory	REINFORCE_CUSTOM_SKILL;
		public int													USER_COIN;
        public int                                                  REINFORCE_RESULT;
    }

	/// <summary>
	/// Holds the last parsed response, replaced on each Done.
	/// </summary>
	public static Response	Data	= new Response();
}
