/*
 * Connects the game to in-app billing. A single persistent GameObject loads the product catalogue
 * from Bank, registers each product ID with OpenIAB and starts OpenIAB, then answers OpenIAB's
 * billing, inventory, purchase and consume events. Init or BankInit must finish first, because
 * getProductDetail will not query the store while _productList is empty. The inventory reply fills
 * in store titles and prices, fetches group data from Bank and publishes the results through the
 * static ProductList and ProductGroupList. A purchase runs through startPurchase,
 * Bank.createTransaction, the store purchase and purchaseSucceededEvent, which saves the receipt
 * data and passes it to Bank.startPurchase; GallerexEventManager's success event then consumes it.
 * Callbacks, the pending product and the product lists are shared instance fields, so a second
 * init or purchase started before the first ends overwrites them.
 */
using Gallerex.GALLANO;
using OnePF;
using System;
using System.Collections.Generic;
using UnityEngine;
using Logger = Gallerex.GALLANO.Logger;

public class GallerexBridge : MonoBehaviour
{
	private GameObject openIABGameObject;
    /// <summary>
    /// Child objects created in Awake that host the OpenIAB and Gallerex event-manager components;
    /// startPurchase and purchaseFailedEvent deliver failures by SendMessage to this second one.
    /// </summary>
    private GameObject gallerexEMGameObject;
	
	private Options customOption;

	/// <summary>
	/// Completion callbacks from Init or BankInit, invoked later by billingSupportedEvent and
	/// billingNotSupportedEvent once OpenIAB finishes setting up; a failed product fetch also calls
	/// the failure one.
	/// </summary>
	private Action InitEventSuccess;
	private Action<long> InitEventFailed;

    private Action<List<Product>> getProductDetailSuccess;
    private Action<long> getProductDetailFailed;

    /// <summary>
    /// Published catalogue read by other code; mergeProductList assigns the instance lists to these
    /// by reference, so later in-place changes to _productList also show through ProductList.
    /// </summary>
    public static List<Product> ProductList = new List<Product>();
    public static List<ProductGroup> ProductGroupList = new List<ProductGroup>();
    /// <summary>
    /// Working copies: filled from Bank.getProductIDs and Bank.getProductGroupInfo, updated in
    /// place by queryInventorySucceededEvent, and only then published.
    /// </summary>
    private List<Product> _productList = new List<Product>();
    private List<ProductGroup> _productGroupList = new List<ProductGroup>();

	/// <summary>
	/// Product of the purchase in progress, set when Bank.createTransaction succeeds and read by
	/// purchaseSucceededEvent for its serial and price.
	/// </summary>
	private Product purchaseProduct;

    private static GallerexBridge instance;

    /// <summary>
    /// When set, purchaseSucceededEvent still records the purchase in DataStore but returns before
    /// reporting it to Bank.
    /// </summary>
    public bool purchaseStopForTest;
    /// <summary>
    /// Marker of the last init or product-detail step reached; each step writes its own value, so
    /// the number left behind shows where the flow stopped.
    /// </summary>
    public int currencyProductsLogNumber;

	private GallerexBridge()
    {
	}

    public static GallerexBridge Instance
    {
        get
        {
            // Lazily creates a host GameObject; AddComponent runs Awake at once, and Awake also
            // stores the new component in instance.
            if (instance == null)
            {
                GameObject go = new GameObject("GallerexBridge");
                instance = go.AddComponent<GallerexBridge>();
            }
            
            return instance;
        }
    }

    private void Awake()
    {
    	//DontDestroyOnLoadオブジェクトにする
    	openIABGameObject = new GameObject();
        gallerexEMGameObject = new GameObject();
        // Parenting both helpers under this object lets them survive scene loads with it, since
        // DontDestroyOnLoad below applies to the whole hierarchy.
        openIABGameObject.transform.parent = this.transform;
        gallerexEMGameObject.transform.parent = this.transform;
		openIABGameObject.AddComponent<OpenIABEventManager>();
        gallerexEMGameObject.AddComponent<GallerexEventManager>();
        // Also covers a bridge placed in a scene rather than created through Instance, so Instance
        // returns that one.
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    private void OnEnable()
    {
        // OpenIAB events are bound only while the bridge is enabled; each += here has a matching
        // -= in OnDisable, so disable and enable cycles do not add a handler twice.
        OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    private void OnDisable()
    {
        OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    private void Start()
    {
        // Bound in Start and not removed in OnDisable, so these two stay active while the object
        // is disabled; a Gallerex purchase success triggers the store consume.
        GallerexEventManager.purchaseSuccessEvent += consumePurchase;
        GallerexEventManager.purchaseErrorEvent += purchaseErrorEvent;
    }

    //OpenIABの初期化
    [Obsolete("Init() is deprecated, please use BankInit(string publickey) instead.", false)]
    public void Init(string publickey, Options options, Action success, Action<long> failed)
    {

    	// With no options given, the defaults prefer the Google store, skip receipt verification
    	// and skip the inventory check at startup; storeKeys is then always replaced with the
    	// Google key, whatever the caller supplied.
    	if(options == null){
    		options = new Options();
	        options.checkInventoryTimeoutMs = 20000;
	        options.discoveryTimeoutMs = 10000;
	        options.checkInventory = false;
	        options.verifyMode = OptionsVerifyMode.VERIFY_SKIP;
	        options.prefferedStoreNames = new [] {OpenIAB_Android.STORE_GOOGLE};
    	}

        options.storeKeys = new Dictionary<string, string>{{OpenIAB_Android.STORE_GOOGLE, publickey}};
        customOption = options;

        // The product list must arrive before OpenIAB.init because each product ID is mapped with
        // mapSku first; success of the init is reported later through billingSupportedEvent.
        Bank.getProductIDs(delegate(List<Product> list) {
            setMarketID(list); //ProductIDをアプリストアに対応したものに変換する(すでにOpenIabのインスタンス内に保有しているものはなぜか変更するとmapSKUの変更が反映されないのでスキップする)
            _productList = list;
            OpenIAB.init(options);      //OpenIabを初期化する
        }, delegate(long errorCode) {
            Logger.Log(errorCode);
            failed(errorCode);
        });

        // Stored for the billing handlers; the fetch-failure path above calls failed directly
        // instead.
        InitEventSuccess = success;
        InitEventFailed = failed;    //捕捉用にActionを置いとく
    }

    public void BankInit(string googlePublicKey, Action success, Action<long> failed){

        // Same defaults as Init, but this also limits the available stores to Google and sets
        // INSTALLER_THEN_BEST_FIT store search.
        OnePF.Options options = new OnePF.Options();

        options.checkInventoryTimeoutMs = 20000;
        options.discoveryTimeoutMs = 10000;
        options.checkInventory = false;
        options.verifyMode = OptionsVerifyMode.VERIFY_SKIP;
        options.prefferedStoreNames = new [] {OpenIAB_Android.STORE_GOOGLE};
        //以下は暫定対処
        options.availableStoreNames = new[] { OpenIAB_Android.STORE_GOOGLE };   //mapSKUでアプストに依存しないようにする
        options.storeKeys = new Dictionary<string, string> { { OpenIAB_Android.STORE_GOOGLE, googlePublicKey } };
        options.storeSearchStrategy = OnePF.SearchStrategy.INSTALLER_THEN_BEST_FIT;

        customOption = options;
        // Callbacks are stored before the fetch starts, so both the fetch-failure path and the
        // later billing events find them set.
        InitEventSuccess = success;
        InitEventFailed = failed;    //捕捉用にActionを置いとく

        // Chain: Bank product IDs go into _productList, each ID is mapped, then OpenIAB starts; a
        // fetch error ends init through InitEventFailed without touching OpenIAB.
        getProductListFromZeroAPI(delegate {
            currencyProductsLogNumber = 28;
            setMarketIDToOpenIAB(_productList);  //ProductIDをアプリストアに対応したものに変換する(すでにOpenIabのインスタンス内に保有しているものはなぜか変更するとmapSKUの変更が反映されないのでスキップする)
            currencyProductsLogNumber = 27;
            OpenIAB.init(customOption);      //OpenIabを初期化する
            currencyProductsLogNumber = 26;
        }, delegate(long errorCode) {
            Logger.Log("[zero] GallerexBridge.cs#getProductList(): Message= getProductIDs failed");
            InitEventFailed(errorCode);
        });
    }
    
    /// <summary>
    /// Replaces _productList only on success; on failure the previous list is kept and the error
    /// code passes through unchanged.
    /// </summary>
    private void getProductListFromZeroAPI(Action success, Action<long> failed){
    	
        Bank.getProductIDs(delegate(List<Product> list) {
            _productList = list;
            currencyProductsLogNumber = 29;
            success();
        }, delegate(long errorCode) {
            failed(errorCode);
        });
    }
    
    //MARKET IDを設定する。bankInit時に呼ばれる
    [Obsolete("setMarketID() is deprecated, please use setMarketIdToOpenIAB() instead.", false)]
    private void setMarketID(List<Product> products)
    {
        
        // Does nothing until Init or BankInit has set customOption; the store-side SKU is the
        // product ID itself for both the Google and iOS store names.
        if (customOption == null) return;

        foreach (Product p in products)
        {
            OpenIAB.mapSku(p.ProductID, OpenIAB_Android.STORE_GOOGLE, p.ProductID);
            OpenIAB.mapSku(p.ProductID, OpenIAB_iOS.STORE, p.ProductID);
        }
        
    }
    
    //MARKET IDを設定する。bankInit時に呼ばれる
    private void setMarketIDToOpenIAB(List<Product> products)
    {
        
        // Same mapping as setMarketID; both callers run it before OpenIAB.init.
        if (customOption == null) return;

        foreach (Product p in products)
        {
            OpenIAB.mapSku(p.ProductID, OpenIAB_Android.STORE_GOOGLE, p.ProductID);
            OpenIAB.mapSku(p.ProductID, OpenIAB_iOS.STORE, p.ProductID);
        }
    }

    [Obsolete("setMarketID() is deprecated, please use getProductDetail() instead.", false)]
    public void getProductDetail(Action<List<Product>> success, Action<long> failed)
    {
        
        // A null or empty list means init has not completed, so the store is not queried.
        if (_productList == null || _productList.Count == 0)
        {
            Debug.LogError("[zero] GallerexBridge.cs#getProductDetail(): Message= call InitBank() at first");
            failed(ErrorCode.SDK_BANKINIT_ERROR);
            return;
        }

        // Collects only the IDs, in list order; the reply comes back through
        // queryInventorySucceededEvent or queryInventoryFailedEvent.
        string[] products = new string[_productList.Count];
        int index = 0;
        foreach (Product p in _productList)
        {
            products[index] = p.ProductID;
            index++;
        }

        getProductDetailSuccess = success;
        getProductDetailFailed = failed;

        Logger.Log("[zero] GallerexBridge.cs#getProductDetail(): Message= start store connect");
        OpenIAB.queryInventory(products);
    }

    public void getProductDetail()
    {
        currencyProductsLogNumber = 24;

        // Before init, this overload reports SDK_BANKINIT_ERROR through the Gallerex error event
        // instead of querying.
        if (_productList == null || _productList.Count == 0)
        {
            Debug.LogError("[zero] GallerexBridge.cs#getProductDetail(): Message= call InitBank() at first");
            GallerexEventManager.getPurchaseProductErrorEvent(ErrorCode.SDK_BANKINIT_ERROR);
            currencyProductsLogNumber = 23;
            return;
        }

        // With no callbacks, results and errors reach listeners through GallerexEventManager
        // events; for example, three products give a three-element ID array in list order.
        string[] products = new string[_productList.Count];
        int index = 0;
        foreach (Product p in _productList)
        {
            products[index] = p.ProductID;
            index++;
        }

        currencyProductsLogNumber = 22;
        Logger.Log("[zero] GallerexBridge.cs#getProductDetail(): Message= start store connect");
        OpenIAB.queryInventory(products);
        currencyProductsLogNumber = 0;
    }

    //ストアの価格表をUIに表示するためのゼロAPI
    public void getBalances()
    {
        Bank.GetBalances();
    }

    //残り購入可能額の取得
    public int readMonthlyPurchase()
    {
        return Bank.ReadMonthlyPurchase();
    }

    public void continuePurchase()
    {
        // Thin pass-throughs to Bank; this class keeps no state for them.
        Bank.ContinuePurchase();
    }

    public void requestMonthlyPurchaseLimit()
    {
        Bank.RequestMonthlyPurchaseLimit();
    }

    //購入開始 引数はストアから受け取った、GetProductDetailで受け取ったListの中身から入れる 
    public void startPurchase(Product product) {

        // Expects a Product from the published list, since the store is asked for its ProductID
        // and Bank for its Serial.
        Logger.Log("[zero] GallerexBridge.cs#startPurchase(): product.serial= " + product.Serial);
        Logger.Log("[zero] GallerexBridge.cs#startPurchase(): product.ProductID= " + product.ProductID);
        Bank.createTransaction(
            delegate(string id) {
        
                // Saved only after Bank creates the transaction, so purchaseSucceededEvent reads
                // the product of this call; with DebugPurchase the store is skipped and Bank gets
                // fixed token and order strings directly.
                purchaseProduct = product;
                if (Settings.DebugPurchase)
                {
                    Bank.startPurchase(product.Serial, "debugToken", "debugOrderID");
                }
                else
                {
                    OpenIAB.purchaseProduct(product.ProductID);
                }

            }, (long error) => {
                Logger.Log("[zero] GallerexBridge.cs#startPurchase(): errorCode= " + error);
                // An unfinished earlier purchase is reported as a cancel and other errors as
                // errors; SendMessage calls the named method on the Gallerex event-manager child.
                if (error == ErrorCode.PURCHASE_NOT_FINISH_ERROR)
                {
                    gallerexEMGameObject.SendMessage("onPurchaseCancel", error);
                }
                else
                {
                    gallerexEMGameObject.SendMessage("onPurchaseError", error);
                }
            }
        );
    }

	/// <summary>
	/// Consumes a purchase directly with OpenIAB; the outcome arrives at the consume handlers
	/// below.
	/// </summary>
	private void consume(Purchase purchase) {

        OpenIAB.consumeProduct(purchase);
    }

    //以下　ハンドラ
    private void billingSupportedEvent()
    {
        // Fired after OpenIAB.init succeeds, completing Init or BankInit.
        InitEventSuccess();
    }

    private void billingNotSupportedEvent(string errorMessage)
    {
        Logger.Log("[zero] GallerexBridge.cs# : " + errorMessage);
        // Any not-supported message maps to SDK_BANKINIT_ERROR; the text is only logged.
        InitEventFailed(ErrorCode.SDK_BANKINIT_ERROR);
    }

    private void queryInventorySucceededEvent(Inventory inventory)
    {
        // index follows the position in _productList, so updated entries go back into the same
        // slot.
        int index = 0;
        List<string> groupList = new List<string>(); //取得した商品群のProductGroup

        foreach(Product product in _productList.ToArray())
        {

            // With a null inventory, products keep their Bank values, but group IDs are still
            // collected.
            if(inventory != null)
            {
                // The loop runs over a copy, so the result can be written back into _productList at
                // the same index; the list keeps its order and index stays in step with the foreach.
                Product newProduct = product;

                SkuDetails details = inventory.GetSkuDetails(product.ProductID);
                // Products the store does not return keep their Bank name and price.
                if(details != null)
                {
                    newProduct.Name = details.Title;
                	// If PriceValue is not a whole number, the price falls back to
                	// price_amount_micros with its last six digits cut off: "120000000" becomes
                	// 120, and "1990000" becomes 1, so the fraction is dropped, not rounded.
                	if (!long.TryParse(details.PriceValue, out newProduct.Price))
                	{
                		JSON json = new JSON(details.Json);
                		string priceAmountMicros = json.ToString("price_amount_micros");
                		newProduct.Price = long.Parse(priceAmountMicros.Substring(0, priceAmountMicros.Length - 6));
                	}

                    _productList[index] = newProduct;

                    // A purchase still present in the inventory is consumed now, and the result
                    // goes to the consume handlers.
                    Purchase purchase = inventory.GetPurchase(details.Sku);
                    if(purchase != null)
                    {
                        OpenIAB.consumeProduct(inventory.GetPurchase(details.Sku));      //初期化したときに最後に終わらせてないものがあったらConsumeをかける
                    }
                }
            }
            // One entry per product, so a group shared by several products appears more than once;
            // a GroupID of 0 means no group.
            if(product.GroupID != 0){
                groupList.Add(Convert.ToString(product.GroupID));
            }
            index++;
        }

        //グループがない商品のみだったらそのままイベント送出
        if (groupList.Count > 0)
        {
            // Lists are published only after the group lookup succeeds; if it fails, the error
            // event fires and ProductList keeps its previous contents.
            Bank.getProductGroupInfo(groupList, delegate(List<ProductGroup> pg){
                _productGroupList = pg;
                mergeProductList();
                GallerexEventManager.getPurchaseProductSuccessEvent(_productList);
            }, delegate(long error){
                GallerexEventManager.getPurchaseProductErrorEvent(error);
            });
        }else{
            mergeProductList();
            GallerexEventManager.getPurchaseProductSuccessEvent(_productList);
        }
    }

    private void mergeProductList()
    {
        // Without group data, products are published with Group left as it was.
        if (_productGroupList.Count == 0)
        {
            ProductList = _productList;
            ProductGroupList = _productGroupList;
            return;
        }

        //ProductにProductGroupを挿入
        for (int i = 0; i < _productList.Count; i++)
        {
            // Links both ways: each product gets its group object, or null when none matches, and
            // each group gets the products carrying its ID; for example, two products with GroupID
            // 5 both point to group 5, whose Products holds those two.
            _productList[i].Group = getGroupInfoInstanceByGroupID(_productList[i].GroupID);
        }

        //ProductGroupにProductを挿入
        for (int i = 0; i < _productGroupList.Count; i++)
        {
            _productGroupList[i].Products = getProductInstanceByGroupID(_productGroupList[i].GroupID);
        }

        ProductList = _productList;
        ProductGroupList = _productGroupList;
    }

    /// <summary>
    /// Linear scan that returns the first group with this ID, or null.
    /// </summary>
    private ProductGroup getGroupInfoInstanceByGroupID(long pgid){

        if (_productGroupList.Count == 0)
        {
            return null;
        }

        foreach(ProductGroup pg in _productGroupList)
        {
            if(pg.GroupID == pgid)
            {
                return pg;
            }
        }

        return null;
    }

    private List<Product> getProductInstanceByGroupID(long pgid)
    {

        // Returns a new list in _productList order, empty when no product matches.
        List<Product> retList = new List<Product>();

        foreach(Product p in _productList)
        {
            if (p.GroupID == pgid)
            {
                retList.Add(p);
            }
        }

        return retList;
    }

    //iOS用の処置 顧客テストの進行上, 何も仕事がなくなるので下きっている, 必要な処理に書き換えていただいて構わないので, ただ, ProductList, ProductGroupListの初期化だけは行えるようにしていただきたい(AFスロットで使用してるので)
    private void setProductList(List<Product> list)
    {
        ProductList = list;
    }
    private void setProductGroupList(List<ProductGroup> list)
    {
        ProductGroupList = list;
    }

    private void queryInventoryFailedEvent(string errorMessage)
    {
        Logger.Log("[zero] GallerexBridge.cs# getProductDetail(): " + errorMessage);
        // The store's message is only logged; listeners always get CONNECTION_ERROR.
        GallerexEventManager.getPurchaseProductErrorEvent(ErrorCode.CONNECTION_ERROR);
    }

    private void purchaseSucceededEvent(Purchase purchase)
    {
        // Everything needed to finish later is saved before Bank is told: the status, the serial,
        // the price added to the monthly total, and the serialized purchase that consumePurchase
        // rebuilds.
        DataStore.WriteStatus(TransactionStatus.PURCHASED);
        DataStore.WritePurchaseProductID((int)purchaseProduct.Serial);
        DataStore.AddMonthlyPurchase((int)purchaseProduct.Price);
        DataStore.WritePurchase(purchase.Serialize());

        // iOS gives Bank a receipt ID, while Android stores the store token and order ID and
        // passes those on; on other platforms nothing follows the DataStore writes.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (purchaseStopForTest)
            {
                return;
            }
            Bank.startPurchase(purchaseProduct.Serial, receiptBinder.getReceiptID(), null);
        }else if(Application.platform == RuntimePlatform.Android){
            DataStore.WriteAndroidStoreToken(purchase.Token);
            DataStore.WriteAndroidStoreOrderID(purchase.OrderId);

            if(purchaseStopForTest)
            {
                return;
            }
            Bank.startPurchase(purchaseProduct.Serial, purchase.Token, purchase.OrderId);
        }
    }

    private void consumePurchase(string transactionID)
    {
        Logger.Log("[zero] consume処理開始");
        // The purchase to consume is rebuilt from DataStore rather than taken from the argument,
        // so purchaseSucceededEvent must have written it first; with DebugPurchase no store call
        // is made and the success handler gets null.
        if (Settings.DebugPurchase)
        {
            consumePurchaseSucceededEvent(null);
        }else
        {
            Purchase purchase = new Purchase(DataStore.ReadPurchase());
            OpenIAB.consumeProduct(purchase);
        }
    }

    private void purchaseFailedEvent(int errorCode, string errorMessage)
    {
        // The cancel check uses the converted code, while the already-owned check compares the raw
        // store code.
        long errorCodeConverted = ErrorCode.ConvertCodeExToIn(errorCode);
        if (errorCodeConverted == ErrorCode.PURCHASE_USER_CANCEL)
        {
            Logger.Log("[zero] ストア決済失敗: Message= " + ErrorCode.GetErrorMessage(errorCodeConverted));
            gallerexEMGameObject.SendMessage("onPurchaseCancel", errorCodeConverted);
        }
        else if (errorCode == 7){   //ITEM_ALREADY_OWNED

            Logger.Log("[zero] ストア決済失敗: Message= " + ErrorCode.GetErrorMessage(ErrorCode.PURCHASE_CONSUME_NOT_FINISH_ERROR));
            gallerexEMGameObject.SendMessage("onPurchaseError", ErrorCode.PURCHASE_CONSUME_NOT_FINISH_ERROR);

        }
        else
        {
            Logger.Log("[zero] ストア決済失敗: Message= " + ErrorCode.GetErrorMessage(errorCodeConverted));
            gallerexEMGameObject.SendMessage("onPurchaseError", errorCodeConverted);
        }
    }

    private void purchaseErrorEvent(long errorCode)
    {
        // After a Gallerex purchase error, the saved purchase is consumed unless the code is one
        // of those listed, which leave the store purchase unconsumed.
        if(errorCode != 500L 
                && errorCode != 1000L 
                && errorCode != -1005L 
                && errorCode != ErrorCode.CONNECTION_ERROR
                && errorCode != ErrorCode.TIMEOUT_ERROR
                && errorCode != ErrorCode.PURCHASE_CONSUME_NOT_FINISH_ERROR)
        {
            consumePurchase("consume start");
        }
    }

    private void consumePurchaseSucceededEvent(Purchase purchase)
    {
        // Consume results are only logged; in the debug path purchase is null.
        Logger.Log("[zero] consume処理　完了：" + purchase);
    }

    private void consumePurchaseFailedEvent(string error)
    {
        Logger.Log("[zero]GallerexBridge.cs# consumePurchaseFailedEvent(): Error = " + error);
    }
}
