using System.Collections.Generic;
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

	// The player traces three red gems along the bottom row with the finger and lets go: the chain
	// breaks, three new gems fall into the row, and the red diver's charge hits the enemy before
	// the board waits for input again.
	[Fact]
	public void TracedChainOfOneColourBreaksRefillsAndHitsTheEnemy()
	{
		GameFieldObject field = StartAtInput();
		GameFieldGemManager gems = BattleHost.Gems;
		var uids = new List<int>();
		for (int x = 0; x < 3; x++) {
			gems.ChangeBlock(x, 0, ELEMENT.RED, true);
			uids.Add(gems.fieldBlocks[x, 0].uid);
		}

		for (int x = 0; x < 3; x++) {
			Vector2 p = field.get_block_pos(x, 0);
			EngineHost.MousePosition = new Vector3(p.x, p.y, 0);
			EngineHost.SetMouseButton(0, true);
			EngineHost.Frame();
			EngineHost.Frame();
		}
		Assert.Equal(3, field.selList.Count);
		EngineHost.SetMouseButton(0, false);

		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.TURN_ADD, 300));
		Assert.Empty(field.selList);
		for (int x = 0; x < 3; x++) {
			Assert.DoesNotContain(gems.fieldBlocks[x, 0].uid, uids);
			Assert.True(gems.fieldBlocks[x, 0].Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE));
		}
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 300));
		// Attack 100, 10% more for each gem past the first (gamesystemdata), on a red enemy of 1000.
		Assert.Equal(880L, (long)field.enemy_manager.enemy_list[0].Hitpoint);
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
}
