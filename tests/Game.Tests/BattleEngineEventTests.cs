using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The battle's answers to what the engine stand-in gives: a placeholder's tween that ends and the
// app's pause.
public class BattleEngineEventTests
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
}
