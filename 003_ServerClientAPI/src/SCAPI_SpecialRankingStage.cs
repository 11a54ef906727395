/*
 * Buys an item from the point-exchange shop and, on success, copies the server's new balance and
 * shop list into SaveData. SCAPI_PurchaseExChangeItem spends exchange points, and its subclass
 * SCAPI_PurchaseExChangeItemDCPoint posts to a gem-piece path instead. Both classes share the
 * static Data and DataError fields, so the latest call of either one overwrites them. Done parses
 * the reply, updates time and token, and reports the result code. On result 1 it rebuilds
 * SaveData.Data.ExchangeItemList through setItemList, but only while the connection is active. Any
 * other result is parsed a second time into DataError.
 */
using System.Collections.Generic;

public class SCAPI_PurchaseExChangeItem : SCAPI_Base {

	[System.Serializable]
	public class _POINT_EXCHANGE_ITEM_LIST_AFTER
	{
		public int shop_item_id;
		public string shop_item_name;
		public string shop_item_description;
		public string present_subject;
		public string present_message;
		public int present_item_category;
		public int present_item_icon;
		public int present_item_id;
		public int exchange_type;
		public int present_item_level;
		public int present_item_amount;
		public int present_game_gem;
		public int present_game_coin;
		public int present_gacha_point;
		public int shop_item_price;	// 交換に必要なコア
		public int purchase_limit_count;
		public int purchase_limit_multiple_count;
		public int sale_flag;
		public int order_no;
		public int event_item_price;
		public int user_purchase_count;
		public long shop_end_at;
		/// <summary>
		/// Created up front so that setItemList can read diver_info fields without a null object
		/// when a reply omits diver_info.
		/// </summary>
		public _diver_info diver_info = new _diver_info();
	}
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
		public int diver_skill_level;
		public int diver_overdive;
		public int diver_param_promote_atk;
		public int diver_param_promote_life;
		public int diver_param_promote_heal;
		public int custom_od_skill_release_count;
		public List<DiversData.JSON_OverDiveSkill> overdiveSkill = new List<DiversData.JSON_OverDiveSkill>();
		public List<DiversData.JSON_CustomOverDiveSkill> customOverdiveSkill = new List<DiversData.JSON_CustomOverDiveSkill>();
	}
	public class _PURCHASED_ITEM
	{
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
		public int count;
	}

	public class PurchaseExChangeItem
	{
		public int RESULT;
		public List<_POINT_EXCHANGE_ITEM_LIST_AFTER> POINT_EXCHANGE_ITEM_LIST_AFTER;
		public _PURCHASED_ITEM PURCHASED_ITEM;
		public int POINT_BALANCE_AFTER;
		public int GEM_PIECE_BALANCE_AFTER;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	public class PurchaseExChangeItemError
	{
		public int RESULT;
		public string ERROR_MESSAGE;
		public long CURRENT_TIME;
	}

	/// <summary>
	/// Null until the first Done of either class runs.
	/// </summary>
	public static PurchaseExChangeItem Data;
	/// <summary>
	/// Set only when Done sees a result other than 1. A successful call leaves any earlier error
	/// object in place.
	/// </summary>
	public static PurchaseExChangeItemError DataError;

	public SCAPI_PurchaseExChangeItem()
	{
	}
	public override void Open()
	{
		sc = ServerClient.Instance;

		sc.createConnectPost_SID("/game/pointexchange/purchase/" + sc.SESSION_ID +
			"@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
    /// <summary>
    /// Empties SaveData.Data.ExchangeItemList, then adds one ExchangeItemInfo per entry in list
    /// order, so an empty list leaves the saved list empty.
    /// </summary>
    public void setItemList(List<_POINT_EXCHANGE_ITEM_LIST_AFTER> list)
    {
        SaveData.Data.ExchangeItemList.Clear();
		for(int i=0;i<list.Count;i++)
		{
			_POINT_EXCHANGE_ITEM_LIST_AFTER item = list[i];
            ExchangeItemInfo info = new ExchangeItemInfo();
            info.title = item.shop_item_name;
            info.content = item.shop_item_description;
            info.price = item.shop_item_price;
            info.sale = item.event_item_price;
            // maximum comes from purchase_limit_count and remain from user_purchase_count.
            // purchase_limit_multiple_count is not copied.
            info.maximum = item.purchase_limit_count;
            info.remain = item.user_purchase_count;
            info.itemType = item.present_item_category;
            info.itemIcon = item.present_item_icon;
            // diverID takes present_item_id, while itemID below takes shop_item_id, the shop
            // entry's own id.
            info.diverID = item.present_item_id;
            info.itemID = item.shop_item_id;
            info.exchangeType = item.exchange_type;
            info.diverLevel = item.present_item_level;
            info.diverOverdiveCount = item.diver_info.diver_overdive;
            info.diverSkillLevel = item.diver_info.diver_skill_level;
            info.diverParamPromoteAtk = item.diver_info.diver_param_promote_atk;
            info.diverParamPromoteLife = item.diver_info.diver_param_promote_life;
            info.diverParamPromoteHeal = item.diver_info.diver_param_promote_heal;
            info.custom_od_skill_release_count = item.diver_info.custom_od_skill_release_count;
            info.overdiveSkill = item.diver_info.overdiveSkill;
            info.customOverdiveSkill = item.diver_info.customOverdiveSkill;
            info.bSale = item.sale_flag;
            // shop_end_at arrives as a long and is turned into a date by ServerClient.GetDateTime.
            info.endAt = ServerClient.Instance.GetDateTime(item.shop_end_at);

            SaveData.Data.ExchangeItemList.Add(info);
		}
    }

	public override bool Done( string res )
	{
		Data = LitJson.JsonMapper.ToObject<PurchaseExChangeItem>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		// The call still returns true when ConnectActive is false, but in that case neither the
		// balance nor the item list in SaveData changes.
		if (Data.RESULT == 1 )
        {
            if (ServerClient.Instance.ConnectActive)
            {
                SaveData.Data.ExChangePoint = Data.POINT_BALANCE_AFTER;
                setItemList(Data.POINT_EXCHANGE_ITEM_LIST_AFTER);    
            }
            return true;
		}

		// The same reply text is mapped again into the error shape to read ERROR_MESSAGE. Data
		// keeps the first parse.
		DataError = LitJson.JsonMapper.ToObject<PurchaseExChangeItemError>(res);
		return false;
	}
}

/// <summary>
/// Runs the same purchase flow as its base class, but it posts to the gem-piece path and stores
/// GEM_PIECE_BALANCE_AFTER in SaveData.Data.DCPoint instead of updating ExChangePoint.
/// </summary>
public class SCAPI_PurchaseExChangeItemDCPoint : SCAPI_PurchaseExChangeItem
{
	public SCAPI_PurchaseExChangeItemDCPoint()
	{
	}
	public override void Open()
	{
		sc = ServerClient.Instance;

		sc.createConnectPost_SID("/game/pointexchange/gempiece/purchase/" + sc.SESSION_ID +
			"@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
	public override bool Done( string res )
	{
		// Writes the base class's static field, so code that reads SCAPI_PurchaseExChangeItem.Data
		// also sees this reply.
		SCAPI_PurchaseExChangeItem.Data = LitJson.JsonMapper.ToObject<SCAPI_PurchaseExChangeItem.PurchaseExChangeItem>(res);
		UpdateTime(SCAPI_PurchaseExChangeItem.Data.CURRENT_TIME);
		UpdateToken(SCAPI_PurchaseExChangeItem.Data.ACCESS_TOKEN_REGEN);
		ResultCode(SCAPI_PurchaseExChangeItem.Data.RESULT);

		if (SCAPI_PurchaseExChangeItem.Data.RESULT == 1 )
        {
            if (ServerClient.Instance.ConnectActive)
            {
                SaveData.Data.DCPoint = SCAPI_PurchaseExChangeItem.Data.GEM_PIECE_BALANCE_AFTER;
                // Uses the inherited setItemList, so the shop list is rebuilt exactly as for a
                // point purchase.
                setItemList(SCAPI_PurchaseExChangeItem.Data.POINT_EXCHANGE_ITEM_LIST_AFTER);
            }
            return true;
		}

		// On failure the error object also goes into the shared base-class field.
		SCAPI_PurchaseExChangeItem.DataError = LitJson.JsonMapper.ToObject<SCAPI_PurchaseExChangeItem.PurchaseExChangeItemError>(res);
		return false;
	}
}
