/*
 * Runs a paid-currency shop screen as a per-frame state machine. Update dispatches on Seq, each
 * phase steps through SubSeq, and SetWait parks the machine in WAITE for a number of frames before
 * it returns to BackSeq. The flow goes from SERVER_CHECK to SELECT. SERVER_CHECK sends server
 * checks, registers the purchase handlers, initializes the bank, then fetches the balance and the
 * product list. SELECT builds the item rows and asks for the age bracket once. From there a click
 * goes through OnClick_Purchase, the BUYPOPUP confirmation, and BUY, which starts the purchase and
 * polls buyStatus. The asynchronous SDK callbacks write buyStatus, Seq and the saved points, and
 * Update reads them; button callbacks come back through selectCallback, which advances SubSeq.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Gallerex.GALLANO;

public class MenuDCShopRoot : MonoBehaviour
{
	/// <summary>
	/// NONE means the age question has not been answered yet, and SELECT shows the age popup while
	/// it stays NONE. UNDER turns on the LimitAmount monthly cap in OnClick_Purchase and
	/// UpdateItem; OVER buys without a cap.
	/// </summary>
	public enum AGE_LIMIT_ID
	{
		NONE = -1,
		UNDER,
		OVER,
	}

	public enum ERROR_ID
	{
		NONE = 0,
		NO_POINT,
		NETWORK_ERROR,
		LIMIT_OVER,
	}

	/// <summary>
	/// These values also serve as button callback params. selectCallback sorts a param into bands
	/// bounded by REMOVE, BUYPOPUP, BUY, AGE_LIMIT and END, so the params 10001 and AGE_LIMIT + 1
	/// land inside those bands. Seq starts at 0, which is SERVER_CHECK.
	/// </summary>
	public enum DCSHOP_SEQ
	{
		ERROR = -3,
		REMOVE = -2,
		WAITE,
		SERVER_CHECK,
		SELECT,
		BUYPOPUP = 10000,
		BUY = 10010,
		AGE_LIMIT = 10020,
		END = 99999,
	}

	/// <summary>
	/// The purchase event handlers and the BankInit chain write this status, and WaitServerCheck
	/// and WaitServerClient poll it every frame. NONE and RETRY keep them waiting.
	/// </summary>
	public enum BUY_STATUS
	{
		ERROR = -1,
		NONE,
		COMPLTE,
		CANCEL,
		RETRY,
	}

	//------------------------------------
	// コールバック
	//------------------------------------
	[HideInInspector][SerializeField] public delegate void callbackDCShop( int idx, int param );
	/// <summary>
	/// When set, ChangeScreen("back_to_shop_select") calls this with idx 0 and callBackParam
	/// instead of switching menus.
	/// </summary>
	[HideInInspector][SerializeField] public callbackDCShop callBack;
	[HideInInspector][SerializeField] public int callBackParam;

	/// <summary>
	/// Template that createItem clones once for each listed product.
	/// </summary>
	[SerializeField] private UIViewDCItem viewDCItem = null;

	private int Seq;				// シーケンス
	private int BackSeq;			// 待機の後のシーケンス
	private int SubSeq;			// シーケンスの番号

	/// <summary>
	/// One row per listed product. id is its position in the order built by setBaseItemList, and
	/// num is Amount + Free, which the popups show.
	/// </summary>
	private class ItemInfo
	{
		public int id;			// 番号
		public long price;		// 値段
		public long num;		// 数量
		public UIViewDCItem view;
		public Product product;
		public string name = string.Empty;
	};

	/// <summary>
	/// Update sets this each frame unless Seq is WAITE or END. It is cleared only while SELECT
	/// idles at SubSeq 1 and when leaving to the menu; during WAITE it keeps its last value.
	/// </summary>
	private bool bBusy;		// 処理中か

	// 座標設定
	private float grid_dy = -120; //上下間隔
	private float grid_sx;  //基準座標
	private float grid_sy;		// 基準座標

	private int WaitCount;			// 待機に使うカウント
	private GameObject itemObject;		//リソースの呼び出し
	private GameObject baseObject;		// サーバー確認の親
	private GameObject popupObject;		// サーバー確認の親

	// 購入処理
	private GameObject webObject;			// 課金での親
	/// <summary>
	/// Index into items, set by OnClick_Purchase. InitBuyPopup, CheckBuyNextScene,
	/// UpdateServerClient, InitBuy and onComplete all read it.
	/// </summary>
	private int itemIndex;				// 選択中のアイテム
	private bool bBuy;					// 購入するか？
	/// <summary>
	/// Point total from the last updateDCTitleInfo call. InitBuy shows it as the before-purchase
	/// value.
	/// </summary>
	private int old_num;

	/// <summary>
	/// Serves as the monthly spend cap for UNDER and as the lower edge of the purchase-confirm
	/// param band. The "no" button sends 10000 and the "yes" button sends 10001.
	/// </summary>
	public const int LimitAmount = 10000;

	private int ErrorID;			// エラーID
	private int buyStatus;			// 購入状態
	private List<ItemInfo> items = new List<ItemInfo>();
	private List<int> itemsID = new List<int>();
	private int ageLimit = (int)AGE_LIMIT_ID.NONE;

	/// <summary>
	/// Each network error decrements RetryCount from 3. The first two errors (3→2, 2→1) may retry,
	/// and the third (1→0) gives ERROR.
	/// </summary>
	private const int c_RetryCountMax = 3;
	public Product purchasedProduct;
	private int RetryCount = c_RetryCountMax;
	/// <summary>
	/// Seconds left before WaitServerClient treats the purchase as cancelled. A negative value
	/// means the countdown is off.
	/// </summary>
	private float oiabActivityTimeout = -1f;
	//更新情報
	private UITable table;
	private Balance myBalance;
	private List<Product> products;
	/// <summary>
	/// Keeps registDelegete from adding the handlers twice or removing handlers that were never
	/// added.
	/// </summary>
	private bool bDelegateRegist = false;
	private MessageData messageData;

	//★アプリ起動時に必ず実行される初期化処理
	private void Awake()
	{
		itemObject = Resources.Load( "dc_shop_list" ) as GameObject;

		messageData = SingletonMonoBehaviour<MessageData>.Instance;
		
		// 0 is SERVER_CHECK, so the first Update starts the server check sequence.
		Seq = 0;				// シーケンス
		SubSeq = 0;				// シーケンスの番号
		
		WaitCount = 0;				// 待機に使うカウント
		ErrorID = 0;			// エラーID
		ageLimit = (int)AGE_LIMIT_ID.NONE;
		items.Clear();
		itemsID.Clear();
		itemIndex = 0;
	}

	/// <summary>
	/// Adds or removes onComplete, onCancel and onError on the purchase events, guarded by
	/// bDelegateRegist so repeated calls do nothing. UpdateServerCheck registers once the server
	/// client is idle, and OnDestroy unregisters.
	/// </summary>
	private void registDelegete( bool bRegist )
	{
		if( bRegist )
		{
			if( !bDelegateRegist )
			{
				GallerexEventManager.purchaseSuccessEvent += onComplete;
				GallerexEventManager.purchaseCancelEvent += onCancel;
				GallerexEventManager.purchaseErrorEvent += onError;
				bDelegateRegist = true;
			}
		}
		else
		{
			if( bDelegateRegist )
			{
				GallerexEventManager.purchaseSuccessEvent -= onComplete;
				GallerexEventManager.purchaseCancelEvent -= onCancel;
				GallerexEventManager.purchaseErrorEvent -= onError;
				bDelegateRegist = false;
			}
		}
	}

	//★データ初期設定
	private void Start()
	{
		// Start runs before the first Update, so the SDK settings are in place before SERVER_CHECK
		// reaches BankInit. The user id is the configured prefix plus the saved USER_ID.
		ServerClient scene = SingletonMonoBehaviour<ServerClient>.Instance;
		int gameId = scene.SYVERIO_GALLEREX_GAME_ID;
		string userId = scene.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID;
		ENV_TYPE env = scene.gallerexEnvType;
		RuntimePlatform platform = scene.sdkPlatform;
		Settings.Initialize( gameId, userId, platform, env );
		Settings.DebugPurchase = scene.sdkDebugMode;

		Seq = 0;				// シーケンス
	}

	private void OnDestroy()
	{
		registDelegete( false );
	}

	//=============================================================================
	//
	private void onComplete( string args )
	{
		// Success handler for a purchase. It sends the purchase to analytics, requests a fresh
		// balance, and sets COMPLTE only when that balance arrives, so WaitServerClient keeps
		// waiting until the points are saved. Any balance error jumps Seq to ERROR.
		ServerClient scene = SingletonMonoBehaviour<ServerClient>.Instance;
		
		//ポイント情報の更新
		ItemInfo item = items[itemIndex];

		//Adjustにも送る
		if (SCAPI_Analystycs.enable)
		{
			TapjoyUnity.Tapjoy.TrackPurchase(item.product.ProductID, "JPY", item.product.Price, null);
		}
		AdjustSDKManager.TrackEvent_BuyDC(item.product.Price, "JPY");

		int id = 1;
		// Plain assignment replaces the balance handlers that InitServerCheck installed, rather
		// than adding to them.
		GallerexEventManager.getBalanceSuccessEvent = (Balance[] b) =>
		{
			int id_ = 0;
			myBalance = b[id_];
			SaveData.Data.GiftPoint = (int)myBalance.free;
			SaveData.Data.BuyPoint = (int)myBalance.charge;

			buyStatus = (int)BUY_STATUS.COMPLTE;
		};
		
		GallerexEventManager.getBalanceErrorEvent = ( e ) =>
		{
			Seq = (int)DCSHOP_SEQ.ERROR;				// シーケンス
		};
		
		GallerexBridge.Instance.getBalances();

		// Builds "group/serial/transaction", for example GroupID 3 and Serial 12 give "3/12/"
		// followed by the stored transaction. purchasedProduct was set by UpdateServerClient.
		string param = string.Format( "{0}/{1}/{2}", purchasedProduct.GroupID, purchasedProduct.Serial, DataStore.ReadTransaction() );
		scene.Request( ServerClient.SEQ.CURRENCY_HISTORY_UPDATE, param );

		//オフライン用関数
		SCAPI_CurrencyHistoryCheck.LocalUpdate( (int)purchasedProduct.GroupID, (int)purchasedProduct.Serial );

		// アイテム情報の更新
		UpdateItem();
	}

	private void onCancel( long e )
	{
		buyStatus = (int)BUY_STATUS.CANCEL;
	}

	/// <summary>
	/// A network error retries only while RetryCount stays above zero and the stored transaction
	/// status is TRANSACTION_EXCHANGED. Every other error code gives ERROR at once.
	/// </summary>
	private void onError( long e )
	{
		if( e == ErrorCode.NETWORK_ERROR ) 
		{
			if( 0 >= ( --RetryCount ) )
			{
				buyStatus = (int)BUY_STATUS.ERROR;
			}
			else
			{
				TransactionStatus status = DataStore.ReadStatus();
				if( status != TransactionStatus.TRANSACTION_EXCHANGED )
				{
					buyStatus = (int)BUY_STATUS.ERROR;
				}
				else
				{
					// The purchase is resumed, and RETRY keeps WaitServerClient polling without
					// hiding the connecting popup.
					Bank.ContinuePurchase();
					
					buyStatus = (int)BUY_STATUS.RETRY;
				}
			}
		}
		else
		{
			buyStatus = (int)BUY_STATUS.ERROR;
		}
	}

	private void Update()
	{
		if( Seq != (int)DCSHOP_SEQ.WAITE && Seq != (int)DCSHOP_SEQ.END )
		{
			bBusy = true;
		}

		switch( Seq )
		{
			// SetWait(x, 30) leaves WaitCount at 30. The check 0 > --WaitCount first passes when
			// the count reaches -1, so Seq returns to BackSeq on the 31st frame. REMOVE and END
			// have no case and do nothing.
			case (int)DCSHOP_SEQ.WAITE:
				// 待機
				if( 0 > ( --WaitCount ) )
				{
					// 待機が終ったら
					Seq = BackSeq;
					WaitCount = 0;
				}
				break;

			case (int)DCSHOP_SEQ.SERVER_CHECK:
				// サーバー確認
				UpdateServerCheck();
				break;

			case (int)DCSHOP_SEQ.SELECT:
				// 商品選択
				UpdateDCShopSelect();
				break;
		
			case (int)DCSHOP_SEQ.BUYPOPUP:
				// 購入確認
				UpdateBuyPopup();
				break;
		
			case (int)DCSHOP_SEQ.BUY:
				// 購入
				UpdateBuy();
				break;

			case (int)DCSHOP_SEQ.ERROR:
				// エラー表示
				UpdateErrorPopup();
				break;

			case (int)DCSHOP_SEQ.AGE_LIMIT:
				// 年齢制限
				UpdateAgeLimitPopup();
				break;
		}

		if( GallerexBridge.Instance.currencyProductsLogNumber > 0 )
		{
			SingletonMonoBehaviour<GlobalParamObject>.Instance.overrideAPICount = GallerexBridge.Instance.currencyProductsLogNumber;
		}
	}

	//============================================================
	//アロー初期化
	private void InitServerCheck()
	{
		// Creates the shop's root UI, wires its buttons, shows the current point total, and starts
		// the bank init chain. The back button sends param 1 (SELECT), which selectCallback treats
		// as a user cancel when SELECT is at SubSeq 1.
		GameObject parent = this.gameObject;
		GameObject src = Resources.Load( "dc_shop_select" ) as GameObject;
		GameObject obj = NGUITools.AddChild( parent, src );
		MenuUtil.SetLayer( obj, parent.layer );

		ActiveConnect( true );
		
		// バックボタン
		ButtonObject buttonObject = obj.transform.Find( "title/btn_back" ).GetComponent<ButtonObject>();
		if( buttonObject != null )
		{
			buttonObject.callBackParam = 1;
			buttonObject.callBack = new ButtonObject.callbackButton( this.selectCallback );
			buttonObject.enableBack();
		}

		// a
		buttonObject = obj.transform.Find( "list_bg/buttons/btn_a" ).GetComponent<ButtonObject>();
		if( buttonObject != null )
		{
			buttonObject.callBackParam = 2;
			buttonObject.callBack = new ButtonObject.callbackButton( this.selectCallback );
		}

		// b
		buttonObject = obj.transform.Find( "list_bg/buttons/btn_b" ).GetComponent<ButtonObject>();
		if( buttonObject != null )
		{
			buttonObject.callBackParam = 3;
			buttonObject.callBack = new ButtonObject.callbackButton( this.selectCallback );
		}

		int point = SaveData.Data.GiftPoint + SaveData.Data.BuyPoint;
		MenuUtil.LabelText( obj, "title/friend_value/txt/friend_value", point.ToString(), false );
		
		// baseObject is the parent that InitDCShopSelect searches for the item table and that
		// SELECT destroys on exit.
		baseObject = obj;
		
		MenuUtil.SetBool( obj, null, "switch", true );
		
		//アプリ起動時に初回のみ実行される
		buyStatus = (int)BUY_STATUS.NONE;
		
		string key = "YOUR_STORE_BILLING_PUBLIC_KEY";
		// Chain: bank init, then balances, then product detail, which fills products and sets
		// COMPLTE. Each failure sets Seq to ERROR and hides the connecting popup.
		GallerexBridge.Instance.BankInit( key, delegate()
		{
			GallerexEventManager.getBalanceSuccessEvent = (Balance[] b) =>
			{
				SingletonMonoBehaviour<GlobalParamObject>.Instance.overrideAPICount = 25;
				int id = 0;

				myBalance = b[id];

				SaveData.Data.GiftPoint = (int)myBalance.free;
				SaveData.Data.BuyPoint = (int)myBalance.charge;

				GallerexEventManager.getPurchaseProductSuccessEvent = (List<Product> pList) =>
				{
					SingletonMonoBehaviour<GlobalParamObject>.Instance.overrideAPICount = 21;
					buyStatus = (int)BUY_STATUS.COMPLTE;
					products = new List<Product>();
					// Grouped products are added with groups in descending GroupID order, and
					// products without a group are appended after them.
					foreach( ProductGroup group in GallerexBridge.ProductGroupList.OrderByDescending( x => x.GroupID ) ) {
						bool debug_InitData = true;
						if (debug_InitData) {
							products.AddRange( group.Products );
						}
					}

					SingletonMonoBehaviour<GlobalParamObject>.Instance.overrideAPICount = 20;
					products.AddRange( GallerexBridge.ProductList.Where( x => x.Group == null ) );

					SCAPI_CurrencyHistoryCheck.CheckAvailableSaleProduct( false );
					SingletonMonoBehaviour<GlobalParamObject>.Instance.overrideAPICount = 17;
				};
				
				//Error.
				GallerexEventManager.getPurchaseProductErrorEvent = ( errorCode ) =>
				{
					Seq = (int)DCSHOP_SEQ.ERROR;
					ActiveConnect( false );
				};
				GallerexBridge.Instance.getProductDetail();
			};
			
			GallerexEventManager.getBalanceErrorEvent = ( errorCode ) =>
			{
				Seq = (int)DCSHOP_SEQ.ERROR;				// シーケンス
				ActiveConnect( false );
			};
			GallerexBridge.Instance.getBalances();

		}, ( errorCode ) =>
		{
			Seq = (int)DCSHOP_SEQ.ERROR;
			ActiveConnect( false );
		} );
		
		// SubSeq becomes 3 while the machine waits 30 frames, so WaitServerCheck runs once
		// SERVER_CHECK resumes.
		SetWait( Seq, 30 );						// 表示が終了するまで待つ
		SubSeq++;
	}
	
	//待機
	private void WaitServerCheck()
	{
		// Every outcome other than NONE moves on and hides the connecting popup. COMPLTE goes to
		// SELECT at SubSeq 0 to build the list, CANCEL goes straight to the SELECT idle step, and
		// ERROR shows the network error popup.
		if( buyStatus == (int)BUY_STATUS.NONE ) {
			return;
		}
		else if( buyStatus == (int)BUY_STATUS.COMPLTE ) {
			// 次のシーンへ行く
			Seq = (int)DCSHOP_SEQ.SELECT;
			SubSeq = 0;
			SingletonMonoBehaviour<GlobalParamObject>.Instance.overrideAPICount = 0;
		}
		else if( buyStatus == (int)BUY_STATUS.CANCEL ) {
			// ShopSelectに戻る
			ChangeScreen( "back_to_dcshop_select" );
		}
		else if( buyStatus == (int)BUY_STATUS.ERROR ) {
			ErrorID = (int)ERROR_ID.NETWORK_ERROR;
			ChangeScreen( "error" );
		}

		ActiveConnect( false );
	}

	//サーバー確認
	private void UpdateServerCheck()
	{
		// Substeps: 0 sends the two server checks, 1 waits until the server client is idle and
		// then registers the purchase handlers, 2 builds the UI and starts the bank chain, and 3
		// polls buyStatus.
		switch( SubSeq )
		{
		case 0:
			if (SingletonMonoBehaviour<GlobalParamObject>.Instance.isFinishedGallerexBankInit == false)
			{
				SingletonMonoBehaviour<GlobalParamObject>.Instance.isFinishedGallerexBankInit = true;
			}
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CURRENCY_HISTORY_CHECK);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_CHECK);
			SubSeq++;
			break;

		case 1:
			if( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() )
			{
				registDelegete( true );
				SubSeq++;
			}
			break;

		case 2:
			//リソースをロード
			InitServerCheck();
			break;

		case 3:
			// サーバーとタイマー待ち
			// 通信完了待ち
			WaitServerCheck();
			break;
		}
	}

	//商品選択初期化
	private void InitDCShopSelect()
	{
		// baseObject comes from InitServerCheck, so this runs only after SERVER_CHECK has
		// completed.
		GameObject parent = baseObject;


		GameObject gridParent = parent.transform.Find( "list_bg/scroll_offset/scrollview/Table" ).gameObject;
		table = gridParent.GetComponent<UITable>();
		
		//アイテムリスト生成
		setBaseItemList( table, 11 );
		
		updateDCTitleInfo();

		// 次へ
		SubSeq++;
	}

	// 夢ドロップ情報更新
	private void updateDCTitleInfo()
	{
		// Shows gift plus bought points, for example 120 + 30 = 150, and keeps 150 in old_num for
		// the next purchase result popup.
		int point = SaveData.Data.GiftPoint + SaveData.Data.BuyPoint;
		MenuUtil.LabelText( baseObject, "title/friend_value/txt/friend_value", point.ToString(), false );
		old_num = point;
	}

	// アイテムリストを作る
	private void setBaseItemList(UITable parent, int offsetIndex)
	{
		// Returns with no rows if products is still null. Rows are ordered REGULAR products first
		// (in list order), then VARIABLE_DAILY and REGULAR_SERIAL each sorted by ascending price;
		// other group types are not listed. Rows are appended to items, not replacing it.
		ItemInfo info = null;
		int count = 0;
		if( products == null ) {
			return;
		}
		
		// ターゲットの店を検索
		List<Product> updateChangeMasterTargets = new List<Product>();
		updateChangeMasterTargets.AddRange(products.Where( x => x.Group.TypeCode == GROUP_TYPE.REGULAR ));
		updateChangeMasterTargets.AddRange(products.Where( x => x.Group.TypeCode == GROUP_TYPE.VARIABLE_DAILY ).OrderBy( x => x.Price ));
		updateChangeMasterTargets.AddRange(products.Where( x => x.Group.TypeCode == GROUP_TYPE.REGULAR_SERIAL ).OrderBy( x => x.Price ));
		
		foreach( var item in updateChangeMasterTargets )
		{
			info = new ItemInfo();
			info.id = count;
			info.price = item.Price;
			info.num = item.Amount + item.Free;
			string tempName = "夢ドロップ";
			info.name = tempName;
			info.product = item;
			info.view = createItem(parent.gameObject, info);
			items.Add( info );
			count++;
		}

		UpdateItem();
	}

	private UIViewDCItem createItem(GameObject parent, ItemInfo info)
	{
		// Clears the row's listeners before adding OnClick_Purchase, so one click calls it exactly
		// once.
		var newObject = NGUITools.AddChild( parent, viewDCItem.gameObject );
		var view = newObject.GetComponent<UIViewDCItem>();
		view.SetupItem(info.product);
		view.onClickPurchase.RemoveAllListeners();
		view.onClickPurchase.AddDynamicListener(OnClick_Purchase);
		return view;
	}

	/// <summary>
	/// Passes LimitAmount to each row when the user is UNDER and -1 otherwise, then asks the table
	/// to reposition on its next update.
	/// </summary>
	private void UpdateItem()
	{
		foreach( ItemInfo item in items )
		{
			item.view.UpdateItem((ageLimit == (int)AGE_LIMIT_ID.UNDER) ? LimitAmount : -1);
		}
		if( table )
		{
			table.repositionNow = true;
		}
	}

	//商品選択
	private void UpdateDCShopSelect()
	{
		// Case 0 waits for the "switch" flag, then builds the list. Case 1 idles, or first shows
		// the age popup. Case 2 is reached through the back button. Case 3 destroys the UI and
		// leaves.
		switch( SubSeq )
		{
		case 0:
			if( MenuUtil.GetBool( this.gameObject, null, "switch" ) )
			{
				InitDCShopSelect();
			}
			break;

		case 1:
			if( ageLimit == (int)AGE_LIMIT_ID.NONE )
			{
				// 年齢制限
				ChangeScreen( "age_limit" );
			}
			else
			{
				bBusy = false;

				if( !MenuUtil.GetBool( this.gameObject, null, "switch" ) )
				{
					MenuUtil.SetBool( baseObject, null, "switch", false );
					SetWait( Seq, 20 );
					// Jumps past case 2, whose only work, turning the switch off and waiting, was
					// just done here.
					SubSeq = 3;
				}
				break;
			}
			break;

		case 2:
			MenuUtil.SetBool( baseObject, null, "switch", false );
			
			// 終了
			SetWait( Seq, 10 );
			SubSeq++;
			break;

		case 3:
			// 終了処理
			if( baseObject != null )
			{
				Destroy( baseObject );
				baseObject = null;
			}
			
			// ShopSelectに戻る
			ChangeScreen( "back_to_shop_select" );
			break;
		}
	}

	//============================================================
	//購入確認表示初期化
	private void InitBuyPopup()
	{
		// itemIndex must already point at the clicked row. OnClick_Purchase sets it just before
		// switching here.
		ItemInfo item = items[itemIndex];

		GameObject parent = this.gameObject;
		GameObject src = Resources.Load( "menu/menu_common/common_popup_2btn" ) as GameObject;
		GameObject obj = NGUITools.AddChild( parent, src );
		MenuUtil.SetLayer( obj, src.layer );
		
		// メッセージ
		MenuUtil.LabelText( obj, "pos/title_txt", messageData.Get("menu", "dc_buy" ), false );

		string str03 = string.Format( messageData.Get("menu", "dc_buy_info" ), item.name, item.num );

		MenuUtil.LabelText( obj, "pos/txt", str03, false );

		// ボタンイベント登録
		ButtonObject buttonObject = obj.transform.Find( "pos/btn_no" ).GetComponent<ButtonObject>();
		if( buttonObject != null )
		{
			// The "no" button sends 10000 and the "yes" button sends 10001. Both fall in the
			// confirm band, and only 10001 sets bBuy.
			buttonObject.callBackParam = LimitAmount;
			buttonObject.callBack = new ButtonObject.callbackButton( this.selectCallback );
			buttonObject.enableBack();
		}
		
		buttonObject = obj.transform.Find( "pos/btn_yes" ).GetComponent<ButtonObject>();
		if( buttonObject != null )
		{
			buttonObject.callBackParam = 10001;
			buttonObject.callBack = new ButtonObject.callbackButton( this.selectCallback );
		}
		
		popupObject = obj;
		MenuUtil.SetBool( popupObject, null, "switch", true );
		SubSeq++;
	}

	private bool isBuyPoint(long price)
	{
		return true;
	}

	private void CheckBuyNextScene()
	{
		// The confirm popup is destroyed before branching, so each path leaves with popupObject
		// null.
		Destroy( popupObject );
		popupObject = null;
		
		if( bBuy )
		{
			ItemInfo item = items[itemIndex];
			
			if( isBuyPoint( item.product.Price ) )
			{
				// 次のシーンへ行く
				ChangeScreen( "buy" );
			}
			else
			{
				ErrorID = (int)ERROR_ID.NO_POINT;
				ChangeScreen( "error" );
			}
		}
		else
		{
			// 購入キャンセル
			ChangeScreen( "back_to_dcshop_select" );
		}
	}

	//購入確認
	private void UpdateBuyPopup()
	{
		switch( SubSeq )
		{
		case 0:
			// 選んだ情報
			InitBuyPopup();
			break;

		case 1:
			// ユーザーの決定
			break;
		
		case 2:
			MenuUtil.SetBool( popupObject, null, "switch", false );		// 選択解除する
			SetWait( Seq, 20 );						// 表示が終了するまで待つ
			SubSeq++;
			break;

		case 3:
			CheckBuyNextScene();
			break;
		}
	}

	/// <summary>
	/// Shows the purchase result: the amount bought, old_num as the total before, and the freshly
	/// saved total after. updateDCTitleInfo runs only after the labels are set, so old_num still
	/// holds the pre-purchase value.
	/// </summary>
	private void InitBuy()
	{
		ItemInfo item = items[itemIndex];

		GameObject parent = this.gameObject;
		GameObject src = Resources.Load( "shop_popup_06" ) as GameObject;
		GameObject obj = NGUITools.AddChild( parent, src );
		MenuUtil.SetLayer( obj, src.layer );
		
		// テキストを混ぜる
		string str01 = string.Format( messageData.Get("menu", "dc_buy_end" ), item.name, item.num );
		int point = SaveData.Data.BuyPoint + SaveData.Data.GiftPoint;
		MenuUtil.LabelText( obj, "pos/explain/txt_01_value", str01, false );
		MenuUtil.LabelText( obj, "pos/explain/txt_03_value", old_num.ToString(), false );
		MenuUtil.LabelText( obj, "pos/explain/txt_04_value", point.ToString(), false );
		// ボタンイベント登録
		ButtonObject buttonObject = obj.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
		if( buttonObject != null )
		{
			// OK sends BUY (10010). selectCallback accepts it only at SubSeq 3, the step that
			// waits for the user.
			buttonObject.callBackParam = (int)DCSHOP_SEQ.BUY;
			buttonObject.callBack = new ButtonObject.callbackButton( this.selectCallback );
			buttonObject.enableBack();
		}
		
		popupObject = obj;
		updateDCTitleInfo();
		UpdateItem();
		MenuUtil.SetBool( popupObject, null, "switch", true );		//ポップアップを表示する
		SubSeq++;
	}

	private void UpdateServerClient()
	{
		// buyStatus goes back to NONE before the purchase starts, and purchasedProduct is kept for
		// onComplete. Retries and the focus timeout are reset for this purchase.
		ItemInfo item = items[itemIndex];

		buyStatus = (int)BUY_STATUS.NONE;
		GallerexBridge.Instance.startPurchase(item.product);
		purchasedProduct = item.product;
		RetryCount = c_RetryCountMax;
		oiabActivityTimeout = -1f;

		ActiveConnect( true );							// 同期信号を出す
		SubSeq++;
	}

	private void WaitServerClient()
	{
		// Counts down only after OnApplicationFocus has set 5 seconds. At 60 frames per second
		// that is about 300 frames before the purchase is treated as CANCEL.
		if( 0f < oiabActivityTimeout )
		{
			oiabActivityTimeout -= Time.deltaTime;
			if( oiabActivityTimeout < 0f )
			{
				buyStatus = (int)BUY_STATUS.CANCEL;
			}
		}
		if( buyStatus == (int)BUY_STATUS.NONE ) {
			return;
		}
		else if( buyStatus == (int)BUY_STATUS.RETRY ) {
			return;
		}
		else if( buyStatus == (int)BUY_STATUS.COMPLTE ) 
		{
			// 保存
			SaveData.Save();
			SubSeq++;
		}
		else if( buyStatus == (int)BUY_STATUS.CANCEL ) {
			ChangeScreen( "back_to_dcshop_select" );
		}
		else if( buyStatus == (int)BUY_STATUS.ERROR ) {
			ErrorID = (int)ERROR_ID.NETWORK_ERROR;
			ChangeScreen( "error" );
		}
		
		ActiveConnect( false );							// 同期信号を止める
	}

	private void OnApplicationFocus( bool isFocus )
	{
		// Set on both gaining and losing focus. Only WaitServerClient reads it, and
		// UpdateServerClient resets it to -1.
		oiabActivityTimeout = 5f;
	}

	/// <summary>
	/// Substeps: 0 starts the purchase, 1 polls it, 2 shows the result, 3 waits for OK, 4 fades out
	/// for 20 frames, and 5 returns to the item list.
	/// </summary>
	private void UpdateBuy()
	{
		switch( SubSeq )
		{
		case 0:
			UpdateServerClient();
			break;

		case 1:
			WaitServerClient();
			break;
			
		case 2:
			// 購入完了表示
			InitBuy();
			break;

		case 3:
			// ユーザーの決定
			break;

		case 4:
			MenuUtil.SetBool( popupObject, null, "switch", false );		// 選択解除する
			SetWait( Seq, 20 );				// 表示が終了するまで待つ
			SubSeq++;
			break;

		case 5:
			Destroy( popupObject );
			popupObject = null;
			// ショップセレクト戻る
			ChangeScreen( "back_to_dcshop_select" );
			break;
		}
	}

	//============================================================
	//年齢制限表示初期化
	private void InitAgeLimitPopup()
	{
		GameObject parent = this.gameObject;
		GameObject src = Resources.Load( "age_check_popup" ) as GameObject;
		GameObject obj = NGUITools.AddChild( parent, src );
		MenuUtil.SetLayer( obj, src.layer );

		ButtonObject buttonObject = obj.transform.Find( "pos/btn_under" ).GetComponent<ButtonObject>();
		if( buttonObject != null )
		{
			// "Under" sends AGE_LIMIT (10020) and "over" sends 10021. selectCallback maps them to
			// UNDER and OVER.
			buttonObject.callBackParam = (int)DCSHOP_SEQ.AGE_LIMIT;
			buttonObject.callBack = new ButtonObject.callbackButton( this.selectCallback );
			buttonObject.enableBack();
		}
		
		buttonObject = obj.transform.Find( "pos/btn_over" ).GetComponent<ButtonObject>();
		if( buttonObject != null )
		{
			buttonObject.callBackParam = (int)DCSHOP_SEQ.AGE_LIMIT + 1;
			buttonObject.callBack = new ButtonObject.callbackButton( this.selectCallback );
		}
		
		popupObject = obj;
		MenuUtil.SetBool( popupObject, null, "switch", true );
		SubSeq++;
	}
	
	//年齢制限
	private void UpdateAgeLimitPopup()
	{
		switch( SubSeq )
		{
			case 0:
				InitAgeLimitPopup();
				break;
			
			case 1:
				break;
			
			case 2:
				MenuUtil.SetBool( popupObject, null, "switch", false );		// 選択解除する
				SetWait( Seq, 20 );				// 表示が終了するまで待つ
				SubSeq++;
				break;

			// The rows are refreshed so the chosen bracket's cap applies. Returning to SELECT at
			// SubSeq 1 skips the prompt because ageLimit is no longer NONE.
			case 3:
				Destroy( popupObject );
				popupObject = null;
				UpdateItem();
				ChangeScreen( "back_to_dcshop_select" );
				break;
		}
	}

	//============================================================
	//エラー表示
	private void InitErrorPopup()
	{
		GameObject parent = this.gameObject;
		GameObject src = Resources.Load( "menu/menu_common/common_popup_1btn" ) as GameObject;
		GameObject obj = NGUITools.AddChild( parent, src );
		MenuUtil.SetLayer( obj, src.layer );

		setErrorInfo(obj);
		
		// ボタンイベント登録
		ButtonObject buttonObject = obj.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
		if( buttonObject != null )
		{
			// OK sends ERROR (-3). selectCallback advances only while this popup waits at SubSeq
			// 1.
			buttonObject.callBackParam = (int)DCSHOP_SEQ.ERROR;
			buttonObject.callBack = new ButtonObject.callbackButton( this.selectCallback );
		}
		
		popupObject = obj;
		MenuUtil.SetBool( popupObject, null, "switch", true );		// ポップアップを表示する
		SubSeq++;
	}

	private void setErrorInfo(GameObject parent)
	{
		// ERROR_ID.NONE matches no case and leaves the prefab's text unchanged.
		switch(ErrorID)
		{
		case (int)ERROR_ID.NO_POINT:
			MenuUtil.LabelText( parent, "pos/title_txt", messageData.Get("menu", "dc_error_point" ), false );
			MenuUtil.LabelText( parent, "pos/txt", messageData.Get("menu", "dc_error_point" ), false );
			break;
		case (int)ERROR_ID.NETWORK_ERROR:
			// ネットワークエラー
			MenuUtil.LabelText( parent, "pos/title_txt", messageData.Get("menu", "dc_error_net" ), false );
			MenuUtil.LabelText( parent, "pos/txt", messageData.Get("menu", "dc_error_net_info" ), false );
			break;
		case (int)ERROR_ID.LIMIT_OVER:
			// 制限オーバー
			MenuUtil.LabelText( parent, "pos/title_txt", messageData.Get("menu", "dc_error_over" ), false );
			MenuUtil.LabelText( parent, "pos/txt", messageData.Get("menu", "dc_error_over_info" ), false );
			break;
		}
	}

	//エラー表示
	private void UpdateErrorPopup()
	{
		switch( SubSeq )
		{
		case 0:
			InitErrorPopup();
			break;

		case 1:
			// ユーザーの決定
			break;

		case 2:
			MenuUtil.SetBool( popupObject, null, "switch", false );		// 選択解除する
			SetWait( Seq, 20 );						// 表示が終了するまで待つ
			SubSeq++;
			break;

		case 3:
			Destroy( popupObject );
			popupObject = null;
			ChangeScreen( "back_to_dcshop_select" );
			break;
		}
	}

	//購入する前の確認
	public void OnClick_Purchase( Product product )
	{
		// With UNDER, this month's spend plus the price must stay within 10000. For example 8000 +
		// 2400 = 10400 shows LIMIT_OVER, while 8000 + 1200 = 9200 proceeds. OVER always proceeds.
		// With NONE, ensureLimit stays false and the click does nothing.
		bool ensureLimit = false;
		switch( (AGE_LIMIT_ID)ageLimit )
		{
		case AGE_LIMIT_ID.OVER:
			ensureLimit = true;
			break;
		case AGE_LIMIT_ID.UNDER:
			int monthlyPrice = Bank.ReadMonthlyPurchase();
			ensureLimit = LimitAmount >= ( product.Price + monthlyPrice );
			if( !ensureLimit )
			{
				ErrorID = (int)ERROR_ID.LIMIT_OVER;			// 限界を超えるよ
				ChangeScreen( "error" );
				return;
			}
			break;
		}

		if( ensureLimit )
		{
			// ChangeScreen ignores the switch while Seq is WAITE, but itemIndex is still updated
			// here.
			itemIndex = items.FindIndex( x => x.product == product );
			ChangeScreen( "buy_popup" );					// 購入ポップアップ
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", 0 );
		}
	}
	
	//============================================================
	//選んだの情報
	private void selectCallback( int idx, int param )
	{
		// 待機中は受け付けない
		if( Seq == (int)DCSHOP_SEQ.WAITE ) {
			return;
		}
		// エラー
		if( param == (int)DCSHOP_SEQ.ERROR ) {
			// -3 is checked first because it lies below the REMOVE edge of the next band.
			if( SubSeq == 1 ) {
				SubSeq++;
			}
		}
		// その他
		else if( param >= (int)DCSHOP_SEQ.REMOVE && param < LimitAmount ) {
			// ユーザーのキャンセルとか
			if( Seq == (int)DCSHOP_SEQ.SELECT )
			{
				// 商品選択
				if( param == (int)DCSHOP_SEQ.SELECT && SubSeq == 1 )
				{
					//ユーザーキャンセル
					SubSeq++;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", 1 );
				}
			}
		}
		// 購入確認
		else if( param >= LimitAmount && param < (int)DCSHOP_SEQ.BUY ) {
			// This band does not check SubSeq, so any param from 10000 to 10009 records the choice
			// and advances.
			bBuy = ( param == 10001 ? true : false );
			if( bBuy ) {	// yes
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", 0 );
			}
			else {			// no
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", 1 );
			}
			SubSeq++;
		}
		// 商品購入
		else if( param >= (int)DCSHOP_SEQ.BUY && param < (int)DCSHOP_SEQ.AGE_LIMIT ) {
			// サウンドを再生する
			if( SubSeq == 3 ) {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", 0 );
				SubSeq++;
			}
		}
		// 年齢制限
		else if( param >= (int)DCSHOP_SEQ.AGE_LIMIT && param < (int)DCSHOP_SEQ.END && SubSeq == 1 )
		{
			if( param == (int)DCSHOP_SEQ.AGE_LIMIT ) {		// 制限あり
				ageLimit = (int)AGE_LIMIT_ID.UNDER;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", 0 );
			}
			else if( param == (int)DCSHOP_SEQ.AGE_LIMIT + 1 ) {		// 制限なし
				ageLimit = (int)AGE_LIMIT_ID.OVER;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", 0 );
			}
			SubSeq++;
		}
	}

	/// <summary>
	/// 月間購入額の上限を超えるアイテムにカバーをかける
	/// </summary>
	private void CheckBuyLimitAmountAll()
	{
		// Only UNDER rows get covers. For example, with 9500 spent this month, a 600 item is
		// covered (10100 > 10000) and a 500 item is not.
		if( ageLimit == (int)AGE_LIMIT_ID.UNDER )
		{
			int monthlyPrice = Bank.ReadMonthlyPurchase();
			foreach( ItemInfo item in items )
			{
				// 購入限界に達したものをカバー
				MenuUtil.Active( item.view.gameObject, "cover", ( LimitAmount < ( item.product.Price + monthlyPrice ) ? true : false ) );
			}
		}
	}

	//============================================================
	//シーケンスナンバーの変更
	private void SetWait( int nextSeq, int Count )
	{
		// Update decrements Count each frame and restores nextSeq once it drops below zero. SubSeq
		// is left unchanged.
		WaitCount = Count;			// カウント
		BackSeq = nextSeq;			// シーケンス
		Seq = (int)DCSHOP_SEQ.WAITE;				// クイック設定
	}

	// シーン変更
	private void ChangeScreen( string tag )
	{
		// チェック中
		if( Seq == (int)DCSHOP_SEQ.WAITE ) {
			// Switches are dropped during a wait, so the wait always returns to BackSeq.
			return;
		}

		// With callBack set, the owner is notified and SELECT restarts at SubSeq 0. Otherwise the
		// menu changes to the shop select and Seq becomes END, where Update runs no phase. An
		// unknown tag changes nothing.
		if( tag == "back_to_shop_select" )
		{
			// ショップセレクトへ戻る
			if( callBack != null ) {
				callBack( 0, callBackParam );
				Seq = (int)DCSHOP_SEQ.SELECT;
				SubSeq = 0;
				return;
			}
			// メニューに戻る
			bBusy = false;
			Menu.MenuSubRoot.ChangeMenu( (int)Menu.MENU_TYPE.SHOP_DCSHOP_SELECT, false, (int)DATA.MENU_ID_TYPE_SHOP.SHP_BOTTOM, null );
			Seq = (int)DCSHOP_SEQ.END;
			SubSeq = 0;
		}
		else if( tag == "buy_popup" ) {
			Seq = (int)DCSHOP_SEQ.BUYPOPUP;			// 購入確認表示
			SubSeq = 0;
		}
		else if( tag == "buy" ) {
			Seq = (int)DCSHOP_SEQ.BUY;				// 購入する
			SubSeq = 0;
		}
		else if( tag == "error" ) {
			Seq = (int)DCSHOP_SEQ.ERROR;			// エラー表示
			SubSeq = 0;
		}
		else if( tag == "back_to_dcshop_select" ) {
			Seq = (int)DCSHOP_SEQ.SELECT;			// ショップセレクトへ戻る
			// SubSeq 1 returns to the idle step without rebuilding the item rows.
			SubSeq = 1;
		}
		else if( tag == "age_limit" ) {
			Seq = (int)DCSHOP_SEQ.AGE_LIMIT;		// 年齢制限
			SubSeq = 0;
		}
	}

	private bool isScreen( string tag )
	{
		// Any tag other than "shop_select" checks menu type 0.
		int menuType = 0;
		if( tag == "shop_select" ) {
			menuType = (int)Menu.MENU_TYPE.SHOP_SELECT;
		}
		
		return Menu.MenuSubRoot.IsMenuTask( menuType );
	}

	// 同期待ち表示のオンオフ
	private void ActiveConnect( bool flag )
	{
		if( flag ) {
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow( false );
		}
		else {
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
		}
	}

	//処理中？
	public bool IsBusy()
	{
		// Reflects bBusy as last set by Update and the idle steps.
		return bBusy;
	}
}
