/*
 * Downloads the item master list and rebuilds the shared item table from it. Done stores the
 * parsed reply in the static Data, which stays null until the first call. On result 1 it replaces
 * the contents of ServerClientDB's ItemInfoTable with one entry per item, keyed by id.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_ItemList : SCAPI_Base {

	public static ItemList Data;


	[Serializable]
	public class ITEM
	{
		public int				id;
		public string			item_name;
		public int				item_type;
		public int				item_effect;
		public int				item_icon;
		public string 			item_description;
	}
	
	[Serializable]
	public class _GAME_DATA
	{
		public List<ITEM> gameDataItem			= new List<ITEM>();
	}
	
	[Serializable]
	public class ItemList
	{
		public	int			RESULT;
		public	_GAME_DATA	GAME_DATA;
		public	long		CURRENT_TIME;
	}


	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectGet("/config/gamedata/item", null);
	}
	
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ItemList>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		
		if(Data.RESULT == 1)
		{
			ServerClientDB serverClientDB = ServerClientDB.Instance;
			// Clearing first means the table holds only items from this reply, with none left over
			// from an earlier load.
			serverClientDB.ItemInfoTable.Clear();
			
			foreach(ITEM item in Data.GAME_DATA.gameDataItem)
			{
				ServerClientDB.ItemInfo _data = new ServerClientDB.ItemInfo();
				_data.id				     = item.id;
				_data.item_name			     = item.item_name;
				_data.item_type				 = item.item_type;
				_data.item_effect			 = item.item_effect;
				_data.item_icon				 = item.item_icon;
				_data.item_description       = item.item_description;

				serverClientDB.ItemInfoTable.Add(_data.id, _data);
            }
			return true;
		}
		// Any result other than 1 leaves the table as it was.
		return false;
	}
}
