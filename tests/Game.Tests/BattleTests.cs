using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	static GameFieldObject StartAtInput()
	{
		BattleHost.Start();
		GameFieldObject field = BattleHost.Field;
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 600));
		return field;
	}

	// The finger held on the first gems of the bottom rows, one after another, snaking up
	// (bottom row left to right, the next right to left...).
	internal static void Trace(GameFieldObject field, int count)
	{
		for (int i = 0; i < count; i++) {
			int y = i / 7;
			int x = (y % 2 == 0) ? i % 7 : 6 - i % 7;
			Vector2 p = field.get_block_pos(x, y);
			EngineHost.MousePosition = new Vector3(p.x, p.y, 0);
			EngineHost.SetMouseButton(0, true);
			EngineHost.Frame();
			EngineHost.Frame();
		}
	}

	// A turn of the player's: three red gems traced along the bottom row and let go, then the
	// enemy's phase, back to input (or to the win once the enemy is beaten).
	static void PlayTurn(GameFieldObject field)
	{
		for (int x = 0; x < 3; x++) {
			BattleHost.Gems.ChangeBlock(x, 0, ELEMENT.RED, true);
		}
		Trace(field, 3);
		EngineHost.SetMouseButton(0, false);
		EngineHost.Frame();
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT
			|| field.GameStatus == GameFieldObject.GAME_STATUS.WIN, 900));
	}

	// The board's drop rates start from the game system data's weights over the stage's colours;
	// raising red to 50% takes the rest evenly from the other colours.
	[Fact]
	public void DropRatesFollowTheStageColoursAndARaisedColour()
	{
		StartAtInput();
		GameFieldGemManager gems = BattleHost.Gems;
		float[] rates = gems.GemAppearRates;
		for (int i = 0; i <= (int)ELEMENT.LIFE; i++) {
			Assert.Equal(1f / 6f, rates[i], 4);
		}
		Assert.Equal(0f, rates[(int)ELEMENT.MULTI]);

		List<ELEMENT> elements = new List<ELEMENT>();
		float[] raised = GameFieldGemManager.CalcSetRates(ELEMENT.RED, 50, rates, ref elements);

		Assert.Equal(0.5f, raised[(int)ELEMENT.RED], 4);
		Assert.Equal(0.1f, raised[(int)ELEMENT.BLUE], 4);
		Assert.Equal(1f, raised.Sum(), 4);
		Assert.Equal(new[] { ELEMENT.WHITE, ELEMENT.RED, ELEMENT.BLUE, ELEMENT.GREEN, ELEMENT.PURPLE, ELEMENT.LIFE }, elements);
	}

	// The gem families are ranges of the ELEMENT order: the board's colours and life are normal
	// gems, the multi gem is a gem but not a normal one, enemy blocks come after NONE.
	[Fact]
	public void ElementFamiliesFollowTheElementOrder()
	{
		foreach (ELEMENT e in new[] { ELEMENT.WHITE, ELEMENT.PURPLE, ELEMENT.LIFE }) {
			Assert.True(ElementUtil.IsNormal(e) && ElementUtil.IsGem(e) && !ElementUtil.IsEnemySp(e));
		}
		Assert.True(ElementUtil.IsGem(ELEMENT.MULTI) && !ElementUtil.IsNormal(ELEMENT.MULTI));
		foreach (ELEMENT e in new[] { ELEMENT.ENEMY_SP, ELEMENT.E_HEAVY, ELEMENT.RANDOM_BOX }) {
			Assert.True(ElementUtil.IsEnemySp(e) && !ElementUtil.IsGem(e));
		}
		Assert.False(ElementUtil.IsGem(ELEMENT.NONE) || ElementUtil.IsEnemySp(ELEMENT.NONE));
	}

	// The chain search keeps cells as packed positions; the board's far corner comes back whole.
	[Fact]
	public void PackedBoardPositionsUnpackToTheSameCell()
	{
		int packed = BlockObject.PackedXY(6, 8);
		Assert.Equal(6, BlockObject.UnPackedX(packed));
		Assert.Equal(8, BlockObject.UnPackedY(packed));
		Assert.NotEqual(packed, BlockObject.PackedXY(8, 6));
	}

	// The enemy sets a two-turn bomb on a gem (as EnemyObject does); its phase after the player's
	// turn counts it down, and the turn's save brings it back when the stage is started again.
	[Fact]
	public void EnemyBombCountsDownOnItsTurnAndComesBackFromThePlayData()
	{
		GameFieldObject field = StartAtInput();
		EnemyAttackManager attacks = field.enemy_atk_manager;
		int guid = field.enemy_manager.enemy_list[0].GUID;
		int bomb = attacks.AttackID("bomb");
		int uid = BattleHost.Gems.fieldBlocks[6, 7].uid;
		attacks.SetEnemyAttackStart(bomb, 2, "", ELEMENT.NONE, guid);
		attacks.SetEnemyAttack(6, 7, bomb, guid);
		attacks.SetEnemyAttackEnd(bomb);

		PlayTurn(field);
		EnemyAttackBlockBomb.bombInfo counted = Assert.Single(((EnemyAttackBlockBomb)attacks.eatkLists[bomb]).bombList);
		Assert.Equal(uid, counted.uid);
		Assert.Equal(1, counted.turn);

		Application.LoadLevel("MpStage");
		EngineHost.Frame();
		GameFieldObject resumed = BattleHost.Field;
		Assert.NotSame(field, resumed);
		Assert.True(EngineHost.RunUntil(() => resumed.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 600));
		EnemyAttackBlockBomb.bombInfo restored = Assert.Single(((EnemyAttackBlockBomb)resumed.enemy_atk_manager.eatkLists[bomb]).bombList);
		Assert.Equal(uid, restored.uid);
		Assert.Equal(1, restored.turn);
		Assert.Equal(880L, resumed.enemy_manager.enemy_list[0].Hitpoint);
	}

	// A random box whose parameters give no turn count lasts three turns, the attack's own default.
	[Fact]
	public void RandomBoxWithNoTurnCountLastsThreeTurns()
	{
		GameFieldObject field = StartAtInput();
		EnemyAttackManager attacks = field.enemy_atk_manager;
		int guid = field.enemy_manager.enemy_list[0].GUID;
		int box = attacks.AttackID("randomBox");
		attacks.SetEnemyAttackStart(box, 0, "[rbox_target:bomb]", ELEMENT.NONE, guid);
		attacks.SetEnemyAttack(6, 7, box, guid);
		attacks.SetEnemyAttackEnd(box);

		Assert.Equal(3, Assert.Single(((EnemyAttackRandomBox)attacks.eatkLists[box]).randomBoxList).count);
	}

	// An enemy's extra turn with no count set (0) is one more phase of that enemy's own; the
	// player's input comes back after it.
	[Fact]
	public void EnemysExtraTurnWithNoCountIsItsOwn()
	{
		GameFieldObject field = StartAtInput();
		EnemyAttackManager attacks = field.enemy_atk_manager;
		int myturn = attacks.AttackID("myturn");
		attacks.SetEnemyAttackStart(myturn, 0, "", ELEMENT.NONE, field.enemy_manager.enemy_list[0].GUID);
		attacks.SetEnemyAttackEnd(myturn);

		PlayTurn(field);

		Assert.Equal(GameFieldObject.GAME_STATUS.INPUT, field.GameStatus);
		Assert.Equal(0, attacks.ExtraTurn);
	}

	// A cannon step turned by an angle off the eight directions has no line: at its count it does
	// not fire, the cannon goes on to its next step and the turn back to input.
	[Fact]
	public void CannonTurnedOffTheEightDirectionsDoesNotFire()
	{
		GameFieldObject field = StartAtInput();
		MapData.Cannon cannon = new MapData.Cannon { posX = 3, posY = 4, type = 1 };
		cannon.blocks.Add(new MapData.CannonBlock { turn = 1, rotate = 30 });
		cannon.blocks.Add(new MapData.CannonBlock { turn = 2, rotate = 30 });
		SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[field.enemy_manager.EnemyWaveCount].cannons.Add(cannon);
		SingletonMonoBehaviour<GameFieldStageGimmickManager>.Instance.cannons.WaveStart();

		PlayTurn(field);

		Assert.Equal(GameFieldObject.GAME_STATUS.INPUT, field.GameStatus);
		Assert.Equal(1, cannon.blockIndex);
		Assert.Equal(2, cannon.blocks[1].counter);
	}

	// A chain of 18 summons the stage's goddess; after the divers' attack her skill (generateGem,
	// 5) turns five more gems of the board into the leader's colour.
	[Fact]
	public void GoddessSummonedByEighteenChainTurnsGemsToTheLeadersColour()
	{
		GameFieldObject field = StartAtInput();
		for (int i = 0; i < 18; i++) {
			BattleHost.Gems.ChangeBlock(i % 7, i / 7, ELEMENT.RED, true);
		}
		Trace(field, 18);
		EngineHost.SetMouseButton(0, false);
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.GODDESS_ATK_DIVER_AFTER_WAIT, 900));
		Assert.True(field.InGameGoddess());
		int red = RedGems();

		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.BLOCK_CHECK, 300));
		Assert.Equal(red + 5, RedGems());
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 600));
	}

	// The same summon on a device whose numbers take a decimal comma: the banner still reads her
	// rate (1.1) at its decimal point.
	[Fact]
	public void GoddessSummonedUnderADecimalCommaTurnsGemsToTheLeadersColour()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			GoddessSummonedByEighteenChainTurnsGemsToTheLeadersColour();
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
	}

	static int RedGems()
	{
		return BattleHost.Gems.fieldBlocks.Cast<BlockObject>().Count(b => b.GetY() < 8 && b.getElement() == ELEMENT.RED);
	}
}
