// The quest map, the briefing, the battle from the player, its continue and give-up, spending,
// suspend and resume, as a returning player plays them through the player's scenes and input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests
{
	// Stage 1's board (its seed) falls so that these chains, traced in turn, win it.
	static readonly string[] WinningChains = { "4,3:3,4:4,4:5,4:5,5:5,6:4,7:3,7", "5,0:5,1:6,1", "0,3:1,4:2,3:3,3", "6,4:6,5:5,6:4,7:3,7:2,6:1,6:0,5" };

	static GameFieldObject Field { get { return SingletonMonoBehaviour<GameFieldObject>.Instance; } }

	static List<GameServer.StubRequest> Since(int mark)
	{
		return TestGame.Server.Requests.Skip(mark).ToList();
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++) {
			EngineHost.Frame();
		}
	}

	static void Tap(string name, Func<bool> until, int frames = 600)
	{
		Assert.True(Scenes.Tap(name), "nothing to tap: " + name);
		Assert.True(EngineHost.RunUntil(until, frames), "nothing followed " + name);
	}

	static bool At(GameFieldObject.GAME_STATUS status)
	{
		return Field != null && Field.GameStatus == status;
	}

	// The returning player from the home screen to the stage's info window on the quest map.
	static void StageInfo(int stage, params string[] replies)
	{
		MenuTests.ReachHome(replies);
		Tap("tab_quest", () => UnityEngine.Object.FindObjectOfType<MenuStageSelect>() != null && !Menu.MenuSubRoot.IsMoveMenu());
		Tap("m_buttons" + (stage - 1) + "/m_smallStageButton(Clone)/m_button", () => UnityEngine.Object.FindObjectOfType<RailMap.StageInfo_v2>() != null);
		Frames(30);
	}

	// On to the battle: the info window's OK, the helper (a cooperator's card, or none), the party
	// check's start, and the board waiting for the finger.
	static GameFieldObject Battle(int stage, bool helper)
	{
		StageInfo(stage);
		Tap("m_okButton", () => GameObject.Find(helper ? "cooperator_list(Clone)" : "btnNext(Clone)") != null && !Menu.MenuSubRoot.IsMoveMenu());
		Tap(helper ? "cooperator_list(Clone)" : "btnNext(Clone)", () => GameObject.Find("briefing_party_check(Clone)") != null && !Menu.MenuSubRoot.IsMoveMenu());
		Frames(10);
		Tap("briefing_party_check(Clone)/btn_start", () => At(GameFieldObject.GAME_STATUS.INPUT), 1200);
		return Field;
	}

	// A chain traced with the player's --drag; then the turn runs on until the board waits again,
	// the stage is won, or the party is down.
	static void Drag(string cells)
	{
		var input = new HostInput();
		input.Add("--drag", cells + "@" + (Time.frameCount + 1));
		for (int i = 0; i < 2 * cells.Split(':').Length + 2; i++) {
			input.Step(Time.frameCount);
			EngineHost.Frame();
		}
		Assert.True(EngineHost.RunUntil(() => At(GameFieldObject.GAME_STATUS.INPUT) || At(GameFieldObject.GAME_STATUS.END)
			|| At(GameFieldObject.GAME_STATUS.POPUP_UI), 1200), "the turn did not end");
	}

	// The quest tab's area shows its stage buttons, each for its own stage; the second
	// opens its info window, and OK checks the AP and the boxes (their sizes from the player info)
	// and goes on to the briefing, which asks for the cooperators.
	[Fact]
	public void AStagesInfoWindowGoesOnToItsBriefing()
	{
		StageInfo(2);
		Assert.Equal(2, SaveData.SelectStageId);
		Assert.Equal(50, SaveData.Data.CardMax);
		Assert.Equal(50, SaveData.Data.CustomSkillMax);
		int mark = TestGame.Server.Requests.Count;

		Tap("m_okButton", () => UnityEngine.Object.FindObjectOfType<BriefingFriendSelect>() != null && GameObject.Find("cooperator_list(Clone)") != null);

		Assert.Contains(Since(mark), r => r.Path.StartsWith("/game/coop/list/"));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<DiverSelect>());
	}

	// The briefing hands the chosen helper (the cooperator, user 7, a blue diver) and the
	// party on to the stage's start, and the battle begins with the helper's diver last.
	[Fact]
	public void TheBriefingStartsTheStageWithThePartyAndTheHelper()
	{
		int mark = TestGame.Server.Requests.Count;
		GameFieldObject field = Battle(2, true);

		GameServer.StubRequest start = Assert.Single(Since(mark), r => r.Path.StartsWith("/game/start/"));
		Assert.EndsWith("/2/1/7", start.Path);
		Assert.Equal("MpStage", EngineHost.LoadedScene);
		DiverManager party = field.diverManager.diver_manager;
		Assert.Equal(3, party.GetDiverNum());
		Assert.Equal(DiverObject.TYPE.FRIEND, party.Diver(2).Type);
		Assert.Equal(2, party.Diver(2).DiverID);
	}

	// Chains traced on stage 1's board with the player's drag break its gems and hit the
	// enemy until it falls; the clear's tap sends the result and the result scene follows, and no
	// part of the battle throws on the way.
	[Fact]
	public void TracedChainsWinTheStageAndGoOnToItsResult()
	{
		GameFieldObject field = Battle(1, true);
		var thrown = new List<string>();
		EngineHost.Logged += (level, message) => { if (level == "Exception") thrown.Add(message); };
		var scenes = new List<string>();
		EngineHost.SceneLoadRequested += scenes.Add;

		Drag(WinningChains[0]);
		Assert.Equal(422, field.enemy_manager.enemy_list[0].Hitpoint);
		foreach (string chain in WinningChains.Skip(1)) {
			Drag(chain);
		}
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("GameClear(Clone)") != null, 300));
		int mark = TestGame.Server.Requests.Count;
		Tap("GameClear(Clone)", () => scenes.Contains(Scene.RESULT));
		Assert.True(EngineHost.RunUntil(() => !ButtonObject.ButtonLockScene, 300));

		Assert.Contains(Since(mark), r => r.Path.StartsWith("/game/result/"));
		Assert.Empty(thrown);
	}

	// Stage 3's enemy strikes the party down on its first turn; the continue popup and its
	// reconfirmation use the continue item (ITEM_USE of its inventory row, 21), and the party is back
	// whole at the board.
	[Fact]
	public void ALostBattleContinuesWithTheContinueItem()
	{
		GameFieldObject field = Lose();
		int mark = TestGame.Server.Requests.Count;

		Press("buttonYes", 90);
		Tap("buttonYes", () => At(GameFieldObject.GAME_STATUS.INPUT));

		Assert.Contains(Since(mark), r => r.Path.StartsWith("/user/item/use/") && r.Path.EndsWith("/21/1"));
		DiverManager party = field.diverManager.diver_manager;
		Assert.Equal(party.MaxHitpoint, party.Hitpoint);
		Assert.Equal(1, SaveData.FindItem(1004).ItemNum);
	}

	// Declining the continue and confirming the give-up ends the battle; the game over
	// popup's leave button returns to the menu and the suspended battle is gone.
	[Fact]
	public void AGivenUpBattleLeavesForTheMenu()
	{
		Lose();
		var scenes = new List<string>();
		EngineHost.SceneLoadRequested += scenes.Add;

		Press("buttonNo", 90);
		Tap("buttonYes", () => UnityEngine.Object.FindObjectOfType<PopupInGameGameOver>() != null);
		Frames(60);
		Tap("buttonNo", () => scenes.Contains("MpMenu"));
		Assert.True(EngineHost.RunUntil(() => !ButtonObject.ButtonLockScene && !Menu.MenuSubRoot.IsMoveMenu(), 600));

		Assert.False(SingletonMonoBehaviour<GameSystem>.Instance.playData.IsExistData());
	}

	// Stage 3 without a helper, one chain, and the enemy's strike: the lost battle's continue popup.
	static GameFieldObject Lose()
	{
		GameFieldObject field = Battle(3, false);
		Drag("4,0:5,1:4,2");
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<PopupInGame2Btn>() != null, 600), "no continue popup");
		Assert.Equal(0, field.diverManager.diver_manager.Hitpoint);
		Frames(10);
		return field;
	}

	static void Press(string name, int frames)
	{
		Assert.True(Scenes.Tap(name), "nothing to tap: " + name);
		Frames(frames);
	}

	// With the server's AP run out, the stage's OK opens the AP popup, whose yes uses the AP
	// recovery item (ITEM_USE of its inventory row, 23, which the reply leaves at 0) and refreshes the
	// AP; the AP-restored popup follows, and its OK goes on to the briefing.
	[Fact]
	public void TheAPPopupUsesTheRecoveryItem()
	{
		StageInfo(1, "ap_short");
		Tap("m_okButton", () => GameObject.Find("common_popup_2btn(Clone)") != null && !Menu.MenuSubRoot.IsMoveMenu());
		Frames(30);
		int mark = TestGame.Server.Requests.Count;

		Tap("pos/btn_yes", () => GameObject.Find("common_popup_1btn_small(Clone)") != null);

		List<GameServer.StubRequest> sent = Since(mark);
		Assert.EndsWith("/23/1", Assert.Single(sent, r => r.Path.StartsWith("/user/item/use/")).Path);
		Assert.Contains(sent, r => r.Path.StartsWith("/user/ap/update/"));
		Assert.Equal("AP restored", GameObject.Find("common_popup_1btn_small(Clone)").transform.Find("pos/title_txt").GetComponent<UILabel>().text);
		Frames(30);
		Tap("pos/btn_ok", () => UnityEngine.Object.FindObjectOfType<BriefingFriendSelect>() != null);
		Assert.Equal(0, SaveData.FindItem(1001).ItemNum);
	}

	// With the diver box full and gems at hand, the box-full popup's extend and the
	// purchase's yes buy more room (SHOP_DIVER_WAKU, purchase kind 2); the box takes the server's
	// size and the briefing follows.
	[Fact]
	public void AFullBoxIsExtendedWithGems()
	{
		StageInfo(1);
		SaveData.Data.CardMax = SaveData.Data.diverList.Count(d => d.DiverID > 0);
		SaveData.Data.GiftPoint = 10;
		Tap("m_okButton", () => GameObject.Find("common_popup_3btn(Clone)") != null && !Menu.MenuSubRoot.IsMoveMenu());
		Frames(30);
		Press("pos/btn_01", 60);
		int mark = TestGame.Server.Requests.Count;

		Tap("pos/btn_yes", () => GameObject.Find("common_popup_1btn_small(Clone)") != null);
		Frames(30);
		Tap("pos/btn_ok", () => UnityEngine.Object.FindObjectOfType<BriefingFriendSelect>() != null);

		Assert.EndsWith("/2", Assert.Single(Since(mark), r => r.Path.StartsWith("/game/shop/purchase/")).Path);
		Assert.Equal(50, SaveData.Data.CardMax);
	}

	// A battle left after its first turn is offered again by the title with the same data
	// folder, and its yes goes back into the battle at the saved turn; won from there, it clears as
	// stage 1's (the story clear event, no tutorial update).
	[Fact]
	public void ABattleLeftMidStageResumesFromTheTitle()
	{
		Battle(1, true);
		Drag(WinningChains[0]);
		// The turn's suspend is written once the board waits for the finger.
		Frames(5);
		string data = EngineHost.PersistentDataPath, cache = EngineHost.TemporaryCachePath;

		EngineHost.Reset();
		EngineHost.PersistentDataPath = data;
		EngineHost.TemporaryCachePath = cache;
		SaveData.Load();
		SaveData.SelectStageNo = SaveData.SelectStageId = 0;
		Scenes.Begin();
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("btn_yes") != null && EngineHost.LoadedScene == "MpTitle", 3000), "no resume popup");
		Frames(10);
		Tap("pos/btn_yes", () => At(GameFieldObject.GAME_STATUS.INPUT), 1500);

		Assert.Equal(422, Field.enemy_manager.enemy_list[0].Hitpoint);
		int mark = TestGame.Server.Requests.Count;
		foreach (string chain in WinningChains.Skip(1)) {
			Drag(chain);
		}
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("GameClear(Clone)") != null, 300));
		Assert.Equal("clear_stg_000", SpecialTests.Finish());
		Assert.DoesNotContain(Since(mark), r => r.Path.StartsWith("/game/tutorial/update/"));
	}

	// The skill charge ticket: stage 2 enables it and the start's stock gives one use; the blue
	// diver's panel offers it while its skill is short, and its yes uses ticket row 22 (ITEM_USE
	// with the stage) and fills the skill.
	[Fact]
	public void TheSkillChargeTicketFillsADiversSkill()
	{
		GameFieldObject field = Battle(2, true);
		DiverObject blue = field.diverManager.diver_manager.Diver(1);
		Assert.False(blue.skill.IsSkillCharged());
		Assert.Equal(1, SingletonMonoBehaviour<GameSystem>.Instance.skill_charge_ticket_limit_count);
		int mark = TestGame.Server.Requests.Count;

		Press("btn_faceicon#2", 20);
		Press("zc_skill_charge", 20);
		Tap("zc_skill_yes", () => blue.skill.IsSkillCharged());

		Assert.EndsWith("/22/1/1/2/0", Assert.Single(Since(mark), r => r.Path.StartsWith("/user/item/use/")).Path);
		Assert.Equal(0, SingletonMonoBehaviour<GameSystem>.Instance.skill_charge_ticket_limit_count);
	}
}
