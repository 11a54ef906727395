/*
 * Initializes the Gallerex bank SDK with the same Settings as the balance query, then requests
 * product details. BankInit takes two callbacks. On success it installs the product handlers and
 * calls getProductDetail; on failure it ends at once. Every path, including both error paths, sets
 * Status to COMPLTE and lowers wwwAccessDummy. Done returns true without looking at Status.
 */
using UnityEngine;
using System.Collections.Generic;
using Gallerex.GALLANO;

public class SCAPI_GallerexBankInit : SCAPI_Base
{
	enum STATUS
	{
		ERROR		= -1,
		NONE		= 0,
		COMPLTE		= 1,
	}
	
	public	int						Status;

	public	static List< Product >	products	= new List<Gallerex.GALLANO.Product>();	
	
	public SCAPI_GallerexBankInit() : base()
	{
		
	}
	
	public override void Open()
	{
		sc						= SingletonMonoBehaviour<ServerClient>.Instance;
		Status					= 0;

		sc.wwwAccessDummy		= true;

		int GallerexGameID		= sc.SYVERIO_GALLEREX_GAME_ID;
		string GallerexUserID	= sc.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID;
		ENV_TYPE GallerexEnv		= sc.gallerexEnvType;
		RuntimePlatform platform		= sc.sdkPlatform;
		Settings.Initialize ( GallerexGameID, GallerexUserID, platform, GallerexEnv );
		Settings.DebugPurchase = sc.sdkDebugMode;

        string publicKey = "YOUR_STORE_PUBLIC_KEY";
		GallerexBridge.Instance.BankInit( publicKey, ( ) => 
			{
				// The handlers are assigned inside the success callback and before
				// getProductDetail is called, so they are in place when the product results
				// arrive.
				GallerexEventManager.getPurchaseProductSuccessEvent = ( List< Gallerex.GALLANO.Product > pList ) =>
				{
					Status					= (int)STATUS.COMPLTE;
					sc.wwwAccessDummy		= false;
				};
				GallerexEventManager.getPurchaseProductErrorEvent = ( long errorCode ) =>
				{
					Status					= (int)STATUS.COMPLTE;
					sc.wwwAccessDummy		= false;
				};

				GallerexBridge.Instance.getProductDetail();
			},
			( errorCode ) =>
			{
				Status					= (int)STATUS.COMPLTE;
				sc.wwwAccessDummy		= false;
			}
		);
	}
	
	public override bool Done( string res )/// レスポンスの値が来ているので好きに使ってくだされ
	{
		return true;
	}
}
