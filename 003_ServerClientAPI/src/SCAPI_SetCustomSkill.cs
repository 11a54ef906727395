/*
 * Sends a change to a diver's custom skills and copies the returned skill list onto the saved
 * diver. Open posts to a path built from the session ID, the access token and the current string
 * parameter. Done parses the reply into the static Data and, on result 1, looks up the diver by
 * inventory ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class SCAPI_SetCustomSkill : SCAPI_Base {

	[System.Serializable]
	public class _USER_CUSTOM_SKILL {
		public int										diver_inventory_id;
		public List<DiversData.JSON_CustomOverDiveSkill>		customOverdiveSkill;
	}

	[System.Serializable]
	public class SetCustomSkill {
		/// <summary>
		/// Declares RESULT and CURRENT_TIME itself instead of deriving from a response base type.
		/// </summary>
		public int	            RESULT;
        public _USER_CUSTOM_SKILL	USER_CUSTOM_SKILL;
		public long					CURRENT_TIME;
	}
	public static SetCustomSkill	Data = new SetCustomSkill();



	/// <summary>
	/// ダイバーのカスタムスキルを変更します.
	/// </summary>
    public override void Open()
    {
        sc = ServerClient.Instance;

        sc.createConnectPost_SID( "/user/diver/custom/set/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null );
    }

    public override bool Done(string res)
    {
        Data = LitJson.JsonMapper.ToObject<SetCustomSkill>(res);

        UpdateTime(Data.CURRENT_TIME);

        ResultCode(Data.RESULT);

        if (Data.RESULT == 1)
        {
            SaveData.DiverInfo	di = SaveData.GetDiverInfoDiverInventoryId( Data.USER_CUSTOM_SKILL.diver_inventory_id );
            // A diver that is not found, or a null list, leaves saved data unchanged, but the call
            // still counts as success.
            if ( di != null && Data.USER_CUSTOM_SKILL.customOverdiveSkill != null ) {
                di.customOverDiveSkill = Data.USER_CUSTOM_SKILL.customOverdiveSkill;
            }

            // Unlike the reinforce request, success here fires the callback without checking
            // ConnectActive.
            OnSuccessOneShot();
            return true;
        }
        else
        {
            return false;
        }
    }
}
