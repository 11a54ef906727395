/*
 * Tells the server an item was used and applies the returned inventory count locally. Done stores
 * the reply in Data and updates time and token. On result 1 it writes the count into the matching
 * saved item and then calls OnSuccessOneShot.
 */
using System;
using LitJson;

public class SCAPI_ItemUse : SCAPI_Base {

	public static ItemUse Data = new ItemUse();

	[Serializable]
	public class _ITEM_INVENTORY
	{
		public int id;
		public int user_id;
		public int item_id;
		public string item_name;
		public int item_type;
		public int item_effect;
		public int item_amount;
		public long created_at;
		public long updated_at;
	}

	[Serializable]
	public class ItemUse
	{
		public int RESULT = 1;
		public _ITEM_INVENTORY ITEM_INVENTORY = new _ITEM_INVENTORY();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}


	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectPost_SID("/user/item/use/" +
		                   sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ItemUse>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		
		switch(Data.RESULT)
		{
		case 1:
			// The local list is updated only while the connection is active, but OnSuccessOneShot
			// runs on every result 1.
			if(ServerClient.Instance.ConnectActive)
			{
				_ITEM_INVENTORY use_invent = Data.ITEM_INVENTORY;
				foreach(SaveData.ItemInfo item in SaveData.Data.itemList)
				{
					// An entry must match on both inventory id and item id. The server amount
					// replaces ItemNum outright, and only the first match is changed.
					if(item.ID == use_invent.id && item.ItemID == use_invent.item_id)
					{
						item.ItemNum = use_invent.item_amount;
						break;
					}
				}
			}
			OnSuccessOneShot();
			return true;
		default :
			return false;
		}
	}
}
