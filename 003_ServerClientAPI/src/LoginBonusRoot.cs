/*
 * Drives the login-bonus screen as a frame-by-frame state machine. Update dispatches on Seq, and
 * each step's updater switches on SubSeq. In the popup steps, sub-step 0 builds a prefab, 1 idles
 * until a button callback or timer raises it, 2 starts a close animation and a frame wait, and 3
 * destroys the popup and picks the next step through ChangeScreen. The flow requests the bonus and
 * present-box lists, compares server login counts with saved counts to decide which bonuses are
 * new, then shows the stamp card, the bonus popups, ranking results and master titles in that
 * order before the go_to_home hand-off. SetWait and ChangeScreen share Seq, SubSeq, WaitCount and
 * BackSeq, and ChangeScreen does nothing while a wait runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LoginBonusRoot : MonoBehaviour
{
	//--------------------------------------------------------------------------------------
	// CONSTANT
	//--------------------------------------------------------------------------------------
	//エラー情報
	public enum ERROR_ID
	{
		NONE = 0,
	};

	/// <summary>
	/// Top-level steps held in Seq. WAITE is entered only through SetWait and returns to BackSeq
	/// when it ends; END has no case in Update, so reaching it stops all further work.
	/// </summary>
	public enum LB_SEQ
	{
		ERROR = -2,
		WAITE = -1,
		INFORMATION,
		BONUS_CHECK,
		BONUS_STAMP,
		LB_POPUP,
		TOTAL_LB_POPUP,
		RANKING_RESULT_POPUP,
		MASTER_GET_POPUP,
		CB_POPUP,
		END = 99999
	};

	/// <summary>
	/// Number of stamp slots on the card (item_01 to item_18); InitBonusStamp fills at most this
	/// many, and the item_num value wraps modulo it.
	/// </summary>
	public const int loginBonusFrameMax = 18;

	//--------------------------------------------------------------------------------------
	// VARIABLE
	//--------------------------------------------------------------------------------------
	//情報取得シーケンス
	int Seq = (int)LB_SEQ.BONUS_CHECK;
	/// <summary>
	/// SubSeq is the sub-step inside the current Seq. Every ChangeScreen target resets it to 0, so
	/// each updater starts by building its prefab. The initial Seq value above is overwritten in
	/// Awake and again in Start, so Update first runs BONUS_CHECK.
	/// </summary>
	int SubSeq;
	/// <summary>
	/// Frames left in a WAITE step.
	/// </summary>
	int WaitCount;
	/// <summary>
	/// Seq restored when a wait ends. SubSeq is left alone during the wait, so the step resumes at
	/// whatever sub-step the caller set before or after calling SetWait.
	/// </summary>
	int BackSeq = (int)LB_SEQ.BONUS_CHECK;

	//バナー・告知
	GameObject baseObject;
	/// <summary>
	/// popupObject holds the popup now on screen, so the close and destroy sub-steps of each popup
	/// step can reach it; it is set to null after Destroy.
	/// </summary>
	GameObject popupObject;
	GameObject webObj;

	/// <summary>
	/// Set by InitBonusCheck when the consecutive count (bLB) or total count (bTotalLB) exactly
	/// matches a bonus day not yet recorded in SaveData; together they decide which popups appear.
	/// </summary>
	bool bLB;
	bool bTotalLB;
	/// <summary>
	/// Counts of day-list entries whose loginday is at or below the current counts. The popups use
	/// them as 1-based positions and read entry index - 1.
	/// </summary>
	int getLoginBonusIndex;
	int getLoginTotalBonusIndex;

	/// <summary>
	/// Seconds left before the stamp step moves on by itself; counted down in UpdateBonusStamp and
	/// never reset.
	/// </summary>
	float nextTime = 2.0f;
	/// <summary>
	/// Keeps the stamp sound from playing more than once.
	/// </summary>
	bool bStampSE;

	//--------------------------------------------------------------------------------------
	// FUNCTION
	//--------------------------------------------------------------------------------------
	void Awake()
	{
		// Start runs before the first Update and sets BONUS_CHECK, so in the normal Unity call
		// order this INFORMATION value is never acted on.
		Seq = (int)LB_SEQ.INFORMATION;
		SubSeq = 0;
		WaitCount = 0;
	}

	void Start()
	{
		// Resizes the widget to the root view's width and height, but only on 5:8 aspect screens
		// and only when a menu sub-root exists.
		if (RootViewController.aspect5x8 && (Menu.MenuSubRoot != null))
		{
			Menu.MenuSubRoot.SetWidgetSize(RootViewController.fw, RootViewController.fh);
		}
		Seq =(int) LB_SEQ.BONUS_CHECK;
		bStampSE = false;

		//ボイス再生の準備
		if (RootViewController.Instance.GetSaveSceneName() == "MpTitle")
		{
			// When arriving from the MpTitle scene with a selected goddess id above 0 that exists
			// in the goddess data, the home voice is loaded here so ChangeScreen("bonus_stemp")
			// can play it later.
			int goddessId = SaveData.Data.setGoddess;
			if ((0 < goddessId) && ((RootController.Instance.goddessData.GoddessDataSets.ContainsKey(goddessId))))
			{
				GoddessesData.GoddessData data = RootController.Instance.goddessData.GoddessDataSets[goddessId];
				SoundManager.Instance.ResetVoice();
				SoundManager.Instance.LoadVoice((int)SoundManager.VOICE.HOME, "voice_home", data.voice_home)	;
			}
		}
	}

	/// <summary>
	/// Runs once per frame and hands control to the updater for the current Seq; steps without a
	/// case do nothing.
	/// </summary>
	void Update()
	{
		switch (Seq)
		{
			// Counts down and restores BackSeq once WaitCount drops below zero, so SetWait(seq,
			// 30) idles for 31 frames (30 → 29 … 0 → -1).
			case (int)LB_SEQ.WAITE:            	if ((WaitCount -= 1) < 0) { Seq = BackSeq;				WaitCount = 0; }	break;

			// Leaves the screen at once; ChangeScreen("go_to_home") sets Seq to END, so this runs
			// a single time.
			case (int)LB_SEQ.INFORMATION:		ChangeScreen("go_to_home");												break;
			case (int)LB_SEQ.BONUS_CHECK:		UpdateBonusCheck();														break;
			case (int)LB_SEQ.BONUS_STAMP:		UpdateBonusStamp();														break;
			case (int)LB_SEQ.LB_POPUP:			UpdateLBPopup();														break;
			case (int)LB_SEQ.TOTAL_LB_POPUP:	UpdateTotalLBPopup();													break;
			case (int)LB_SEQ.RANKING_RESULT_POPUP: UpdateRankingResultPopup();											break;
			case (int)LB_SEQ.MASTER_GET_POPUP:	UpdateMasterGetPopup();													break;
			default: break;
		}
	}

	//ログインボーナス確認
	void InitBonusCheck()
	{
		//ログインボーナス情報取得
		int loginCount = SCAPI_Login.Data.LOGIN_COUNT.cons;
		int totalCount = SCAPI_Login.Data.LOGIN_COUNT.accu;

		// InitBonusCheck: both loops assume their day list is sorted by loginday ascending, count
		// entries up to the current count and break at the first larger one, adding onto the index
		// fields, which start at 0. Example: logindays 1, 2, 3, 5 and a consecutive count of 3
		// give getLoginBonusIndex 3 with an exact match, so bLB becomes true if the saved count is
		// not 3. A count of 4 also gives index 3, but there is no exact match and so no popup.
		ServerClientDB.LoginBonusInfo info = null;
		for (int i = 0; i < SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists.Count; i++)
		{
			info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists[i];
			if (info.loginday <= loginCount)
			{
				getLoginBonusIndex++;
				if (info.loginday == loginCount)
				{
					// The consecutive count only has to differ from the saved one, while the total
					// count below must be greater than the saved total.
					if (loginCount != SaveData.Data.LoginBonusCount)
					{
						bLB = true;
					}
				}
			}
			else
				break;
		}

		// Both counts are saved immediately, so entering this screen again with the same counts
		// finds them already recorded and shows no bonus popup.
		SaveData.Data.LoginBonusCount = loginCount;

		for (int i = 0; i < SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusTotalDayLists.Count; i++)
		{
			info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusTotalDayLists[i];
			if (info.loginday <= totalCount)
			{
				getLoginTotalBonusIndex++;
				if (info.loginday == totalCount)
				{
					if (totalCount > SaveData.Data.LoginBonusTotalCount)
					{
						bTotalLB = true;
					}
				}
			}
			else
				break;
		}

		SaveData.Data.LoginBonusTotalCount = totalCount;

		SaveData.Data.bUpdateLoginCount = false;
		SaveData.Save();

		// Moves UpdateBonusCheck from polling (1) to routing (2).
		SubSeq++;
	}

	void UpdateBonusCheck()
	{
		switch (SubSeq)
		{
			case 0:
				// Both requests are queued in the same frame; case 1 then waits until the client
				// is no longer busy.
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.LOGIN_BONUS_LIST);
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_LIST);
				SubSeq++;
				break;
			case 1:
				// Nothing happens while the client is busy. On an error InitBonusCheck is skipped,
				// bLB and bTotalLB stay false, and case 2 routes on ranking data alone. When there
				// is no error but a response is missing or its RESULT is not 1, SubSeq stays at 1
				// and the check repeats every frame.
				if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false)
				{
					if(SingletonMonoBehaviour<ServerClient>.Instance.IsError())
					{
						SubSeq++;
					}
					else if((SCAPI_Login.Data != null) && (SCAPI_LoginBonusList.Data != null) &&
					   (SCAPI_Login.Data.RESULT == 1) && (SCAPI_LoginBonusList.Data.RESULT == 1))
					{
						InitBonusCheck();
					}
				}
				break;

			case 2:
				// Any new bonus goes to the stamp card first. Otherwise the ranking popup is shown
				// when the login data lists participated ranking stages, and if there are none the
				// flow goes straight to the home hand-off.
				if (bLB || bTotalLB)
				{
					ChangeScreen("bonus_stemp");
				}
				else if (SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count > 0) {
					ChangeScreen ("ranking_result");
				}
				else
				{
					ChangeScreen("information");
				}
				break;
		}
	}

    /// <summary>
    /// These four helpers pass the entry's item_icon to the matching SaveData lookup; the
    /// sprite-icon branches use them for the icon, frame, background and tint.
    /// </summary>
    private string GetIconSpriteName(ServerClientDB.LoginBonusInfo info)
    {
        return SaveData.GetIconSpriteName(info.item_icon);
    }

    private string GetIconFrameSpriteName(ServerClientDB.LoginBonusInfo info)
    {
        return SaveData.GetIconFrameSpriteName(info.item_icon);
    }

    private string GetIconBGSpriteName(ServerClientDB.LoginBonusInfo info)
    {
        return SaveData.GetIconBGSpriteName(info.item_icon);
    }

    private Color GetIconSpriteColor(ServerClientDB.LoginBonusInfo info)
    {
        return SaveData.GetIconSpriteColor(info.item_icon);
    }

    void InitBonusStamp()
	{
		GameObject parent = this.gameObject;
		// Builds the stamp card as a child of this object. Its root button uses callback param 2,
		// so a tap raises SubSeq from 1 to 2 and skips the rest of the stamp timer.
		GameObject prefab = Resources.Load("menu/menu_login_bonus/login_bonus_root") as GameObject;
		GameObject obj = NGUITools.AddChild(parent, prefab);

		//各種コールバックをセットして有効にする
		ButtonObject btnObj = obj.GetComponent<ButtonObject>();
		if (btnObj != null)
		{
			btnObj.callBackParam = 2;
			btnObj.callBack = new ButtonObject.callbackButton (selectCallback);
		}

		ServerClientDB.LoginBonusInfo info = null;
		// Fills slots in list order. Slot i (0-based) is looked up by a two-digit name, so i = 0
		// finds items/item_01 and i = 17 finds items/item_18. Entries beyond the 18th are not
		// placed.
		for (int i = 0; i < loginBonusFrameMax; i++)
		{
			if (i >= SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists.Count)
				break;
			info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists[i];
			GameObject itemObj = obj.transform.Find(string.Format("items/item_{0:D2}", i + 1)).gameObject;
			if (itemObj != null)
			{
                // Each entry gets one of three displays. "card" builds a face icon from the diver
                // data keyed by item_id, and "custom" builds one as a custom skill item. Any other
                // category hides the face icon and shows a sprite icon only when SaveData returns
                // a sprite name. setLBInfo and setTotalLBInfo repeat the same choice with other
                // size arguments.
                if (info.category == "card")
                {
                    MenuUtil.Active(itemObj, "item_img", false);
                    MenuUtil.Active(itemObj, "faceicon_pos", true);
                    // DiverSets is indexed directly by item_id, so a card entry needs its item_id
                    // present in the diver data.
                    DiversData.DiverData data = RootController.Instance.diverData.DiverSets[info.item_id];
                    GameObject parentObj = itemObj.transform.Find("faceicon_pos").gameObject;
                    GameObject prefabFaceicon = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;
                    GameObject obj2 = NGUITools.AddChild(parentObj, prefabFaceicon);
                    if (obj2 != null)
                    {
                        FaceIconSimpleObject face = obj2.GetComponent<FaceIconSimpleObject>();
                        face.SetFaceIcon(data.image_id);
                        face.SetAttribute((ELEMENT)data.attribution);
                        face.SetSubAttribute((ELEMENT)data.attribution_sub);
                        face.SetRarity(data.rarity);
                    }
                }else if (info.category == "custom")
                {
                    MenuUtil.Active(itemObj, "item_img", false);
                    MenuUtil.Active(itemObj, "faceicon_pos", true);
                    GameObject parentObj = itemObj.transform.Find("faceicon_pos").gameObject;
                    GameObject prefabFaceicon = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;
                    GameObject obj2 = NGUITools.AddChild(parentObj, prefabFaceicon);
                    if (obj2 != null)
                    {
                        FaceIconSimpleObject face = obj2.GetComponent<FaceIconSimpleObject>();
                        face.MakeCustomSkillItem(info.item_id);
                    }

                }
				else
				{
					MenuUtil.Active(itemObj, "faceicon_pos", false);
					if (GetIconSpriteName(info) != null)
					{
						MenuUtil.Active(itemObj, "item_img", true);
						MenuUtil.SetItemIcon(itemObj, "item_img", GetIconSpriteName(info), GetIconFrameSpriteName(info), GetIconBGSpriteName (info), GetIconSpriteColor(info), 15, 128);
					}
				}
			}
		}

		// baseObject has to be assigned before initNextBonus, which writes into it. The popup
		// steps later set this same "switch" parameter to false on their own popups before
		// destroying them.
		baseObject = obj;
		MenuUtil.SetBool(baseObject, null, "switch", true);
		// Worked numbers: getLoginBonusIndex 5 gives index 4 and item_num 5; 18 gives 17 and 18;
		// 19 gives 18 and 1, wrapping past the 18 slots; 1 gives 0 and 1; 0 gives 0 and 0.
		int index = getLoginBonusIndex - 1 < 0 ? 0 : getLoginBonusIndex - 1;
		MenuUtil.SetInteger(baseObject, null, "item_num", getLoginBonusIndex > 0 ? index % loginBonusFrameMax + 1 : 0);

		// Fills the title from a localized format with two values: the accumulated login count
		// from the login response and the consecutive-day count from the user profile.
		MenuUtil.LabelText(obj, "title/total_login_text", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "menu_login_bonus_total_login"), SCAPI_Login.Data.LOGIN_COUNT.accu, SCAPI_UserProfile.Data.USER_PROFILE.login_count_day_cons), false);

		initNextBonus();

		// Waits 30 frames with BackSeq set to BONUS_STAMP. Because SubSeq is raised to 1 just
		// below, the step resumes in the timer sub-step, and selectCallback ignores taps during
		// the wait.
		SetWait(Seq, 30);

		SubSeq++;
	}
	void initNextBonus(){
		// Reads only the first entry of the next accumulated-bonus list, so that list must hold at
		// least one entry. Its login count and days away go into a localized message, and its
		// present-box subject becomes the title.
		SCAPI_Login._PRESENT present_info = SCAPI_Login.Data.LOGIN_BONUS_DATA_NEXT.accu[0];

		string message = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "login_next_bonus_message"), present_info.login_count, present_info.days_away);

		MenuUtil.LabelText(baseObject, "item_next/subject", message, false);
		MenuUtil.LabelText(baseObject, "item_next/title", present_info.presentbox_subject, false);
		// Only the category and id are copied into a PresentBoxList, so the shared
		// SimpleItemForMenu prefab can draw the item through initItemWithPresentInfo.
		ServerClientAPI.ResponseData.PresentBoxList info = new ServerClientAPI.ResponseData.PresentBoxList();
		info.item_category = present_info.item_category;
		info.item_id = present_info.item_id;

		GameObject prefabObj = Resources.Load("SimpleItemForMenu") as GameObject;
		SimpleItemForMenu item = NGUITools.AddChild(baseObject.transform.Find("item_next/item_img").gameObject, prefabObj).GetComponent<SimpleItemForMenu>();
		item.initItemWithPresentInfo(info);

	}

	void UpdateBonusStamp()
	{
		switch (SubSeq)
		{
			case 0:InitBonusStamp();break;
			case 1:
				nextTime -= Time.deltaTime;
				// nextTime starts at 2.0 and only falls, so the 2.2 threshold is already met on
				// the first frame of this sub-step. The stamp sound therefore plays at once, and
				// bStampSE stops it from repeating. After about 2 seconds of frame time SubSeq
				// advances, unless a tap (param 2) already raised it.
				if(!bStampSE && nextTime <= 2.2f)	
				{
					SoundManager.Instance.PlaySE("sys_login", true);
					bStampSE = true;
				}
				if(nextTime <= 0.0f)SubSeq ++;
				break;
			case 2:
				// Routes like the bonus check, but the consecutive popup comes before the total
				// popup. When both bonuses are new, the consecutive popup's last sub-step sends
				// the flow on to the total popup.
				if (bLB)
				{
					ChangeScreen("login_bonus_popup");
				}
				else if (bTotalLB)
				{
					ChangeScreen("career_login_bonus_popup");
				}
				else if (SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count > 0) {
					ChangeScreen ("ranking_result");
				}
				else
				{
					ChangeScreen("information");
				}
				break;
		}
	}

	void InitLBPopup()
	{
		GameObject parent = this.gameObject;
		GameObject lbResource = Resources.Load("menu/menu_login_bonus/login_popup") as GameObject;
		GameObject popupObj = NGUITools.AddChild(parent, lbResource);
		// Puts the popup on the prefab's layer and its pos/ptcl child one layer above it.
		MenuUtil.SetLayer(popupObj, lbResource.layer);
		MenuUtil.SetLayer(popupObj.transform.Find("pos/ptcl").gameObject, lbResource.layer + 1);

		setLBInfo(popupObj);

		ButtonObject button = popupObj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if (button != null)
		{
			// Param 3 raises SubSeq from 1 to 2 and plays the OK sound.
			button.callBackParam = 3;
			button.callBack = new ButtonObject.callbackButton (selectCallback);
			button.enableBack();
		}

		popupObject = popupObj;
		MenuUtil.SetBool(popupObject, null, "switch", true);

		SubSeq++;
	}

	void setLBInfo(GameObject parent){
		// Reads the entry at getLoginBonusIndex - 1, the last entry at or below the consecutive
		// count; when bLB is set, that entry is the exact match. With logindays 1, 2, 3, 5 and a
		// count of 3, index 3 reads entry [2], whose loginday is 3. getLoginBonusIndex must be at
		// least 1 here.
		ServerClientDB.LoginBonusInfo info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists[getLoginBonusIndex - 1];
		MenuUtil.LabelText(parent, "pos/item_txt", info.subject, false);
        if (info.category == "card")
        {
            MenuUtil.Active(parent, "pos/item_img", false);
            MenuUtil.Active(parent, "pos/faceicon_pos", true);
            DiversData.DiverData data = RootController.Instance.diverData.DiverSets[info.item_id];
            GameObject parentObj = parent.transform.Find("pos/faceicon_pos").gameObject;
            GameObject prefabFaceicon = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;
            GameObject obj2 = NGUITools.AddChild(parentObj, prefabFaceicon);
            if (obj2 != null)
            {
                FaceIconSimpleObject face = obj2.GetComponent<FaceIconSimpleObject>();
                face.SetFaceIcon(data.image_id);
                face.SetAttribute((ELEMENT)data.attribution);
                face.SetSubAttribute((ELEMENT)data.attribution_sub);
                face.SetRarity(data.rarity);
            }
        }else if (info.category == "custom")
        {
            MenuUtil.Active(parent, "pos/item_img", false);
            MenuUtil.Active(parent, "pos/faceicon_pos", true);
            GameObject parentObj = parent.transform.Find("pos/faceicon_pos").gameObject;
            GameObject prefabFaceicon = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;
            GameObject obj2 = NGUITools.AddChild(parentObj, prefabFaceicon);
            if (obj2 != null)
            {
                FaceIconSimpleObject face = obj2.GetComponent<FaceIconSimpleObject>();
                face.MakeCustomSkillItem(info.item_id);
            }
        
        }

		else
		{
			MenuUtil.Active(parent, "pos/faceicon_pos", false);
			if (GetIconSpriteName(info) != null)
			{
				MenuUtil.Active(parent, "pos/item_img", true);
				MenuUtil.SetItemIcon(parent, "pos/item_img", GetIconSpriteName(info), GetIconFrameSpriteName(info), GetIconBGSpriteName (info), GetIconSpriteColor(info), 100, 138);
			}
		}
	}

	void UpdateLBPopup()
	{
		switch (SubSeq)
		{
			case 0:InitLBPopup();break;
			// Sub-step 1 has no case and idles until the OK button raises SubSeq to 2. Here the
			// close animation starts, and SubSeq is raised to 3 so destroy-and-route runs after
			// the 20-frame wait.
			case 2:
				MenuUtil.SetBool(popupObject, null, "switch", false);
				SetWait(Seq, 20);
                SubSeq ++;
				break;
			// bLB is no longer checked after the consecutive popup: next come the total bonus,
			// then ranking data, then home.
			case 3:
                Destroy(popupObject);
				popupObject = null;
				if (bTotalLB)
				{
					ChangeScreen("career_login_bonus_popup");
				}
				else if (SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count > 0) {
					ChangeScreen ("ranking_result");
				}
				else
				{
					ChangeScreen("information");
				}
				break;
		}
	}

	void InitTotalLBPopup()
	{
		GameObject parent = this.gameObject;
		GameObject lbResource = Resources.Load("menu/menu_login_bonus/total_login_popup") as GameObject;
		GameObject popupObj = NGUITools.AddChild(parent, lbResource);

		MenuUtil.SetLayer(popupObj, lbResource.layer);

		setTotalLBInfo(popupObj);

		ButtonObject button = popupObj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 3;
			button.callBack = new ButtonObject.callbackButton (selectCallback);
			button.enableBack();
		}

		popupObject = popupObj;
		MenuUtil.SetBool(popupObject, null, "switch", true);

		SubSeq++;
	}

	void setTotalLBInfo(GameObject parent){
		// Works like setLBInfo but on the total list at getLoginTotalBonusIndex - 1; this popup
		// also shows the entry's message in pos/total_txt.
		ServerClientDB.LoginBonusInfo info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusTotalDayLists[getLoginTotalBonusIndex - 1];
		MenuUtil.LabelText(parent, "pos/total_txt", info.message, false);
		MenuUtil.LabelText(parent, "pos/item_txt", info.subject, false);
        if (info.category == "card")
        {
            MenuUtil.Active(parent, "pos/item_img", false);
            MenuUtil.Active(parent, "pos/faceicon_pos", true);
            DiversData.DiverData data = RootController.Instance.diverData.DiverSets[info.item_id];
            GameObject parentObj = parent.transform.Find("pos/faceicon_pos").gameObject;
            GameObject prefabFaceicon = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;
            GameObject obj2 = NGUITools.AddChild(parentObj, prefabFaceicon);
            if (obj2 != null)
            {
                FaceIconSimpleObject face = obj2.GetComponent<FaceIconSimpleObject>();
                face.SetFaceIcon(data.image_id);
                face.SetAttribute((ELEMENT)data.attribution);
                face.SetSubAttribute((ELEMENT)data.attribution_sub);
                face.SetRarity(data.rarity);
            }
        }
        else if (info.category == "custom")
        {
            MenuUtil.Active(parent, "pos/item_img", false);
            MenuUtil.Active(parent, "pos/faceicon_pos", true);
            GameObject parentObj = parent.transform.Find("pos/faceicon_pos").gameObject;
            GameObject prefabFaceicon = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;
            GameObject obj2 = NGUITools.AddChild(parentObj, prefabFaceicon);
            if (obj2 != null)
            {
                FaceIconSimpleObject face = obj2.GetComponent<FaceIconSimpleObject>();
                face.MakeCustomSkillItem(info.item_id);
            }

        }
        else
		{
			MenuUtil.Active(parent, "pos/faceicon_pos", false);
			if (GetIconSpriteName(info) != null)
			{
				MenuUtil.Active(parent, "pos/item_img", true);
				MenuUtil.SetItemIcon(parent, "pos/item_img", GetIconSpriteName(info), GetIconFrameSpriteName(info), GetIconBGSpriteName (info), GetIconSpriteColor(info), 100, 138);
			}
		}
	}

	void UpdateTotalLBPopup()
	{
		switch (SubSeq)
		{
			case 0:InitTotalLBPopup();break;
			case 2:
				MenuUtil.SetBool(popupObject, null, "switch", false);
				SetWait(Seq, 20);
				SubSeq ++;
				break;
			case 3:
				Destroy(popupObject);
				popupObject = null;

				// After the total popup, only the ranking results or home remain.
				if (SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count > 0) {
					ChangeScreen ("ranking_result");
				}
				else
				{
					ChangeScreen("information");
				}
				break;
		}
	}

	void InitRankingResultPopup()
	{
		GameObject parent = this.gameObject;
		GameObject lbResource = Resources.Load("menu/menu_login_bonus/login_ranking") as GameObject;
		GameObject popupObj = NGUITools.AddChild(parent, lbResource);

		MenuUtil.SetLayer(popupObj, lbResource.layer);

		setRankingInfo(popupObj);

        // The OK button inside the scroll table and the close button both use param 5, so either
        // one raises SubSeq from 1 to 2.
        ButtonObject button = popupObj.transform.Find("pos/scroll_offset/scroll/table/btn_ok").GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 5;
			button.callBack = new ButtonObject.callbackButton (selectCallback);
			button.enableBack();
		}

        ButtonObject btnClose = popupObj.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
        if (btnClose != null)
        {
            btnClose.callBackParam = 5;
            btnClose.callBack = new ButtonObject.callbackButton(selectCallback);
            btnClose.enableBack();
        }

        popupObject = popupObj;
		MenuUtil.SetBool(popupObject, null, "switch", true);

		SubSeq++;
	}

	void setRankingInfo(GameObject parent){
		GameObject table = parent.transform.Find("pos/scroll_offset/scroll/table").gameObject;
		// Adds one ranking item per participated stage. The period label converts the start and
		// end times to local time and formats them as month/day. A banner texture is requested
		// only when a banner URL is present.
		foreach (SCAPI_Login._RANKING_STAGE_PARTICIPATE_LIST_DATA data in SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA) {
			GameObject rankingItem = NGUITools.AddChild (table, Resources.Load ("menu/menu_login_bonus/login_ranking_item") as GameObject);
			rankingItem.transform.Find ("stage_name_txt").GetComponent<UILabel> ().text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "login_ranking_popup_stage_name"), data.stage_name);
			if (data.banner_url != null) {
				SingletonMonoBehaviour<WebFileManager>.Instance.Texture (rankingItem, "banner_base", data.banner_url, WebFileManager.TYPE.BANNER);
			}
			rankingItem.transform.Find ("term_txt").GetComponent<UILabel> ().text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "login_ranking_popup_term"), 
				SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime (data.ranking_start_at).ToString ("M/d"), 
				SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime (data.ranking_end_at).ToString ("M/d"));
			rankingItem.transform.Find ("ranking_txt").GetComponent<UILabel> ().text = string.Format (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "login_ranking_popup_ranking"), data.ranking);
			// Without a group (group_id 0), the group rank text and its heading are hidden, and
			// the group crown below is hidden too, whatever group_ranking holds.
			if (data.group_id != 0) {
				rankingItem.transform.Find ("group_ranking_txt").GetComponent<UILabel> ().text = string.Format (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "login_ranking_popup_ranking"), data.group_ranking);
			}
			else {
				rankingItem.transform.Find("group_ranking_txt").gameObject.SetActive(false);
				rankingItem.transform.Find("group_ranking_head_txt").gameObject.SetActive(false);
			}
			rankingItem.transform.Find ("score_value_txt").GetComponent<UILabel> ().text = string.Format ("{0:#,0}", data.high_score);
			UISprite rankingCrown = rankingItem.transform.Find ("ranking_crown").GetComponent<UISprite> ();
			// Ranks 1, 2 and 3 get the gold, silver and copper crown sprites, and any other rank
			// hides the crown; the group crown follows the same rule.
			switch (data.ranking) {
			case 1:
				rankingCrown.spriteName = "ranking_crown_gold";
				break;
			case 2:
				rankingCrown.spriteName = "ranking_crown_silver";
				break;
			case 3:
				rankingCrown.spriteName = "ranking_crown_copper";
				break;
			default:
				rankingItem.transform.Find ("ranking_crown").gameObject.SetActive (false);
				break;
			}
			UISprite groupRankingCrown = rankingItem.transform.Find ("group_ranking_crown").GetComponent<UISprite> ();
			switch (data.group_ranking) {
			case 1:
				groupRankingCrown.spriteName = "ranking_crown_gold";
				break;
			case 2:
				groupRankingCrown.spriteName = "ranking_crown_silver";
				break;
			case 3:
				groupRankingCrown.spriteName = "ranking_crown_copper";
				break;
			default:
				rankingItem.transform.Find ("group_ranking_crown").gameObject.SetActive (false);
				break;
			}
			if (data.group_id == 0) {
				rankingItem.transform.Find ("group_ranking_crown").gameObject.SetActive (false);
			}
			// When gvg_flag is 1, the ranking heading and the reward heading switch to the group
			// wording.
			if (data.gvg_flag == 1) {
				rankingItem.transform.Find ("ranking_head_txt").GetComponent<UILabel> ().text = SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "login_ranking_group");
				rankingItem.transform.Find ("table/reward/head_txt").GetComponent<UILabel> ().text = SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "login_ranking_group_reward");
			}
			// The personal reward table is always built, while the group reward table is built
			// only when there is a group and is hidden otherwise. Each item's inner table is
			// repositioned after its rows are added.
			GameObject rankingTable = rankingItem.transform.Find ("table").gameObject;
			generateRankingResultRewardTable (rankingTable.transform.Find ("reward/table").gameObject, data.prizeData);
			if (data.group_id != 0) {
				generateRankingResultRewardTable (rankingTable.transform.Find ("group_reward/table").gameObject, data.prizeDataGroup);
			} else {
				rankingTable.transform.Find ("group_reward").gameObject.SetActive(false);
			}
			rankingTable.GetComponent<UITable> ().Reposition ();
		}
		// Making the OK button the last sibling keeps it after all the added ranking items when
		// the outer table is repositioned.
		table.transform.Find("btn_ok").SetAsLastSibling ();
		table.GetComponent<UITable> ().Reposition ();
	}

	void UpdateRankingResultPopup()
	{
		switch (SubSeq)
		{
			case 0:InitRankingResultPopup();break;
			case 1:break;
			case 2:
				MenuUtil.SetBool(popupObject, null, "switch", false);
				SetWait(Seq, 20);
                SubSeq ++;
				break;
			case 3:
                Destroy(popupObject);
				popupObject = null;

				// The master-title popup follows only if some participated stage carries a
				// master_title_id above 0; otherwise the flow goes home.
				string nextTag = "information";
				foreach (SCAPI_Login._RANKING_STAGE_PARTICIPATE_LIST_DATA data in SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA) {
					if (data.master_title_id > 0) {
						nextTag = "master_get";
						break;
					}
				}
				ChangeScreen(nextTag);
				break;
		}
	}

	void InitMasterGetPopup()
	{
		GameObject parent = this.gameObject;
		GameObject lbResource = Resources.Load("menu/menu_login_bonus/login_master_get") as GameObject;
		GameObject popupObj = NGUITools.AddChild(parent, lbResource);
		popupObj.layer  = lbResource.layer;
		setMasterInfo(popupObj);
		// The button sits on the popup root itself; param 6 raises SubSeq from 1 to 2.
		ButtonObject button = popupObj.transform.GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 6;
			button.callBack = new ButtonObject.callbackButton (selectCallback);
			button.enableBack();
		}
		popupObject = popupObj;
		MenuUtil.SetBool(popupObject, null, "switch", true);

		SubSeq++;
	}

    void setMasterInfo(GameObject parent)
	{
		// Shows the first stage entry with a master_title_id above 0, removes it from the login
		// data and returns at once. The return keeps the loop from going on over the changed list,
		// and each call then shows the next remaining title.
		foreach (SCAPI_Login._RANKING_STAGE_PARTICIPATE_LIST_DATA data in SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA) {
			if (data.master_title_id > 0) {
				// The title name is wrapped in an NGUI color tag inside the message.
				parent.transform.Find ("info_txt").GetComponent<UILabel> ().text = string.Format ("[ffff00]{0}[-]を\n取得しました。", data.master_title_name);
				GameObject badge_ent = parent.transform.Find ("base/gold_badge/18").gameObject;
				GameObject shadow_ent = parent.transform.Find ("base/gold_badge_shadow/18").gameObject;
				GameObject badge = parent.transform.Find ("base/gold_badge/sheep").gameObject;
				GameObject shadow = parent.transform.Find ("base/gold_badge_shadow/sheep").gameObject;
				// ENTROPY shows the "18" badge and its shadow. Every other title shows the sheep
				// badge and takes its element sprite from the five SINK_BALL titles; a title
				// outside those five leaves the element sprite unchanged.
				if (data.master_title_id == (int)enum_MASTER_TITLE.ENTROPY) {
					badge_ent.SetActive (true);
					shadow_ent.SetActive (true);
					badge.SetActive (false);
					shadow.SetActive (false);
				}
				else {
					badge_ent.SetActive (false);
					shadow_ent.SetActive (false);
					badge.SetActive (true);
					shadow.SetActive (true);
					UISprite element = parent.transform.Find ("base/gold_badge/sheep/element").GetComponent<UISprite> ();
					switch ((enum_MASTER_TITLE)data.master_title_id) {
					case enum_MASTER_TITLE.SINK_BALL_FIRE:		element.spriteName = "trophy_sheep_fire"; break;
					case enum_MASTER_TITLE.SINK_BALL_WATER:		element.spriteName = "trophy_sheep_water"; break;
					case enum_MASTER_TITLE.SINK_BALL_TREE:		element.spriteName = "trophy_sheep_tree"; break;
					case enum_MASTER_TITLE.SINK_BALL_LIGHT:		element.spriteName = "trophy_sheep_light"; break;
					case enum_MASTER_TITLE.SINK_BALL_DARK:		element.spriteName = "trophy_sheep_dark"; break;
					}
				}

				SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Remove (data);
				return;
			}
		}
	}
	void UpdateMasterGetPopup()
	{
		switch (SubSeq)
		{
			case 0:InitMasterGetPopup();break;
			case 1:break;
			case 2:
				// setMasterInfo has already removed each title it showed, so this loop sees only
				// titles still waiting. If one remains, the "change" animation starts and SubSeq
				// jumps to 4. Otherwise the popup closes with a 100-frame wait and the flow then
				// goes home.
				bool is_get_master = false;
				foreach (SCAPI_Login._RANKING_STAGE_PARTICIPATE_LIST_DATA data in SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA) {
					if (data.master_title_id > 0) {
						is_get_master = true;
						break;
					}
				}
				if (is_get_master) {
					MenuUtil.SetBool (popupObject, null, "change", true);
					SubSeq = 4;
				}
				else {
					MenuUtil.SetBool(popupObject, null, "switch", false);
					SetWait(Seq, 100);
					SubSeq ++;
				}
				break;
			case 3:
				Destroy(popupObject);
				popupObject = null;
				ChangeScreen("information");
				break;
			case 4:
				// Finds the popup by Unity's "(Clone)" instance name and polls its animator each
				// frame until the base-layer state login_master_get_change_idle is current. It
				// then fills in the next title, clears "change" and returns to sub-step 1 to wait
				// for another tap. Example: three titles are shown one at a time and need three
				// taps.
				GameObject getMaster = this.gameObject.transform.Find ("login_master_get(Clone)").gameObject;
				if (getMaster.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).nameHash == Animator.StringToHash ("Base Layer.login_master_get_change_idle")) {
					setMasterInfo (getMaster);
					MenuUtil.SetBool (popupObject, null, "change", false);
					SubSeq = 1;
				}
				break;
		}
	}
	//コールバック
	void selectCallback(int idx, int param)
	{
		// Taps are ignored during a wait. Each handled param raises SubSeq only from 1 to 2, so
		// taps during the build or close sub-steps and repeated taps change nothing.
		if (Seq == (int)LB_SEQ.WAITE)return;

		if (param == -2)
		{
			if (SubSeq == 1)SubSeq ++;
		}
		else if (param == 0)
		{
			if (SubSeq == 1)
			{
				MenuUtil.SetBool(webObj, null, "switch", false);
				SetWait(Seq, 20);
				SubSeq ++;

				SoundManager.Instance.PlaySE_ButtonSysNG();
			}
		}
		else if (param == 1)
		{
		}
		else if (param == 2)
		{
			// Param 2 comes from the stamp card's button.
			if (SubSeq == 1)SubSeq ++;
		}
		else if (param == 3)
		{
			// Param 3 comes from both bonus popups. The OK sound plays even when SubSeq is not 1.
			if (SubSeq == 1)SubSeq ++;
			SoundManager.Instance.PlaySE_ButtonSysOK();
		}
        else if (param == 4)
        {
            if (SubSeq == 1)SubSeq++;
        }
        else if (param == 5)
        {
            // Param 5 comes from either ranking-popup button.
            if (SubSeq == 1)SubSeq++;
        }
        else if (param == 6)
        {
            // Param 6 comes from the master-title popup.
            if (SubSeq == 1)SubSeq++;
        }
        else if (param == 7)
        {
            if (SubSeq == 1)SubSeq++;
        }
    }

	//------------------------------------------------------------------------------------
	// Other
	//------------------------------------------------------------------------------------
	void SetWait(int nextSeq, int Count)
	{
		// Stores the step to return to and switches Seq to WAITE. Callers pass the current Seq so
		// that same step resumes, and they raise SubSeq themselves to choose the sub-step.
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)LB_SEQ.WAITE;
	}

	void ChangeScreen(string tag)
	{
		// Ignored during a wait, so no step can change until Update restores BackSeq. Each
		// recognized tag sets its Seq and resets SubSeq to 0; an unknown tag leaves both as they
		// were.
		if (Seq == (int)LB_SEQ.WAITE)return;
		if (tag == "bonus_stemp")
		{
			//選択された場合には令嬢のボイス再生
			if (RootViewController.Instance.GetSaveSceneName() == "MpTitle")
			{
				// Plays the home voice loaded in Start, only when arriving from MpTitle.
				SoundManager.Instance.PlayVoice((int)SoundManager.VOICE.HOME,
				                                "voice_home");
			}
			Seq =(int)LB_SEQ.BONUS_STAMP;
			SubSeq = 0;
		}
		else if (tag == "bonus_check")
		{
			Seq = (int)LB_SEQ.BONUS_CHECK;
			SubSeq = 0;
		}
		else if (tag == "login_bonus_popup")
		{
			Seq = (int)LB_SEQ.LB_POPUP;
			SubSeq = 0;
		}
		else if (tag == "information")
		{
			Seq = (int)LB_SEQ.INFORMATION;
			SubSeq = 0;
		}
		else if (tag == "career_login_bonus_popup")
		{
			Seq = (int)LB_SEQ.TOTAL_LB_POPUP;
			SubSeq = 0;
		}
        else if (tag == "ranking_result")
        {
            Seq = (int)LB_SEQ.RANKING_RESULT_POPUP;
            SubSeq = 0;
        }
		else if (tag == "master_get") {
			Seq = (int)LB_SEQ.MASTER_GET_POPUP;
			SubSeq = 0;
		}
		else if (tag == "go_to_home")
		{
			//Home画面ではボイスを起動する
			if (RootViewController.Instance.GetSaveSceneName() == "MpTitle")
			{
				// When arriving from MpTitle, the voice is reset and the saved scene name cleared,
				// so later checks no longer see MpTitle.
				SoundManager.Instance.ResetVoice();
				RootViewController.Instance.SetSaveSceneName(null);
			}
            // When the elapsed-time check passes and CheckNShowHomeOpening returns true, this
            // method does not change scene itself; otherwise it sets toMenuScreen to 41 and loads
            // MpMenu.
            if (HomeOpening.CheckElapsedTimeSinceRequested())
            {
                bool chg = HomeOpening.CheckNShowHomeOpening();
                if (!chg)
                {
                    SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 41;
                    SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpMenu", false);
                }
            }
            else
            {
				SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 41;
                SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpMenu", false);
            }
			// END has no case in Update, so the state machine stops here.
			Seq = (int)LB_SEQ.END;
			SubSeq = 0;
		}
	}
    /// <summary>
    /// Adds one reward row per prize, each with its subject text and a SimpleItemForMenu built from
    /// that prize, then lays out the table; an empty list only repositions it.
    /// </summary>
    private void generateRankingResultRewardTable(GameObject table, List<SCAPI_Login._prizeData> prizeList)
    {
        foreach (SCAPI_Login._prizeData data in prizeList)
        {
            GameObject rankingRewardItem = NGUITools.AddChild(table, Resources.Load<GameObject>("menu/menu_login_bonus/login_ranking_reward_item"));
            rankingRewardItem.transform.Find("txt").GetComponent<UILabel>().text = data.subject;
            GameObject parentObj = rankingRewardItem.transform.Find("faceicon_pos").gameObject;
            GameObject prefabFaceicon = Resources.Load("SimpleItemForMenu") as GameObject;
            GameObject obj2 = NGUITools.AddChild(parentObj, prefabFaceicon);
            SimpleItemForMenu item = obj2.GetComponent<SimpleItemForMenu>();
            item.initItemWithRankingRewardInfo(data);
        }
        table.GetComponent<UITable>().Reposition();
    }
}
