/*
 * Buys a continue with purchase type 3 and adds a stage path built from the current special stage
 * type. On RESULT_OK while the connection is active, Done copies the gem balances into SaveData.
 * It does not fire OnSuccessOneShot or touch AP. Codes -5001 and -5002 also return true.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_ShopContinue : SCAPI_Base {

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
	public class ShopContinue {
		/// <summary>
		/// Data.RESULT reads 1 until a reply is parsed, since Data starts as this default object.
		/// </summary>
		public int RESULT = 1;
		public List<USER_CURRENCY> USER_CURRENCY_LIST = new List<USER_CURRENCY>();
		public _USER_PROFILE_DATA USER_PROFILE_DATA;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	public static ShopContinue Data = new ShopContinue();

	
	public SCAPI_ShopContinue () {}
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		GlobalParamObject global = SingletonMonoBehaviour<GlobalParamObject>.Instance;

		string param = string.Empty;
		// Each type gives three segments led by a fixed number, and type 3 puts EventMasterID
		// before EventStageID. For example, type 1 with EventStageID 12 and EventMasterID 4 gives
		// "3/12/4". Any other type leaves param empty, so the path ends in "/3/".
		switch (global.SpecialStageType) {
		case 0:	// 冒険ステージ
			param = string.Format ("1/{0}/0", SaveData.SelectStageId);
			break;
		case 1:	// パズルチャレンジ
			param = string.Format ("3/{0}/{1}", global.EventStageID, global.EventMasterID);
			break;
		case 2:	// プロミネンスバトル
			param = string.Format ("2/{0}/{1}", global.EventStageID, global.EventMasterID);
			break;
		case 3:	// 緊急クエスト
			param = string.Format ("4/{0}/{1}", global.EventMasterID, global.EventStageID);
			break;
		}

		sc.createConnectPost_SID ("/game/shop/purchase/"+ sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/3/" +
			param,
		                          null);
	}
	
	public override bool Done (string res)
	{
		
		Data = JsonMapper.ToObject<ShopContinue>(res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		
		ResultCode (Data.RESULT);
		switch (Data.RESULT)
		{
		case RESULT_OK:
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
				var data = SaveData.Data;

				// Only the gift and buy point balances change, and currencies absent from the
				// reply keep their values.
				foreach (var l in Data.USER_CURRENCY_LIST)
				{
					switch ((enumCurrencyId)l.currency_id)
					{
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
			}
			return true;
		case -5002:
		case -5001:
			return true;
		}
		
		return false;
	}
	
}
