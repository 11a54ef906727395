// The special quests, the event rankings and rewards, and the ranking stages, from the home screen
// through the player's screens and the stand-in server's replies.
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

	static bool Sent(int before, string path, string end = "")
	{
		return TestGame.Server.Requests.Skip(before).Any(r => r.Path.StartsWith(path) && r.Path.EndsWith(end));
	}

	// Home's special button, the term (or the challenge) quests, an event and its level list.
	static void OpenTermLevels(string quests = "btn_quest_term")
	{
		MenuTests.ReachHome();
		Assert.True(Scenes.Tap("btn_special"));
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<MenuSpecialTop>() != null && Settled(), 300), "no special top");
		Assert.True(Scenes.Tap(quests));
		Assert.True(EngineHost.RunUntil(() => Live("masterListObj(Clone)") && Settled(), 300), "no term event listed");
		Assert.True(Scenes.Tap("masterListObj(Clone)"));
		Assert.True(EngineHost.RunUntil(() => Live("levelListObj(Clone)") && Settled(), 300), "no level listed");
	}

	// The briefing's start, the battle won by the player's drag along the seeded board's reds, the
	// clear screen's tap, the result pages a tap each, and the clear event that leads to the menu;
	// the clear event's id is returned.
	static string StartWinAndFinish()
	{
		Assert.True(EngineHost.RunUntil(() => Live("briefing_party_check(Clone)") && Settled(), 300), "no briefing");
		Assert.True(Scenes.Tap("briefing_party_check(Clone)/btn_start"));
		GameFieldObject field = null;
		Assert.True(EngineHost.RunUntil(() => (field = SingletonMonoBehaviour<GameFieldObject>.Instance) != null
			&& field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 900), "no battle");
		var input = new HostInput();
		input.Add("--drag", "4,3:3,4:4,4:5,4:5,5:5,6:4,7:3,7@" + (Time.frameCount + 1));
		Assert.True(EngineHost.RunUntil(() => {
			input.Step(Time.frameCount);
			return field.GameStatus == GameFieldObject.GAME_STATUS.END;
		}, 900), "the battle was not won");
		return Finish();
	}

	// The clear screen's tap, the result pages a tap each, and the clear event that leads to the
	// menu; the clear event's id is returned.
	internal static string Finish()
	{
		Assert.True(Scenes.Tap("GameClear(Clone)"));

		EventManager events = SingletonMonoBehaviour<EventManager>.Instance;
		string clear = null;
		var pages = new System.Collections.Generic.List<string>();
		for (int i = 0; i < 10 && EngineHost.LoadedScene != "MpMenu"; i++) {
			ResultRoot root = null;
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedScene != "MpStage" && EngineHost.LoadedScene != "MpResult"
				|| (root = UnityEngine.Object.FindObjectOfType<ResultRoot>()) != null && root.ResultList.Count > 0
				&& !pages.Contains(root.ResultList[0].name) && !root.IsMoveResult() && !ButtonObject.IsLock(), 900));
			if (root != null) {
				pages.Add(root.ResultList[0].name);
				Assert.True(Scenes.Tap(root.ResultList[0].name));
				continue;
			}
			Assert.True(EngineHost.RunUntil(() => {
				clear = events.GetCurrentEventData() != null ? events.GetCurrentEventData().id : clear;
				return EngineHost.LoadedScene == "MpMenu";
			}, 900));
		}
		Assert.True(EngineHost.RunUntil(() => !ButtonObject.IsLock() && Settled(), 300));
		return clear;
	}

	[Fact]
	public void ATermQuestsStageGoesThroughTheBriefingIntoABattleAndItsOwnResult()
	{
		int before = TestGame.Server.Requests.Count;
		OpenTermLevels();
		Assert.True(Sent(before, "/game/eventstage/entrance/"));
		Assert.True(Sent(before, "/game/specialstage/list/get/master/", "/0"));
		Assert.True(Sent(before, "/game/specialstage/list/get/grade/", "/11/101"));
		// The level screen's points, points to the next reward and point ranking, from the level list.
		MenuLevelParts parts = Made<MenuLevelParts>();
		var reply = SCAPI_EventStageLevelList_Base.Data;
		Assert.Equal(new[] { reply.ACCU_POINT_REWARD_DATA.accu_point, reply.ACCU_POINT_REWARD_DATA.accu_point_next_reward_remain_point, reply.POINT_OWN_RANKING.ranking }.Select(n => n.ToString()),
			new[] { "m_pointLabel", "m_nextPointLabel", "m_rankingLabel" }.Select(l => parts.transform.Find(l).GetComponent<UILabel>().text));

		Assert.True(Scenes.Tap("levelListObj(Clone)"));
		Assert.Equal("clear_sp_000", StartWinAndFinish());
		Assert.True(Sent(before, "/game/start/", "/1001/1/0"));
		Assert.True(Sent(before, "/game/specialstage/result/"));
		Assert.Equal((int)StageType.Term, SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType);
	}

	// With no recommended banner, the special top recommends the weekly quest, and its button opens
	// that quest's levels.
	[Fact]
	public void WithoutABannerTheRecommendButtonOpensTheWeeklyQuest()
	{
		MenuTests.ReachHome();
		TestGame.SetReply("game/eventstage/entrance", "{\"SP_STAGE_NORMAL_LIST\": [101], \"SP_STAGE_KEYLOCKED_LIST\": [], \"SP_STAGE_CHALLENGE_LIST\": [],"
			+ " \"STAGE_ENTRANCE_BANNER_LIST\": [], \"WEEK_STAGE_LIST\": [201], \"SUBSTORY_STAGE_LIST\": [301],"
			+ " \"WEEK_STAGE_INFO\": {\"id\": 201, \"stage_name\": \"Monday Gate\", \"chapter_title\": \"Weekly\", \"event_close_at\": 4102444800000}}");
		Assert.True(Scenes.Tap("btn_special"));
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<MenuSpecialTop>() != null && Settled(), 300), "no special top");
		int before = TestGame.Server.Requests.Count;

		Assert.True(Scenes.Tap("btn_quest_recommend"));
		Assert.True(EngineHost.RunUntil(() => Live("levelListObj(Clone)") && Settled(), 300), "no weekly level listed");
		Assert.True(Sent(before, "/game/weekstage/list/get/grade/"));
	}

	[Fact]
	public void AnEventsPointRankingAndItsRewardsShowTheReplies()
	{
		OpenTermLevels();
		int before = TestGame.Server.Requests.Count;

		Assert.True(Scenes.Tap("m_pointRankingButton"));
		Assert.True(EngineHost.RunUntil(() => Made<RankingDetailWindow>() != null && Settled(), 300), "no point ranking");
		Assert.True(Sent(before, "/game/specialstage/detail/get/", "/11/101/2"));
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(MenuSpecialRanking.RankingDetailListItem)).Length);
		Assert.Equal(string.Format(MessageData.Instance.Get("menu", "rank_rank"), 7), Made<RankingDetailWindow>().m_rankvalue.text);

		Assert.True(Scenes.Tap("_rewardButtonObj"));
		Assert.True(EngineHost.RunUntil(() => Made<RankingRewardWindow>() != null && Settled(), 300), "no ranking rewards");
		Assert.True(Sent(before, "/game/specialstage/reward/ranking/", "/11/2"));
		// The first place, the second to tenth, and the reward for taking part.
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType(typeof(RankingRewardItem)).Length);
		Assert.True(EngineHost.RunUntil(Settled, 300));
	}

	// The challenge ranking's challenge: its reward button opens its rewards, and its list button
	// the event's quests.
	[Fact]
	public void AChallengesRewardButtonOpensItsRewardsAndItsListButtonTheQuests()
	{
		OpenTermLevels("btn_quest_challenge");
		Assert.True(Scenes.Tap("m_pointRankingButton"));
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<SpecialListChallenge>() != null && Settled(), 300), "no challenge ranking");
		int before = TestGame.Server.Requests.Count;

		Assert.True(Scenes.Tap("btn_challenge_reward"));
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<RankingReward>() != null && Settled(), 300), "no challenge rewards");
		Assert.True(Sent(before, "/game/specialstage/reward/challenge/", "/11/101/1001"));
		Assert.Null(UnityEngine.Object.FindObjectOfType<MenuSpecialRoot>());
		Assert.True(Scenes.Tap("btn_challenge_list"));
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<MenuSpecialRoot>() != null && Settled(), 300), "no quests");
	}

	[Fact]
	public void TheDreamMastersOpenTheRankingStagesAndARankingStageIsPlayed()
	{
		MenuTests.ReachHome();
		Assert.True(SaveData.Data.isUnlockMasters);
		int before = TestGame.Server.Requests.Count;

		Assert.True(Scenes.Tap("btn_dream_masters"));
		Assert.True(EngineHost.RunUntil(() => Live("prefabAccordionElement(Clone)") && Settled(), 600), "no ranking listed");
		Assert.True(Sent(before, "/rankingstage/list/get/open/"));
		Assert.True(Scenes.Tap("prefabAccordionElement(Clone)"));
		Assert.True(EngineHost.RunUntil(() => Made<MenuSpecialRanking.RankingDetailListItem>() != null && Settled(), 300), "no ranking detail");
		Assert.True(Sent(before, "/rankingstage/detail/get/", "/1/1/0"));

		Assert.True(Scenes.Tap("prefabgBanner(Clone)"));
		Assert.Equal("clear_ranking_000", StartWinAndFinish());
		Assert.False(Sent(before, "/game/tutorial/update/"));
		Assert.True(Sent(before, "/rankingstage/start/", "/1/1/0"));
		Assert.True(Sent(before, "/rankingstage/result/", "/2/1/0"));
		Assert.Equal(RankingType.ELEMENT, SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialRankingType);
		// The result's score is masked with the key of the ranking's own start: unmasked, it is the
		// score that the play log sent before it.
		var sent = TestGame.Server.Requests.Skip(before).ToList();
		string log = sent.First(r => r.Path.StartsWith("/log/client/score/")).Body;
		long score = long.Parse(System.Text.RegularExpressions.Regex.Match(log, "stage_score=([0-9]+)").Groups[1].Value);
		string ebp = System.Text.RegularExpressions.Regex.Match(sent.First(r => r.Path.StartsWith("/rankingstage/result/")).Body, "EBP=([^&]*)").Groups[1].Value;
		string body = System.Uri.UnescapeDataString(ebp);
		long masked = (long)LitJson.JsonMapper.ToObject(body)["STAGE_SCORE"]["a"];
		Assert.Equal(score, masked ^ ('a' ^ SCAPI_GameStartRanking.Data.STAGE_SCORE.sid));
	}
}
