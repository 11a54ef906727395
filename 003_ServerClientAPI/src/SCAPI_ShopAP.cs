/*
 * Buys with purchase type 1 in the path. On RESULT_OK while the connection is active, it copies
 * the returned AP, AP max and gem balances into SaveData, then fires OnSuccessOneShot. Codes -5001
 * to -5003 also return true but leave SaveData untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_ShopAP : SCAPI_Base {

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

	[System.Serializable]
	public class ShopAP {
		public int RESULT;
		public List<USER_CURRENCY> USER_CURRENCY_LIST = new List<USER_CURRENCY>();
		public _USER_PROFILE_DATA USER_PROFILE_DATA = null;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	/// <summary>
	/// Starts as an empty reply, so anything read before the first response sees an empty currency
	/// list and a null profile.
	/// </summary>
	public static ShopAP Data = new ShopAP();


	public SCAPI_ShopAP () {}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID (
			"/game/shop/purchase/"+ sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/1",
			null
			);
	}

	public override bool Done (string res)
	{
		
		Data = JsonMapper.ToObject<ShopAP>(res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		
		ResultCode (Data.RESULT);
		switch (Data.RESULT)
		{
		case RESULT_OK:
				if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
					var data = SaveData.Data;
					data.ap = Data.USER_PROFILE_DATA.ap;
					data.apMax = Data.USER_PROFILE_DATA.ap_max;
					// Only the balances of the two gem currencies are copied. Game coin and any
					// other id are skipped, and a currency missing from the list keeps its old
					// value.
					foreach (var l in Data.USER_CURRENCY_LIST) {
						switch ((enumCurrencyId)l.currency_id) {
						case enumCurrencyId.GIFT_POINT:		// 無償石
							data.GiftPoint 	= l.currency_balance;
							break;
						case enumCurrencyId.GAME_POINT:		// ゲームコイン
							break;
						case enumCurrencyId.BUY_POINT:		// 有償石
							data.BuyPoint 	= l.currency_balance;
							break;
						}
					}

					OnSuccessOneShot();
				}
			return true;
		case -5003:
		case -5002:
		case -5001:
			return true;
		}
		
		return false;
	}

}
