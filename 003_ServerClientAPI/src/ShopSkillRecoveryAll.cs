/*
 * Follows the same flow as SCAPI_ShopSkillRecovery but posts to the purchase path ending in /6.
 * Open posts the request and Done parses the reply into the static Data, then updates server time
 * and token. On success it copies diver_inventory_max into CardMax, the GEM balance into GiftPoint
 * and the CRYSTAL balance into BuyPoint. MONER entries and unknown currency ids are skipped.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SCAPI_ShopSkillRecoveryAll : SCAPI_Base
{
	static public ShopSkillRecoveryAll Data = new ShopSkillRecoveryAll();

	[Serializable]
	public class _USER_PROFILE_DATA
	{
		public int		user_id;
        public string	user_name;
		public int		ap;
		public int		ap_max;
		public long		ap_recovery_at;
		public double	ap_recovery_interval;

		public int		diver_inventory_max;
	}

	[Serializable]
	public class USER_CURRENCY
	{
		public int		currency_id;
		public int		currency_amount;
		public int		currency_balance;
	}

	public class ShopSkillRecoveryAll
	{
		public int					RESULT;
		public _USER_PROFILE_DATA	USER_PROFILE_DATA;
		public string				ACCESS_TOKEN_REGEN;
		public long					CURRENT_TIME;

		public List<USER_CURRENCY>	USER_CURRENCY_LIST = new List<USER_CURRENCY>();
	}

	public SCAPI_ShopSkillRecoveryAll()
	{
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID( "/game/shop/purchase/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/6",null );
	}

	public override bool Done(string res)
	{
		// Replaces Data whole, so the initial empty instance matters only before the first reply.
		Data = LitJson.JsonMapper.ToObject<ShopSkillRecoveryAll>(res);
		this.UpdateTime(Data.CURRENT_TIME);
		this.UpdateToken(Data.ACCESS_TOKEN_REGEN);
		this.ResultCode( Data.RESULT );

		switch ((ResultCode)Data.RESULT) {
			case ResultCode.SUCCESS:
				if (ServerClient.Instance.ConnectActive) {
					SaveData.GameData game = SaveData.Data;
					game.CardMax = Data.USER_PROFILE_DATA.diver_inventory_max;
					// If two entries share a currency id, the later one overwrites the earlier,
					// since each assignment replaces the value.
					foreach( USER_CURRENCY cur in Data.USER_CURRENCY_LIST ){
						switch (cur.currency_id) {
							case (int)SaveData.GameData.CurrencyID.GEM:
								game.GiftPoint = cur.currency_balance;
								break;
							case (int)SaveData.GameData.CurrencyID.MONER:
								break;
							case (int)SaveData.GameData.CurrencyID.CRYSTAL:
								game.BuyPoint = cur.currency_balance;
								break;
						}
					}
				}
		        return true;

			// This code and the next two also return true, so only unlisted result codes report
			// false to the caller.
			case ResultCode.DIVER_GEM_LACK:
				return true;

			case ResultCode.INVALID_COUNT:
				return true;

			case ResultCode.MAX_USAGE:
				return true;

			default:
				return false;
		}
	}
}
