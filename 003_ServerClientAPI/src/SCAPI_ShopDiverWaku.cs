/*
 * Buys with purchase type 2. On RESULT_OK it fires OnSuccessOneShot, and while the connection is
 * active it sets SaveData.CardMax from diver_inventory_max and copies the two gem balances. Codes
 * -5001, -5002 and -5004 also return true without changing SaveData.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_ShopDiverWaku : SCAPI_Base {

	[System.Serializable]
	public class _USER_PROFILE_DATA{
		public int user_id;
		public string user_name;
		public int ap;
		public int ap_max;
		public long ap_recovery_at;
		public double ap_recovery_interval;
		public int diver_inventory_max;
	}

	[System.Serializable]
	public class USER_CURRENCY{
		
		public int currency_id;
		public int currency_amount;
		public int currency_balance;
	}
	
	public class ShopDiverWaku {
		public int RESULT;
		public List<USER_CURRENCY> USER_CURRENCY_LIST = new List<USER_CURRENCY>();
		public _USER_PROFILE_DATA USER_PROFILE_DATA;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	/// <summary>
	/// Starts as an empty reply, so USER_PROFILE_DATA is null and the currency list empty until
	/// Done parses a response.
	/// </summary>
	public static ShopDiverWaku Data = new ShopDiverWaku();

	public SCAPI_ShopDiverWaku () {}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID (
			"/game/shop/purchase/"+ sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/2",
			null
			);
	}

	public override bool Done (string res)
	{
		
		Data = JsonMapper.ToObject<ShopDiverWaku>(res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		
		ResultCode (Data.RESULT);
		switch (Data.RESULT)
		{
		case RESULT_OK:
			// Runs even when ConnectActive is false, unlike in the AP purchase, where it sits
			// inside that check.
			OnSuccessOneShot();
				if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
					var data = SaveData.Data;
					// Replaces CardMax outright, and needs USER_PROFILE_DATA to be present in the
					// reply.
					data.CardMax = Data.USER_PROFILE_DATA.diver_inventory_max;
					foreach (var l in Data.USER_CURRENCY_LIST) {
						switch ((enumCurrencyId)l.currency_id) {
						case enumCurrencyId.GIFT_POINT:	// 無償石
							data.GiftPoint 	= l.currency_balance;
							break;
						case enumCurrencyId.GAME_POINT:	// ゲームコイン
							break;
						case enumCurrencyId.BUY_POINT:	// 有償石
							data.BuyPoint 	= l.currency_balance;
							break;
						}
					}
				}
			return true;
		case -5004:
		case -5002:
		case -5001:
			return true;
		}
		
		return false;
	}

}
