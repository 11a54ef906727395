// The debug options, the analytics and ads, and the images that the server's replies name, through
// the player's scenes.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DebugTests
{
	// What the game logs (Debug.Log) while it runs, the battle's start included.
	static string Logged(Action run)
	{
		TextWriter console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(TextWriter.Synchronized(log));
		try {
			run();
		} finally {
			Console.SetOut(console);
		}
		return log.ToString();
	}

	// The debug options' buttons: the tutorial skip is kept in the prefs, the session manager backs
	// up the live save and session files, and the stages' auto-clear starts with the first stage.
	[Fact]
	public void DebugOptionsSkipTheTutorialBackUpTheSessionAndStartTheAutoClear()
	{
		Environment.SetEnvironmentVariable("GAME_DEBUG_OPTION", "1");
		try {
			MenuTests.ReachHome();
			EngineHost.RunUntil(() => false, 60);
			Assert.True(Scenes.Tap("btn_debug"));
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene == "MpDebugOption", 300));
			// The scene's buttons take their handlers as they start.
			EngineHost.Frame();
			int before = TestGame.Server.Requests.Count;

			Assert.True(Scenes.Tap("btn_skip_tutorial"));
			Assert.True(Scenes.Tap("btn_session_manager"));
			Assert.True(Scenes.Tap("btn_session2"));
			Assert.True(Scenes.Tap("btn_clear_stage"));

			Assert.True(DebugOption.TutorialSkip);
			Assert.Equal(1, PlayerPrefs.GetInt("DevelopTutorialSkip", 0));
			string backup = Application.persistentDataPath + "/." + ServerClient.serverEnvironment + "/";
			string session = SingletonMonoBehaviour<ServerClient>.Instance.SESSION_ID;
			Assert.True(File.Exists(backup + "SaveData.dat." + ServerClient.serverEnvironment + "." + session));
			Assert.True(File.Exists(backup + "SessionData.dat." + ServerClient.serverEnvironment + "." + session));
			Assert.True(EngineHost.RunUntil(() => TestGame.Server.Requests.Skip(before).Any(r => r.Path.StartsWith("/game/start/")), 60));
			Assert.EndsWith("/1", TestGame.Server.Requests.Skip(before).First(r => r.Path.StartsWith("/game/start/")).Path);
		} finally {
			Environment.SetEnvironmentVariable("GAME_DEBUG_OPTION", null);
			DebugOption.TutorialSkip = false;
		}
	}

	// In battle the debug manager hides its own object as it starts; with the debug setting its
	// controls set the party's HP from the slider (at its top, 10000 and one), heal it, move the
	// wave up (to the stage's last, the first here) and restart the stage.
	[Fact]
	public void BattleDebugControlsWorkWithTheDebugSetting()
	{
		BattleHost.Start();
		GameFieldObject field = BattleHost.Field;
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 600));
		DiverManager party = field.diverManager.diver_manager;
		Assert.False(Scenes.Tap("btn_heal_hp"));
		SingletonMonoBehaviour<ServerClient>.Instance.DebugOption = true;

		Assert.True(Scenes.Tap("btn_set_hp"));
		Assert.Equal(10001, party.MaxHitpoint);
		party.Hitpoint = 5;
		Assert.True(Scenes.Tap("btn_heal_hp"));
		Assert.Equal(10001, party.Hitpoint);
		Assert.True(Scenes.Tap("btn_wave_add"));
		Assert.True(Scenes.Tap("btn_wave_change"));
		Assert.Equal(GameFieldObject.GAME_STATUS.ENEMY_WAVE_END, field.GameStatus);
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 600));
		Assert.Equal(0, field.enemy_manager.EnemyWaveCount);
		Assert.True(Scenes.Tap("btn_stage_restart"));
		Assert.Equal(GameFieldObject.GAME_STATUS.NONE, field.GameStatus);
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 600));
	}

	// In production the start sequence preloads the tabs' Tapjoy placements and each tab shows its
	// own; the analytics follow the stage info (here episode 2's, from the map) and send the
	// player's cohorts; then the battle's start is tracked.
	[Fact]
	public void AnalyticsFollowTheStageInfoAndTrackTheBattlesStart()
	{
		ServerClient.serverEnvironment = Constant.ServerEnvironment.Production;
		try {
			string menu = Logged(() => {
				MenuTests.ReachHome();
				Assert.True(Scenes.Tap("tab_quest"));
				Assert.True(EngineHost.RunUntil(() => !Menu.MenuSubRoot.IsMoveMenu() && !ButtonObject.ButtonLockEvent, 300));
				Assert.False(SCAPI_Analystycs.enable);
				Assert.True(Scenes.Tap("btn_episode2"));
				Assert.True(EngineHost.RunUntil(() => SCAPI_Analystycs.enable, 300));
			});
			Assert.Contains("[Tapjoy] ShowContent open_map", menu);
			Assert.Contains("[Tapjoy] SetUserID " + SCAPI_UserProfile.Data.USER_PROFILE.user_id, menu);
			Assert.Contains("[Tapjoy] SetUserLevel " + SCAPI_UserProfile.Data.USER_PROFILE.rank, menu);

			string battle = Logged(() => {
				BattleHost.Start();
				Assert.True(EngineHost.RunUntil(() => BattleHost.Field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 600));
			});
			Assert.Contains("[Tapjoy] TrackEvent Play Start 1", battle);
			Assert.Contains("[Adjust] trackEvent YOUR_EVENT_TOKEN_START_NORMAL", battle);
		} finally {
			ServerClient.serverEnvironment = Constant.ServerEnvironment.Localhost;
			SCAPI_Analystycs.enable = false;
		}
	}

	// The home's banner that the banner list names is downloaded from the server into the cache,
	// kept by its type and name; back on the home screen it comes from the cache, with no second
	// download.
	[Fact]
	public void HomeBannerIsDownloadedOnceAndThenTakenFromTheCache()
	{
		MenuTests.ReachHome("banners");
		Func<UITexture> banner = () => GameObject.Find("banner_list_home(Clone)")?.GetComponent<UITexture>();
		Func<int> downloads = () => TestGame.Server.Requests.Count(r => r.Path == "/banner/home.png");
		Assert.True(EngineHost.RunUntil(() => banner()?.mainTexture != null, 300), "no banner");
		Assert.Equal(4, banner().mainTexture.width);
		Assert.True(File.Exists(Application.temporaryCachePath + "/Banner/home.png"));
		Assert.Equal(1, downloads());

		Assert.True(Scenes.Tap("tab_quest"));
		Assert.True(EngineHost.RunUntil(() => banner() == null && !Menu.MenuSubRoot.IsMoveMenu(), 300));
		Assert.True(Scenes.Tap("tab_home"));

		Assert.True(EngineHost.RunUntil(() => banner()?.mainTexture != null, 300), "no banner again");
		Assert.Equal(1, downloads());
		Assert.True(EngineHost.RunUntil(() => !Menu.MenuSubRoot.IsMoveMenu() && !ButtonObject.ButtonLockEvent, 300));
	}
}
