using UnityEngine;
using Constant;

/// <summary>
/// The briefing (menu_briefing_root): the helper's choice (briefing_friend_select), then the party
/// check with the party choice (briefing_party_check), then the start of the chosen stage on the
/// server and the battle. PATHS are the element suffixes of its goddess buttons' sprites, by
/// ELEMENT value.
/// </summary>
public class DiverSelect : MonoBehaviour
{
	public static readonly string[] PATHS = { "w", "r", "b", "g", "p" };

	/// <summary>
	/// The screens, and the button params that belong to each: a cooperator's index from
	/// FRIEND_SELECT, then the party check's buttons.
	/// </summary>
	public enum BRIEFING_SEQ
	{
		WAITE			= -1,
		FRIEND_SELECT	= 0,
		FRIEND_BACK		= 900,
		NO_COOPERATOR	= 901,
		PARTY_CHECK		= 1000,
		PARTY_LEFT		= 1001,
		PARTY_RIGHT		= 1002,
		PARTY_START		= 1003,
		GAME_START		= 2000,
		END				= 99999,
	}

	private const int MAX_PARTY = 7;

	private int Seq;
	private int SubSeq;

	/// <summary>
	/// The chosen cooperator's index in SaveData.Data.cooperatorList; -1 for none.
	/// </summary>
	private int friendIndex = -1;

	private GameObject partyCheck;

	void Awake()
	{
		Seq = (int)BRIEFING_SEQ.WAITE;
		SubSeq = 0;
	}

	void Start()
	{
		// The map after the tutorial opens the helper's choice; the tutorial and the special
		// quests open the party check.
		Seq = Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.BRIEFING_FRIEND_SELECT) ? (int)BRIEFING_SEQ.FRIEND_SELECT : (int)BRIEFING_SEQ.PARTY_CHECK;
	}

	void Update()
	{
		switch (Seq)
		{
		case (int)BRIEFING_SEQ.FRIEND_SELECT:
			UpdateFriendSelect();
			break;
		case (int)BRIEFING_SEQ.PARTY_CHECK:
			if (SubSeq == 0)
			{
				InitPartyCheck();
			}
			break;
		case (int)BRIEFING_SEQ.GAME_START:
			UpdateGameStart();
			break;
		}
	}

	/// <summary>
	/// The helper's choice: the cooperators the server offers, one card each, and a button to go
	/// on without one.
	/// </summary>
	private void UpdateFriendSelect()
	{
		ServerClient sc = SingletonMonoBehaviour<ServerClient>.Instance;
		switch (SubSeq)
		{
		case 0:
			if (!Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.BRIEFING_FRIEND_SELECT))
			{
				return;
			}
			sc.currentStringParam = string.Empty;
			sc.Request(ServerClient.SEQ.COOPERATOR_LIST);
			SubSeq++;
			break;
		case 1:
			if (sc.IsBusy())
			{
				return;
			}
			GameObject obj = transform.Find("../briefing_friend_select(Clone)").gameObject;
			BriefingFriendSelect select = obj.GetComponent<BriefingFriendSelect>();
			SetButton(obj.transform.Find("btn_back").GetComponent<ButtonObject>(), (int)BRIEFING_SEQ.FRIEND_BACK).enableBack();
			GameObject grid = obj.transform.Find("scroll/grid").gameObject;
			GameObject prefab = Resources.Load("cooperator_list") as GameObject;
			int count = SaveData.Data.cooperatorList.Count;
			for (int i = 0; i < count; i++)
			{
				GameObject card = NGUITools.AddChild(grid, prefab);
				card.transform.localPosition = new Vector3(0, -160 * i, 0);
				MenuCooperatorList cooperator = card.GetComponent<MenuCooperatorList>();
				cooperator.diverIndex = i;
				cooperator.initWithFriendInfo(SaveData.GetCooperatorIndex(i));
				SetButton(card.GetComponent<ButtonObject>(), i);
			}
			select.showNoCooperator(count == 0);
			if (count == 0)
			{
				SetButton(select.btnNext, (int)BRIEFING_SEQ.NO_COOPERATOR);
			}
			else
			{
				select.MakeNoCooperator(grid, new Vector3(0, -160 * count, 0));
				SetButton(select.btnWithoutCoop.GetComponent<ButtonObject>(), (int)BRIEFING_SEQ.NO_COOPERATOR);
			}
			SubSeq++;
			break;
		}
	}

	/// <summary>
	/// The party check: the chosen party's number and leader, arrows to choose another party, and
	/// the start.
	/// </summary>
	private void InitPartyCheck()
	{
		if (!Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.BRIEFING_PARTY_CHECK))
		{
			return;
		}
		partyCheck = transform.Find("../briefing_party_check(Clone)").gameObject;
		SetButton(partyCheck.transform.Find("btn_back").GetComponent<ButtonObject>(), (int)BRIEFING_SEQ.PARTY_CHECK).enableBack();
		SetButton(partyCheck.transform.Find("arrow_left").GetComponent<ButtonObject>(), (int)BRIEFING_SEQ.PARTY_LEFT);
		SetButton(partyCheck.transform.Find("arrow_right").GetComponent<ButtonObject>(), (int)BRIEFING_SEQ.PARTY_RIGHT);
		SetButton(partyCheck.transform.Find("btn_start").GetComponent<ButtonObject>(), (int)BRIEFING_SEQ.PARTY_START);
		ShowParty();
		SubSeq++;
	}

	/// <summary>
	/// The chosen party on the party check, and its goddess as the one the battle summons.
	/// </summary>
	private void ShowParty()
	{
		int index = SaveData.Data.partyIndex;
		MenuUtil.LabelText(partyCheck, "party_num/party_num_value", (index + 1).ToString());
		SaveData.DiverInfo leader = SaveData.GetDiverInfoIndex(SaveData.GetPartySetsIndex(index, 0));
		string name = string.Empty;
		if (leader != null && leader.DiverID > 0)
		{
			name = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[leader.DiverID].name;
		}
		MenuUtil.LabelText(partyCheck, "leader/name", name);
		if (index < SaveData.Data.partySets.Count)
		{
			SaveData.GoddessInfo goddess = SaveData.Data.goddessList.Find(x => x.InventoryGID == SaveData.Data.partySets[index].goddess_inventory_id);
			if (goddess != null)
			{
				SaveData.Data.setGoddess = goddess.GoddessID;
			}
		}
	}

	/// <summary>
	/// The start that fits the stage: a ranking stage's, a side story's, or the stage's own (the
	/// story map's and the other special quests'), with the stage, the party and the helper.
	/// </summary>
	private void GameStart()
	{
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		gp.divers = SaveData.GetPartySetsList(SaveData.Data.partyIndex);
		gp.friendIndex = friendIndex;

		ServerClient.SEQ seq = ServerClient.SEQ.GAME_START;
		int stageId = SaveData.SelectStageId;
		switch ((StageType)gp.SpecialStageType)
		{
		case StageType.Ranking:
			seq = ServerClient.SEQ.GAME_START_RANKING;
			stageId = gp.EventStageID;
			break;
		case StageType.Substory:
			seq = ServerClient.SEQ.GAME_START_SUBSTORY;
			stageId = gp.EventStageID;
			break;
		case StageType.Week:
		case StageType.Term:
			stageId = gp.EventStageID;
			break;
		}
		int partyId = (SaveData.Data.partyIndex < SaveData.Data.partySets.Count) ? SaveData.Data.partySets[SaveData.Data.partyIndex].party_id : 0;
		int helperId = (0 <= friendIndex) ? SaveData.GetCooperatorIndex(friendIndex).UserID : 0;
		SCAPI_GameStart.MakeScoreString(0, 0, 0, null);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(seq, stageId, partyId, helperId);
		Seq = (int)BRIEFING_SEQ.GAME_START;
		SubSeq = 0;
	}

	/// <summary>
	/// Once the server has started the stage, the battle; otherwise back to the party check.
	/// </summary>
	private void UpdateGameStart()
	{
		ServerClient sc = SingletonMonoBehaviour<ServerClient>.Instance;
		if (sc.IsBusy())
		{
			return;
		}
		if (!sc.IsError())
		{
			// A story stage's skill charge tickets: as many uses as the start's stock.
			if (SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == (int)StageType.Normal)
			{
				SingletonMonoBehaviour<GameSystem>.Instance.skill_charge_ticket_limit_count = SCAPI_GameStart.Data.SKILL_CHARGE_TICKET_STOCK.item_amount;
			}
			SaveData.Save();
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpStage");
			Seq = (int)BRIEFING_SEQ.END;
		}
		else
		{
			Seq = (int)BRIEFING_SEQ.PARTY_CHECK;
			SubSeq = 1;
		}
	}

	private ButtonObject SetButton(ButtonObject button, int param)
	{
		button.callBackParam = param;
		button.callBack = new ButtonObject.callbackButton(selectCallback);
		return button;
	}

	private void selectCallback(int idx, int param)
	{
		if (Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive())
		{
			return;
		}
		SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);

		if (param < (int)BRIEFING_SEQ.PARTY_CHECK)
		{
			if (Seq != (int)BRIEFING_SEQ.FRIEND_SELECT || SubSeq != 2)
			{
				return;
			}
			if (param == (int)BRIEFING_SEQ.FRIEND_BACK)
			{
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MAP_SELECT, false, 20, null);
				Seq = (int)BRIEFING_SEQ.END;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				return;
			}
			friendIndex = (param == (int)BRIEFING_SEQ.NO_COOPERATOR) ? -1 : param;
			ChangeScreen(SUB_MENU.BRIEFING_PARTY_CHECK, (int)BRIEFING_SEQ.PARTY_CHECK);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			return;
		}
		if (Seq != (int)BRIEFING_SEQ.PARTY_CHECK || SubSeq != 1)
		{
			return;
		}
		switch (param)
		{
		case (int)BRIEFING_SEQ.PARTY_CHECK:
			ChangeScreen(SUB_MENU.BRIEFING_FRIEND_SELECT, (int)BRIEFING_SEQ.FRIEND_SELECT);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			break;
		case (int)BRIEFING_SEQ.PARTY_LEFT:
		case (int)BRIEFING_SEQ.PARTY_RIGHT:
			int step = (param == (int)BRIEFING_SEQ.PARTY_RIGHT) ? 1 : MAX_PARTY - 1;
			SaveData.Data.partyIndex = (SaveData.Data.partyIndex + step) % MAX_PARTY;
			ShowParty();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			break;
		case (int)BRIEFING_SEQ.PARTY_START:
			// A party with no leader does not start.
			if (SaveData.GetPartySetsIndex(SaveData.Data.partyIndex, 0) <= 0)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				return;
			}
			GameStart();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
			break;
		}
	}

	private void ChangeScreen(SUB_MENU tab, int seq)
	{
		Menu.MenuSubRoot.ChangeMenu((int)tab, false, 20, null);
		Seq = seq;
		SubSeq = 0;
	}

	/// <summary>
	/// Plays the party choice's closing, when the party select under it is left.
	/// </summary>
	public void EndStart()
	{
		MenuUtil.SetTrigger(gameObject, null, "end");
	}
}
