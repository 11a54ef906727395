/*
 * Fetches the present-box list with a GET and keeps it in static Data. While the connection is
 * active, it sorts the entries so the highest id comes first. GetType and GetNum turn an entry's
 * item_category into a label and an amount.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_PresentBoxList : SCAPI_Base {

	public static PresentBox Data;

	public SCAPI_PresentBoxList () {}

	public override void Open() {

		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID ("/user/presentbox/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	/// <summary>
	/// Maps item_category 1 to 6 to a label. Category 0 and any other value give null.
	/// </summary>
	private string GetType(ServerClientAPI.ResponseData.PresentBoxList data) {
		switch(data.item_category) {
		case 0:
			break;
		case 1:
			return "gem";
		case 2:
			return "coin";
		case 3:
			return "gacha";
		case 4:
			return "card";
		case 5:
			return "item";
		case 6:
			return "custom";
		}
		return null;
	}

	/// <summary>
	/// Gives the amount for the category. Categories 1 to 3 read their own field, card and item
	/// count as 1, and 0, 6 or any unknown value give 0. For example, category 2 with game_coin 500
	/// gives 500.
	/// </summary>
	private int GetNum(ServerClientAPI.ResponseData.PresentBoxList data) {
		switch(data.item_category) {
		case 0:
			break;
		case 1:
			return data.game_gem;
		case 2:
			return data.game_coin;
		case 3:
			return data.gacha_point;
		case 4:
			return 1;
		case 5:
			return 1;
		}
		return 0;
	}

	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<PresentBox>(res);

		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);

		ResultCode (Data.RESULT);
		if (Data.RESULT == RESULT_OK) {
			OnSuccessOneShot();

			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
				
				// id降順に並び替える
				Data.PRESENT_BOX_LIST.Sort (compareId);
			}
			
			return true;
		}

		return false;
	}

	private int compareId(ServerClientAPI.ResponseData.PresentBoxList a, ServerClientAPI.ResponseData.PresentBoxList b)
	{
		return b.id.CompareTo (a.id);
	}

	[System.Serializable]
	public class PresentBox : ServerClientAPI.ResponseData.ResponseBase
	{
		public ServerClientAPI.ResponseData.PresentCount PRESENT_COUNT = null;
		public List<ServerClientAPI.ResponseData.PresentBoxList> PRESENT_BOX_LIST = new List<ServerClientAPI.ResponseData.PresentBoxList>();
	}
}
