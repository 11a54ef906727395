/*
 * Each test starts from a fresh game with Android settings made in the constructor, then drives
 * the SDK's asynchronous calls by stepping frames until a callback has filled a local or field.
 * The purchase events write into purchased, cancelled and failed, which the purchase tests poll.
 * LoadShop must run before a purchase because it yields the Product, and PaidProduct makes that
 * product's SKU succeed, which Dispose switches back off. ReadBalance then reads the server's
 * balance to check what a purchase credited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gallerex.GALLANO;
using OnePF;
using UnityEngine;
using Xunit;
using Version = Gallerex.GALLANO.Version;

// The Gallerex platform's version check and paid currency, through GallerexBridge and the SDK as
// the shop calls them, on the billing stand-in and the stand-in server.
public class GallerexTests : IDisposable
{
	/// <summary>
	/// Collects messages of every level, so tests can look for the SDK's own log lines.
	/// </summary>
	readonly List<string> log = new List<string>();
	/// <summary>
	/// SKUs made to succeed during a test; each is reset in Dispose so later tests get the default
	/// unpaid outcome.
	/// </summary>
	readonly List<string> paidSkus = new List<string>();
	string purchased;
	/// <summary>
	/// Zero means no event yet, so the waits treat any nonzero code as the end of a purchase.
	/// </summary>
	long cancelled, failed;

	public GallerexTests()
	{
		TestGame.Reset();
		EngineHost.Platform = RuntimePlatform.Android;
		EngineHost.Logged += (level, message) => log.Add(message);
		// The SDK's events are static: what earlier tests added is dropped.
		GallerexEventManager.purchaseSuccessEvent = id => purchased = id;
		GallerexEventManager.purchaseCancelEvent = code => cancelled = code;
		GallerexEventManager.purchaseErrorEvent = code => failed = code;
		// The product and balance events are cleared here because LoadShop and ReadBalance assign
		// their own on each call.
		GallerexEventManager.getPurchaseProductSuccessEvent = null;
		GallerexEventManager.getPurchaseProductErrorEvent = null;
		GallerexEventManager.getBalanceSuccessEvent = null;
		GallerexEventManager.getBalanceErrorEvent = null;
		// A user of its own, whose balance on the server starts at nothing.
		Settings.Initialize(1, "test" + Guid.NewGuid().ToString("N"), RuntimePlatform.Android, ENV_TYPE.DEVELOPMENT);
		Settings.marketType = 1;
		Settings.CurrentAppVersion = 1;
		Settings.DebugPurchase = false;
	}

	public void Dispose()
	{
		// xUnit disposes the instance after each test, and only SKUs that PaidProduct switched on
		// are reset.
		foreach (string sku in paidSkus) {
			OpenIAB.TestSetPurchaseSucceeds(sku, false);
		}
	}

	static bool Run(Func<bool> done)
	{
		// Returns false if done never holds within 600 frames, which the callers turn into a
		// failed assertion.
		return EngineHost.RunUntil(done, 600);
	}

	int CheckUpdate()
	{
		// -1 marks no answer yet, since a result is zero or more, and an error of 0 means none, so
		// the wait below ends on either callback.
		int result = -1;
		long error = 0;
		Version.CheckUpdate(r => result = r, e => error = e);
		Assert.True(Run(() => result >= 0 || error != 0));
		Assert.Equal(0, error);
		return result;
	}

	// As SCAPI_GallerexBankInit: the bank init, then the product details.
	List<Product> LoadShop()
	{
		List<Product> loaded = null;
		long error = 0;
		// Product details are asked for only from the init's success callback, so they are never
		// requested before the bank is ready.
		GallerexBridge.Instance.BankInit("YOUR_STORE_PUBLIC_KEY", () => {
			GallerexEventManager.getPurchaseProductSuccessEvent = list => loaded = list;
			GallerexEventManager.getPurchaseProductErrorEvent = e => error = e;
			GallerexBridge.Instance.getProductDetail();
		}, e => error = e);
		Assert.True(Run(() => loaded != null || error != 0));
		Assert.Equal(0, error);
		return loaded;
	}

	Product PaidProduct(long serial)
	{
		// Single throws if the serial is missing or appears twice.
		Product product = LoadShop().Single(p => p.Serial == serial);
		paidSkus.Add(product.ProductID);
		// The SKU is recorded before it is switched on, so Dispose resets it even if this call
		// throws.
		OpenIAB.TestSetPurchaseSucceeds(product.ProductID);
		return product;
	}

	Balance ReadBalance()
	{
		Balance[] balances = null;
		GallerexEventManager.getBalanceSuccessEvent = b => balances = b;
		GallerexBridge.Instance.getBalances();
		Assert.True(Run(() => balances != null));
		// No balance error event is set, so a failed read ends only when the frame budget runs
		// out.
		return balances[0];
	}

	[Fact]
	public void VersionCheckAnswersLatestThenUpdateRequired()
	{
		// The stand-in's reply: latest 1, must 1.
		Assert.Equal(0, CheckUpdate());

		// With the app at version 1, must 2 makes CheckUpdate return 2, while the first reply,
		// latest 1 and must 1, returned 0.
		TestGame.SetReply("version/check", "{\"status\":\"ok\",\"versions\":[{\"latest\":3,\"must\":2,\"examination\":0,\"market_url\":\"http://localhost/market\"}]}");
		Assert.Equal(2, CheckUpdate());
	}

	// A version in review past 32767 (a build number) is read whole: the running one is not released.
	[Fact]
	public void VersionCheckReadsALargeVersionInReview()
	{
		Settings.CurrentAppVersion = 40001;
		TestGame.SetReply("version/check", "{\"status\":\"ok\",\"versions\":[{\"latest\":40001,\"must\":1,\"examination\":40001,\"market_url\":\"http://localhost/market\"}]}");
		Assert.Equal(0, CheckUpdate());
		Assert.False(Version.IsReleased());
	}

	[Fact]
	public void BankInitPublishesProductsLinkedToTheirGroups()
	{
		List<Product> products = LoadShop();

		Assert.Same(products, GallerexBridge.ProductList);
		Assert.Equal(new long[] { 1, 2, 3, 4, 5 }, products.Select(p => p.Serial));
		Assert.All(products, p => Assert.Same(GallerexBridge.ProductGroupList.Single(g => g.GroupID == p.GroupID), p.Group));
		ProductGroup first = GallerexBridge.ProductGroupList.Single(g => g.GroupID == 1);
		Assert.Equal(new[] { "dream_drop_1", "dream_drop_6", "dream_drop_12" }, first.Products.Select(p => p.ProductID));
		Assert.Equal(1, first.Products.Single(p => p.Serial == 1).Group.GroupID);
	}

	[Fact]
	public void UnpaidPurchaseEndsInErrorAndLeavesNothingOpen()
	{
		Product product = LoadShop()[0];

		GallerexBridge.Instance.startPurchase(product);

		Assert.True(Run(() => purchased != null || cancelled != 0 || failed != 0));
		Assert.Equal(ErrorCode.PURCHASE_ERROR, failed);
		Assert.Null(purchased);
		Assert.Equal(TransactionStatus.NONE, DataStore.ReadStatus());
		// The server's request log is shared, so only a purchase request carrying this test's user
		// id counts.
		Assert.DoesNotContain(TestGame.Server.Requests, r => r.Path == "/bank/purchase" && r.Body.Contains(Settings.UserID));
		Assert.Equal(0, ReadBalance().charge);
	}

	[Fact]
	public void ErrorReplyGivesItsCodeAndMessage()
	{
		TestGame.SetReply("bank/products", "{\"status\":\"ng\",\"error\":{\"code\":10020102}}");
		long error = 0;
		bool initialised = false;

		GallerexBridge.Instance.BankInit("YOUR_STORE_PUBLIC_KEY", () => initialised = true, e => error = e);

		Assert.True(Run(() => initialised || error != 0));
		Assert.Equal(10020102, error);
		Assert.Contains("PF情報とアプリ情報が矛盾", log);
	}

	[Fact]
	public void PaidPurchaseReachesTheServerAndCreditsTheBalance()
	{
		// Serial 2: 5 bought and 1 free.
		Product product = PaidProduct(2);

		GallerexBridge.Instance.startPurchase(product);

		Assert.True(Run(() => purchased != null || cancelled != 0 || failed != 0));
		Assert.Equal(0, failed);
		Assert.NotNull(purchased);
		Assert.Equal(TransactionStatus.NONE, DataStore.ReadStatus());
		Balance balance = ReadBalance();
		Assert.Equal(5, balance.charge);
		Assert.Equal(1, balance.free);
		// The store's purchase is consumed, so the SKU can be bought again.
		Assert.True(Run(() => log.Any(m => m.StartsWith("[zero] consume処理　完了"))));
	}

	[Fact]
	public void OpenPurchaseRefusesANewOneUntilContinued()
	{
		Product product = PaidProduct(1);
		// Paid at the store, then stopped before the server hears of it.
		GallerexBridge.Instance.purchaseStopForTest = true;
		GallerexBridge.Instance.startPurchase(product);
		Assert.True(Run(() => DataStore.ReadStatus() == TransactionStatus.PURCHASED));

		// While a transaction is PURCHASED, a new start is refused through the cancel event, not
		// the error event.
		GallerexBridge.Instance.startPurchase(product);
		Assert.True(Run(() => cancelled != 0 || failed != 0));
		Assert.Equal(ErrorCode.PURCHASE_NOT_FINISH_ERROR, cancelled);

		// Finishes the stored transaction, so serial 1's single bought unit reaches the balance.
		GallerexBridge.Instance.continuePurchase();
		Assert.True(Run(() => purchased != null || failed != 0));
		Assert.NotNull(purchased);
		Assert.Equal(TransactionStatus.NONE, DataStore.ReadStatus());
		Assert.Equal(1, ReadBalance().charge);
	}
}
