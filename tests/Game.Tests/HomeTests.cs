using System;
using System.Collections.Generic;
using System.Linq;
using Gallerex.GALLANO;
using OnePF;
using UnityEngine;
using Xunit;

// The home screen and what opens from it: the present box, the gacha, the paid currency shop and
// the missions, each run through the player's scenes from a returning player's home screen.
public class HomeTests
{
	static List<string> Paths(int from)
	{
		return TestGame.Server.Requests.Skip(from).Select(r => r.Path).ToList();
	}

	static bool Requested(int from, string path)
	{
		return Paths(from).Any(p => p.StartsWith(path));
	}

	static void Tap(string name, Func<bool> then, int frames = 300)
	{
		Assert.True(Scenes.Tap(name), "nothing to tap at " + name);
		Assert.True(EngineHost.RunUntil(then, frames), "after " + name);
	}

	static bool Idle()
	{
		return !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu() && !Menu.MenuSubRoot.IsPopupActive() && !ButtonObject.IsLock();
	}

	static T Live<T>() where T : UnityEngine.Object
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}

	static int Count<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Length;
	}

	static bool PopupShown(string name)
	{
		return GameObject.Find(name) != null && !MenuSubRoot.MPopup.bPopMove;
	}

	static string Label(Component screen, string path)
	{
		return screen.transform.Find(path).GetComponent<UILabel>().text;
	}

	// An invite code in the link that brings the app back at the title is registered once the home
	// screen has started, and not again when it starts again; the home screen's divers say their
	// lines; the notice button opens the config's notice page and the header's mission button the
	// missions.
	[Fact]
	public void ALinksInviteCodeIsRegisteredAndTheHomeButtonsOpenTheirScreens()
	{
		var input = new HostInput();
		input.Add("--resume", "UrlSchemeQuery=ic=FRIEND42@0");
		MenuTests.ReachHome(() => input.Step(0));
		Assert.True(EngineHost.RunUntil(() => Requested(0, "/user/invitation/regist/"), 300));
		Assert.EndsWith("/FRIEND42", Paths(0).Last(p => p.StartsWith("/user/invitation/regist/")));
		Assert.True(EngineHost.RunUntil(Idle, 300));
		var words = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.Values.SelectMany(d => new[] { d.home_words1, d.home_words2, d.home_words3, d.home_words4 }).Where(w => w != string.Empty);
		var said = UnityEngine.Object.FindObjectsOfType(typeof(HomeDiver)).Cast<HomeDiver>().Where(d => d.name.EndsWith("(Clone)")).Select(d => Label(d, "message")).ToList();
		Assert.NotEmpty(said);
		Assert.All(said, w => Assert.Contains(w, words));

		EngineHost.OpenedUrls.Clear();
		Tap("btn_infomation", () => EngineHost.OpenedUrls.Count > 0 && !MenuSubRoot.MPopup.bPopMove);
		Assert.Equal(TestGame.Server.Url + "/web/notice.html", EngineHost.OpenedUrls.Single());
		Tap("webview_close", Idle);
		Tap("btn_mission", () => Live<MenuMission>() != null && Idle());
		Assert.Null(Live<MenuHomeRoot>());
		int before = TestGame.Server.Requests.Count;
		Tap("tab_home", () => Requested(before, "/game/dreambox/get/") && Idle());
		Assert.Single(Paths(0), p => p.StartsWith("/user/invitation/regist/"));
	}

	// After the gacha list, the normal tab's offer is drawn once with the draw points the server
	// gives: the draw request, the in and result steps, the diver's profile, then the refresh
	// requests and the list again. The probability popup first lists the offer's divers.
	[Fact]
	public void ADrawFromTheNormalTabShowsItsDiverThenRefreshes()
	{
		MenuTests.ReachHome();
		ServerClient.Instance.Request(ServerClient.SEQ.PLAYER_INFO);
		Tap("tab_gacha", () => Requested(0, "/gacha/get/list/") && Idle() && Menu.MenuSubRoot.Tab == (int)Constant.SUB_MENU.GACHA_SELECT);
		Assert.Equal(1000, SaveData.Data.GachaPoint);

		Func<IEnumerable<string>> rates = () => Live<PopupGachaProbability>().GetComponentsInChildren<UILabel>().Where(l => l.name == "probability").Select(l => l.text);
		Func<IEnumerable<string>> headers = () => UnityEngine.Object.FindObjectsOfType(typeof(GachaProbabilityItem)).Cast<GachaProbabilityItem>()
			.Where(c => c.name.EndsWith("(Clone)") && c.transform.Find("headerObject").gameObject.activeSelf).Select(c => c.transform.Find("headerTitle").GetComponent<UILabel>().text);
		Tap("btn_percent", () => Live<PopupGachaProbability>() != null && headers().Any() && Idle());
		Assert.Equal(new[] { "80%", "20%" }, rates());
		Assert.Equal(new[] { "★★★", "★★" }, headers());
		Tap("pos/window/btn_close", () => Live<PopupGachaProbability>() == null);

		GachaRoot root = Live<GachaRoot>();
		Tap("tab_normal", () => root.curTab == root.tabNormal && !root.bTabMoving);
		int before = TestGame.Server.Requests.Count;
		Tap("2/buttons/twobuttons/button0", () => GameObject.Find("normal_check_popup(Clone)") != null && !MenuSubRoot.MPopup.bPopMove);
		Tap("check_popup/btn_ok", () => GameObject.Find("prd_gacha_01(Clone)") != null && !Menu.MenuSubRoot.IsMoveMenu());
		// The offer, one draw, its step.
		Assert.StartsWith("/gacha/play/", Paths(before).First());
		Assert.EndsWith("/2/1/0", Paths(before).First());
		Tap("prd_gacha_01(Clone)", () => GameObject.Find("result_get_diver(Clone)") != null && !Menu.MenuSubRoot.IsMoveMenu());
		Tap("result_get_diver(Clone)", () => Live<DiverProfileWindow>() != null);
		Tap("btn_profile_cancel", () => Requested(before, "/gacha/get/list/") && Idle());

		var paths = Paths(before);
		int list = paths.FindIndex(p => p.StartsWith("/gacha/get/list/"));
		foreach (string refresh in new[] { "/user/profile/playerInfo/", "/user/diver/list/", "/user/party/list/" })
			Assert.InRange(paths.FindIndex(p => p.StartsWith(refresh)), 1, list);
		Assert.Equal((int)Constant.SUB_MENU.GACHA_SELECT, Menu.MenuSubRoot.Tab);
	}

	// The present box lists its presents and their count; one is received, then all are, and the
	// player's points, balance, divers and items are read again before the list refreshes.
	[Fact]
	public void PresentsAreReceivedOneThenAllAndTheListRefreshes()
	{
		MenuTests.ReachHome();
		Assert.True(EngineHost.RunUntil(Idle, 300));
		Tap("btn_present", () => Count<present_list>() == 2 && Idle());
		MenuPresentBoxRoot box = Live<MenuPresentBoxRoot>();
		Assert.Equal("2", Label(box, "presentCountLabel"));

		int before = TestGame.Server.Requests.Count;
		Tap("btn_present_ok", () => PopupShown("common_popup_1btn(Clone)"));
		Assert.EndsWith("/2", Paths(before).Single(p => p.StartsWith("/user/presentbox/acquire/")));
		Tap("m_UiButton0", Idle);
		Assert.Equal("1", Label(box, "presentCountLabel"));
		Assert.Equal(1, Count<present_list>());

		before = TestGame.Server.Requests.Count;
		Tap("btn_acquire_all", () => PopupShown("common_popup_2btn(Clone)"));
		// The count to receive is confirmed, then the full diver box: its size is not read until the
		// player info request.
		while (!Requested(before, "/user/presentbox/acquire/multiple/all/"))
			Tap("m_UiButton0", () => Requested(before, "/user/presentbox/acquire/multiple/all/") || PopupShown("common_popup_2btn(Clone)"));
		Assert.True(EngineHost.RunUntil(() => PopupShown("common_popup_1btn(Clone)"), 300));
		var paths = Paths(before);
		int list = paths.FindIndex(p => p.StartsWith("/user/presentbox/list/"));
		foreach (string refresh in new[] { "/user/profile/playerInfo/", "/bank/balances", "/user/diver/list/", "/user/item/list/" })
			Assert.InRange(paths.FindIndex(p => p.StartsWith(refresh)), 1, list);
		Assert.Equal(1000, SaveData.Data.GachaPoint);
		Tap("m_UiButton0", () => Count<present_list>() == 2 && Idle());
	}

	static void OpenShopAndBuyTheFirstProduct()
	{
		Tap("tab_shop", () => PopupShown("age_check_popup(Clone)"));
		Assert.Equal(5, Count<UIViewDCItem>());
		Tap("pos/btn_under", () => GameObject.Find("age_check_popup(Clone)") == null);
		Tap("btn_purchase#2", () => PopupShown("common_popup_2btn(Clone)"));
		Tap("pos/btn_yes", () => GameObject.Find("common_popup_2btn(Clone)") == null);
	}

	// From the shop tab, an under-age player buys the first product: the billing stand-in ends it
	// unpaid, the error shows and nothing is credited; the shop's back button opens the shop select.
	[Fact]
	public void AnUnpaidPurchaseShowsTheErrorAndCreditsNothing()
	{
		MenuTests.ReachHome();
		Assert.True(EngineHost.RunUntil(Idle, 300));
		int before = TestGame.Server.Requests.Count;
		OpenShopAndBuyTheFirstProduct();

		Assert.True(EngineHost.RunUntil(() => PopupShown("common_popup_1btn(Clone)"), 300));
		Assert.Equal(MessageData.Instance.Get("menu", "dc_error_net"), GameObject.Find("common_popup_1btn(Clone)/pos/title_txt").GetComponent<UILabel>().text);
		Assert.True(Requested(before, "/bank/transaction"));
		Assert.False(Requested(before, "/bank/purchase"));
		Assert.False(Requested(before, "/user/zero/currency/history/update/"));
		Assert.Equal(0, SaveData.Data.GiftPoint + SaveData.Data.BuyPoint);
		Assert.Equal(TransactionStatus.NONE, DataStore.ReadStatus());

		Tap("pos/btn_ok", () => GameObject.Find("common_popup_1btn(Clone)") == null);
		Tap("title/btn_back", () => GameObject.Find("menu_shop_select(Clone)") != null && Idle());
	}

	// A purchase that the test makes paid credits the balance, and the purchase is recorded on the
	// game's server with its group, serial and transaction.
	[Fact]
	public void APaidPurchaseCreditsTheBalanceAndRecordsTheHistory()
	{
		MenuTests.ReachHome();
		Assert.True(EngineHost.RunUntil(Idle, 300));
		// On an Android device's store, as a user of its own whose balance on the platform starts at
		// nothing.
		EngineHost.Platform = RuntimePlatform.Android;
		SaveData.Data.USER_ID = new System.Random().Next(100000, int.MaxValue);
		OpenIAB.TestSetPurchaseSucceeds("dream_drop_1");
		try
		{
			int before = TestGame.Server.Requests.Count;
			OpenShopAndBuyTheFirstProduct();

			Assert.True(EngineHost.RunUntil(() => PopupShown("shop_popup_06(Clone)"), 300));
			Assert.Equal(1, SaveData.Data.BuyPoint);
			Assert.Equal(0, SaveData.Data.GiftPoint);
			Assert.Matches("^/user/zero/currency/history/update/[^/]+/1/1/[0-9a-f]+$", Paths(before).Single(p => p.StartsWith("/user/zero/currency/history/update/")));
			Tap("pos/btn_ok", () => GameObject.Find("shop_popup_06(Clone)") == null && Idle());
		}
		finally
		{
			OpenIAB.TestSetPurchaseSucceeds("dream_drop_1", false);
		}
	}

	// The header's mission button opens the missions: the finished mission's reward is received
	// and the list shows what is left; the term missions' received list has its row.
	[Fact]
	public void AFinishedMissionsRewardIsReceivedAndTheTermListHasItsRow()
	{
		MenuTests.ReachHome();
		Assert.True(EngineHost.RunUntil(Idle, 300));
		Func<IEnumerable<string>> titles = () => UnityEngine.Object.FindObjectsOfType(typeof(UIViewMissionItem)).Cast<UIViewMissionItem>().Select(r => Label(r, "labelMissionTitle"));
		// The list scrolls in before its rows take a tap.
		Func<bool> shown = () => Idle() && !Live<MenuMission>().transform.Find("tweenScroll").GetComponent<UITweener>().enabled;
		Tap("btn_mission", () => titles().Count() == 2 && shown());
		Assert.Equal(new[] { "Log in", "Clear stage 2" }, titles());

		int before = TestGame.Server.Requests.Count;
		Tap("btn_mission_item#1", () => Requested(before, "/user/presentbox/list/") && PopupShown("mission_detail(Clone)"));
		Assert.EndsWith("/1", Paths(before).Single(p => p.StartsWith("/mission/normal/acquire/")));
		Tap("btn_mission_close", () => GameObject.Find("mission_detail(Clone)") == null && shown());
		Assert.Equal(new[] { "Clear stage 2" }, titles());

		Tap("btn_mission_mode", () => !titles().Any() && shown());
		Tap("btn_view_mode", () => titles().Any() && shown());
		Assert.Equal(new[] { "Draw the normal gacha" }, titles());
	}
}
