/*
 * Wins a battle by repeatedly tracing short chains, then taps through each result page the scene
 * puts up and records what it shows. Finally it checks the event played on the way to the menu. It
 * drives the same engine host and battle helpers as the other game tests, and the page loop
 * depends on ResultRoot keeping the current page at the front of its ResultList.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ResultTests
{
	/// <summary>
	/// Reads a label's text at a child path of the page. Find returns null for a missing path, so a
	/// wrong path fails here with an exception rather than an assertion message.
	/// </summary>
	static string Label(GameObject page, string path)
	{
		return page.transform.Find(path).GetComponent<UILabel>().text;
	}

	// A stage won by traced chains: the clear screen shows the stage's clear tip before any stage
	// is cleared; its tap sends the result, and the result scene shows the pages that the reply
	// gives (report, level-up, gifts, the new diver, the score), one a tap; the last tap plays the
	// normal clear event, which leads back to the menu.
	[Fact]
	public void WonBattleGoesThroughTheResultPagesToTheClearEventAndTheMenu()
	{
		BattleHost.Start();
		GameFieldObject field = BattleHost.Field;
		Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 600));
		// At most 12 turns. The loop stops early as soon as the field reports WIN, and the
		// assertion after the loop fails if no turn won.
		for (int turn = 0; turn < 12 && field.GameStatus != GameFieldObject.GAME_STATUS.WIN; turn++) {
			for (int x = 0; x < 3; x++) {
				// Before each trace, cells x = 0..2 of row 0 are set to red, so the three-cell
				// trace below covers gems of one colour.
				BattleHost.Gems.ChangeBlock(x, 0, ELEMENT.RED, true);
			}
			BattleTests.Trace(field, 3);
			// The button is released and one frame is run so the trace ends and the turn starts
			// resolving.
			EngineHost.SetMouseButton(0, false);
			EngineHost.Frame();
			Assert.True(EngineHost.RunUntil(() => field.GameStatus == GameFieldObject.GAME_STATUS.INPUT
				|| field.GameStatus == GameFieldObject.GAME_STATUS.WIN, 900));
		}
		Assert.Equal(GameFieldObject.GAME_STATUS.WIN, field.GameStatus);
		EngineHost.Frame();
		GameObject clear = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center.transform.Find("GameClear(Clone)").gameObject;
		Assert.Equal("Stage clear", Label(clear, "tips/tips_labels/tips_title"));
		Assert.True(Scenes.Tap("GameClear(Clone)"));

		ResultRoot root = null;
		var pages = new List<string>();
		var shown = new List<string>();
		// Bounded at ten pages so a page that never changes cannot loop forever. The loop also
		// leaves early once the event scene loads.
		while (pages.Count < 10) {
			GameObject page = null;
			// Waits for either the event scene or a result page that has not been seen yet, with
			// no page transition running and buttons unlocked. The condition assigns root and page
			// as side effects.
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene == "MpEvent" || (EngineHost.LoadedScene == "MpResult"
				&& (root = Object.FindObjectOfType<ResultRoot>()) != null && root.ResultList.Count > 0
				&& !pages.Contains((page = root.ResultList[0]).name) && !root.IsMoveResult() && !ButtonObject.IsLock()), 900));
			if (EngineHost.LoadedScene == "MpEvent") {
				break;
			}
			pages.Add(page.name);
			switch (page.name) {
			case "result_report(Clone)": shown.Add(Label(page, "rank") + " " + Label(page, "coin")); break;
			case "result_diver_lv(Clone)": shown.Add(Label(page, "diver1/lv_before") + ">" + Label(page, "diver1/lv_after")); break;
			case "result_gift(Clone)": shown.Add(Label(page, "item1/amount") + " " + Label(page, "item2/amount")); break;
			case "result_get_diver_root(Clone)": shown.Add(Label(page, "name")); break;
			case "result_score(Clone)": shown.Add(Label(page, "score") + " " + Label(page, "stars")); break;
			}
			Assert.True(Scenes.Tap(page.name));
		}
		Assert.Equal(new[] { "result_report(Clone)", "result_diver_lv(Clone)", "result_gift(Clone)", "result_get_diver_root(Clone)", "result_score(Clone)" }, pages);
		// The new diver page is expected to name the diver set at index 2 of the master data.
		string blue = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[2].name;
		Assert.Equal(new[] { "6 150", "3>4", "1 100", blue, "2500 2" }, shown);

		EventManager events = SingletonMonoBehaviour<EventManager>.Instance;
		string step = null;
		// Keeps the id of the last event step seen before the menu scene loads.
		Assert.True(EngineHost.RunUntil(() => {
			if (events.GetCurrentEventData() != null)
				step = events.GetCurrentEventData().id;
			return EngineHost.LoadedScene == "MpMenu";
		}, 900));
		Assert.Equal("clear_stg_000", step);
		Assert.True(EngineHost.RunUntil(() => !ButtonObject.IsLock(), 300));
	}
}
