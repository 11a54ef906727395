/*
 * Shows one owned custom skill and runs its power-up flow. SetPopup looks the skill up by
 * inventory ID in the root controller's skill dictionary. It fills the item, diver, odds, notice,
 * coin and cost sections from that record and from the reinforce table keyed by grade.
 * OnClickPowerup locks input with isEvent, plays a ready effect and, two seconds later, sends a
 * CUSTOM_SKILL_REINFORCE request. Its success handler picks one of three outcome routines; the
 * success and grade-down ones write the returned inventory entry back, re-run SetPopup and show
 * the result page, and every outcome routine clears isEvent when it ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomSkillProfileWindow : MonoBehaviour
{
    [HeaderAttribute("[ダイバー]")]
    [SerializeField]
    private MenuFaceIcon diverIcon;

    [HeaderAttribute("[ポップアップ]")]
    [SerializeField]
    private ButtonObject btnClose;
	
	[HeaderAttribute("[アイテム]")]
    [SerializeField]
    private UILabel lblCSTitle;
    [SerializeField]
    private GameObject csIcon;
    [SerializeField]
    private UILabel lblCSGrade;
    [SerializeField]
    private UILabel lblCSDesc;

    [HeaderAttribute("[Page]")]
    [SerializeField]
    private GameObject powerupPage;
    [SerializeField]
    private GameObject resultPage;

    [HeaderAttribute("[Powerup]")]
    [SerializeField]
    private UILabel lblIfSuccess;
	
	[SerializeField]
    private UILabel lblIfFailed;
	
	[SerializeField]
    private UILabel lblNotice;
	
	[SerializeField]
    private UILabel lblCurCoin;
	
	[SerializeField]
    private UILabel lblCost;

    [SerializeField]
    private GameObject btnPowerup;
	
	[SerializeField]
    private GameObject btnGrayoutMat;
	
	[SerializeField]
    private GameObject btnCannotPowerup;

    [HeaderAttribute("[Result]")]
    [SerializeField]
    private GameObject resNotiSuccess;

    [SerializeField]
    private GameObject resNotiFailed;

    [SerializeField]
    private GameObject resNotiGradedown;

    [SerializeField]
    private UILabel lblResNoticeSub;
	
	[SerializeField]
    private ButtonObject btnConfirm;

    [HeaderAttribute("[Effect]")]
    [SerializeField]
    private GameObject effReady;

    [SerializeField]
    private GameObject effSuccess;

    [SerializeField]
    private GameObject effFailed;

    [SerializeField]
	private GameObject effCursed;
	
	[SerializeField]
	private GameObject arrowUp;

    [SerializeField]
    private GameObject arrowDown;

    /// <summary>
    /// Set while a power-up is running. Close, diver-icon taps and another power-up are ignored
    /// until SuccessEvent, FailedEvent or StayEvent clears it.
    /// </summary>
    private bool isEvent = false;

    /// <summary>
    /// Stored by SetPopup. StartPowerup only sends a request when this is positive.
    /// </summary>
    private int skillInventoryID = 0;
	
	private int diverInventoryID = 0;

    [HideInInspector]
    [SerializeField]
    public callbackProfile callBack;
	
	public delegate void callbackProfile();
	
	/// <summary>
	/// Local position given to every effect instance spawned as a child of this window.
	/// </summary>
	private Vector3 effPosition = new Vector3(0, 210, 0);

    void Start()
    {
        btnClose.callBack = OnClickClose;
        btnClose.enableBack();

        btnConfirm.callBack = OnClickResult;
    }



	/// <summary>
	/// iid is the skill inventory ID and did the diver inventory ID. If the skill ID is not in the
	/// dictionary, only the two IDs are stored and every label keeps its old content.
	/// SetSuccessInfo runs before SetNoticeInfo, so the notice text is rewritten even when
	/// SetSuccessInfo has just hidden that label.
	/// </summary>
	public void SetPopup(int iid, int did)
	{
        skillInventoryID = iid;
        diverInventoryID = did;

        int skillID = SCAPI_CustomSkillList.GetSkillIDWithInventoryID(iid);

        Dictionary<int, OverDiveSkillData> tsd = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
        if(!tsd.ContainsKey(skillID))return;
		OverDiveSkillData skillData = tsd[skillID];
		
        SetItemInfo(skillData, iid);

        SetDiverInfo(skillData, did);

        SetSuccessInfo(skillData);

        SetFailedInfo(skillData);

        SetNoticeInfo(skillData, did);

        SetPriceInfo(skillData);

        SetButtonInfo(skillData);
	}

    /// <summary>
    /// A field is only written when the data has it, so empty values leave the previous text. The
    /// description shown comes from the skill's ToString with the attack value for this inventory
    /// ID; skill_description only decides whether to write it.
    /// </summary>
    void SetItemInfo(OverDiveSkillData curItem, int iid)
    {
        if(!string.IsNullOrEmpty(curItem.skill_icon))
        {
            MenuUtil.TextureASync(csIcon, null, curItem.skill_icon, null, ".png");
        }

        if(!string.IsNullOrEmpty(curItem.skill_name))
        {
            lblCSTitle.text = curItem.skill_name;
        }

        // Two-digit format, e.g. grade 5 shows as "05". A grade of 0 or less leaves the label as
        // it was.
        if(0 < curItem.skill_grade)lblCSGrade.text = curItem.skill_grade.ToString("00");

        if(!string.IsNullOrEmpty(curItem.skill_description))
        {
            lblCSDesc.text = curItem.ToString(SCAPI_CustomSkillList.GetSkillAtkWithInventoryID(iid));
        }
    }

    /// <summary>
    /// Shows the face icon only for a positive did that has a save record; for did 0 or less the
    /// icon is hidden. With a did but no record, the icon's active state is left unchanged.
    /// </summary>
    void SetDiverInfo(OverDiveSkillData curItem, int did)
    {
        if(0 < did)
        {
            SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoDiverInventoryId(did);

            if(diverInfo != null)
            {
                DiversData.DiverData diverParam = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];

                diverIcon.gameObject.SetActive(true);
                diverIcon.SetFaceIconDiverInventoryID(did);
                diverIcon.DisableSubject();

                ButtonObject btn_icon = diverIcon.GetComponent<ButtonObject>();
                if (btn_icon != null)
                {
                    // Tapping the icon collapses this popup and opens that diver's profile. When
                    // the profile closes, the sub-root popup is closed and this window's callBack
                    // runs.
                    btn_icon.callBack = (int _j, int _p) =>
                    {
                        if(isEvent)return;

                        StartCoroutine(DestroyPopup());

                        Menu.MenuSubRoot.OpenProfileUserInventoryID_AddPowerup(did, 101, false, delegate(int _did, int _order)
                        {
                            Menu.MenuSubRoot.ClosePopup();
                            if (callBack != null) callBack();
                        });
                    };
                    // Tap and click share the same handler.
                    btn_icon.callBackTap = btn_icon.callBack;
                }
            }
        }
        else
        {
            diverIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// If the skill has a next ID that exists in the dictionary, the text gets the success rate for
    /// the current grade plus the current and next parameters. Otherwise it is at its top: the
    /// failure and notice labels are hidden and the cannot-power-up button is shown.
    /// </summary>
    void SetSuccessInfo(OverDiveSkillData curItem)
    {
        Dictionary<int, OverDiveSkillData> tsd1 = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
        
        if(0 < curItem.skill_next_id && tsd1.ContainsKey(curItem.skill_next_id))
        {
            lblIfSuccess.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "csitem_popup_ifsuccess"), 
                                              SingletonMonoBehaviour<RootController>.Instance.overDiveSkillReinforceDictionary[curItem.skill_grade].rate_success,
                                              curItem.GetParameter(),
                                              tsd1[curItem.skill_next_id].GetParameter());
        }
        else
        {
            lblIfSuccess.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", 
                                              "csitem_popup_cannotsuccess"));

            lblIfFailed.gameObject.SetActive(false);
            lblNotice.gameObject.SetActive(false);
            btnCannotPowerup.SetActive(true);
        }
    }

    /// <summary>
    /// A positive failure rate for the current grade is put into the "if failed" text. A rate of
    /// zero or less shows the cannot-fail message instead.
    /// </summary>
    void SetFailedInfo(OverDiveSkillData curItem)
	{
        Dictionary<int, OverDiveSkillData> tsd = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
        double val = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillReinforceDictionary[curItem.skill_grade].rate_failure;
        
        if(0 < val)
        {
            lblIfFailed.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "csitem_popup_iffailed"), SingletonMonoBehaviour<RootController>.Instance.overDiveSkillReinforceDictionary[curItem.skill_grade].rate_failure.ToString());
        }
        else
        {
            lblIfFailed.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "csitem_popup_cannotfailed"));
        }
	}

    /// <summary>
    /// Starts from the normal notice. It switches to the diver-release notice and enables its alpha
    /// tween when the next grade's release_od exceeds the diver's overlap_count. Example:
    /// release_od 3 and overlap_count 2 gives 3 &gt; 2, so the release notice is shown. This needs
    /// a grade row for grade + 1, a next skill ID and an equipped diver.
    /// </summary>
    void SetNoticeInfo(OverDiveSkillData curItem, int did)
    {
        lblNotice.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "csitem_popup_notice_normal"));
        
        int nextGrade = curItem.skill_grade+1;
        
        Dictionary<int, ServerClientAPI.ResponseData.CustomSkillGrade> tsd = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillGradeDictionary;
        
        if(tsd.ContainsKey(nextGrade) && 0 < curItem.skill_next_id && 0 < did)
        {
            //ダイバーグレード制限
            SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoDiverInventoryId(did);
            
            if(diverInfo != null)
            {
                if(tsd[nextGrade].release_od > diverInfo.overlap_count)
                {
                    lblNotice.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "csitem_popup_notice_release_diver"));
                    lblNotice.GetComponent<TweenAlpha>().enabled = true;
                }
            }
        }
    }

    void SetPriceInfo(OverDiveSkillData curItem)
    {
        // Current money with group separators, e.g. 12345 shows as 12,345 under a culture that
        // uses commas.
        lblCurCoin.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "csitem_cur_coin"), SaveData.Data.Money.ToString("#,0"));
    }

    /// <summary>
    /// Only for grades above 0: shows the coin cost and activates the gray-out overlay when money
    /// is below it. Example: money 900 and cost 1,000 gives the overlay.
    /// </summary>
    void SetButtonInfo(OverDiveSkillData curItem)
    {
        if(0 < curItem.skill_grade)
        {
            lblCost.text = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillReinforceDictionary[curItem.skill_grade].use_coin.ToString("#,0");
            
            if(SaveData.Data.Money < SingletonMonoBehaviour<RootController>.Instance.overDiveSkillReinforceDictionary[curItem.skill_grade].use_coin)
            {
                btnGrayoutMat.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The ready effect is spawned with the prefab's layer. It is passed to the coroutine so the
    /// server reply handler can destroy it.
    /// </summary>
    public void OnClickPowerup()
    {
        if(isEvent)return;
        isEvent = true;
        
        GameObject g = NGUITools.AddChild(gameObject, effReady);
        g.layer = effReady.layer;
        g.transform.localPosition = effPosition;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("res_get_exp", true);

        StartCoroutine(StartPowerup(g));
    }

    /// <summary>
    /// Waits two seconds for the ready effect, sends the reinforce request, then attaches the
    /// OnSuccess handler to the shared API object. The handler dispatches on REINFORCE_RESULT: 1
    /// runs SuccessEvent, 0 runs FailedEvent, and any other value runs StayEvent.
    /// </summary>
    private System.Collections.IEnumerator StartPowerup(GameObject g)
    {
        yield return new WaitForSeconds(2.0f);

        if(0 < skillInventoryID)
        {
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CUSTOM_SKILL_REINFORCE, skillInventoryID);
        }

        SCAPI_Base api = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.CUSTOM_SKILL_REINFORCE];
        api.OnSuccess = () =>
        {
            NGUITools.DestroyImmediate(g);
            
            // The first test also holds for the default diverInventoryID of 0, so in practice the
            // returned diver_inventory_id decides whether the list is re-requested.
            if(0 <= diverInventoryID && SCAPI_CustomSkillReinforce.Data.REINFORCE_CUSTOM_SKILL.diver_inventory_id == 0)//外したときはリストを取り直す
            {
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
            }

            if(SCAPI_CustomSkillReinforce.Data.REINFORCE_RESULT == 1)
            {
                StartCoroutine(SuccessEvent(SCAPI_CustomSkillReinforce.Data.REINFORCE_CUSTOM_SKILL));
            }
            else if(SCAPI_CustomSkillReinforce.Data.REINFORCE_RESULT == 0)
            {
                StartCoroutine(FailedEvent(SCAPI_CustomSkillReinforce.Data.REINFORCE_CUSTOM_SKILL));
            }
            else
            {
                StayEvent();
            }
        };
    }

    /// <summary>
    /// Replaces the cached inventory entry with the same id by the returned one, so lookups by
    /// inventory ID in SetPopup see the new skill. When the new skill is known, the whole popup is
    /// refreshed for the new grade before the result page opens.
    /// </summary>
    System.Collections.IEnumerator SuccessEvent(ServerClientAPI.ResponseData.CustomSkillInventory newitem)
    {
        int index = SCAPI_CustomSkillList.Data.CUSTOM_SKILL_INVENTORY.FindIndex(delegate(ServerClientAPI.ResponseData.CustomSkillInventory x) { return x.id == newitem.id; });
        SCAPI_CustomSkillList.Data.CUSTOM_SKILL_INVENTORY[index] = newitem;

        Dictionary<int, OverDiveSkillData> tsd = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
        if(0 < newitem.skill_id && tsd.ContainsKey(newitem.skill_id))
        {
            SetPopup(newitem.id, newitem.diver_inventory_id);

            //特殊演出
            string se = "paint_gem";//Rank up
            // The sound follows the new grade: grade 10 (> 8) plays "firstclear", 14 (> 13) plays
            // "complete_bonus", and 8 or less keeps "paint_gem".
            if(tsd[newitem.skill_id].skill_grade > 8)se = "firstclear";//Grade up
            if(tsd[newitem.skill_id].skill_grade > 13)se = "complete_bonus";//Grade up S
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(se, true);
            
            ShowResult(true);
            resNotiSuccess.SetActive(true);
            lblResNoticeSub.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "csitem_popup_res_success"));
        }

        GameObject g = NGUITools.AddChild(gameObject, effSuccess);
        g.layer = effReady.layer;
        g.transform.localPosition = effPosition;
        
        // The title grows to 1.2 and shrinks back 0.1 s later. The up arrow stays on for about 0.6
        // s before input is unlocked.
        yield return new WaitForSeconds(0.1f);
        TweenScale.Begin(lblCSTitle.gameObject, 0.2f, new Vector2(1.2f, 1.2f));
        arrowUp.SetActive(true);
        
        yield return new WaitForSeconds(0.1f);
        TweenScale.Begin(lblCSTitle.gameObject, 0.2f, new Vector2(1f, 1f));

        yield return new WaitForSeconds(0.5f);
        arrowUp.SetActive(false);
        
        isEvent = false;
    }

    /// <summary>
    /// Same write-back and refresh as SuccessEvent, but it shows the grade-down notice, the cursed
    /// effect and the down arrow. The title only gets a scale back to 1.
    /// </summary>
    System.Collections.IEnumerator FailedEvent(ServerClientAPI.ResponseData.CustomSkillInventory newitem)
    {
        int index = SCAPI_CustomSkillList.Data.CUSTOM_SKILL_INVENTORY.FindIndex(delegate(ServerClientAPI.ResponseData.CustomSkillInventory x) { return x.id == newitem.id; });
        SCAPI_CustomSkillList.Data.CUSTOM_SKILL_INVENTORY[index] = newitem;
        
        Dictionary<int, OverDiveSkillData> tsd = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
        if(0 < newitem.skill_id && tsd.ContainsKey(newitem.skill_id))
        {
            SetPopup(newitem.id, newitem.diver_inventory_id);
            
            ShowResult(true);
            resNotiGradedown.SetActive(true);
            lblResNoticeSub.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "csitem_popup_res_failed"));
        }

        GameObject g = NGUITools.AddChild(gameObject, effCursed);
        g.layer = effReady.layer;
        g.transform.localPosition = effPosition;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("injection", true);
        arrowDown.SetActive(true);

        yield return new WaitForSeconds(0.1f);
        TweenScale.Begin(lblCSTitle.gameObject, 0.2f, new Vector2(1f, 1f));
        
        yield return new WaitForSeconds(0.5f);
        arrowDown.SetActive(false);
        
        isEvent = false;
    }

    /// <summary>
    /// The grade is unchanged, so no inventory write-back or SetPopup happens. It only shows the
    /// failed effect and the stay notice, then unlocks input at once.
    /// </summary>
    void StayEvent()
    {
        GameObject g = NGUITools.AddChild(gameObject, effFailed);
        g.layer = effReady.layer;
        g.transform.localPosition = effPosition;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_osawari_appear", true);
        ShowResult(true);
        resNotiFailed.SetActive(true);
        lblResNoticeSub.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "csitem_popup_res_stay"));

        isEvent = false;
    }

    /// <summary>
    /// Hides all three result notices whichever page is shown, so a caller activates the one it
    /// wants only after calling this.
    /// </summary>
    private void ShowResult(bool flag)
    {
        powerupPage.SetActive(!flag);
        resultPage.SetActive(flag);

        resNotiSuccess.SetActive(false);
        resNotiFailed.SetActive(false);
        resNotiGradedown.SetActive(false);
    }

    /// <summary>
    /// Returns to the power-up page, which the outcome handlers have already refreshed through
    /// SetPopup.
    /// </summary>
    public void OnClickResult(int idx, int param)
    {
        ShowResult(false);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }
	
	public void OnClickClose(int idx, int param)
    {
        if(isEvent)return;

        StartCoroutine(DestroyPopup());
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}

    /// <summary>
    /// Collapses the window vertically over 0.1 s and fires callBack before the wait. The object is
    /// destroyed once the tween time has passed.
    /// </summary>
    private System.Collections.IEnumerator DestroyPopup()
    {
        TweenScale.Begin(gameObject, 0.1f, new Vector2(1f, 0f));

        if(callBack != null)
            callBack();

		yield return new WaitForSeconds(0.1f);
		NGUITools.Destroy (gameObject);
	}
}
