using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests
{
	// The player's start up to the title's start button, on a fresh data folder (kept, when given),
	// with the reply folders laid over the server's own.
	static void ReachTitle(string dataPath = null, params string[] replies)
	{
		if (dataPath == null) {
			TestGame.Reset();
		} else {
			EngineHost.Reset();
			EngineHost.PersistentDataPath = dataPath;
			SaveData.Load();
			TestGame.Server.ClearOverrides();
		}
		foreach (string dir in replies) {
			Scenes.Overlay(TestGame.Server, dir);
		}
		Scenes.PointAt(TestGame.Server.Url);
		Scenes.Begin();
		System.Func<bool> ready = TestGame.TitleReady();
		Assert.True(EngineHost.RunUntil(() => ready() || FindObject<ButtonObject>("btn_yes") != null, 3000), "the title did not get ready; scene " + EngineHost.LoadedScene);
	}

	static T FindObject<T>(string name) where T : Component
	{
		return Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault(c => c.gameObject.name == name);
	}

	static string Label(string name)
	{
		UILabel label = FindObject<UILabel>(name);
		return label != null ? label.text : null;
	}

	static System.Collections.Generic.List<string> Labels(string name)
	{
		return Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().Where(l => l.gameObject.name == name).Select(l => l.text).ToList();
	}

	static bool Requested(int before, string path)
	{
		return TestGame.Server.Requests.Skip(before).Any(r => r.Path.StartsWith(path));
	}

	// Whether the screen's object was switched on ("switch"), from now on.
	static System.Func<bool> SwitchedOn(string name)
	{
		bool on = false;
		EngineHost.AnimatorParameterSet += (animator, parameter) => on |= animator.gameObject.name == name && parameter == "switch" && animator.GetBool("switch");
		return () => on;
	}

	static bool Idle()
	{
		return !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy();
	}

	static string Message(string id)
	{
		return SingletonMonoBehaviour<MessageData>.Instance.Get("menu", id);
	}

	// A new player's start downloads the config's patch zip from the server and unpacks it into the
	// storage folder under the tips screen; the done popup's OK goes on to the opening.
	[Fact]
	public void ANewPlayersStartDownloadsThePatchUnderTheTipsAndGoesOnAfterTheDonePopup()
	{
		ReachTitle(null, "download");
		int before = TestGame.Server.Requests.Count;
		var tips = SwitchedOn("download_tips_root");
		Assert.True(Scenes.Tap("btn_start"));
		Assert.True(EngineHost.RunUntil(() => Label("title_txt") == Message("title_download_ready_title"), 600), "no done popup");
		Assert.True(tips());

		Assert.Contains(TestGame.Server.Requests.Skip(before), r => r.Path == "/patch/hint_art.zip");
		Assert.True(File.Exists(Path.Combine(AssetFileManager.GetStoragePath(), "hint_01.png")));
		Assert.Contains("hint_art", SaveData.Data.patchFileList);
		Assert.Equal("MpTitle", EngineHost.LoadedScene);

		Assert.True(Scenes.Tap("btn_ok"));
		Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene == "MpEvent", 600), "the done popup did not lead on");
	}

	// A patch whose download is not a zip fails to unpack: the download still ends with the done
	// popup, and the patch is not counted as downloaded.
	[Fact]
	public void APatchThatIsNotAZipStillEndsTheDownload()
	{
		string replies = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(replies, "config"));
		string config = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "download", "config", "game.json"));
		File.WriteAllText(Path.Combine(replies, "config", "game.json"), config.Replace("patch/hint_art.zip", "banner/dreambox.png"));
		ReachTitle(null, "download", replies);
		Directory.Delete(replies, true);
		var log = new System.Collections.Generic.List<string>();
		EngineHost.Logged += (level, message) => log.Add(message);
		Assert.True(Scenes.Tap("btn_start"));
		Assert.True(EngineHost.RunUntil(() => Label("title_txt") == Message("title_download_ready_title"), 600), "no done popup");

		Assert.Contains("unzip error:hint_art", log);
		Assert.DoesNotContain("hint_art", SaveData.Data.patchFileList);
	}

	// A returning player's start asks first (cancel leaves the title waiting, OK starts), then the
	// download runs under the progress bar and the game goes on to the login bonus.
	[Fact]
	public void AReturningPlayersStartAsksBeforeTheDownloadAndShowsItsProgress()
	{
		ReachTitle(null, "returning", "download");
		int before = TestGame.Server.Requests.Count;
		SYVERIO_Title.InfoRoot info = Object.FindObjectOfType<SYVERIO_Title.InfoRoot>();
		Assert.True(Scenes.Tap("btn_start"));
		EngineHost.Frame();
		Assert.True(info.GetComponent<Animator>().GetBool("switch"));
		Assert.True(Scenes.Tap("btn_info_cancel"));
		EngineHost.RunUntil(() => false, 30);
		Assert.False(info.GetComponent<Animator>().GetBool("switch"));
		Assert.DoesNotContain(TestGame.Server.Requests.Skip(before), r => r.Path.StartsWith("/patch/"));

		Assert.True(Scenes.Tap("btn_start"));
		EngineHost.Frame();
		var bar = SwitchedOn("download_root");
		Assert.True(Scenes.Tap("btn_info_ok"));
		Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene == "MpLogin", 900), "the download did not go on; scene " + EngineHost.LoadedScene);
		Assert.True(bar());
		Assert.Contains(TestGame.Server.Requests.Skip(before), r => r.Path == "/patch/hint_art.zip");
		Assert.True(SaveData.Data.isFirstDownloadComplete);
	}

	static string PlayDataFile { get { return Path.Combine(Application.persistentDataPath, "PlayData.dat"); } }

	// A battle on stage 1 saves its play data at the first input (the autosave), as a battle left
	// by a closed app does; the data folder is returned.
	static string InterruptedBattle()
	{
		BattleHost.Start();
		Assert.True(EngineHost.RunUntil(() => File.Exists(PlayDataFile), 1200), "the battle saved no play data");
		SaveData.Save();
		return Application.persistentDataPath;
	}

	// "No" reports the abandoned play and deletes the play file, so the popup does not come back and
	// the start button gets ready.
	[Fact]
	public void NoToTheResumeSendsThePulloutAndTheTitleGoesOn()
	{
		ReachTitle(InterruptedBattle());
		int before = TestGame.Server.Requests.Count;
		System.Func<bool> ready = TestGame.TitleReady();

		Assert.True(Scenes.Tap("btn_no"));
		Assert.True(EngineHost.RunUntil(() => ready(), 600), "the start button did not get ready");
		Assert.Contains(TestGame.Server.Requests.Skip(before), r => r.Path.StartsWith("/game/pullout/"));
		Assert.False(File.Exists(PlayDataFile));
		Assert.Null(FindObject<ButtonObject>("btn_yes"));
	}

	// An event left mid-way (its resume point and play file, as the event manager saves them when
	// the app goes to the background) is resumed in MpEvent, and plays on to its battle.
	[Fact]
	public void TheTitleResumesAnInterruptedEventInMpEvent()
	{
		BattleHost.Start();
		SaveData.Data.resumeEvent = "dive_000";
		SingletonMonoBehaviour<GameSystem>.Instance.playData.WriteEventResumeData();
		SingletonMonoBehaviour<GameSystem>.Instance.playData.Suspend();
		SaveData.Save();
		ReachTitle(Application.persistentDataPath);
		Assert.Equal(Message("title_event_resume_title"), Label("title_txt"));

		Assert.True(Scenes.Tap("btn_yes"));
		Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene == "MpEvent", 900), "no event scene; scene " + EngineHost.LoadedScene);
		EventManager events = SingletonMonoBehaviour<EventManager>.Instance;
		Assert.True(EngineHost.RunUntil(() => events.GetCurrentEventData() != null && events.GetCurrentEventData().id == "dive_001", 600), "the event did not play on");
		Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene == "MpStage", 600), "the event did not end in its battle");
	}

	// Text typed into an input field through the player's input.
	static void Type(string field, string text)
	{
		var input = new HostInput();
		input.Add("--type", field + "=" + text + "@0");
		input.Step(0);
	}

	// The transfer popup from the title's menu: the code and password typed and sent.
	static void SendTransfer(string code, string password)
	{
		Assert.True(Scenes.Tap("btn_support"));
		Assert.True(Scenes.Tap("btn_01"));
		Type("id_input/input_txt", code);
		Type("pass_input/input_txt", password);
		Assert.True(Scenes.Tap("btn_yes"));
	}

	// The typed code and password go with the transfer request; the reply's new session is written
	// to the session file, and the title, loaded again, logs in with it.
	[Fact]
	public void ATransferWithTheTypedCodeLogsInToTheNewSession()
	{
		ReachTitle();
		int before = TestGame.Server.Requests.Count;
		bool reloaded = false;
		EngineHost.SceneLoadRequested += scene => reloaded |= scene == "MpTitle";
		SendTransfer("ABC123", "pw99");
		Assert.True(EngineHost.RunUntil(() => reloaded && Requested(before, "/session/login/session2@"), 900), "the title did not log in again");

		var paths = TestGame.Server.Requests.Skip(before).Select(r => r.Path).ToList();
		Assert.Contains(paths, p => p.StartsWith("/user/transfer/session1@") && p.Contains("/ABC123/pw99/"));
		Assert.Equal("session2", File.ReadAllText(SingletonMonoBehaviour<ServerClient>.Instance.SessionDataPath).Trim());
		Assert.Contains(paths, p => p == "/accessToken/create/session2");
	}

	// A wrong code or password (-1301) shows its message; after OK the popups close and the title
	// still starts.
	[Fact]
	public void AFailedTransferShowsItsErrorAndTheTitleStillStarts()
	{
		ReachTitle();
		TestGame.SetReply("user/transfer", "{\"RESULT\": -1301}");
		SendTransfer("ABC123", "bad");
		Assert.True(EngineHost.RunUntil(() => Label("txt") == Message("title_error_txt_1301"), 600), "no error popup");

		Assert.True(Scenes.Tap("btn_ok"));
		Assert.True(Scenes.Tap("btn_no"));
		Assert.True(Scenes.Tap("btn_close"));
		Assert.True(Scenes.Tap("btn_start"));
		Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene == "MpEvent", 600), "the title did not start");
		Assert.Equal("session1", SingletonMonoBehaviour<ServerClient>.Instance.SESSION_ID);
	}

	// A returning player's title menu issues a transfer code for the typed password and shows the
	// reply's code and expiry.
	[Fact]
	public void TheTitleIssuesATransferCodeForTheTypedPassword()
	{
		ReachTitle(null, "returning");
		int before = TestGame.Server.Requests.Count;
		Assert.True(Scenes.Tap("btn_support"));
		Assert.True(Scenes.Tap("btn_05"));
		Type("group/id_input/input_txt", "pw77");
		Assert.True(Scenes.Tap("group/btn_yes"));
		Assert.True(EngineHost.RunUntil(() => Labels("input_txt").Contains("TC1234"), 600), "no transfer code shown");

		Assert.Contains(TestGame.Server.Requests.Skip(before), r => r.Path.StartsWith("/user/transfer/update/password/session1@") && r.Path.EndsWith("/pw77"));
		var labels = Labels("input_txt");
		Assert.Contains("pw77", labels);
		Assert.Contains(SingletonMonoBehaviour<ServerClient>.Instance.GetTimeString(1893456000000), labels);
	}

	// The menu's transfer screen (the option menu's ninth row) issues a code for the typed password
	// and shows it.
	[Fact]
	public void TheMenusTransferScreenIssuesATransferCode()
	{
		MenuTests.ReachHome();
		int before = TestGame.Server.Requests.Count;
		SendTransferPassword("pw88");
		Assert.True(EngineHost.RunUntil(() => Labels("input_txt").Contains("TC1234"), 600), "no transfer code shown");
		Assert.Contains(TestGame.Server.Requests.Skip(before), r => r.Path.StartsWith("/user/transfer/update/password/") && r.Path.EndsWith("/pw88"));
	}

	// Opens the menu's transfer screen and sends the typed password.
	static void SendTransferPassword(string password)
	{
		Assert.True(Scenes.Tap("btn_menu"));
		Assert.True(EngineHost.RunUntil(() => !Menu.MenuSubRoot.IsMoveMenu(), 300));
		Assert.True(Scenes.Tap("menu_option_list(Clone)#9"));
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<MenuDataTransferRoot>() != null && !Menu.MenuSubRoot.IsMoveMenu(), 300), "no transfer screen");
		EngineHost.Frame();
		Type("input/input_txt", password);
		Assert.True(Scenes.Tap("pos/btn_ok"));
	}

	// A code that the server fails to issue shows the network error on the menu's transfer screen,
	// not the code popup.
	[Fact]
	public void TheMenusTransferScreenShowsTheErrorWhenNoCodeIsIssued()
	{
		MenuTests.ReachHome();
		TestGame.SetReply("user/transfer/update/password", "{\"RESULT\": -1}");
		SendTransferPassword("pw88");
		Assert.True(EngineHost.RunUntil(() => Label("txt") == Message("dt_error_net"), 600), "no error popup");
		Assert.Null(GameObject.Find("option_transfer_popup(Clone)"));
	}

	// With the link on in the config, opening the title's menu fetches the link's URLs; its
	// transfer button opens the transfer URL, and the app brought back by the link's URL scheme
	// sends the mapping (the register request) and the transfer, which logs in to the new session.
	[Fact]
	public void TheGallerexLinkOpensItsUrlAndTheUrlSchemeSendsRegisterAndTransfer()
	{
		ReachTitle(null, "gallerex");
		int before = TestGame.Server.Requests.Count;
		Assert.True(Scenes.Tap("btn_support"));
		Assert.True(EngineHost.RunUntil(Idle, 300));
		Assert.Contains(TestGame.Server.Requests.Skip(before), r => r.Path.StartsWith("/gallerex/connect/url/session1@"));
		Assert.True(Scenes.Tap("btn_07"));
		Assert.EndsWith("/web/gallerex_transfer.html", EngineHost.OpenedUrls.Last());

		var input = new HostInput();
		input.Add("--resume", "UrlSchemeQuery=mp=MAP1@0");
		input.Step(0);
		Assert.True(EngineHost.RunUntil(() => Label("title_txt") == Message("ms_title_gallerex_connect_mapping"), 300), "no mapping result");
		Assert.Contains(TestGame.Server.Requests.Skip(before), r => r.Path.StartsWith("/gallerex/connect/register/") && r.Body.Contains("MAP1"));
		Assert.True(Scenes.Tap("btn_ok"));

		bool reloaded = false;
		EngineHost.SceneLoadRequested += scene => reloaded |= scene == "MpTitle";
		input.Add("--resume", "UrlSchemeQuery=tr=TR1@1");
		input.Step(1);
		Assert.True(EngineHost.RunUntil(() => reloaded && Requested(before, "/session/login/session3@"), 900), "the title did not log in again");
		Assert.Contains(TestGame.Server.Requests.Skip(before), r => r.Path.StartsWith("/gallerex/connect/transfer/") && r.Body.Contains("TR1"));
	}

	// The title's menu: the cache clear deletes the unpacked patch files and lists the config's
	// patches for download again; eco mode records the low-spec flag; the support page posts the
	// support details (enable_cs_detail on) and opens the config's support address.
	[Fact]
	public void TheTitlesMenuClearsTheCacheSetsEcoModeAndOpensTheSupportPage()
	{
		ReachTitle(null, "utilities");
		Directory.CreateDirectory(AssetFileManager.GetStoragePath());
		File.WriteAllText(Path.Combine(AssetFileManager.GetStoragePath(), "hint_01.png"), "");
		SaveData.Data.patchFileList.Add("hint_art");
		int before = TestGame.Server.Requests.Count;
		Assert.True(Scenes.Tap("btn_support"));
		Assert.True(Scenes.Tap("btn_02"));
		Assert.True(Scenes.Tap("btn_yes"));
		Assert.False(Directory.Exists(AssetFileManager.GetStoragePath()));
		Assert.Empty(SaveData.Data.patchFileList);

		Assert.False(SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC));
		Assert.True(Scenes.Tap("btn_04"));
		Assert.True(Scenes.Tap("btn_eco"));
		Assert.True(SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC));

		Assert.True(Scenes.Tap("btn_03"));
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<WebViewController>() != null, 300), "no support page");
		Assert.Contains("savedata=", TestGame.Server.Requests.Skip(before).Single(r => r.Path.StartsWith("/cs/detail/set/session1@")).Body);
		Assert.EndsWith("/web/cs.html", EngineHost.OpenedUrls.Last());
		EngineHost.RunUntil(() => false, 60);
		Assert.True(Scenes.Tap("webview(Clone)/pos/btn_close"));
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<WebViewController>() == null, 120), "the support page did not close");
	}

	// With terms in the config, the start button opens the terms page; accepting records the terms
	// and the start button then starts the game.
	[Fact]
	public void TheTermsPageOpensAndItsAcceptLetsTheGameStart()
	{
		ReachTitle(null, "utilities");
		Assert.True(Scenes.Tap("btn_start"));
		EngineHost.Frame();
		Assert.EndsWith("/web/tos.html", EngineHost.OpenedUrls.Last());
		Assert.Equal("MpTitle", EngineHost.LoadedScene);

		Assert.True(Scenes.Tap("webview_2btn(Clone)/pos/btn0"));
		Assert.True(SaveData.IsActivateTOS("tos.html"));
		EngineHost.RunUntil(() => false, 20);
		Assert.True(Scenes.Tap("btn_start"));
		Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene == "MpEvent", 600), "the game did not start");
	}

	// The back key on the title opens the quit popup: no returns to the title, yes quits.
	[Fact]
	public void TheBackKeyAsksToQuitNoReturnsAndYesQuits()
	{
		ReachTitle();
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		Assert.Equal(Message("app_end_yn"), Label("txt"));
		Assert.True(Scenes.Tap("btn_no"));
		EngineHost.RunUntil(() => false, 5);
		Assert.False(EngineHost.QuitRequested);
		Assert.Null(FindObject<ButtonObject>("btn_no"));

		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		Assert.True(Scenes.Tap("btn_yes"));
		Assert.True(EngineHost.RunUntil(() => EngineHost.QuitRequested, 60), "the game did not quit");
	}

	// A new player's start plays the opening, then the tutorial's battle: the tutorial is not
	// skipped, the event's steps load TutorialEvent (preset gems, then three red cells lit with a
	// pointer), the chain traced along the lit cells clears them and wins the battle, and the
	// clear tells the server the tutorial's battle is done before the result. After the result's
	// pages the tutorial's clear event leads into the gacha's opening (op_gacha), which opens the
	// menu on the gacha screen and lights the tutorial gacha's buttons (TutorialButton); the
	// single draw plays the tutorial gacha and records it (bTutorialGacha), and after its result
	// the event ends on the quest map, which records the first tutorial's end (bFirstTutorialEnd).
	// Nothing throws on the way (the tutorial stage's field names its background images).
	[Fact]
	public void TheTutorialRunsFromTheOpeningThroughItsBattleAndGachaToTheMap()
	{
		ReachTitle();
		int before = TestGame.Server.Requests.Count;
		var events = new System.Collections.Generic.List<string>();
		var thrown = new System.Collections.Generic.List<string>();
		EngineHost.Logged += (level, message) => {
			if (message.StartsWith("Event: ")) events.Add(message.Split(' ')[1]);
			if (level == "Exception") thrown.Add(message);
		};
		Assert.True(Scenes.Tap("btn_start"));
		Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene == "MpStage" && Object.FindObjectOfType<PopupInGame2Btn>() != null, 1500), "no tutorial battle");
		// The machine's free memory is no low one's: the battle keeps the title's normal mode.
		Assert.False(SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC));
		// The opening's steps, read from the event master and started by MpEvent's root, end with
		// the jump to the battle.
		Assert.Equal(new[] { "op_000", "op_001", "op_002" }, events.TakeWhile(e => e.StartsWith("op_")));
		Assert.Equal(Message("tutorial_skip_popup"), Label("labelMessage"));
		Assert.True(Scenes.Tap("buttonNo"));

		GameFieldObject field = BattleHost.Field;
		Assert.True(EngineHost.RunUntil(() => field.HilightBlocks.Count == 3 && field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 900), "no lit cells");
		Assert.NotNull(Object.FindObjectOfType<TutorialEvent>());
		Assert.True(SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent);
		var input = new HostInput();
		input.Add("--drag", "2,4:2,5:2,6@0");
		for (int frame = 0; frame < 8; frame++) {
			input.Step(frame);
			EngineHost.Frame();
		}
		Assert.True(EngineHost.RunUntil(() => FindObject<ButtonObject>("GameClear(Clone)") != null, 900), "the battle was not won");
		Assert.Empty(field.HilightBlocks);
		Assert.False(Requested(before, "/game/tutorial/update/"));

		Assert.True(Scenes.Tap("GameClear(Clone)"));
		Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene == "MpResult", 600), "no result");
		Assert.True(Requested(before, "/game/tutorial/update/session1@"));
		Assert.Equal(1, SaveData.SelectStageNo);
		var pages = new System.Collections.Generic.List<string>();
		ResultRoot root = null;
		while (EngineHost.LoadedScene == "MpResult") {
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene != "MpResult" || ((root = Object.FindObjectOfType<ResultRoot>()) != null
				&& root.ResultList.Count > 0 && !pages.Contains(root.ResultList[0].name) && !root.IsMoveResult() && !ButtonObject.IsLock()), 600), "a result page did not come");
			if (EngineHost.LoadedScene == "MpResult") {
				pages.Add(root.ResultList[0].name);
				Assert.True(Scenes.Tap(pages.Last()));
			}
		}

		EventManager eventManager = SingletonMonoBehaviour<EventManager>.Instance;
		Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene == "MpMenu" && eventManager.EventEnd != null
			&& eventManager.EventEnd.Target is TutorialButton, 900), "no tutorial step on the gacha screen");
		Assert.Equal(new[] { "clear_tutorial_000", "op_gacha_000", "op_gacha_001" }, events.SkipWhile(e => !e.StartsWith("clear_")));
		Assert.True(eventManager.canTapTutorialButtons);
		Assert.NotNull(Object.FindObjectOfType<GachaRoot>());
		Assert.False(SaveData.Data.bFirstTutorialEnd || SaveData.Data.bTutorialGacha);

		// The server records the draw: the profile that the draw asks for says so.
		string profile = File.ReadAllText(Path.Combine(GameServer.GallerexPlatform.RepliesPath, "user/profile.json"));
		TestGame.SetReply("user/profile", profile.Replace("\"tutorial_flag\": 0", "\"tutorial_flag\": 1"));
		Assert.True(Scenes.Tap("4001/buttons/twobuttons/button0"));
		Assert.True(EngineHost.RunUntil(() => SaveData.Data.bTutorialGacha, 300), "the tutorial gacha was not recorded");
		Assert.Contains(TestGame.Server.Requests.Skip(before), r => r.Path.StartsWith("/gacha/play/session1@") && r.Path.EndsWith("/4001/1/0"));
		Assert.True(eventManager.IsActive());

		EngineHost.RunUntil(() => false, 60);
		Assert.True(Scenes.Tap("prd_gacha_01(Clone)"));
		EngineHost.RunUntil(() => false, 60);
		Assert.True(Scenes.Tap("result_get_diver(Clone)"));
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<MenuStageSelect>() != null && !eventManager.IsActive() && !ButtonObject.IsLock(), 600), "the tutorial did not end on the map");
		Assert.True(SaveData.Data.bFirstTutorialEnd && SaveData.Data.bTutorialGacha && !SaveData.Data.bTutorialEnd);
		Assert.Empty(thrown);
	}
}
