/*
 * Downloads the login bonus master list and splits it into two shared lists in ServerClientDB.
 * Done parses the reply into Data. On result 1 with an active connection, it clears both lists,
 * converts each entry with GetType and GetNum, and files it by login_type. Result 1 returns true
 * even when the connection is inactive, which leaves the lists as they were.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_LoginBonusList : SCAPI_Base
{
	public static LoginBonusList Data = new LoginBonusList();

	[Serializable]
	public class _ITEM_BONUS_LIST
	{
		public int id;
		public int login_type;
		public int login_count;
		public int item_category;
		public int item_icon;
		public int item_id;
		public int item_level;
		public int item_amount;
		public int game_gem;
		public int game_coin;
		public int gacha_point;
		public string language_code;
		public string presentbox_subject;
		public string presentbox_message;
		public int status_flag;
	}

	[Serializable]
	public class _GAME_DATA
	{
		public List<_ITEM_BONUS_LIST> gameDataLoginBonusItem = new List<_ITEM_BONUS_LIST>();
	}

	[Serializable]
	public class LoginBonusList
	{
		public	int				RESULT = 1;
		public	_GAME_DATA		GAME_DATA = new _GAME_DATA();
		public	long			CURRENT_TIME;
	}
	
	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectGet("/config/gamedata/login_bonus_item/", null);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<LoginBonusList>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		switch(Data.RESULT)
		{
		case 1:
			if(ServerClient.Instance.ConnectActive) {
				ServerClientDB serverClientDB = ServerClientDB.Instance;
				serverClientDB.LoginBonusDayLists.Clear();
				serverClientDB.LoginBonusTotalDayLists.Clear();
				
				foreach(_ITEM_BONUS_LIST bonus in Data.GAME_DATA.gameDataLoginBonusItem)
				{
					ServerClientDB.LoginBonusInfo _data	 = new ServerClientDB.LoginBonusInfo();
					_data.id							 = bonus.id;
					_data.icon_name						 = string.Empty;
					_data.loginday						 = bonus.login_count;
					_data.category						 = GetType(bonus);
					_data.item_icon						 = bonus.item_icon;
					_data.item_category					 = bonus.item_category;
					_data.item_id						 = bonus.item_id;
					_data.item_level					 = bonus.item_level;
					_data.item_amount					 = GetNum(bonus);
					_data.subject						 = bonus.presentbox_subject;
					_data.message						 = bonus.presentbox_message;
					_data.status_flag					 = bonus.status_flag;
					// login_type 0 goes to LoginBonusDayLists; any other value, not just 1, goes
					// to LoginBonusTotalDayLists.
					if(bonus.login_type == 0)
						serverClientDB.LoginBonusDayLists.Add(_data);
					else
						serverClientDB.LoginBonusTotalDayLists.Add(_data);
				}
				
			}
			return true;
		default :
			return false;
		}
	}
	
	/// <summary>
	/// Maps item_category to a type name, from 1 (gem) through 6 (custom). Category 0 and any
	/// unlisted category give null.
	/// </summary>
	private string GetType(_ITEM_BONUS_LIST data)
	{
		switch(data.item_category)
		{
		case 0:  break;
		case 1:  return "gem";
		case 2:  return "coin";
		case 3:  return "gacha";
		case 4:  return "card";
		case 5:  return "item";
		case 6:  return "custom";
		}
		return null;
	}
	
	/// <summary>
	/// Picks the amount field that matches the category. For example, category 2 with game_coin 500
	/// gives an entry with "coin" and 500. A card (4) always counts as 1, while 0, custom (6) and
	/// unlisted categories give 0.
	/// </summary>
	private int GetNum(_ITEM_BONUS_LIST data)
	{
		switch(data.item_category)
		{
		case 0:  break;
		case 1:  return data.game_gem;
		case 2:  return data.game_coin;
		case 3:  return data.gacha_point;
		case 4:  return 1;
		case 5:  return data.item_amount;
		}
		return 0;
	}
}
