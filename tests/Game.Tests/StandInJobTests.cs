using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs that rest on what the engine, ad and server stand-ins give: a placeholder's tween, the
// app's pause, the debug setting, a rewarded video played to the end, and an image file from the
// server.
public class StandInJobTests
{
	// The next wave's background: the layer with the old picture shows and fades out, and the
	// tween that the manager hooked when it woke hides it at the end.
	[Fact]
	public void WaveBackgroundFadeLayerHidesWhenItsTweenEnds()
	{
		BattleHost.Start();
		Assert.True(EngineHost.RunUntil(() => BattleHost.Field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 600));
		var background = SingletonMonoBehaviour<GameFieldBackgroundManager>.Instance;
		GameObject layer = background.transform.Find("textureBgAnim").gameObject;

		background.SetWaveBg(0, false);

		Assert.True(layer.activeSelf);
		Assert.True(EngineHost.RunUntil(() => !layer.activeSelf, 120), "the fade layer stayed up");
	}

	// The app paused while the finger traces a chain: the battle hears it and drops the chain.
	[Fact]
	public void PauseWhileTracingDropsTheChain()
	{
		BattleHost.Start();
		GameFieldObject field = BattleHost.Field;
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 600));
		for (int x = 0; x < 3; x++) {
			BattleHost.Gems.ChangeBlock(x, 0, ELEMENT.RED, true);
		}
		BattleTests.Trace(field, 3);
		Assert.Equal(3, field.selList.Count);

		EngineHost.Pause(true);

		Assert.Empty(field.selList);
	}

	// With GAME_DEBUG_OPTION=1 the home screen shows its debug button, which opens MpDebugOption.
	[Fact]
	public void DebugSettingShowsTheHomeDebugButtonThatOpensTheDebugOptions()
	{
		Environment.SetEnvironmentVariable("GAME_DEBUG_OPTION", "1");
		try {
			MenuTests.ReachHome();
		} finally {
			Environment.SetEnvironmentVariable("GAME_DEBUG_OPTION", null);
		}
		// The home takes taps once the wait it sets when it shows (40 frames) is over.
		EngineHost.RunUntil(() => false, 60);

		Assert.True(Scenes.Tap("btn_debug"));
		Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene == "MpDebugOption", 300), "scene " + EngineHost.LoadedScene);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<DebugOption>());
	}

	// The dream box popup shows the box's banner, downloaded from the address the server's reply
	// gives; its yes button plays the box's video to the end, and the game asks the server for the
	// box's reward.
	[Fact]
	public void DreamBoxVideoPlayedToTheEndAsksTheServerForTheReward()
	{
		TestGame.Reset();
		Scenes.AddPersistent();
		TestGame.SetReply("game/dreambox/get", "{\"DREAM_BOX_LIST\":[{\"id\":7,\"box_media_id_android\":\"media\",\"box_spot_no_android\":3,"
			+ "\"box_banner_url\":\"{server}/banner/dreambox.png\",\"next_play_at\":0}]}");
		ServerClient sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.Request(ServerClient.SEQ.DREAM_BOX_ENTRANCE);
		Assert.True(EngineHost.RunUntil(() => !sc.IsBusy(), 600));
		int before = TestGame.Server.Requests.Count;

		// The popup as its prefab holds it, opened as PopupManager opens it.
		var popup = EngineHost.AddSceneComponent<DreamBoxPopup>(EngineHost.Placeholder("dreambox_popup"));
		popup.Open();
		UITexture banner = popup.transform.Find("banner").GetComponent<UITexture>();
		Assert.True(EngineHost.RunUntil(() => banner.mainTexture != null, 300), "no banner");
		Assert.Equal(3, banner.mainTexture.width);
		Assert.True(popup.GetComponent<AdstirVideoRewardHelper>().Loaded);

		popup.OnClickYesButton();

		Assert.True(EngineHost.RunUntil(() => TestGame.Server.Requests.Skip(before).Any(r => r.Path.StartsWith("/game/dreambox/play/")), 300), "no reward request");
		Assert.EndsWith("/7", TestGame.Server.Requests.Skip(before).First(r => r.Path.StartsWith("/game/dreambox/play/")).Path);
	}
}
