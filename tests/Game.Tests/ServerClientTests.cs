using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

// The game server's calls through ServerClient's queue, as the title, the stage start and the
// master data load make them, on the stand-in server.
public class ServerClientTests
{
	readonly ServerClient sc;
	readonly int earlierRequests;

	public ServerClientTests()
	{
		TestGame.Reset();
		earlierRequests = TestGame.Server.Requests.Count;
		sc = new GameObject("ServerClient").AddComponent<ServerClient>();
	}

	void Run()
	{
		Assert.True(EngineHost.RunUntil(() => !sc.IsBusy(), 600));
	}

	// The paths this test sent.
	string[] Paths()
	{
		return TestGame.Server.Requests.Skip(earlierRequests).Select(r => r.Path).ToArray();
	}

	[Fact]
	public void SessionChainsToTokenThenLoginUsesBoth()
	{
		sc.Request(ServerClient.SEQ.SESSION);
		Run();
		Assert.False(sc.IsError());
		Assert.Equal("session1", sc.SESSION_ID);
		Assert.Equal("token0", sc.ACCESS_TOKEN);
		Assert.Equal("session1", File.ReadAllText(sc.SessionDataPath).Trim());
		Assert.Contains("/accessToken/create/session1", Paths());

		sc.Request(ServerClient.SEQ.LOGIN);
		Run();
		Assert.False(sc.IsError());
		Assert.Equal(1, SCAPI_Login.Data.USER_ID);
		Assert.Contains(Paths(), p => p.StartsWith("/session/login/session1@token0/"));
		// The login reply's new token replaces the one the token call gave.
		Assert.StartsWith("token", sc.ACCESS_TOKEN);
		Assert.NotEqual("token0", sc.ACCESS_TOKEN);
	}

	[Fact]
	public void ErrorResultStopsTheChainAndDropsTheQueue()
	{
		TestGame.SetReply("session/create", "{\"RESULT\":-9999}");
		sc.Request(ServerClient.SEQ.SESSION);
		sc.Request(ServerClient.SEQ.LOGIN);
		Run();

		Assert.True(sc.IsError());
		Assert.Equal(-9999, sc.ErrorCode);
		Assert.Equal("", sc.SESSION_ID);
		Assert.False(File.Exists(sc.SessionDataPath));
		Assert.DoesNotContain(Paths(), p => p.StartsWith("/accessToken/") || p.StartsWith("/session/login/"));

		// The next request starts clean.
		sc.Request(ServerClient.SEQ.CONFIG);
		Assert.False(sc.IsError());
		Run();
		Assert.False(sc.IsError());
	}

	// An HTTP error reaches the API's OnHttpError, and the request is sent once more before it
	// fails: the score log, when the server finds its body too large (413), is sent again with the
	// play log cut to its first 99 turns.
	[Fact]
	public void HttpErrorReachesOnHttpErrorThenSendsOnceMore()
	{
		// The battle's field, standing still: only its play log is read. Made outside the battle
		// scene, its Awake stops early (logged); its timings read the scene's TimeScaleController.
		EngineHost.AddSceneComponent<TimeScaleController>(EngineHost.Placeholder("TimeScaleController"));
		GameFieldObject field = new GameObject("GameFieldObject").AddComponent<GameFieldObject>();
		field.enabled = false;
		for (int i = 0; i < 150; i++) {
			field.PlayLog.turnLog.Add(new SYVERIO.Log.Turn());
		}
		TestGame.Server.SetStatus("log/client/score", 413);
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("session_id", "session1");
		param.Add("stage_score_history", JsonMapper.ToJson(field.PlayLog));
		sc.Request(ServerClient.SEQ.SPECIAL_RANKING_SCORE_LOG, param);
		sc.Request(ServerClient.SEQ.CONFIG);
		Run();

		Assert.Equal(99, field.PlayLog.turnLog.Count);
		string[] bodies = TestGame.Server.Requests.Skip(earlierRequests).Where(r => r.Path == "/log/client/score/").Select(r => r.Body).ToArray();
		Assert.Equal(2, bodies.Length);
		// param is the request's own body, rebuilt by OnHttpError.
		Assert.Contains("stage_score_history=" + WWW.EscapeURL(param["stage_score_history"]), bodies[1]);
		Assert.NotEqual(bodies[0], bodies[1]);
		Assert.True(sc.IsError());
		Assert.True(sc.AppConnectError);
		Assert.DoesNotContain("/config/game", Paths());
	}

	[Fact]
	public void KeptSessionGoesStraightToToken()
	{
		// The session file an earlier run kept, read as the client starts.
		File.WriteAllText(sc.SessionDataPath, "kept1\n");
		sc.Init();
		Assert.Equal("kept1", sc.SESSION_ID);

		sc.StartSequence();
		Assert.True(EngineHost.RunUntil(() => Paths().Any(p => p.StartsWith("/session/login/")), 600));
		Assert.Contains("/accessToken/create/kept1", Paths());
		Assert.DoesNotContain(Paths(), p => p.StartsWith("/session/create"));
	}

	// What the title reads from the config: the terms page, the account link switch and the
	// support page.
	[Fact]
	public void TitleConfigIsRead()
	{
		TestGame.SetReply("config/game", "{\"GAME_CONFIG\":{\"tos_base_url\":\"http://127.0.0.1/tos/\",\"tos_name\":\"tos_3\",\"enableGallerexConnect\":1,\"webview_url_cs\":\"http://127.0.0.1/cs\"},\"PATCH_FILE_LIST\":[]}");
		sc.Request(ServerClient.SEQ.CONFIG);
		Run();

		Assert.False(sc.IsError());
		SCAPI_Config._GAME_CONFIG config = SCAPI_Config.Data.GAME_CONFIG;
		Assert.Equal("http://127.0.0.1/tos/", config.tos_base_url);
		Assert.Equal("tos_3", config.tos_name);
		Assert.Equal(1, config.enableGallerexConnect);
		Assert.Equal("http://127.0.0.1/cs", config.webview_url_cs);
	}

	// As the battle joins them (GameFieldObject): a ranking stage (type 3) scores with the ranking
	// start's coefficients, every other stage with the game start's.
	[Fact]
	public void StartReplyReachesTheScoreCalculatorAndDrops()
	{
		GlobalParamObject gp = EngineHost.AddSceneComponent<GlobalParamObject>(EngineHost.Placeholder("GlobalParamObject"));
		TestGame.SetReply("game/start", "{\"TREASURE_BOX2_DROP\":true,\"TREASURE_BOX4_DROP\":true,\"DROP_GODDESS_PIECE_TYPE\":2,"
			+ "\"CLIENT_COEFFICIENT\":{\"isStageNewCoefficient\":false,\"isScoreOn\":true,\"score_element_bonus_rate\":6.5,\"score_rarity_rate\":1.5,\"score_over_dive_rate\":2.25,\"score_bonus_set_effect_rate\":3}}");
		TestGame.SetReply("rankingstage/start", "{\"TREASURE_BOX1_DROP\":true,"
			+ "\"CLIENT_COEFFICIENT\":{\"isStageNewCoefficient\":true,\"isScoreOn\":true,\"score_element_bonus_rate\":5.5,\"score_rarity_rate\":0.5}}");

		sc.Request(ServerClient.SEQ.GAME_START, 101);
		Run();
		Assert.False(sc.IsError());
		Assert.Equal(new[] { 1, 3 }, gp.dropBoxs);
		Assert.Equal(2, gp.ExtraDropInfo);
		gp.SpecialStageType = 0;
		PuzzleScore.Calculator calc = StartCalculator(gp);
		Assert.True(calc.IsScoreOn);
		Assert.False(calc.IsStageNewCoefficient);
		Assert.Equal(6.5f, calc.ScoreElementBonusRate);
		Assert.Equal(1.5f, calc.ScoreRarityRate);
		Assert.Equal(2.25f, calc.ScoreOverDiveRate);
		Assert.Equal(3f, calc.ScoreBonusSetEffectRate);

		sc.Request(ServerClient.SEQ.GAME_START_RANKING, 201);
		Run();
		Assert.False(sc.IsError());
		Assert.Equal(new[] { 0 }, gp.dropBoxs);
		Assert.Equal(0, gp.ExtraDropInfo);
		gp.SpecialStageType = 3;
		calc = StartCalculator(gp);
		Assert.True(calc.IsStageNewCoefficient);
		Assert.Equal(5.5f, calc.ScoreElementBonusRate);
		Assert.Equal(0.5f, calc.ScoreRarityRate);
	}

	static PuzzleScore.Calculator StartCalculator(GlobalParamObject gwork)
	{
		SCAPI_GameStart._CLIENT_COEFFICIENT cc = (gwork.SpecialStageType == 3) ?
			SCAPI_GameStartRanking.Data.CLIENT_COEFFICIENT :
			SCAPI_GameStart.Data.CLIENT_COEFFICIENT;
		PuzzleScore.Calculator calc = new PuzzleScore.Calculator();
		calc.Initialize(cc);
		return calc;
	}

	[Fact]
	public void LoginBonusListFillsTheDatabase()
	{
		ServerClientDB db = new GameObject("ServerClientDB").AddComponent<ServerClientDB>();
		TestGame.SetReply("config/gamedata/login_bonus_item", "{\"GAME_DATA\":{\"gameDataLoginBonusItem\":["
			+ "{\"id\":1,\"login_type\":0,\"login_count\":1,\"item_category\":2,\"game_coin\":500,\"presentbox_subject\":\"day 1\"},"
			+ "{\"id\":2,\"login_type\":0,\"login_count\":2,\"item_category\":4,\"item_id\":30},"
			+ "{\"id\":3,\"login_type\":1,\"login_count\":10,\"item_category\":1,\"game_gem\":5}]}}");
		sc.Request(ServerClient.SEQ.LOGIN_BONUS_LIST);
		Run();

		Assert.False(sc.IsError());
		Assert.Equal(new[] { 1, 2 }, db.LoginBonusDayLists.Select(b => b.loginday));
		Assert.Equal("coin", db.LoginBonusDayLists[0].category);
		Assert.Equal(500, db.LoginBonusDayLists[0].item_amount);
		Assert.Equal("day 1", db.LoginBonusDayLists[0].subject);
		Assert.Equal("card", db.LoginBonusDayLists[1].category);
		Assert.Equal(1, db.LoginBonusDayLists[1].item_amount);
		ServerClientDB.LoginBonusInfo total = Assert.Single(db.LoginBonusTotalDayLists);
		Assert.Equal(10, total.loginday);
		Assert.Equal("gem", total.category);
		Assert.Equal(5, total.item_amount);
	}

	[Fact]
	public void EverySeqHasItsApi()
	{
		foreach (ServerClient.SEQ seq in Enum.GetValues(typeof(ServerClient.SEQ))) {
			if (seq != ServerClient.SEQ.NONE) {
				Assert.True(sc.APIs.ContainsKey(seq), seq + " has no API");
			}
		}
	}
}
