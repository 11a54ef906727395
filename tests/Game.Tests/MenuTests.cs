using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	// A returning player (the server's "returning" replies: stages cleared, tutorial gacha drawn)
	// taps the title's start button (after what atTitle does there), closes the day's login bonus,
	// and closes the notice page that the home screen opens; the scenes loaded on the way are
	// returned. Reply folders beside the player (such as "cropro") are laid over the returning
	// player's.
	internal static List<string> ReachHome(params string[] overlays)
	{
		return ReachHome(null, overlays);
	}

	internal static List<string> ReachHome(Action atTitle, params string[] overlays)
	{
		TestGame.Reset();
		Scenes.Overlay(TestGame.Server, "returning");
		foreach (string dir in overlays)
			Scenes.Overlay(TestGame.Server, dir);
		Scenes.PointAt(TestGame.Server.Url);
		var scenes = new List<string>();
		Scenes.Begin();
		EngineHost.SceneLoadRequested += scenes.Add;
		Func<bool> ready = TestGame.TitleReady();
		Assert.True(EngineHost.RunUntil(() => ready(), 3000), "the title did not reach its start button");
		atTitle?.Invoke();
		Assert.True(Scenes.Tap("btn_start"));
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("btn_ok") != null, 1500), "no login bonus; scene " + EngineHost.LoadedScene);
		Assert.Equal("MpLogin", EngineHost.LoadedScene);
		Assert.True(Scenes.Tap("btn_ok"));
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<WebViewController>() != null && !MenuSubRoot.MPopup.bPopMove, 1500), "no notice page; scene " + EngineHost.LoadedScene);
		Assert.True(Scenes.Tap("webview_close"));
		Assert.True(EngineHost.RunUntil(() => !Menu.MenuSubRoot.IsMoveMenu() && !Menu.MenuSubRoot.IsPopupActive() && !ButtonObject.ButtonLockEvent, 300));
		return scenes;
	}

	[Fact]
	public void AReturningPlayerGetsTheDaysLoginBonusAndReachesTheHomeScreen()
	{
		int before = TestGame.Server.Requests.Count;
		var scenes = ReachHome();

		Assert.Equal(new[] { "MpTitle", "MpLogin", "MpMenu" }, scenes.SkipWhile(s => s != "MpTitle").Where(s => s != "MpEmpty"));
		Assert.Equal(1, SaveData.Data.LoginBonusCount);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<MenuHomeRoot>());
		var paths = TestGame.Server.Requests.Skip(before).Select(r => r.Path).ToList();
		foreach (string api in new[] { "/config/gamedata/login_bonus_item/", "/notice/list/mq", "/mission/normal/list/" })
			Assert.True(paths.Any(p => p.StartsWith(api)), api);
	}

	// The footer's tabs and the header's menu button open their screens from the screens' prefabs,
	// and the screens ask the server for what they show (the shop: the purchase history, then the
	// store's products).
	[Theory]
	[InlineData("tab_quest", typeof(MenuStageSelect), "/game/ranking/list/get/")]
	[InlineData("tab_diver", typeof(MenuDiverRoot), null)]
	[InlineData("tab_gacha", typeof(GachaRoot), "/gacha/get/list/")]
	[InlineData("tab_shop", typeof(MenuDCShopRoot), "/user/zero/currency/history/check/")]
	[InlineData("btn_menu", typeof(MenuMenuSelect), null)]
	public void AMenuButtonOpensItsScreen(string button, Type screen, string api)
	{
		ReachHome();
		int before = TestGame.Server.Requests.Count;

		Assert.True(Scenes.Tap(button));
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType(screen) != null, 300), button + " did not open " + screen.Name);
		Assert.True(EngineHost.RunUntil(() => !Menu.MenuSubRoot.IsMoveMenu(), 300));
		Assert.Null(UnityEngine.Object.FindObjectOfType<MenuHomeRoot>());
		if (api != null)
			Assert.Contains(TestGame.Server.Requests.Skip(before), r => r.Path.StartsWith(api));
	}
}
