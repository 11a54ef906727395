using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	// The player's start: Logo hands over to MpTitle, whose first connection goes through the
	// stand-in server until the title shows its start button ("tap_switch" on title_root).
	[Fact]
	public void TitleConnectsAndWaitsForTheStartButton()
	{
		string data = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
		var server = Scenes.Start(data);
		try
		{
			bool ready = false;
			EngineHost.AnimatorParameterSet += (animator, name) =>
			{
				if (animator.gameObject.name == "title_root" && name == "tap_switch" && animator.GetBool(name))
					ready = true;
			};

			Assert.True(EngineHost.RunUntil(() => ready, 3000), "the title did not reach its start button; scene " + EngineHost.LoadedScene);
			Assert.Equal("MpTitle", EngineHost.LoadedScene);
			var paths = server.Requests.Select(r => r.Path).ToList();
			foreach (string api in new[] { "/config/maintenance", "/version/check", "/config/game", "/session/create/", "/accessToken/create/", "/session/login/" })
				Assert.Contains(paths, p => p.StartsWith(api));
		}
		finally
		{
			server.Stop();
			EngineHost.Reset();
			Directory.Delete(data, true);
		}
	}
}
