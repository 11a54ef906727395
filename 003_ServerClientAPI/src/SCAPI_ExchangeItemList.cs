/*
 * Requests the point exchange shop list and parses the reply into the static Data. When the reply
 * succeeds and ServerClient's ConnectActive is set, it copies the point balance into SaveData and
 * converts each listed item into an ExchangeItemInfo. Done returns true for every parsed reply, so
 * failure shows only through ResultCode and Data.RESULT. The saved exchange list is rebuilt from
 * scratch on each successful update, never merged.
 */
using System.Collections.Generic;
using LitJson;

public class SCAPI_ExchangeItemList : SCAPI_Base
{
	[System.Serializable]
	public class _diver_info
	{
		public int id;
		public int category_id;
		public string name;
		public int rarity;
		public int cost;
		public int grow_type;
		public int attribution;
		public int base_life;
		public int base_attack;
		public int base_heal;
		public int max_level;

		// 개인화 데이터
		public int diver_skill_level;
		public int diver_overdive;
		public int diver_param_promote_atk;
		public int diver_param_promote_life;
		public int diver_param_promote_heal;
		public List<DiversData.JSON_OverDiveSkill> overdiveSkill = new List<DiversData.JSON_OverDiveSkill>();
		public List<DiversData.JSON_CustomOverDiveSkill> customOverdiveSkill= new List<DiversData.JSON_CustomOverDiveSkill>();
		public int custom_od_skill_release_count;
	}

	[System.Serializable]
	public class _exchange_item_info
	{
		public int shop_item_id;
		public string shop_item_name;
		public string shop_item_description;
		public string present_subject;
		public string present_message;
		public int present_item_category;
		public int present_item_icon;
		public int present_item_id;
		public int present_item_level;
		public int present_item_amount;
		public int present_game_gem;
		public int present_game_coin;
		public int present_gacha_point;
		public int shop_item_price;
		public int purchase_limit_count;
		public int purchase_limit_multiple_count;
		public int sale_flag;
		public int order_no;
		public int exchange_type;
		public int event_item_price;		// 이벤트 아이템 가격
		public int user_purchase_count;
		public long shop_end_at;
		
		public _diver_info diver_info = new _diver_info();
		
	}

	[System.Serializable]
	public class ExchangeItemList
	{
		public int RESULT;
		public int POINT_BALANCE;
		public List<_exchange_item_info> POINT_EXCHANGE_ITEM_LIST;
		public long CURRENT_TIME;
	}


	/// <summary>
	/// Null until the first Done, so readers must check before use.
	/// </summary>
	public static ExchangeItemList Data;

	public SCAPI_ExchangeItemList()
	{
	}

	public void setItemList(List<_exchange_item_info> list)
	{
		// Clearing first makes the saved list mirror only the latest reply. An empty item list
		// leaves it empty.
		SaveData.Data.ExchangeItemList.Clear();

		for(int i = 0; i < list.Count; ++i)
		{
			_exchange_item_info item = list[i];

			ExchangeItemInfo e = new ExchangeItemInfo();
			e.title = item.shop_item_name;
			e.content = item.shop_item_description;
			e.price = item.shop_item_price;
			// The event price goes into sale, while bSale is set below from sale_flag.
			e.sale = item.event_item_price;
			e.maximum = item.purchase_limit_count;
			// The user's purchase count is stored in the field named remain as received, with no
			// subtraction from the limit.
			e.remain = item.user_purchase_count;
			e.itemType = item.present_item_category;
			e.itemIcon = item.present_item_icon;
			// The presented item id goes into diverID, while shop_item_id goes into itemID to
			// identify the shop entry.
			e.diverID = item.present_item_id;
			e.itemID = item.shop_item_id;
			e.exchangeType = item.exchange_type;

			e.diverLevel		= item.present_item_level;
			// The diver fields are copied for every item, not only diver presents. The
			// default-constructed diver_info supplies zeros when the reply carries no diver data.
			e.diverOverdiveCount= item.diver_info.diver_overdive;
			e.diverSkillLevel	= item.diver_info.diver_skill_level;
			e.diverParamPromoteAtk = item.diver_info.diver_param_promote_atk;
			e.diverParamPromoteLife= item.diver_info.diver_param_promote_life;
			e.diverParamPromoteHeal= item.diver_info.diver_param_promote_heal;
			e.custom_od_skill_release_count = item.diver_info.custom_od_skill_release_count;

			// The skill lists are assigned by reference, so each saved entry shares the list
			// objects with the parsed reply.
			e.overdiveSkill = item.diver_info.overdiveSkill;
			e.customOverdiveSkill = item.diver_info.customOverdiveSkill;
			e.bSale = item.sale_flag;
			// The server timestamp is turned into a DateTime by ServerClient.GetDateTime.
			e.endAt = ServerClient.Instance.GetDateTime(item.shop_end_at);

			SaveData.Data.ExchangeItemList.Add(e);
		}
	}

	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectPost_SID("/game/pointexchange/get/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ExchangeItemList>(res);

		UpdateTime(Data.CURRENT_TIME);		
		ResultCode(Data.RESULT);
		
		if(Data.RESULT == 1)
		{
			// When ConnectActive is false, Data is still replaced but the saved balance and item
			// list stay as they were.
			if(ServerClient.Instance.ConnectActive)
			{
				SaveData.Data.ExChangePoint = Data.POINT_BALANCE;
				setItemList(Data.POINT_EXCHANGE_ITEM_LIST);
			}
			return true;
		}
		
		// A non-1 result also returns true, so the caller proceeds exactly as on success.
		return true;
	}

}
