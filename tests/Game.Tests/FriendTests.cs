using System.Linq;
using UnityEngine;
using Xunit;

public class FriendTests
{
	// Taps the named object once the menu has settled and no request runs.
	static void Tap(string name)
	{
		Assert.True(EngineHost.RunUntil(() => !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu() && !ButtonObject.IsLock(), 300), "busy before " + name);
		EngineHost.Frame();
		Assert.True(Scenes.Tap(name), "no " + name);
	}

	static void Type(string field, string text)
	{
		var input = new HostInput();
		input.Add("--type", field + "=" + text + "@" + Time.frameCount);
		input.Step(Time.frameCount);
	}

	static bool Sent(int before, string path)
	{
		return EngineHost.RunUntil(() => TestGame.Server.Requests.Skip(before).Any(r => r.Path.StartsWith(path)), 300);
	}

	static string[] Rows()
	{
		return Object.FindObjectsOfType(typeof(MenuFriendList)).Cast<MenuFriendList>().Select(r => r.GetFriendInfo().UserName).ToArray();
	}

	static string Label(Component holder, string name)
	{
		return holder.GetComponentsInChildren<UILabel>().First(l => l.name == name).text;
	}

	// The friend tab's root fetches the list and gives each friend a row, whose diver icon shows
	// the friend's leader (the red diver 1, the blue diver 2); on the requests' window the bulk
	// answer checks one request for accept and the other for reject, and sends both ids.
	[Fact]
	public void TheFriendTabListsTheFriendsAndAnswersTheRequestsAllAtOnce()
	{
		MenuTests.ReachHome();
		int before = TestGame.Server.Requests.Count;
		var errors = new System.Collections.Generic.List<string>();
		EngineHost.Logged += (level, message) => { if (level == "Error") errors.Add(message); };

		Tap("tab_friend");
		Assert.True(Sent(before, "/friend/list/"));
		Assert.True(EngineHost.RunUntil(() => Rows().Length == 2, 300), "no friend rows");
		Assert.Equal(new[] { "Aoi", "Ren" }, Rows());
		Assert.All(Object.FindObjectsOfType(typeof(MenuFriendList)).Cast<MenuFriendList>(), r => Assert.True(r.GetFriendInfo().PlayTime > 0));
		Assert.Equal(new[] { "b_marker_r", "b_marker_b" }, Object.FindObjectsOfType(typeof(MenuFriendList)).Cast<MenuFriendList>()
			.Select(r => r.transform.Find("base/diver_icon/pos").GetComponentsInChildren<UISprite>().Single(i => i.name == "atb_icon").spriteName));
		Assert.Empty(errors);

		Tap("btn_notice");
		Assert.True(EngineHost.RunUntil(() => Rows().SequenceEqual(new[] { "Mio", "Sora" }), 300), "no request rows");
		Tap("btn_bulk_actions");
		Tap("btn_yes");
		Tap("btn_no#2");
		before = TestGame.Server.Requests.Count;
		Tap("btn_bulk_ok");

		Assert.True(Sent(before, "/friend/request/bulkacceptdecline/"));
		Assert.EndsWith("/31/32", TestGame.Server.Requests.Skip(before).First().Path);
		Assert.True(Sent(before, "/friend/list/"));
		Assert.True(EngineHost.RunUntil(() => !ServerClient.Instance.IsBusy() && Rows().Length == 2, 300));
	}

	// On the invite page a user searched by id gets a row, whose profile's friend button sends the
	// request with the found user's id.
	[Fact]
	public void AUserFoundByIdIsAskedFromTheirProfile()
	{
		MenuTests.ReachHome();
		Tap("tab_friend");
		int before = TestGame.Server.Requests.Count;
		Tap("btn_invite");

		Assert.True(Sent(before, "/invite/apps/"));
		Assert.True(EngineHost.RunUntil(() => !ServerClient.Instance.IsBusy(), 300));
		Type("input_txt", "6");
		Assert.True(Sent(before, "/user/profile/search/"));
		Assert.True(EngineHost.RunUntil(() => Rows().SequenceEqual(new[] { "Kai" }), 300), "no search row");
		Tap("btn_friend_select");
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("btnFriend") != null, 300), "no friend button");
		Tap("btnFriend");
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("common_popup_2btn(Clone)") != null, 300), "no request popup");
		before = TestGame.Server.Requests.Count;
		Tap("common_popup_2btn(Clone)/pos/btn_yes");

		Assert.True(Sent(before, "/friend/request/create/"));
		Assert.EndsWith("/6", TestGame.Server.Requests.Skip(before).First(r => r.Path.StartsWith("/friend/")).Path);
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("common_popup_1btn_small(Clone)") != null, 300), "no result popup");
	}

	// The header's grade opens the player's own profile, which shows the profile search's reply
	// for the player's id: the name and rank of the player's profile.
	[Fact]
	public void TheGradeOpensTheProfileWithTheSearchsReply()
	{
		MenuTests.ReachHome();
		int before = TestGame.Server.Requests.Count;

		Tap("btn_grade");

		Assert.True(Sent(before, "/user/profile/search/"));
		Assert.EndsWith("/" + SaveData.Data.USER_ID, TestGame.Server.Requests.Skip(before).First(r => r.Path.StartsWith("/user/profile/search/")).Path);
		PopUserInfo popup = Object.FindObjectOfType<PopUserInfo>();
		Assert.True(EngineHost.RunUntil(() => Label(popup, "userNameUILabel") == SaveData.Data.UserName, 300), "the profile shows no name");
		Assert.Equal(string.Format(MessageData.Instance.Get("menu", "popup_user_info_rank"), SaveData.Data.playerRank), Label(popup, "userRankUILabel"));
		Assert.True(EngineHost.RunUntil(() => !ServerClient.Instance.IsBusy(), 300));
	}

	// The option menu's name change sends the typed name, and the header shows it back home.
	[Fact]
	public void ANewNameIsSentAndTheHeaderShowsIt()
	{
		MenuTests.ReachHome();
		Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_USERNAMECHANGE);
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<UserName>() != null, 300), "no name change");
		int before = TestGame.Server.Requests.Count;

		Assert.True(EngineHost.RunUntil(() => !Menu.MenuSubRoot.IsMoveMenu(), 300));
		Type("input_txt", "Hikari");
		Tap("pos/btn_ok");
		Assert.True(Sent(before, "/user/profile/update/userName/"));
		Assert.EndsWith("/Hikari", TestGame.Server.Requests.Skip(before).First().Path);
		Tap("tab_home");

		HeaderRoot header = Object.FindObjectOfType<HeaderRoot>();
		Assert.True(EngineHost.RunUntil(() => Label(header, "nameLabel") == "Hikari" && !Menu.MenuSubRoot.IsMoveMenu(), 300), "the header shows no new name");
	}
}
