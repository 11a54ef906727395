using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DiverTests
{
	// The returning player's diver tab, then the diver menu's button of that name.
	static void OpenDiverMenu(string button)
	{
		MenuTests.ReachHome();
		Assert.True(Scenes.Tap("tab_diver"));
		Assert.True(EngineHost.RunUntil(() => GameObject.Find(button + "(Clone)") != null && !Menu.MenuSubRoot.IsMoveMenu(), 300), "no " + button);
		Assert.True(Scenes.Tap(button + "(Clone)/pos"));
		Settle();
	}

	// The menu and its popup have moved, the requests are answered and the rows are laid out.
	static void Settle()
	{
		Assert.True(EngineHost.RunUntil(() => !Menu.MenuSubRoot.IsMoveMenu() && !MenuSubRoot.MPopup.bPopMove && !ServerClient.Instance.IsBusy(), 300));
		EngineHost.RunUntil(() => false, 10);
	}

	static void Tap(string name)
	{
		Assert.True(Scenes.Tap(name), "no " + name);
		Settle();
	}

	static string[] Sent(int before, string path)
	{
		return TestGame.Server.Requests.Skip(before).Select(r => r.Path).Where(p => p.StartsWith(path)).ToArray();
	}

	// In the diver list's sell mode two divers are picked (the newest first: 14, a rare
	// blue diver, then 13); OK and the two confirmations (the second for the rare one) sell them
	// and the lists are fetched again. A diver's profile shows its rarity's particle and its
	// skill's master values; its parameter reset sends the diver's inventory id.
	[Fact]
	public void TheDiverListSellsTwoDiversAndAProfileResetsItsParameters()
	{
		OpenDiverMenu("menu_new_diverslist");
		int before = TestGame.Server.Requests.Count;

		Tap("btn_to_sell_mode");
		Tap("icon3/faceicon");
		Tap("icon4/faceicon");
		Tap("btn_sell_ok");
		Tap("pos/btn_yes");
		string rare = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell_info_lv");
		Assert.True(EngineHost.RunUntil(() => !Menu.MenuSubRoot.IsMoveMenu() && UnityEngine.Object.FindObjectsOfType(typeof(PopupSubExchange)).Cast<PopupSubExchange>()
			.Select(p => p.transform.Find("_lblText").GetComponent<UILabel>().text).SequenceEqual(new[] { rare }), 300), "no second confirmation");
		Assert.Empty(Sent(before, "/user/diver/sell/"));
		Tap("pos/btn_yes");

		Assert.Equal("14,13", Assert.Single(Sent(before, "/user/diver/sell/")).Split('/')[5]);
		Assert.Single(Sent(before, "/user/diver/list/"));
		Assert.Single(Sent(before, "/user/party/list/"));

		Assert.True(EngineHost.RunUntil(() => !Menu.MenuSubRoot.IsPopupActive(), 300));
		Tap("btn_to_list_mode");
		Tap("icon1/faceicon#2");
		DiverProfileWindow profile = UnityEngine.Object.FindObjectOfType<DiverProfileWindow>();
		Assert.NotNull(profile);
		Assert.True(profile.transform.Find("_ptclList1").gameObject.activeSelf);
		Assert.Equal("/1", profile.transform.Find("_usMaxLv").GetComponent<UILabel>().text);
		Tap("btn_promote_count_reset");
		Tap("common_popup_2btn_small/pos/btn_yes");
		Assert.Equal("11", Assert.Single(Sent(before, "/diver/reinforce/parameter/reset/")).Split('/').Last());
		Tap("common_popup_okbtn_small/pos/btn_yes");
		Assert.False(Menu.MenuSubRoot.IsPopupActive());
	}

	// The evolve screen's base list shows the player's divers and crystals; the red diver
	// at its level cap (13) is checked with its material, a blue diver out of the parties (14),
	// and OK evolves it; the event and the new diver's profile follow, and the lists are fetched
	// again. A crystal (a material card) opens the multi-evolve popup, whose OK evolves it with
	// the other crystal.
	[Fact]
	public void TheEvolveScreenEvolvesADiverAndACrystal()
	{
		OpenDiverMenu("menu_party_evolve");
		int before = TestGame.Server.Requests.Count;

		Tap("icon3/faceicon");
		Tap("evolve_check(Clone)/btn_ok");
		Assert.Equal("13/14", string.Join("/", Assert.Single(Sent(before, "/diver/evolve/")).Split('/').Skip(4)));
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("result_get_diver(Clone)") != null, 600), "no event");
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("diver_profile_window(Clone)") != null, 600), "no result");
		Assert.Equal("Red diver+", GameObject.Find("diver_profile_window(Clone)").transform.Find("_diverName").GetComponent<UILabel>().text);
		EngineHost.RunUntil(() => false, 240);
		Tap("diver_profile_window(Clone)/_btnCancel");
		Assert.True(EngineHost.RunUntil(() => Menu.MenuSubRoot.Tab == (int)Constant.SUB_MENU.EVOLVE_BASE_SELECT && !Menu.MenuSubRoot.IsMoveMenu(), 300));
		Assert.Single(Sent(before, "/user/diver/list/"));
		Settle();

		Tap("icon0/faceicon");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<EvolutionPopup>());
		Tap("btn_evolution_yes");
		Assert.Equal("16/15", string.Join("/", Assert.Single(Sent(before, "/diver/evolve/multi/")).Split('/').Skip(5)));
	}

	// The check's detail of a diver not yet owned (the red diver's evolution) keeps the
	// after-evolve text in its profile.
	[Fact]
	public void TheEvolveDetailKeepsTheAfterEvolveText()
	{
		OpenDiverMenu("menu_party_evolve");

		Tap("icon3/faceicon");
		Tap("evolve_check(Clone)/btn_detail");
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("diver_profile_window(Clone)") != null, 300), "no profile");
		EngineHost.RunUntil(() => false, 10);
		Assert.Equal(MessageData.Instance.Get("menu", "profile_text_after_evolve"),
			GameObject.Find("diver_profile_window(Clone)").transform.Find("_pfInfo").GetComponent<UILabel>().text);
	}

	// An evolve that the server refuses shows the network error, not the evolution's event.
	[Fact]
	public void ARefusedEvolveShowsTheErrorAndNoEvent()
	{
		OpenDiverMenu("menu_party_evolve");
		TestGame.SetReply("diver/evolve", "{\"RESULT\":-9999}");

		Tap("icon3/faceicon");
		Tap("evolve_check(Clone)/btn_ok");
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("common_popup_1btn(Clone)") != null, 300), "no error");
		Assert.False(EngineHost.RunUntil(() => GameObject.Find("result_get_diver(Clone)") != null, 300), "an event");
	}

	// The power-up root takes the base (the leader, 11, fourth in the divers' list) and a
	// material (after the list's empty cell, the blue diver 14, whose estimate the check totals);
	// OK powers it up, the event and the result follow. The parameter power-up takes the same base,
	// resets its promote count from the check, and powers it up with the parameter crystal (17).
	[Fact]
	public void ThePowerUpRootPowersUpADiverAndItsParameters()
	{
		OpenDiverMenu("menu_party_powerup");
		int before = TestGame.Server.Requests.Count;

		Tap("icon3/faceicon");
		Tap("icon1/faceicon");
		Assert.Equal("200", GameObject.Find("powerup_check(Clone)").transform.Find("exp/exp_value").GetComponent<UILabel>().text);
		Tap("powerup_check(Clone)/btn_ok");
		Assert.Equal("11/14", string.Join("/", Assert.Single(Sent(before, "/diver/reinforce/")).Split('/').Skip(4)));
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("powerup_result(Clone)") != null && !Menu.MenuSubRoot.IsMoveMenu(), 600), "no result");
		Assert.Equal("Lv.4", GameObject.Find("powerup_result(Clone)").transform.Find("level_after").GetComponent<UILabel>().text);
		Tap("powerup_result(Clone)/btn_ok");
		Tap("diver_select(Clone)/_backButton");

		Tap("menu_party_param_powerup(Clone)/pos");
		Tap("icon3/faceicon");
		Tap("btn_param_reset");
		Tap("common_popup_2btn_small(Clone)/pos/btn_yes");
		Assert.Equal("11", Assert.Single(Sent(before, "/diver/reinforce/parameter/reset/")).Split('/').Last());
		Tap("icon0/faceicon#2");
		Tap("powerup_check_param(Clone)/btn_ok");
		Assert.Equal("11/17", string.Join("/", Assert.Single(Sent(before, "/diver/reinforce/parameter/session")).Split('/').Skip(5)));
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("powerup_result(Clone)") != null, 600), "no parameter result");
	}

	// The custom skill list's rows (the returning player's skills 31 and 32): a skill's
	// window reinforces it, and sell mode sells the other. A diver's profile (13) equips a skill
	// in its open slot, and its locked slot leads to the slot screen, whose material (14) opens it.
	[Fact]
	public void CustomSkillsAreReinforcedSoldEquippedAndOpenASlot()
	{
		OpenDiverMenu("menu_custom_skill");
		int before = TestGame.Server.Requests.Count;

		Tap("icon0/faceicon");
		Tap("btn_cs_powerup");
		Assert.True(EngineHost.RunUntil(() => Sent(before, "/user/diver/custom/reinforce/").Length == 1, 300), "no reinforce");
		Assert.EndsWith("/31", Sent(before, "/user/diver/custom/reinforce/")[0]);
		Settle();
		Tap("btnClose");
		Tap("btn_cs_to_sell_mode");
		Tap("icon1/faceicon");
		Tap("btn_cs_sell_ok");
		Tap("pos/btn_yes");
		Assert.EndsWith("//32", Assert.Single(Sent(before, "/user/diver/sell/")));

		Tap("menu_new_csitemlist(Clone)/_backButton");
		Tap("menu_new_diverslist(Clone)/pos");
		Tap("icon4/faceicon");
		Tap("btn_cs_set");
		Tap("_prefabItem(Clone)");
		Tap("btn_confirm_ok");
		Assert.EndsWith("/13/31,0", Assert.Single(Sent(before, "/user/diver/custom/set/")));
		Tap("customSkillWindow/slot1");
		Tap("btn_cs_open_slot");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<MenuCSItemOpenSlot>());
		Tap("icon0/faceicon");
		Tap("btn_openslot_powerup");
		Tap("btn_popup_yes");
		Assert.EndsWith("/13/14", Assert.Single(Sent(before, "/diver/reinforce/")));
		Assert.True(Menu.MenuSubRoot.IsPopupActive());
	}

	// The parties' goddesses (1 on the first party, 99 on the second) are the player's, so
	// the diver menu shows the goddess button; the list shows both, the second's detail opens and
	// setting it on the shown party sends the party's id and the goddess's inventory id.
	[Fact]
	public void TheGoddessListSetsAGoddessOnTheParty()
	{
		OpenDiverMenu("menu_party_megami");
		int before = TestGame.Server.Requests.Count;

		Assert.Equal(new[] { 1, 99 }, SaveData.Data.goddessList.Select(g => g.GoddessID).OrderBy(x => x));
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(GoddessListIcon)).Length);
		Tap("_prefabGoddessItem(Clone)#2");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<GoddessDetail>());
		Tap("m_selectButton");
		Assert.EndsWith("/1/42", Assert.Single(Sent(before, "/user/party/goddess/update/")));
		Assert.Equal(42, SaveData.Data.partySets[0].goddess_inventory_id);
	}

	// The goddess list left without a choice keeps the shown party's goddess (1) for the battle,
	// not the list's last goddess (99).
	[Fact]
	public void TheGoddessListKeepsThePartysGoddess()
	{
		OpenDiverMenu("menu_party_megami");

		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(GoddessListIcon)).Length);
		Assert.Equal(1, SaveData.Data.setGoddess);
	}

	// On the shown party, the leader's slot takes diver 13 (the leader list's second
	// icon, after the current leader's masked one) and the third slot the blue diver 14; the
	// element leaders take the red diver 11; the right arrow pages to the second party, whose
	// leader's slot takes diver 14 and the screen stays on it; leaving the formation sends the
	// parties with their divers' inventory ids and goddesses, and the element leaders.
	[Fact]
	public void TheFormationSendsThePartiesChosenDivers()
	{
		OpenDiverMenu("menu_party_formation");
		int before = TestGame.Server.Requests.Count;

		Tap("diver_01/diver_info(Clone)");
		Tap("icon1/faceicon");
		Tap("diver_03/diver_info(Clone)");
		Tap("icon0/faceicon");
		Tap("btn_leader_diver");
		Tap("m_diverInfo(Clone)#2");
		Tap("icon1/faceicon");
		Assert.Equal(11, SaveData.GetElementLeader((int)ELEMENT.RED));
		Tap("leader_select(Clone)");
		Tap("arrow_right");
		Assert.True(EngineHost.RunUntil(() => SaveData.Data.partyIndex == 1, 60), "no second party");
		Tap("diver_01/diver_info(Clone)#2");
		Tap("icon0/faceicon");
		Assert.Equal(1, SaveData.Data.partyIndex);
		Assert.Empty(Sent(before, "/user/party/member/update/"));
		Tap("formation_party_check(Clone)/btn_back");
		Assert.EndsWith("/-1:11:-1:-1:-1", Assert.Single(Sent(before, "/user/attributeleader/update/")));

		string parties = Assert.Single(Sent(before, "/user/party/member/update/")).Split('/').Last();
		Assert.Equal("1:13:12:14:0:41", parties.Split(',')[0]);
		Assert.Equal("2:14:0:0:0:42", parties.Split(',')[1]);
	}
}
