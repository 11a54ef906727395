using System.IO;
using UnityEngine;
using Xunit;

public class MessageTests
{
	// A returning player whose helpers earned points since the last login: after the login bonus
	// the home screen opens the helper bonus popup, whose text formats the menu message
	// hr_coop_bonus_txt with the login's four counts (friends, guests, both, points).
	[Fact]
	public void TheHomeScreensHelperBonusPopupFormatsItsMessage()
	{
		TestGame.Reset();
		Scenes.Overlay(TestGame.Server, "returning");
		Scenes.PointAt(TestGame.Server.Url);
		string login = File.ReadAllText(Path.Combine(GameServer.GallerexPlatform.RepliesPath, "session", "login.json"));
		TestGame.SetReply("session/login", login
			.Replace("\"cooperate_friend\": 0", "\"cooperate_friend\": 3")
			.Replace("\"cooperate_guest\": 0", "\"cooperate_guest\": 2")
			.Replace("\"cooperate_reward_point\": 0", "\"cooperate_reward_point\": 40"));
		// The bonus is shown once a run of the program; a fresh run has not shown it.
		SaveData.bGetCooperatorBonus = false;
		Scenes.Begin();
		System.Func<bool> ready = TestGame.TitleReady();
		Assert.True(EngineHost.RunUntil(() => ready(), 3000), "the title did not reach its start button");
		Assert.True(Scenes.Tap("btn_start"));
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("btn_ok") != null, 1500), "no login bonus; scene " + EngineHost.LoadedScene);
		Assert.True(Scenes.Tap("btn_ok"));

		// The popup as the home screen finds it to write its texts.
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<MenuHomeRoot>() != null && Menu.MenuSubRoot.IsPopupActive(), 600), "no popup; scene " + EngineHost.LoadedScene);
		Transform popup = Object.FindObjectOfType<MenuHomeRoot>().transform.Find("../common_popup_1btn(Clone)");
		UILabel title = popup.Find("pos/title_txt").GetComponent<UILabel>();
		UILabel text = popup.Find("pos/txt").GetComponent<UILabel>();
		MessageData messages = SingletonMonoBehaviour<MessageData>.Instance;
		Assert.Equal(messages.Get("menu", "hr_coop_bonus_title"), title.text);
		Assert.Equal(string.Format(messages.Get("menu", "hr_coop_bonus_txt"), 3, 2, 5, 40), text.text);
	}
}
