using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EventTests
{
	// A new player's start button queues the opening ("op") and changes to MpEvent, whose root hands
	// the queued trigger to the event manager; the opening's steps, read from the event master, play
	// on the clock and end with the jump to the tutorial's battle.
	[Fact]
	public void TheOpeningPlaysFromTheTitleToTheTutorialBattle()
	{
		TestGame.Reset();
		Scenes.PointAt(TestGame.Server.Url);
		bool ready = false;
		Scenes.Begin();
		EngineHost.AnimatorParameterSet += (animator, name) =>
		{
			if (animator.gameObject.name == "title_root" && animator.GetBool("tap_switch"))
				ready = true;
		};
		Assert.True(EngineHost.RunUntil(() => ready, 3000), "the title did not reach its start button");
		Assert.True(Scenes.Tap("btn_start"));
		Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene == "MpEvent", 600), "the start button did not lead to MpEvent");

		EventManager events = SingletonMonoBehaviour<EventManager>.Instance;
		var steps = new List<string>();
		Assert.True(EngineHost.RunUntil(() =>
		{
			EventData step = events.GetCurrentEventData();
			if (step != null && (steps.Count == 0 || steps[steps.Count - 1] != step.id))
				steps.Add(step.id);
			return EngineHost.LoadedScene == "MpStage";
		}, 600), "the opening did not jump to the battle; steps " + string.Join(",", steps));
		Assert.Equal(new[] { "op_000", "op_001", "op_002" }, steps);
		Assert.Empty(events.eventReq);
		Assert.False(events.IsActive());
	}
}
