using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The exchange, the galleries, campaigns, the dream box, the cross-promotion and the option menu,
// each from the home screen through the player's screens and input, on the stand-in server's
// replies.
public class OptionTests
{
	// Runs frames until the screen change and its requests are over.
	static void Settle()
	{
		Assert.True(EngineHost.RunUntil(() => !Menu.MenuSubRoot.IsMoveMenu() && !ServerClient.Instance.IsBusy(), 600), "still moving");
		EngineHost.RunUntil(() => false, 10);
	}

	static void Tap(string name)
	{
		Assert.True(Scenes.Tap(name), "no " + name);
		Settle();
	}

	// The player's host input (--type, --resume) at this frame.
	static void Input(string option, string value)
	{
		var input = new HostInput();
		input.Add(option, value + "@" + Time.frameCount);
		input.Step(Time.frameCount);
	}

	static T Live<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	static bool Sent(int before, string path)
	{
		return TestGame.Server.Requests.Skip(before).Any(r => r.Path.StartsWith(path));
	}

	// A page's link back into the game (the URL scheme's action, on resume) opens the exchange; its
	// exchange-point tab lists the server's items, and a row's exchange asks the server for it.
	[Fact]
	public void AnExchangeLinkOpensTheExchangeWhoseItemIsExchanged()
	{
		MenuTests.ReachHome();
		int before = TestGame.Server.Requests.Count;

		Input("--resume", "UrlSchemeQuery=action=open&param=" + (int)Constant.SUB_MENU.EXCHANGE_CARDS_SELECT);
		Settle();

		Assert.NotNull(Live<MenuExchangeItems>());
		Assert.True(Sent(before, "/game/pointexchange/get/list/"));
		Tap("tab1/toggle");
		Assert.Equal(MenuExchangeItems.ExchangeType.ExchangePoint, Live<MenuExchangeItems>().CurrentExchangeType);
		Assert.Equal("AP recovery", Live<ExchangeItem>().transform.Find("titleLabel").GetComponent<UILabel>().text);
		Tap("_exItemObject(Clone)/button");
		Tap("btn_exchange_purchase");
		Assert.EndsWith("/11/1/100", TestGame.Server.Requests.Skip(before).Single(r => r.Path.StartsWith("/game/pointexchange/purchase/")).Path);
	}

	// The gallery shows the divers of the masters, and an owned one's profile; the scenario gallery
	// lists the server's stages, a stage's story replays through the events and comes back.
	[Fact]
	public void TheGalleriesShowTheDiversAndReplayAStory()
	{
		MenuTests.ReachHome();
		Tap("btn_menu");
		Tap("menu_option_list(Clone)#7");
		Tap("menu_option_list(Clone)#1");
		EngineHost.RunUntil(() => false, 40);
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(MenuFaceIcon)).Length);
		Tap("faceicon_for_list_v2(Clone)#1");
		Assert.NotNull(Live<DiverProfileWindow>());

		Tap("tab_home");
		Tap("btn_menu");
		Tap("menu_option_list(Clone)#7");
		Tap("menu_option_list(Clone)#3");
		Assert.Equal("Spring quest", Live<MenuScenarioGalleryCellView>().transform.Find("_lblTitle").GetComponent<UILabel>().text);
		Tap("btn_scenario");
		Assert.NotNull(Live<MenuScenarioGalleryDetailView>());
		var scenes = new List<string>();
		var steps = new List<string>();
		EngineHost.SceneLoadRequested += scenes.Add;
		Assert.True(Scenes.Tap("m_button"));

		Assert.True(EngineHost.RunUntil(() =>
		{
			EventData step = SingletonMonoBehaviour<EventManager>.Instance.GetCurrentEventData();
			if (step != null && !steps.Contains(step.id))
				steps.Add(step.id);
			return scenes.Contains("MpMenu") && Live<MenuScenarioGalleryView>() != null;
		}, 1200), "not back in the gallery; steps " + string.Join(",", steps));
		Assert.Equal(new[] { "dive_sp_000", "clear_sp_000" }, steps);
		Settle();
	}

	// A code typed into a campaign of the server's list is registered, and the reply shows.
	[Fact]
	public void ACampaignCodeIsRegisteredAndItsReplyShows()
	{
		MenuTests.ReachHome();
		Tap("btn_menu");
		int before = TestGame.Server.Requests.Count;
		Tap("menu_option_list(Clone)#3");
		Assert.True(Sent(before, "/event/serialcode/get/list/"));

		Input("--type", "input=SPRING24");
		Tap("btn_campaign_ok");

		Assert.EndsWith("/3/SPRING24", TestGame.Server.Requests.Skip(before).Single(r => r.Path.StartsWith("/event/serialcode/regist/")).Path);
		Assert.Equal(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_ok_info"), Live<PopupParts>().m_description.text);
	}

	// Home's dream box opens its popup; yes plays the video to the end, the server gives the reward
	// and its popup shows it.
	[Fact]
	public void TheDreamBoxVideoGivesTheRewardThatItsPopupShows()
	{
		MenuTests.ReachHome();
		int before = TestGame.Server.Requests.Count;

		Tap("btn_dreambox");
		Assert.NotNull(Live<DreamBoxPopup>());
		Tap("btn_dreambox_yes");

		Assert.True(EngineHost.RunUntil(() => Live<DreamBoxRewardPopup>() != null, 300), "no reward popup");
		Assert.True(Sent(before, "/game/dreambox/play/"));
		Assert.Equal("You got 500 coins.", Live<DreamBoxRewardPopup>().transform.Find("message").GetComponent<UILabel>().text);
	}

	// With the cross-promotion on, the mission screen's button opens the campaigns; a campaign's
	// page joins it; the list's second campaign, joined on both sides, lists the server's missions
	// in its rewards, and its finished mission's reward is claimed and marked received.
	[Fact]
	public void TheMissionScreenOpensTheCrossPromotionCampaigns()
	{
		MenuTests.ReachHome("cropro");
		int before = TestGame.Server.Requests.Count;
		Tap("btn_mission");

		Tap("btn_cropro");
		Assert.NotNull(Live<MenuCroProList>());
		Assert.True(Sent(before, "/cropro/list/get/open/"));
		Tap("btn_cropro_app");
		Assert.NotNull(Live<MenuCroProApp>());
		Assert.True(Sent(before, "/cropro/detail/get/"));
		Tap("btn_connect");
		Assert.True(Sent(before, "/cropro/collaborate/"));
		Tap("btn_app_list");
		Tap("btn_cropro_item_reward#2");

		Assert.NotNull(Live<MenuCroProAchievementReward>());
		Assert.EndsWith("/pair.app/c2", TestGame.Server.Requests.Skip(before).Single(r => r.Path.StartsWith("/cropro/reward/list/get/")).Path);
		Assert.True(EngineHost.RunUntil(() => Live<CroProAchieveItem>() != null, 300), "no reward row");
		Assert.False(Sent(before, "/cropro/reward/acquire/"));
		Tap("btn_achieve");
		Assert.EndsWith("/pair.app/c2/t1", TestGame.Server.Requests.Skip(before).Single(r => r.Path.StartsWith("/cropro/reward/acquire/")).Path);
		Assert.Equal(MissionInfo.Status.Recieved, SCAPI_CroProRewardList.Data.CROPRO_REWARD_INFO.reward_list[0].status);
	}

	// The option menu's help row opens the config's page; the options screen keeps a volume and the
	// ATB switch in the saved data (a tap, a flick toward the other side, the knob dragged slowly
	// from where it shows and left on a side); the transfer row opens its screen.
	[Fact]
	public void TheOptionMenuOpensItsPagesAndSavesTheOptions()
	{
		MenuTests.ReachHome();
		Tap("btn_menu");
		Tap("menu_option_list(Clone)#4");
		Assert.EndsWith("/web/help.html", EngineHost.OpenedUrls.Last());
		Tap("webview_close");

		Tap("menu_option_list(Clone)#6");
		Assert.NotNull(Live<MenuOption>());
		Live<MenuOption>().transform.Find("option_parts/music/volume_slider/Slider").GetComponent<UISlider>().value = 0.25f;
		Tap("atb/switch");
		GameObject atb = Live<MenuOption>().transform.Find("option_parts/atb/switch").gameObject;
		Transform knob = atb.transform.Find("switch_move");
		Assert.Equal(-52f, knob.localPosition.x);
		UICamera.Notify(atb, "OnPress", true);
		UICamera.Notify(atb, "OnDrag", new Vector2(60f, 0f));
		EngineHost.RunUntil(() => false, 3);
		UICamera.Notify(atb, "OnPress", false);
		Assert.False(SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB));
		Assert.Equal(52f, knob.localPosition.x);
		UICamera.Notify(atb, "OnPress", true);
		UICamera.Notify(atb, "OnDrag", new Vector2(-10f, 0f));
		EngineHost.RunUntil(() => false, 1);
		Assert.Equal(42f, knob.localPosition.x);
		UICamera.Notify(atb, "OnDrag", new Vector2(-90f, 0f));
		EngineHost.RunUntil(() => false, 20);
		UICamera.Notify(atb, "OnPress", false);
		Assert.Equal(-52f, knob.localPosition.x);
		Tap("btn_back");
		SaveData.Load();

		Assert.True(SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB));
		Assert.Equal((int)(SoundManager.Instance.GetVolumeDefault(SaveData.VOLUME_ID.BGM) * 2f * 0.25f * 100f), SaveData.GetVolume(SaveData.VOLUME_ID.BGM));
		Assert.NotNull(Live<MenuMenuSelect>());
		Tap("menu_option_list(Clone)#9");
		Assert.NotNull(Live<MenuDataTransferRoot>());
	}
}
