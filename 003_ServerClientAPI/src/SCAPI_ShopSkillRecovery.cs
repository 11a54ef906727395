/*
 * Sends a shop purchase request for the current session and, once the reply arrives, maps the JSON
 * into the static Data and passes its server time, regenerated token and result to the base class.
 * On success it copies the inventory cap and currency balances into SaveData. Open must run first
 * to post the request, and Done then receives the raw response text.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SCAPI_ShopSkillRecovery : SCAPI_Base
{
	/// <summary>
	/// Shared by all instances and replaced whole on each Done call, so readers always see the last
	/// response.
	/// </summary>
	static public SkillRecovery Data = new SkillRecovery();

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

	public class SkillRecovery
	{
		public int					RESULT;
		public _USER_PROFILE_DATA	USER_PROFILE_DATA;
		public string				ACCESS_TOKEN_REGEN;
		public long					CURRENT_TIME;

		public List<USER_CURRENCY>	USER_CURRENCY_LIST = new List<USER_CURRENCY>();
	}

	public SCAPI_ShopSkillRecovery()
	{
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// The request path ends in /5, while the otherwise identical SCAPI_ShopSkillRecoveryAll
		// posts to /6.
		sc.createConnectPost_SID( "/game/shop/purchase/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/5",null );
	}

	public override bool Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<SkillRecovery>(res);
		this.UpdateTime(Data.CURRENT_TIME);
		this.UpdateToken(Data.ACCESS_TOKEN_REGEN);
		this.ResultCode( Data.RESULT );

		switch ((ResultCode)Data.RESULT) {
			case ResultCode.SUCCESS:
				// If the connection is not marked active, local save data is left untouched even
				// though the result is SUCCESS.
				if (ServerClient.Instance.ConnectActive) {
					SaveData.GameData game = SaveData.Data;
					game.CardMax = Data.USER_PROFILE_DATA.diver_inventory_max;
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

			// DIVER_GEM_LACK, INVALID_COUNT and MAX_USAGE also return true, so only unlisted
			// result codes report false.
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
