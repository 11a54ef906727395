/*
 * Reads the player's point balances through the Gallerex SDK and copies the first balance into
 * SaveData. Open initializes the SDK Settings with the game ID, the prefixed user ID, the platform
 * and the environment. It then assigns the success and error handlers with '=', which replaces any
 * earlier handlers, and calls getBalances. The handlers set Status and lower wwwAccessDummy. Done
 * returns false while Status is still NONE.
 */
using UnityEngine;
using Gallerex.GALLANO;

public class SCAPI_GallerexBankInfo : SCAPI_Base
{
	enum STATUS
	{
		ERROR		= -1,
		NONE		= 0,
		COMPLTE		= 1,
		CANCEL		= 2,
	}
	
	private int Status;
	
	private Gallerex.GALLANO.Balance	balance;
	
	public SCAPI_GallerexBankInfo() : base()
	{
		
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		Status = 0;
		sc.wwwAccessDummy		= true;

		int GallerexGameID		= sc.SYVERIO_GALLEREX_GAME_ID;
		string GallerexUserID	= sc.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID;
		ENV_TYPE GallerexEnv		= sc.gallerexEnvType;
		RuntimePlatform platform		= sc.sdkPlatform;
		
		Settings.Initialize ( GallerexGameID, GallerexUserID, platform, GallerexEnv );
		Settings.DebugPurchase = sc.sdkDebugMode;
		
		GallerexEventManager.getBalanceSuccessEvent = ( Balance[] _balance ) =>
		{
			// An empty array counts as an error, so balance is only read after it has been
			// assigned.
			if ( 0 < _balance.Length )
			{
				balance = _balance[0];
				Status	= (int)STATUS.COMPLTE;
			}
			else
			{
				Status = (int)STATUS.ERROR;
			}
			sc.wwwAccessDummy	= false;
		};
		GallerexEventManager.getBalanceErrorEvent = ( long errorCode ) =>
		{
			Status	= (int)STATUS.ERROR;
			sc.wwwAccessDummy	= false;
		};

		GallerexBridge.Instance.getBalances();
	}
	
	public override bool Done( string res )
	{
		// No SDK callback has arrived yet.
		if ( Status == (int)STATUS.NONE )
			return false;
		
		if ( Status == (int)STATUS.COMPLTE )
		{
			// free goes to GiftPoint and charge goes to BuyPoint, each cast to int.
			SaveData.Data.GiftPoint	= (int)balance.free;
			SaveData.Data.BuyPoint	= (int)balance.charge;
			sc.wwwAccessDummy		= false;
			return true;
		}
		else if ( Status == (int)STATUS.CANCEL )
		{
			sc.wwwAccessDummy		= false;
			return true;
		}
		else if ( Status == (int)STATUS.ERROR )
		{
			sc.wwwAccessDummy		= false;
			return true;
		}
		
		return false;
	}
}
