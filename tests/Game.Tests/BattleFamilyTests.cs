// The battle's families as the master replies and the player's own data replies give them: the
// leader skill, the divers' skills, over-dive skills, the enemies' own attacks, the goddess, the
// field buffs and the ranking score; and the masters reaching the lookups of the diver screens.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleFamilyTests
{
	static GameFieldObject AtInput()
	{
		GameFieldObject field = BattleHost.Field;
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 600));
		return field;
	}

	// The battle again from the start, on the stage chosen, after the returning player's own data
	// (divers, party, goddess, items) came as the title asks for it: the party list hands its
	// first party on to the stage.
	static GameFieldObject Restart(int stageId, bool returning)
	{
		BattleHost.Start();
		ServerClient sc = SingletonMonoBehaviour<ServerClient>.Instance;
		if (returning) {
			Scenes.Overlay(TestGame.Server, "returning");
			sc.UserSequence();
			Assert.True(EngineHost.RunUntil(() => !sc.IsBusy(), 600));
		}
		SaveData.SelectStageNo = SaveData.SelectStageId = stageId;
		SingletonMonoBehaviour<GlobalParamObject>.Instance.SetupStageInfo();
		SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData(true);
		Application.LoadLevel("MpStage");
		EngineHost.Frame();
		return AtInput();
	}

	// A chain of red gems along the bottom rows, traced with the finger and let go; then the turn
	// runs on to input again (or to the win).
	static void Chain(GameFieldObject field, int count)
	{
		for (int i = 0; i < count; i++) {
			int y = i / 7;
			int x = (y % 2 == 0) ? i % 7 : 6 - i % 7;
			BattleHost.Gems.ChangeBlock(x, y, ELEMENT.RED, true);
		}
		for (int i = 0; i < count; i++) {
			int y = i / 7;
			Vector2 p = field.get_block_pos((y % 2 == 0) ? i % 7 : 6 - i % 7, y);
			EngineHost.MousePosition = new Vector3(p.x, p.y, 0);
			EngineHost.SetMouseButton(0, true);
			EngineHost.Frame();
			EngineHost.Frame();
		}
		EngineHost.SetMouseButton(0, false);
		EngineHost.Frame();
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT
			|| field.GameStatus == GameFieldObject.GAME_STATUS.WIN, 1200));
	}

	static long EnemyHp(GameFieldObject field)
	{
		return field.enemy_manager.enemy_list[0].Hitpoint;
	}

	// The party leader's master row names leader skill 1 (chainAtk: a chain of five or more hits
	// twice as hard): five red gems hit for 100 and 10% for each gem past the first, doubled.
	[Fact]
	public void LeaderSkillDoublesTheHitOfAChainOfFive()
	{
		BattleHost.Start();
		GameFieldObject field = AtInput();
		Assert.True(field.diverManager.leaderSkill.IsType(LeaderSkill.LeaderSkillType.CHAIN_COUNT_ATK));

		Chain(field, 5);

		Assert.Equal(1000L - 280L, EnemyHp(field));
	}

	// The returning leader (diver list: level 3, attack 120) has over-dive skill 1 released: its
	// master row makes DiverStatusUp_FixedValue_Attack, fired as the battle starts, which adds 50
	// to each of the leader's hits.
	[Fact]
	public void OverDiveSkillFiredAtTheStartAddsToTheLeadersHits()
	{
		GameFieldObject field = Restart(1, true);
		OverDiveSkillData skill = Assert.Single(SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.overDiveSkillList);
		Assert.IsType<DiverStatusUp_FixedValue_Attack>(skill);
		long hp = EnemyHp(field);

		Chain(field, 3);

		Assert.Equal(hp - (120L + 50L) * 12 / 10, EnemyHp(field));
	}

	// Stage 2's enemy follows its action table: on its first turn it sets a two-turn bomb on the
	// gem its target set names.
	[Fact]
	public void EnemysOwnTurnSetsTheBombItsTablePicks()
	{
		GameFieldObject field = Restart(2, false);
		EnemyAttackManager attacks = field.enemy_atk_manager;
		int uid = BattleHost.Gems.fieldBlocks[6, 7].uid;

		Chain(field, 3);

		var bomb = (EnemyAttackBlockBomb)attacks.eatkLists[attacks.AttackID("bomb")];
		EnemyAttackBlockBomb.bombInfo set = Assert.Single(bomb.bombList);
		Assert.Equal(uid, set.uid);
		Assert.Equal(2, set.turn);
	}

	// Stage 2's enemy casts red rain on its second turn: the field buff raises red's share of the
	// falling gems by 30 points for three turns.
	[Fact]
	public void EnemysFieldBuffRaisesTheRedGemsDropRate()
	{
		GameFieldObject field = Restart(2, false);
		Chain(field, 3);
		Assert.False(FieldBuff.GetInstance<GemDropRateChange>().IsBuffActivate);

		Chain(field, 3);

		GemDropRateChange buff = FieldBuff.GetInstance<GemDropRateChange>();
		Assert.True(buff.IsBuffActivate);
		Assert.Equal(3, buff.MaxTurn);
		Assert.Equal(1f / 2f + 0.3f, BattleHost.Gems.GetGemRateList()[(int)ELEMENT.RED], 3);
	}

	// The returning party's goddess (1) has skill 2, chargeSkillAll: summoned by a chain of 18,
	// after the enemy's turn she fills every diver's skill gauge, the blue diver's three-turn one
	// too.
	[Fact]
	public void PartyGoddessSummonedByEighteenChargesEverySkill()
	{
		GameFieldObject field = Restart(2, true);
		Assert.Equal(1, SaveData.Data.setGoddess);
		DiverObject blue = field.diverManager.diver_manager.Diver(1);
		Assert.Equal(2, blue.DiverID);

		Chain(field, 18);

		Assert.True(field.InGameGoddess());
		Assert.True(blue.skill.IsSkillCharged());
	}

	// The returning party's second diver (blue, skill 2: directAtk on all, 150%) is charged after
	// three turns; a tap on its icon opens its panel and the start button fires the skill.
	[Fact]
	public void SecondDiversSkillFiresFromItsPanel()
	{
		GameFieldObject field = Restart(1, true);
		DiverObject blue = field.diverManager.diver_manager.Diver(1);
		for (int turn = 0; turn < 3; turn++) {
			Chain(field, 3);
		}
		Assert.True(blue.skill.IsSkillCharged());
		long hp = EnemyHp(field);

		blue.FaceIcon.TouchClick();
		SkillPanelObject panel = null;
		Assert.True(EngineHost.RunUntil(() => (panel = (SkillPanelObject)Object.FindObjectOfType(typeof(SkillPanelObject))) != null, 10));
		UICamera.Notify(panel.transform.Find("ds_confimation/skill/btn_skill/button_skill_start/zc_skill_start").gameObject, "OnClick", null);
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.SKILL_ATK, 120));
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 600));

		Assert.Equal(hp - 120L, EnemyHp(field));
	}

	// A multi-skill runs its skills one after another: the leader's made of skill 1 (directAtk on
	// one, 200%) twice hits the enemy twice from one press of its panel's start button.
	[Fact]
	public void MultiSkillFiresEachOfItsSkillsInTurn()
	{
		BattleHost.Start();
		GameFieldObject field = AtInput();
		DiverObject leader = field.diverManager.diver_manager.Diver(0);
		var skills = new List<Skill>();
		for (int i = 0; i < 2; i++) {
			leader.SetSkillBySkillID(1, (int)leader.Element);
			skills.Add(leader.skill);
		}
		leader.skill = new SkillMultiSkill(1, leader.ImageID, (int)leader.Element, skills) { Index = 0, DiverID = leader.DiverID, SkillGaugeMax = 1, SkillGauge = 1 };
		long hp = EnemyHp(field);

		FireFromPanel(field, leader);

		Assert.Equal(hp - 2 * 200L, EnemyHp(field));
	}

	// A skill paid for with the party's HP leaves it 1: the leader's explosivePower at a fixed
	// cost of the party's whole HP (1000) raises its attack, and the battle goes on.
	[Fact]
	public void SkillCostingThePartysWholeHpLeavesOne()
	{
		BattleHost.Start();
		GameFieldObject field = AtInput();
		DiverManager party = field.diverManager.diver_manager;
		DiverObject leader = party.Diver(0);
		leader.skill = new SkillExplosivePower(1, leader.ImageID, (int)leader.Element, party.Hitpoint, "fixed", 50, "rate", "self", 3) { Index = 0, DiverID = leader.DiverID, SkillGaugeMax = 1, SkillGauge = 1 };

		FireFromPanel(field, leader);

		Assert.Equal(1, party.Hitpoint);
	}

	// A tap on the diver's icon opens its panel; the start button fires its skill, and the turn
	// runs on to input again.
	static void FireFromPanel(GameFieldObject field, DiverObject diver)
	{
		diver.FaceIcon.TouchClick();
		SkillPanelObject panel = null;
		Assert.True(EngineHost.RunUntil(() => (panel = (SkillPanelObject)Object.FindObjectOfType(typeof(SkillPanelObject))) != null, 10));
		UICamera.Notify(panel.transform.Find("ds_confimation/skill/btn_skill/button_skill_start/zc_skill_start").gameObject, "OnClick", null);
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.SKILL_ATK, 120));
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 900));
	}

	// A ranking stage of red (ELEMENT ranking), as the ranking screen and the briefing start it:
	// red hits score, and the clear sends the score manager's play log with the score (the ranking
	// start reply asks for it, CLIENT_MONITOR) before the ranking result.
	[Fact]
	public void RankingStageSendsTheScoreLogWithItsScoreBeforeTheResult()
	{
		BattleHost.Start();
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		gp.SpecialStageType = SpecialStageManager.SPECIAL_STAGE_SCORE;
		gp.SpecialRankingType = RankingType.ELEMENT;
		gp.SpecialRankingAttribution = (int)ELEMENT.RED;
		gp.EventStageName = "ranking_0001";
		gp.EventStageID = 1;
		gp.stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.EventStage;
		gp.stageInfo.info = new MapData.StageInfo { stage_name = "ranking", use_ap = 1 };
		ServerClient sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.Request(ServerClient.SEQ.GAME_START_RANKING, 1);
		Assert.True(EngineHost.RunUntil(() => !sc.IsBusy(), 600));
		SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData(true);
		Application.LoadLevel("MpStage");
		EngineHost.Frame();
		GameFieldObject field = AtInput();
		int before = TestGame.Server.Requests.Count;
		var scenes = new List<string>();
		EngineHost.SceneLoadRequested += scenes.Add;
		for (int turn = 0; turn < 3 && field.GameStatus != GameFieldObject.GAME_STATUS.WIN; turn++) {
			Chain(field, 3);
		}
		Assert.Equal(GameFieldObject.GAME_STATUS.WIN, field.GameStatus);
		EngineHost.Frame();

		Transform clear = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center.transform.Find("GameClear(Clone)");
		UICamera.Notify(clear.gameObject, "OnClick", null);
		Assert.True(EngineHost.RunUntil(() => scenes.Contains(Scene.RESULT), 600));

		long score = SingletonMonoBehaviour<GameSystem>.Instance.playScore.ScoreInfo.score;
		Assert.True(score > 0);
		var sent = TestGame.Server.Requests.Skip(before).ToList();
		GameServer.StubRequest log = Assert.Single(sent, r => r.Path.StartsWith("/log/client/score/"));
		Assert.Contains("stage_score=" + score, log.Body);
		Assert.True(sent.IndexOf(log) < sent.FindIndex(r => r.Path.StartsWith("/rankingstage/result/")));
	}

	// The diver screens' lookups from the master replies: the reinforce estimate of the
	// returning player's leader fed the blue diver reads the diver, exp and reinforce masters;
	// the sale price and the planet's name read the diver and race masters.
	[Fact]
	public void MasterRepliesReachTheDiverScreensLookups()
	{
		TestGame.Reset();
		Scenes.AddPersistent();
		Scenes.Overlay(TestGame.Server, "returning");
		ServerClient sc = SingletonMonoBehaviour<ServerClient>.Instance;
		for (ServerClient.SEQ seq = ServerClient.SEQ.GAME_DATA_DIVER; seq <= ServerClient.SEQ.ITEM_LIST; seq++) {
			sc.Request(seq);
		}
		sc.Request(ServerClient.SEQ.DIVER_LIST);
		Assert.True(EngineHost.RunUntil(() => !sc.IsBusy(), 600));
		ServerClientDB db = SingletonMonoBehaviour<ServerClientDB>.Instance;

		db.EStimateExpRainforceInventoryId(11, 12);

		Assert.Equal(200, db.ExpResult.exp);
		Assert.Equal(100, db.ExpResult.price);
		Assert.Equal(4, db.ExpResult.level);
		Assert.Equal(300, db.GetPriceDiver(SaveData.DiverInventoryIDToIndex(11)));
		Assert.Equal("Second planet", SCAPI_GameDataDiverRace.GetRaceName(2));
		Assert.Equal("Skill charge", db.ItemInfoTable[1006].item_name);
	}
}
