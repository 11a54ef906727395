/*
 * Fetches the player's profile and, on SUCCESS with an active connection, copies it into
 * SaveData.Data. Done passes CURRENT_TIME, ACCESS_TOKEN_REGEN and RESULT to UpdateTime,
 * UpdateToken and ResultCode before checking RESULT, so they run even on failure. Done returns
 * true on SUCCESS even when ConnectActive is false and nothing is copied.
 */
using UnityEngine;

public class SCAPI_PlayerInfomation : SCAPI_Base
{

	[System.Serializable]
	public class PlayerInfomation
	{
		public int RESULT;
		public int USER_ID;
		public int RANK;
		public int EXP;
		public int GEM;
		public int POINT;
		public int COIN;
		public int DIVER_INVENTORY_MAX;
		public int CUSTOM_SKILL_INVENTORY_MAX;
		public int GODDESS_INVENTORY_MAX;
		public int GODDESS_COUNT;
		public string ACCESS_TOKEN_REGEN;
		public System.Int64 CURRENT_TIME;
		public int EXCHANGE_POINT_BALANCE;
		public int EXCHANGE_POINT_SALE_FLAG;
	}
	
	public static PlayerInfomation Data;
	
	public SCAPI_PlayerInfomation() : base()
	{
	}
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID( "/user/profile/playerInfo/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN );
	}
	
	public override bool Done( string res )// レスポンスの値が来ているので好きに使ってくだされ
	{
		Data = LitJson.JsonMapper.ToObject<PlayerInfomation>( res );
		
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode( Data.RESULT );
		
		if( Data.RESULT == (int)EResult.SUCCESS )
		{
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				SaveData.GameData _save	= SaveData.Data;
				
				_save.USER_ID			= Data.USER_ID;
				_save.playerRank		= Data.RANK;
				_save.Exp				= Data.EXP;
				// COIN maps to Money, POINT to GachaPoint, and DIVER_INVENTORY_MAX to CardMax.
				// GEM, GODDESS_INVENTORY_MAX and GODDESS_COUNT are parsed but not copied.
				_save.Money				= Data.COIN;
				_save.GachaPoint		= Data.POINT;
				_save.CardMax			= Data.DIVER_INVENTORY_MAX;
				_save.CustomSkillMax	= Data.CUSTOM_SKILL_INVENTORY_MAX;
				
				_save.ExChangePoint		= Data.EXCHANGE_POINT_BALANCE;
				// Any positive flag turns the exchange-shop sale on, and 0 or a negative value
				// turns it off.
				_save.bSaleExShop		= (0 < Data.EXCHANGE_POINT_SALE_FLAG) ? true : false;
			}
			return true;
		}
		return false;
	}
}
