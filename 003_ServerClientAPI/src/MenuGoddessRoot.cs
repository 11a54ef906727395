/*
 * Runs a goddess selection menu as a per-frame state machine. Update dispatches on Seq to a select
 * phase or a check (detail) phase. Each phase does its one-time setup at SubSeq 0, but only once
 * the menu system reports that its screen is active, and then advances SubSeq. ChangeScreen
 * switches menus and resets Seq and SubSeq. The detail screen's buttons call selectCallback, which
 * either returns to the list or sends a goddess-set request and writes the result into the saved
 * party data on success.
 */
using UnityEngine;
using System.Linq;

public class MenuGoddessRoot : MonoBehaviour 
{
	public enum GODDESS_SEQ
	{
		/// <summary>
		/// In this state Update counts WaitCount down each frame and returns to BackSeq once it
		/// drops below zero. selectCallback and ChangeScreen ignore calls while in it.
		/// </summary>
		WAITE          = -1,
		SELECT         =  0,
		CHECK          = 1000,
		END            = 99999,
	};
	
	int Seq;
	int BackSeq;
	int SubSeq;
	int WaitCount;
	public int baseGoddess;
	int baseInventoryID;
	GODDESS_TEAM _curTeam;
	
	GoddessListController goddessListController;
	
	[SerializeField]
	GameObject _megamiScrollObject = null;
	[SerializeField]
	GameObject _megamiSelectObject = null;

	public float currentScrollPosition;

	private bool m_isVoiceReset = true;

	void OnDestroy()
	{
		// m_isVoiceReset is cleared by ChangeScreen when leaving for a formation flow, so the
		// select voice is not reset on destroy in that case.
		if(SingletonMonoBehaviour<SoundManager>.Instance != null && m_isVoiceReset)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
		}
	}
		
	void Awake()
	{
		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;
		baseInventoryID = 0;
	}
	
	void Start()
	{
		_curTeam = (GODDESS_TEAM)SaveData.Data.partyIndex;
	}
	
	void Update()
	{		
		switch (Seq) {
		case (int)GODDESS_SEQ.WAITE:
			// With a count of 2 from SetWait, frames take WaitCount to 1, 0, then -1, so Seq
			// returns to BackSeq on the third frame.
			if ((--WaitCount) < 0) {
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		case (int)GODDESS_SEQ.SELECT:
			UpdateGoddessSelect();
			break;
		case (int)GODDESS_SEQ.CHECK:
			UpdateGoddessCheck();
			break;
		}
	}
	
	/// <summary>
	/// True when every party set uses the first set's goddess inventory ID; indexing [0] requires
	/// partySets to be non-empty.
	/// </summary>
	bool checkAllGoddess()
	{
		var cid = SaveData.Data.partySets[0].goddess_inventory_id;
		return SaveData.Data.partySets.All(x => x.goddess_inventory_id == cid);
	}
	
	#region Goddess Select Screen
	void InitGoddessSelect()
	{
		// Setup is retried every frame until screen 24 is active, so the sibling
		// megami_select(Clone) object is looked up only after that screen is shown.
		if (!isScreen("select")){
			return;
		}

		SubSeq++;
		_megamiSelectObject = this.gameObject.transform.Find("../megami_select(Clone)").gameObject;
		goddessListController = _megamiSelectObject.GetComponent<GoddessListController>();
		goddessListController.InitGoddessList(this,_curTeam);
	}
	
	void UpdateGoddessSelect()
	{
		switch (SubSeq) {
		case 0:
			InitGoddessSelect();
			break;
			
		case 1:
			goddessListController.ResetPosition();
			// SELECT is 0, so this moves Seq to 1, which matches no case in Update and leaves the
			// sequence idle until ChangeScreen sets it again.
			Seq++;
			break;
		}
	}
	#endregion
	
	#region Goddess Check Screen
	void InitGoddessCheck()
	{
		if (!isScreen("check")) 
			return;
		
		GameObject baseObj;

		// This relies on goddessListController having been set by an earlier select phase.
		_curTeam = goddessListController.GetCurrentTeam();
		
		// Index 25 is the same menu index that isScreen("check") tests.
		baseObj = Menu.MenuSubRoot.MenuList[25];
		GoddessDetail baseGoddessDetail = baseObj.GetComponent<GoddessDetail>();
		
		baseGoddessDetail.SetID(baseGoddess);

		if (RootViewController.aspect5x8)
		{
			baseGoddessDetail.SetResize(1760, 1.12f*RootViewController.fr);
		}

		baseGoddessDetail.SetDetail();
		// In selectCallback, param 1001 returns to the list and 1002 confirms the goddess.
		baseGoddessDetail.SetCancelButton(new ButtonObject.callbackButton(selectCallback), 1001);
		baseGoddessDetail.SetSelectButton(new ButtonObject.callbackButton(selectCallback), 1002);
		
		var gs = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets;
		
		// 女神ボイスの読み込み
		if (gs.ContainsKey(baseGoddess))
		{
			SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
			SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(SoundManager.VOICE_TYPE.SELECT, "voice_select", gs[baseGoddess].voice_select);
		}
		
		// SubSeq 1 has no case in UpdateGoddessCheck, so this setup runs once per entry into the
		// check screen.
		SubSeq++;
	}
	
	void UpdateGoddessCheck()
	{
		switch (SubSeq) {
		case 0:
			InitGoddessCheck();
			break;
		}
	}
	#endregion
	
	// Callback SelectButton
	void selectCallback(int idx, int param)
	{
		// Presses are dropped while a menu is moving, a popup is open, or the wait state is
		// running.
		if(Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive())
		{
			return;
		}
		if(Seq == (int)GODDESS_SEQ.WAITE)
		{
			return;
		}
		
		SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
		
		if (param >= 1000) {
			if (param == 1000 || param == 1001) {
				ChangeScreen("select");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			} else if (param == 1002) {
				SaveData.Data.setGoddess = baseGoddess;
				
				// With an inventory ID of 0 or less, no request is sent; only setGoddess changes
				// before returning to the list.
				if (baseInventoryID > 0) {
					// For GTEAM_ALL or an active event, the request uses party -1 and the success
					// handler writes the goddess into every party set. Otherwise only the set
					// indexed by the team's enum value is updated.
					if (_curTeam == GODDESS_TEAM.GTEAM_ALL ||
						SingletonMonoBehaviour<EventManager>.Instance.IsActive()) {
						SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GODDESS_SET, -1, baseInventoryID);
						SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.GODDESS_SET].OnSuccess = ()=> {
							foreach(var n in SaveData.Data.partySets){
								n.goddess_inventory_id = baseInventoryID;
								n.goddess_id = SaveData.GetGoddessInfoInventoryID(baseInventoryID).GoddessID;
							}
							SaveData.Data.setGoddess = SaveData.Data.partySets[0].goddess_id;
						};
					} else {
						SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GODDESS_SET, SaveData.Data.partySets[(int)_curTeam].party_id, baseInventoryID);
						SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.GODDESS_SET].OnSuccess = ()=> {
							SaveData.Data.partySets[(int)_curTeam].goddess_inventory_id = baseInventoryID;
							SaveData.Data.partySets[(int)_curTeam].goddess_id = SaveData.GetGoddessInfoInventoryID(baseInventoryID).GoddessID;
							SaveData.Data.setGoddess = SaveData.Data.partySets[(int)_curTeam].goddess_id;
						};
					}
				}
			
				// isSetting routes through ChangeScreen(bool) with isCancel true, which in the
				// Normal transition reopens goddess select.
				ChangeScreen("select", true);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
				SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(SoundManager.VOICE_TYPE.SELECT, "voice_select");
			}
		}
	}
	
	void SetWait(int nextSeq, int Count)
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)GODDESS_SEQ.WAITE;
	}
	
	// View Change
	public void ChangeScreen(string tag, bool isSetting = false)
	{
		if(Seq == (int)GODDESS_SEQ.WAITE)
		{
			return;
		}
		
		if (tag == "select") {
			if (isSetting) {
				// Read before ChangeScreen(true), because that call resets a TeamFormation
				// transition to Normal.
				m_isVoiceReset = Menu.Instance.m_SceneTransition == Menu.SceneTransition.Normal;
				ChangeScreen(true);
			} else {
				Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.GODDESS_SELECT, false, 20);
			}

			SubSeq = 0;
			Seq = (int)GODDESS_SEQ.SELECT;
		} else if (tag == "check") {
			Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.GODDESS_PROFILE, false, 20);
			SubSeq = 0;
			Seq = (int)GODDESS_SEQ.CHECK;
		} else if (tag == "back_to_party") {
			ChangeScreen(false);
			SubSeq = 0;
			Seq = (int)GODDESS_SEQ.END;
		}
	}


	/// <summary>
	/// The destination depends on the scene transition. DiveFormation goes to the quest tab's
	/// briefing party check. TeamFormation goes to the formation root and resets to Normal. Any
	/// other transition uses isCancel to choose goddess select or party select.
	/// </summary>
	void ChangeScreen(bool isCancel){
		var m = Menu.Instance;
		switch(m.m_SceneTransition)
		{
		case Menu.SceneTransition.DiveFormation:
			m.ActiveFooterTab( FooterRoot.TAB_ID.TAB_QUEST );
			Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.BRIEFING_PARTY_CHECK, false, 20);
			break;
		case Menu.SceneTransition.TeamFormation:
			m.m_SceneTransition = Menu.SceneTransition.Normal;
			Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.FORMATION_ROOT, false, 20);
			break;
		default:
			if(isCancel){
				Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.GODDESS_SELECT, false, 20);
			}else{
				Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.PARTY_SELECT, false, 20);
			}
			break;
		}
	}
	
	bool isScreen(string tag)
	{
		int n = 0;
		
		     // An unknown tag leaves n at 0.
		     if (tag == "select")             { n = 24; }
		else if (tag == "check")              { n = 25; }
		else if (tag == "back_to_party")      { n = 1; }

		return Menu.MenuSubRoot.IsMenuTask(n);
	}
	
	/// <summary>
	/// bid drives the detail display and voice, and bvid is the inventory ID sent in the set
	/// request (0 skips the request).
	/// </summary>
	public void SetCurrentGoddess(int bid, int bvid)
	{
		baseGoddess = bid;
		baseInventoryID = bvid;
	}
}
