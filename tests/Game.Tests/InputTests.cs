using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InputTests
{
	// The player's --drag along three red gems of the bottom row, in board cells: the finger
	// traces the chain and lifts, the gems break and new ones fall in, and the red diver's charge
	// hits the enemy before the board waits for input again.
	[Fact]
	public void ADragFromThePlayersInputPlaysAChain()
	{
		BattleHost.Start();
		GameFieldObject field = BattleHost.Field;
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 600));
		GameFieldGemManager gems = BattleHost.Gems;
		var uids = new List<int>();
		for (int x = 0; x < 3; x++) {
			gems.ChangeBlock(x, 0, ELEMENT.RED, true);
			uids.Add(gems.fieldBlocks[x, 0].uid);
		}
		var input = new HostInput();
		input.Add("--drag", "0,0:1,0:2,0@" + (Time.frameCount + 1));

		bool broke = false;
		for (int i = 0; i < 600 && !(broke && field.GameStatus == GameFieldObject.GAME_STATUS.INPUT); i++) {
			input.Step(Time.frameCount);
			EngineHost.Frame();
			broke |= field.GameStatus == GameFieldObject.GAME_STATUS.TURN_ADD;
		}

		Assert.True(broke, "the chain was not played");
		Assert.Equal(GameFieldObject.GAME_STATUS.INPUT, field.GameStatus);
		for (int x = 0; x < 3; x++) {
			Assert.DoesNotContain(gems.fieldBlocks[x, 0].uid, uids);
		}
		// Attack 100, 10% more for each gem past the first, on the stage's enemy of 1000.
		Assert.Equal(880L, field.enemy_manager.enemy_list[0].Hitpoint);
	}

	// A long-tap button held for a short tap adds no click of its own; held half a second, it
	// clicks once.
	[Fact]
	public void ALongTapButtonClicksOnlyWhenHeld()
	{
		TestGame.Reset();
		var go = new GameObject("btn_plus");
		int clicks = 0;
		go.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => clicks++));
		go.AddComponent<ButtonLongTap>();
		EngineHost.TouchCount = 1;
		UICamera.Notify(go, "OnPress", true);

		EngineHost.RunUntil(() => false, 3);
		Assert.Equal(0, clicks);
		EngineHost.RunUntil(() => false, 28);
		Assert.Equal(1, clicks);
	}
}
