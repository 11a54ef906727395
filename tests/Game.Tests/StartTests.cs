using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	// The player's start: Logo hands over to MpTitle, whose first connection goes through the
	// stand-in server until the title shows its start button ("tap_switch" on title_root); the
	// button then takes a new player to the opening event.
	[Fact]
	public void TitleConnectsAndItsStartButtonLeadsANewPlayerToTheOpening()
	{
		TestGame.Reset();
		Scenes.PointAt(TestGame.Server.Url);
		int before = TestGame.Server.Requests.Count;
		Scenes.Begin();
		Func<bool> ready = TestGame.TitleReady();

		Assert.True(EngineHost.RunUntil(() => ready(), 3000), "the title did not reach its start button; scene " + EngineHost.LoadedScene);
		Assert.Equal("MpTitle", EngineHost.LoadedScene);
		var paths = TestGame.Server.Requests.Skip(before).Select(r => r.Path).ToList();
		foreach (string api in new[] { "/config/maintenance", "/version/check", "/config/game", "/session/create/", "/accessToken/create/", "/session/login/" })
			Assert.Contains(paths, p => p.StartsWith(api));

		Assert.True(Scenes.Tap("btn_start"));
		Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene != "MpTitle", 600), "the start button did not leave the title");
		Assert.Equal("MpEvent", EngineHost.LoadedScene);

		// With maintenance on, the first connection stops at the maintenance reply: the title shows
		// its notice, whose support button opens the reply's support page.
		TestGame.Reset();
		Scenes.Overlay(TestGame.Server, "maintenance");
		Scenes.Begin();
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<MaintenancePopup>()?.GetComponent<Animator>().GetBool("switch") == true, 600), "no maintenance notice");
		Assert.True(Scenes.Tap("btn_maintenance_cs"));
		Assert.EndsWith("/web/cs.html", EngineHost.OpenedUrls.Last());
	}
}
