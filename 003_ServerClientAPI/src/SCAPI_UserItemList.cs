/*
 * Fetches the user's item inventory and, on success while the connection is active, rebuilds the
 * saved item list from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

//ユーザアイテムリスト
public class SCAPI_UserItemList : SCAPI_Base {
	/// <summary>
	/// Starts as an empty list with RESULT 1, so readers see a valid empty inventory before any
	/// reply arrives.
	/// </summary>
	public static UserItemList Data = new UserItemList();	
	
	public SCAPI_UserItemList()	{	
	}
	
	public override void Open() {
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/user/item/list/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN);
	}
	
	public override bool Done(string res) {	
		Data = LitJson.JsonMapper.ToObject<UserItemList>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);		

		switch( Data.RESULT ) {	
		case 1:
			if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) 
			{
				// The saved list is cleared first so it mirrors the server reply; each entry is
				// tagged "item", and a DC point entry also sets DCPoint to its amount, so the last
				// such entry wins if several appear.
				SaveData.Data.itemList.Clear();
				foreach (_ITEM_INVENTORY_LIST item in Data.ITEM_INVENTORY_LIST) 
				{
					var info = new SaveData.ItemInfo ();
					info.ID = item.id;
					info.Type = "item";
					info.ItemID = item.item_id;
					info.ItemNum = item.item_amount;
					SaveData.Data.itemList.Add (info);
					if(item.item_type == Constant.Common.DC_POINT_TYPE)
					{
						SaveData.Data.DCPoint = info.ItemNum;
					}
				}
			}			
			return true;				
		}
		return false;
	}

	[Serializable]	
	public class _ITEM_INVENTORY_LIST {
		public int id;
		public int user_id;
		public int item_id;
		public string item_name;
		public int item_type;
		public int item_effect;
		public int item_amount;
	}
	
	[Serializable]
	public class UserItemList {
		public int RESULT = 1;
		public List<_ITEM_INVENTORY_LIST> ITEM_INVENTORY_LIST = new List<_ITEM_INVENTORY_LIST> ();		
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;		
	}
}
