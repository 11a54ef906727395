// The special quests, the event rankings and rewards, and the ranking stages, from the home screen
// through the player's screens and the stand-in server's replies.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SpecialTests
{
	static bool Live(string name)
	{
		return GameObject.Find(name) != null;
	}

	// The object of that class that the screen made (the prefab's template stays beside it).
	static T Made<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault(c => c.name.EndsWith("(Clone)"));
	}

	static bool Settled()
	{
		return !Menu.MenuSubRoot.IsMoveMenu() && !ServerClient.Instance.IsBusy();
	}

	static bool Sent(int before, string path)
	{
		return TestGame.Server.Requests.Skip(before).Any(r => r.Path.StartsWith(path));
	}

	// Home's special button, the term quests, an event and its level list; a level takes its stage
	// to the briefing.
	static void OpenTermLevels()
	{
		MenuTests.ReachHome();
		Assert.True(Scenes.Tap("btn_special"));
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<MenuSpecialTop>() != null && Settled(), 300), "no special top");
		Assert.True(Scenes.Tap("btn_quest_term"));
		Assert.True(EngineHost.RunUntil(() => Live("masterListObj(Clone)") && Settled(), 300), "no term event listed");
		Assert.True(Scenes.Tap("masterListObj(Clone)"));
		Assert.True(EngineHost.RunUntil(() => Live("levelListObj(Clone)") && Settled(), 300), "no level listed");
	}

	[Fact]
	public void ATermQuestListsItsLevelsAndItsStageGoesToTheBriefing()
	{
		int before = TestGame.Server.Requests.Count;
		OpenTermLevels();

		Assert.True(Sent(before, "/game/eventstage/entrance/"));
		Assert.Contains(TestGame.Server.Requests.Skip(before), r => r.Path.StartsWith("/game/specialstage/list/get/master/") && r.Path.EndsWith("/0"));
		Assert.Contains(TestGame.Server.Requests.Skip(before), r => r.Path.StartsWith("/game/specialstage/list/get/grade/") && r.Path.EndsWith("/11/101"));
		Assert.True(Scenes.Tap("levelListObj(Clone)"));
		Assert.True(EngineHost.RunUntil(() => Menu.MenuSubRoot.IsMenuTask((int)Constant.SUB_MENU.MENU_BRIEFING), 300), "the level did not go to the briefing");
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		Assert.Equal((int)StageType.Term, gp.SpecialStageType);
		Assert.Equal(1001, gp.EventStageID);
		Assert.Equal("ranking_0001", gp.EventStageName);
		Assert.Equal("Crimson Tower 1", gp.stageInfo.info.stage_name);
		Assert.True(EngineHost.RunUntil(Settled, 300));
	}

	[Fact]
	public void AnEventsPointRankingAndItsRewardsShowTheReplies()
	{
		OpenTermLevels();
		int before = TestGame.Server.Requests.Count;

		Assert.True(Scenes.Tap("m_pointRankingButton"));
		Assert.True(EngineHost.RunUntil(() => Made<RankingDetailWindow>() != null && Settled(), 300), "no point ranking");
		Assert.Contains(TestGame.Server.Requests.Skip(before), r => r.Path.StartsWith("/game/specialstage/detail/get/") && r.Path.EndsWith("/11/101/2"));
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(MenuSpecialRanking.RankingDetailListItem)).Length);
		Assert.Equal(string.Format(MessageData.Instance.Get("menu", "rank_rank"), 7), Made<RankingDetailWindow>().m_rankvalue.text);

		Assert.True(Scenes.Tap("_rewardButtonObj"));
		Assert.True(EngineHost.RunUntil(() => Made<RankingRewardWindow>() != null && Settled(), 300), "no ranking rewards");
		Assert.True(Sent(before, "/game/specialstage/reward/ranking/"));
		// The first place, the second to tenth, and the reward for taking part.
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType(typeof(RankingRewardItem)).Length);
		Assert.True(EngineHost.RunUntil(Settled, 300));
	}

	[Fact]
	public void TheDreamMastersOpenTheRankingStagesAndARankingStartsItsStage()
	{
		MenuTests.ReachHome();
		Assert.True(SaveData.Data.isUnlockMasters);
		int before = TestGame.Server.Requests.Count;

		Assert.True(Scenes.Tap("btn_dream_masters"));
		Assert.True(EngineHost.RunUntil(() => Live("prefabAccordionElement(Clone)") && Settled(), 600), "no ranking listed");
		Assert.True(Sent(before, "/rankingstage/list/get/open/"));
		Assert.True(Scenes.Tap("prefabAccordionElement(Clone)"));
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<MenuSpecialRanking.RankingDetailListItem>() != null && Settled(), 300), "no ranking detail");
		Assert.Contains(TestGame.Server.Requests.Skip(before), r => r.Path.StartsWith("/rankingstage/detail/get/") && r.Path.EndsWith("/1/1/0"));

		Assert.True(Scenes.Tap("prefabgBanner(Clone)"));
		Assert.True(EngineHost.RunUntil(() => Menu.MenuSubRoot.IsMenuTask((int)Constant.SUB_MENU.BRIEFING_PARTY_CHECK), 300), "the ranking did not go to the briefing");
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		Assert.Equal((int)StageType.Ranking, gp.SpecialStageType);
		Assert.Equal(RankingType.ELEMENT, gp.SpecialRankingType);
		Assert.Equal("ranking_0001", gp.EventStageName);
		Assert.True(EngineHost.RunUntil(Settled, 300));
	}
}
