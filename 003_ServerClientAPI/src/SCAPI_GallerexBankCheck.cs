/*
 * Asks the Gallerex bank SDK to continue a pending purchase and records the outcome in Status.
 * Open subscribes the three purchase handlers before calling ContinuePurchase, and wwwAccessDummy
 * stays true until one of those handlers lowers it. Network errors call ContinuePurchase again
 * while retries remain, and every other outcome ends the wait. Done only unsubscribes and returns
 * true.
 */
using UnityEngine;
using Gallerex.GALLANO;

public class SCAPI_GallerexBankCheck : SCAPI_Base
{
	public	int						Status;

	/// <summary>
	/// Keeps the handlers from being subscribed twice and makes repeated unregistering do nothing.
	/// </summary>
	private	bool					bRegisted;

	/// <summary>
	/// Counts down on each network error: 3→2 retries, 2→1 retries, and 1→0 sets ERROR, so two
	/// retries follow the first attempt.
	/// </summary>
	private	int						RetryCount	= 3;

	private enum STATUS
	{
		ERROR		= -1,
		NONE		= 0,
		COMPLTE		= 1,
	}

	public SCAPI_GallerexBankCheck() : base()
	{

	}

	~SCAPI_GallerexBankCheck()
	{
		registDelegate( false );
	}

	public override void Open()
	{
		sc					= SingletonMonoBehaviour<ServerClient>.Instance;

		Status				= 0;
		sc.wwwAccessDummy	= true;

		registDelegate( true );

		Gallerex.GALLANO.Bank.ContinuePurchase();
	}

	private void registDelegate( bool bRegist )
	{
		if( bRegist )
		{
			if( !bRegisted )
			{
				GallerexEventManager.purchaseSuccessEvent		+= onComplete;
				GallerexEventManager.purchaseCancelEvent			+= onCancel;
				GallerexEventManager.purchaseErrorEvent			+= onError;

				bRegisted	= true;
			}
		}
		else if( bRegisted )
		{
			GallerexEventManager.purchaseSuccessEvent		-= onComplete;
			GallerexEventManager.purchaseCancelEvent			-= onCancel;
			GallerexEventManager.purchaseErrorEvent			-= onError;

			bRegisted	= false;
		}
	}

	void onComplete(string args)
	{
		Status					= (int)STATUS.COMPLTE;
		sc.wwwAccessDummy = false;
	}

	void onCancel(long e)
	{
		// A cancel sets the same COMPLTE status as a success.
		Status = (int)STATUS.COMPLTE;
		sc.wwwAccessDummy = false;
	}

	void onError(long e)
	{
		if( e == ErrorCode.NETWORK_ERROR )
		{
			if( --RetryCount <= 0 )
			{
				Status = (int)STATUS.ERROR;
				sc.wwwAccessDummy = false;
			}
			else
			{
				Gallerex.GALLANO.Bank.ContinuePurchase();
			}
		}
		else
		{
			Status = (int)STATUS.ERROR;
			sc.wwwAccessDummy = false;
		}
	}

	public override bool Done( string res )/// レスポンスの値が来ているので好きに使ってくだされ
	{
		registDelegate( false );
		return true;
	}
}
