/*
 * Drives a skill confirmation panel for one diver. The caller fills it through the Set methods
 * (gauge, skill text, leader skill, over-dive list, element colours, ticket buttons), and each
 * frame Update reads the button presses and sets the outcome flags. Whether the gauge is full
 * (bSkillActive, set by SetSkillGauge or SetSkillGaugeEx) decides which buttons Update listens to,
 * so a gauge call belongs before SetSkillItemEnable and the lock methods. Every closing press
 * fires an Animator trigger and starts a countdown in updateSkillPanel. When it runs out, IsEnd
 * turns true and the caller reads IsOk, IsCharge and GetChargeIdx.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillPanelObject : MonoBehaviour
{
    /// <summary>
    /// Both are filled in Awake from fixed child paths. Update null-checks them, which covers a
    /// child that has no ButtonObject component.
    /// </summary>
    ButtonObject closeButton = null;
    ButtonObject okButton = null;
    /// <summary>
    /// Closing state stepped by updateSkillPanel: 0 idle, 1 counting waitCount down, 2 raising
    /// b_End.
    /// </summary>
    int seq = 0;
	/// <summary>
	/// Set once the closing countdown finishes; nothing here clears it, so it stays true for the
	/// life of the component.
	/// </summary>
	bool b_End = false;
	/// <summary>
	/// Set true only when the start button is accepted with living divers and GaugeMax above 0; the
	/// caller reads it through IsOk.
	/// </summary>
	bool b_Ok = false;
    /// <summary>
    /// True when the last gauge call saw gaugeNow equal to gaugeMax. It selects which buttons
    /// Update handles and which ticket UI SetSkillItemEnable shows; the no-skill case (gaugeMax 0)
    /// leaves it unchanged.
    /// </summary>
    bool bSkillActive = false;

	/// <summary>
	/// Frames left in the closing countdown; every closing press sets it to waitCountMax.
	/// </summary>
	int waitCount;
	/// <summary>
	/// The countdown only runs in seq 1, which is always entered together with waitCount =
	/// waitCountMax, so this starting value from Awake is replaced before it is ever decremented.
	/// </summary>
	const int waitCountMin = 4;
	const int waitCountMax = 30;

	// スキルゲージの最大値
	int GaugeMax = 0;

    /// <summary>
    /// Overlay shown by OnceLock or AutoExecLock and hidden by UnLock; lockInfo carries its
    /// message.
    /// </summary>
    [SerializeField] GameObject lockObject;
    [SerializeField] UILabel lockInfo;

	//チャージ用
	GameObject btn_skill = null;	// スキルボタン
	GameObject btn_skill_charge = null;	// チャージボタンOKボタン
	GameObject btn_skill_charge_yesno = null;
	ButtonObject skill_charge_diver_Button = null;	// チャージボタン
	ButtonObject skill_charge_all_diver_Button = null;	// 全体チャージボタン
	GameObject skill_charge_closeButton = null;
	GameObject skill_charge_itemButton = null;
	ButtonObject skill_charge_yesButton = null;	// OKボタン
	ButtonObject skill_charge_noButton = null;	// NGボタン
	/// <summary>
	/// 0 for the single-diver ticket button and 1 for the all-divers one. It picks item 1006 or
	/// 1007 in SetSkillItemUse and in the yes handler, and GetChargeIdx reports it.
	/// </summary>
	int skillChargeIdx=0;
	/// <summary>
	/// Set true only after the yes button has sent an ITEM_USE request; the caller reads it through
	/// IsCharge.
	/// </summary>
	bool b_Charge = false;

	[Header ("Frames - ウィンドウフレーム")]
	[SerializeField] UIWidget Frame;
	[SerializeField] UIWidget FrameLTUIWidget;
	[SerializeField] UIWidget FrameLBUIWidget;
	[SerializeField] UIWidget FrameRTUIWidget;
	[SerializeField] UIWidget FrameRBUIWidget;
	[SerializeField] UIWidget FrameBaseUIWidget;

	[Header ("LeaderSkill - リーダースキル表示")]
	[SerializeField] GameObject LeaderSkillRootGameObject;
	[SerializeField] UILabel LeaderSkillTitleUILabel;
	[SerializeField] UILabel LeaderSkillNameUILabel;
	[SerializeField] UILabel LeaderSkillInfoUILabel;

	[Header ("OverDiveSkills - オーバーダイブスキル一覧")]
	[SerializeField] UIViewOverDiveSkillList viewOverDiveSkillList;
    // Use this for initialization
    void Awake () {
		// Every path here must exist under this object: transform.Find returns null for a missing
		// child, and calling GetComponent or gameObject on that null throws.
		closeButton = gameObject.transform.Find("ds_confimation/btn_back/backmat_01").GetComponent<ButtonObject>();
        okButton = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start/zc_skill_start").GetComponent<ButtonObject>();
        seq = 0;
		bSkillActive = false;

		waitCount = waitCountMin;

		//チャージ用
		btn_skill = gameObject.transform.Find("ds_confimation/skill/btn_skill").gameObject;
		btn_skill_charge = gameObject.transform.Find ("ds_confimation/skill/btn_skill_charge").gameObject;
		btn_skill_charge_yesno = gameObject.transform.Find ("ds_confimation/skill/btn_skill_charge_yesno").gameObject;
		skill_charge_diver_Button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge/button_skill_diver/zc_skill_charge").GetComponent<ButtonObject>();
		skill_charge_all_diver_Button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge/button_skill_all_diver/zc_skill_all_charge").GetComponent<ButtonObject>();
		skill_charge_yesButton = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_yes/zc_skill_yes").GetComponent<ButtonObject>();
		skill_charge_noButton = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_no/zc_skill_no").GetComponent<ButtonObject>();
		skill_charge_closeButton = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_short").gameObject;
		skill_charge_itemButton = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_item").gameObject;
	}

	//ダイバーのスキル発動回数をだす
	public void SetDiverInfo(int diverID)
	{
		// Only blanks the turn text and both cost labels; diverID is not read, and a later gauge
		// call writes the cost labels again.
		MenuUtil.LabelText(gameObject,"ds_confimation/skill/btn_skill/button_skill_short/skill_short_fx/skill_short_txt","");
		MenuUtil.LabelText(gameObject,"ds_confimation/skill/cost/cost_charge","");
		MenuUtil.LabelText(gameObject,"ds_confimation/skill/cost/cost_value","");

		return ;
	}

	// スキルチケット表示設定
	public void SetSkillItemEnable()
	{
		// Resets the ticket choice so a charge flag from an earlier state does not carry into this
		// one.
		skillChargeIdx = 0;
		b_Charge = false;

		// With a full gauge the ticket buttons and the confirmation row stay hidden, and only the
		// skill button group shows.
		if (bSkillActive == true) {
			btn_skill.SetActive(true);
			btn_skill_charge_yesno.SetActive(false);
			btn_skill_charge.SetActive(false);
		} else {
			btn_skill.SetActive(true);
			MapData.AreaStageInfo areaStageInfo = SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo;
			MapData.StageInfo stageInfo = areaStageInfo.info;

			UILabel skillChargeTextUILabel = gameObject.transform.Find ("ds_confimation/skill/btn_skill/button_skill_short/skill_short_fx/skill_charge_short_txt").GetComponent<UILabel> ();
			// Ticket buttons appear only when the current stage info exists and its ticket flag is
			// non-zero; otherwise the plain charge text label shows instead.
			if (stageInfo != null && stageInfo.skill_charge_ticket_enable_flag != 0) {
				skillChargeTextUILabel.gameObject.SetActive (false);
				btn_skill_charge.SetActive (true);

				MenuUtil.LabelText (gameObject, "ds_confimation/skill/btn_skill_charge/button_skill_diver/skill_charge_txt_02", string.Format("スキルチケット\n使用する\nあと{0}回",SingletonMonoBehaviour<GameSystem>.Instance.skill_charge_ticket_limit_count));
				UIButton uIButton01 = gameObject.transform.Find ("ds_confimation/skill/btn_skill_charge/button_skill_diver/zc_skill_charge").GetComponent<UIButton> ();
				if (uIButton01 != null) {
					// A remaining count of 0 or less disables the button. Update checks the same
					// count again and closes the panel if the button is pressed anyway.
					if (SingletonMonoBehaviour<GameSystem>.Instance.skill_charge_ticket_limit_count > 0) {
						uIButton01.isEnabled = true;
					} else {
						uIButton01.isEnabled = false;
					}
				}

				MenuUtil.LabelText (gameObject, "ds_confimation/skill/btn_skill_charge/button_skill_all_diver/skill_charge_txt_02", string.Format("スキルチケット\n使用する\nあと{0}回",SingletonMonoBehaviour<GameSystem>.Instance.skill_all_charge_ticket_limit_count));
				UIButton uIButton02 = gameObject.transform.Find ("ds_confimation/skill/btn_skill_charge/button_skill_all_diver/zc_skill_all_charge").GetComponent<UIButton> ();
				if (uIButton02 != null) {
					if (SingletonMonoBehaviour<GameSystem>.Instance.skill_all_charge_ticket_limit_count > 0) {
						uIButton02.isEnabled = true;
					} else {
						uIButton02.isEnabled = false;
					}
				}
			} else {
				skillChargeTextUILabel.gameObject.SetActive (true);
				btn_skill_charge.SetActive (false);
			}

			// The yes/no row always starts hidden here; SetSkillItemUse opens it.
			btn_skill_charge_yesno.SetActive (false);


		}
	}

	/// <summary>
	/// Swaps the ticket buttons for the confirmation row of ticket kind idx (0 looks up item 1006,
	/// any other value item 1007). With at least one held, it shows yes, no and the count message
	/// and hides the skill group. With none held or no entry, it hides the row's buttons and brings
	/// back the skill group and the short close button, leaving nothing to confirm.
	/// </summary>
	public void SetSkillItemUse(int idx)
	{
		btn_skill_charge.SetActive (false);
		btn_skill_charge_yesno.SetActive (true);

		SaveData.ItemInfo itemInfo = null;

		if (idx == 0) {
			itemInfo = SaveData.FindItem (1006);
		} else {
			itemInfo = SaveData.FindItem (1007);
		}

		if (itemInfo != null && itemInfo.ItemNum > 0) {
			skill_charge_yesButton.transform.parent.gameObject.SetActive (true);
			skill_charge_noButton.transform.parent.gameObject.SetActive (true);
			skill_charge_itemButton.SetActive (true);
			btn_skill.SetActive (false);
			skill_charge_closeButton.SetActive (false);
			if (idx == 0) {
				MenuUtil.LabelText (gameObject, "ds_confimation/skill/btn_skill_charge_yesno/button_skill_item/skill_short_fx/skill_short_txt", "スキルチケット使用しますか？\n所持枚数" + itemInfo.ItemNum + "枚");
			} else {
				MenuUtil.LabelText (gameObject, "ds_confimation/skill/btn_skill_charge_yesno/button_skill_item/skill_short_fx/skill_short_txt", "全員スキルチケット使用しますか？\n所持枚数" + itemInfo.ItemNum + "枚");
			}
		} else {
			skill_charge_yesButton.transform.parent.gameObject.SetActive (false);
			skill_charge_noButton.transform.parent.gameObject.SetActive (false);
			skill_charge_itemButton.SetActive (false);
			btn_skill.SetActive (true);
			skill_charge_closeButton.SetActive (true);
		}
	}

	// ゲージの設定
	public void SetSkillGaugeEx( int skillType, int gaugeNow, int gaugeMax, bool isAutoExecSkill )
	{
		// Same logic as SetSkillGauge, in three cases. gaugeMax 0 means no skill and hides both
		// buttons. gaugeNow equal to gaugeMax marks the skill ready and shows the start button
		// with a full bar. Any other value shows the short button with a partial bar and the
		// remaining turns.
		bool bFirst = false;

		// Kept for Update, which fires the skill trigger only when this is above 0.
		GaugeMax = gaugeMax;
		if (gaugeMax == 0) {
			// スキル無し
			GameObject obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
			obj.SetActive (false);
			obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
			obj.SetActive (false);
			bFirst = true;
		} else if (gaugeNow == gaugeMax) {
			// アクティブ
			bSkillActive = true;
			GameObject obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
			obj.SetActive (false);
			obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
			obj.SetActive (true);

			obj = gameObject.transform.Find("ds_confimation/skill/cost/zc_costguage").gameObject;
			UISprite temp = obj.GetComponent<UISprite>();
			if(temp!=null){
				temp.fillAmount = 1.0f;
			}

			bFirst = true;
		} else {
			bSkillActive = false;

			if (closeButton != null) {
				closeButton.gameObject.SetActive(false);
			}

			GameObject objMat = gameObject.transform.Find("ds_confimation/skill/skill_bg/zc_skill_frame/btn_base").gameObject;
			if(objMat!=null){
				objMat.SetActive(false);
			}

			// スキルゲージが未満
			GameObject obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
			obj.SetActive (true);
			obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
			obj.SetActive (false);

			obj = gameObject.transform.Find("ds_confimation/skill/cost/zc_costguage").gameObject;
			UISprite temp = obj.GetComponent<UISprite>();
			if(temp!=null){
				// Example: gaugeNow 3 and gaugeMax 5 give a fill of 0.6; the float cast stops
				// integer division from yielding 0.
				temp.fillAmount = (float)(gaugeNow)/gaugeMax;
			}

			bFirst = true;

			if (closeButton != null) {
				closeButton.gameObject.SetActive(true);
			}

			objMat = gameObject.transform.Find("ds_confimation/skill/skill_bg/zc_skill_frame/btn_base").gameObject;
			if(objMat!=null){
				objMat.SetActive(true);
			}
		}

		// bFirst is set in every branch, so these labels are always rewritten.
		if (bFirst) {
			// isAutoExecSkill replaces the turn numbers with dashes, while cost_value still shows
			// gaugeNow.
			MenuUtil.LabelText (gameObject, "ds_confimation/skill/cost/cost_charge", isAutoExecSkill ? "--ターン" : string.Format ("{0}ターン", gaugeMax));
			// スキル回数のみ
			MenuUtil.LabelText (gameObject, "ds_confimation/skill/cost/cost_value", string.Format ("{0}", gaugeNow));

			if (!bSkillActive) {
				// Remaining turns are gaugeMax minus gaugeNow, so 5 and 3 give あと2ターン. In the
				// ready state the short button keeps whatever text it had.
				MenuUtil.LabelText(gameObject,"ds_confimation/skill/btn_skill/button_skill_short/skill_short_fx/skill_short_txt",isAutoExecSkill ? "あと--ターン" : string.Format("あと{0}ターン",gaugeMax-gaugeNow));
			}
		}
		return ;
	}

	public void SetSkillID(int skillID, int leaderSkillID,int skillLevel )
	{
		// スキル名、スキル説明を設定
		if (skillID == 0) {
			// skillID 0 shows the shared no-skill message with empty info. The level label is
			// written only for a real skill, so otherwise it keeps any earlier text. Any other id
			// is read straight from SkillSets and must be present there; leaderSkillID is not
			// read.
			MenuUtil.LabelText (gameObject, "ds_confimation/skill/skill_name", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "cmn_not_skill"));
			MenuUtil.LabelText (gameObject, "ds_confimation/skill/skill_info", "");
		} else {
			//SkillDataから、スキル名、スキル説明を取得
			SkillsData.SkillData skill = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[ skillID ];
			MenuUtil.LabelText( gameObject, "ds_confimation/skill/skill_name", skill.name );
			MenuUtil.LabelText( gameObject, "ds_confimation/skill/skill_info", skill.info_text );
			MenuUtil.LabelText( gameObject, "ds_confimation/skill/skill_level", "Lv."+skillLevel );
		}
	}

	// リーダースキルの説明を設定(ステージ編成画面で)
	public void SetLeaderSkillID(int leaderSkillID, DiverObject.TYPE diverType)
	{
		// Only the leader and friend slots show the leader-skill block. leaderSkillID 0 shows the
		// no-skill message, any other id must exist in LeaderSkillSets, and the title picks the
		// leader or the friend message.
		if (diverType == DiverObject.TYPE.LEADER ||
			diverType == DiverObject.TYPE.FRIEND) {

			LeaderSkillRootGameObject.SetActive (true);

			// リーダースキル名、リーダースキル説明を設定
			if (leaderSkillID == 0) {
				LeaderSkillNameUILabel.text = SingletonMonoBehaviour<MessageData> .Instance .Get ("menu", "cmn_not_skill");
				LeaderSkillInfoUILabel.text = "";
			} else {
				//SkillDataから、リーダースキル名、リーダースキル説明を取得
				SkillsData.LeaderSkillData skill = SingletonMonoBehaviour<GameSystem> .Instance.skillData .LeaderSkillSets [leaderSkillID];
				LeaderSkillNameUILabel.text = skill.name;
				LeaderSkillInfoUILabel.text = skill.info_text;
			}

			if (diverType == DiverObject.TYPE.LEADER) {
				// リーダー
				LeaderSkillTitleUILabel.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu","stage_leader_skill");
			} else {
				// サポート
				LeaderSkillTitleUILabel.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu","stage_friend_skill");
			}
			
		} else {
			// リーダーではない
			LeaderSkillRootGameObject.SetActive(false);
		}
	}

	// オーバーダイブスキル設定
	public void SetOverDiveSkill(int diverIndex, int diverId, List<int> overDiveSkillList, List<int> customSkillId)
	{
		// Over-dive ids are collected first, then custom ids, keeping their order and any repeats.
		// Ids missing from the shared dictionary are skipped, and each kept entry is the result of
		// Clone(diverIndex).
		List<OverDiveSkillData> overDiveSkillDataList = new List<OverDiveSkillData> ();

		Dictionary<int,OverDiveSkillData> overDiveSkillDictionary = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;

		// オーバーダイブスキル
		foreach (int overDiveSkillId in overDiveSkillList) {
			if (overDiveSkillDictionary.ContainsKey (overDiveSkillId)) {
				overDiveSkillDataList.Add (overDiveSkillDictionary [overDiveSkillId].Clone (diverIndex));
			}
		}

		// カスタムスキル
		foreach (int customSkillIdTmp in customSkillId) {
			if (overDiveSkillDictionary.ContainsKey (customSkillIdTmp)) {
				overDiveSkillDataList.Add (overDiveSkillDictionary [customSkillIdTmp].Clone (diverIndex));
			}
		}

		if (0 < overDiveSkillDataList.Count) {
			viewOverDiveSkillList.Setup (overDiveSkillDataList, diverId);

			// Frame height changes relative to its current value: 1 to 5 entries shrink it by 90,
			// 6 to 10 leave it, and more than 10 grow it by 90. An empty list hides the view and
			// shrinks the frame by 200, and a second call on the same panel adds to the earlier
			// change.
			if (overDiveSkillDataList.Count <= 5) {
				Frame.height -= 90;
			} else if (10 < overDiveSkillDataList.Count) {
				Frame.height += 90;
			}
		} else {
			viewOverDiveSkillList.gameObject.SetActive(false);

			Frame.height -= 200;
		}
	}

	// ゲージの設定
	public void SetSkillGauge( int skillType, int gaugeNow, int gaugeMax, bool isAutoExecSkill) {
		// Same body as SetSkillGaugeEx; a change to the gauge display has to be made in both.
		bool bFirst = false;
		GaugeMax = gaugeMax;
		if (gaugeMax == 0) {
			// スキル無し
			GameObject obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
			obj.SetActive (false);
			obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
			obj.SetActive (false);
			bFirst = true;
		} else if (gaugeNow == gaugeMax) {
			// アクティブ
			bSkillActive = true;
			GameObject obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
			obj.SetActive (false);
			obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
			obj.SetActive (true);

			obj = gameObject.transform.Find("ds_confimation/skill/cost/zc_costguage").gameObject;
			UISprite temp = obj.GetComponent<UISprite>();
			if(temp!=null){
				temp.fillAmount = 1.0f;
			}

			bFirst = true;
		} else {
			bSkillActive = false;

			if (closeButton != null) {
				closeButton.gameObject.SetActive(false);
			}

			GameObject objMat = gameObject.transform.Find("ds_confimation/skill/skill_bg/zc_skill_frame/btn_base").gameObject;
			if(objMat!=null){
				objMat.SetActive(false);
			}

			// スキルゲージが未満
			GameObject obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
			obj.SetActive (true);
			obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
			obj.SetActive (false);

			obj = gameObject.transform.Find("ds_confimation/skill/cost/zc_costguage").gameObject;
			UISprite temp = obj.GetComponent<UISprite>();
			if(temp!=null){
				temp.fillAmount =(float)(gaugeNow)/gaugeMax;
			}

			bFirst = true;

			if (closeButton != null) {
				closeButton.gameObject.SetActive(true);
			}

			objMat = gameObject.transform.Find("ds_confimation/skill/skill_bg/zc_skill_frame/btn_base").gameObject;
			if(objMat!=null){
				objMat.SetActive(true);
			}
		}

		if (bFirst) {
			MenuUtil.LabelText (gameObject, "ds_confimation/skill/cost/cost_charge", isAutoExecSkill ? "--ターン" : string.Format ("{0}ターン", gaugeMax));
			// スキル回数のみ
			MenuUtil.LabelText (gameObject, "ds_confimation/skill/cost/cost_value", string.Format ("{0}", gaugeNow));

			if (!bSkillActive) {
				MenuUtil.LabelText(gameObject,"ds_confimation/skill/btn_skill/button_skill_short/skill_short_fx/skill_short_txt",isAutoExecSkill ? "あと--ターン" : string.Format("あと{0}ターン",gaugeMax-gaugeNow));
			}
		}
	}

	void Start () {
	}

	void Update () {
        // There are two input modes. With the gauge not full, Update handles close and the ticket
        // flow (single, all, yes, no); with it full, close and the start button. All buttons are
        // checked in the same frame, so a later handler in this order can overwrite flags set by
        // an earlier one.
        if (!bSkillActive) {
			// Each closing path fires a back, charge or skill trigger and sets waitCount to
			// waitCountMax and seq to 1. A further press during the countdown restarts it.
			if (closeButton != null && closeButton.IsOn()) {
				this.gameObject.GetComponent<Animator> ().SetTrigger ("back");
				b_Ok = false;
				waitCount = waitCountMax;
				seq = 1;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}

            if (skill_charge_diver_Button != null && skill_charge_diver_Button.IsOn())
            {
				// At a count of 0 the panel closes with the NG sound instead of opening the
				// confirmation row.
				if (SingletonMonoBehaviour<GameSystem>.Instance.skill_charge_ticket_limit_count > 0) {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					skillChargeIdx = 0;
					b_Charge = false;
					SetSkillItemUse (skillChargeIdx);
				} else {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
					this.gameObject.GetComponent<Animator>().SetTrigger("back");
					b_Charge = b_Ok = false;

					waitCount = waitCountMax;
					seq = 1;
				}
            }
            if (skill_charge_all_diver_Button != null && skill_charge_all_diver_Button.IsOn())
            {
				if (SingletonMonoBehaviour<GameSystem>.Instance.skill_all_charge_ticket_limit_count > 0) {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					skillChargeIdx = 1;
					b_Charge = false;
					SetSkillItemUse (skillChargeIdx);
				} else {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
					this.gameObject.GetComponent<Animator>().SetTrigger("back");
					b_Charge = b_Ok = false;

					waitCount = waitCountMax;
					seq = 1;
				}
            }
            if (skill_charge_yesButton != null && skill_charge_yesButton.IsOn())
            {
				MapData.AreaStageInfo areaStageInfo = SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo;
				MapData.StageInfo stageInfo = areaStageInfo.info;

				SaveData.ItemInfo itemInfo = null;
				int tgt = 0;
				int num = 1;
				int useKind = 0;
				int stageID = 0;
				int entrustCounterId = 0;

				// The item is looked up again from skillChargeIdx. SetSkillItemUse shows the yes
				// button only when at least one is held, and this path checks only for a missing
				// entry.
				if (skillChargeIdx == 0) {
					itemInfo = SaveData.FindItem (1006);
				} else {
					itemInfo = SaveData.FindItem (1007);
				}

				if (itemInfo != null) {

					// A SpecialStageType of 0 or less counts as a normal stage: use kind 1, the
					// selected stage number and counter id 0. Otherwise type 1 gives use kind 3
					// and any other positive type 2, with the event stage and master ids.
					if(SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType <= 0){
						// ノーマルステージ
						tgt = itemInfo.ID;
						num = 1;
						useKind = 1;
						stageID = SaveData.SelectStageNo;
						entrustCounterId = 0; // 必要なし
					}else{
						// 特殊ステージ

						tgt = itemInfo.ID;
						num = 1;
						useKind = SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == 1 ? 3 : 2; // (GlobalParamObjectで使用ステージのリスト持ってる)
						stageID = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID;
						entrustCounterId = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID;
					}

					// Sends one ITEM_USE for the item. The panel does not wait for a response; it
					// starts closing at once with b_Charge true.
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.ITEM_USE, itemInfo.ID, 1, useKind,stageID,entrustCounterId);

					b_Charge = true;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Charge" );
					gameObject.GetComponent<Animator>().SetTrigger("charge");
					SingletonMonoBehaviour<EventManager>.Instance.Touch(0);
					waitCount = waitCountMax;
					seq = 1;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				} else {

				
					this.gameObject.GetComponent<Animator>().SetTrigger("back");
					b_Ok = b_Charge = false;

					waitCount = waitCountMax;
					seq = 1;
				
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}


            }
            if (skill_charge_noButton != null && skill_charge_noButton.IsOn())
            {
				this.gameObject.GetComponent<Animator> ().SetTrigger ("back");
				b_Ok = b_Charge = false;

				waitCount = waitCountMax;
				seq = 1;

				SingletonMonoBehaviour<SoundManager> .Instance. PlaySE_ButtonSysNG();
			}
        } else {
			if (closeButton != null && closeButton.IsOn()) {
				this.gameObject.GetComponent<Animator>().SetTrigger("back");
				b_Ok = false;
				waitCount = waitCountMax;
				seq = 1;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}

            if (okButton != null && okButton.IsOn()){
				// With living divers the panel closes either way, but only a GaugeMax above 0
				// fires the skill trigger, sets b_Ok and plays the OK sound. With GaugeMax 0 it
				// closes silently and leaves b_Ok as it was.
				if (SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.CheckDiversAlive ()) {
					if (GaugeMax > 0) {
						// ダイバーが生きている時、発動を設定
						this.gameObject.GetComponent<Animator> ().SetTrigger ("skill");
						b_Ok = true;
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
					}

					SingletonMonoBehaviour<EventManager>.Instance.Touch(0);
					waitCount = waitCountMax;
					seq = 1;
				} else {
					// ダイバーが生きていない時、クローズ
					this.gameObject.GetComponent<Animator>().SetTrigger("back");
					b_Ok = false;
					waitCount = waitCountMax;
					seq = 1;

					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}
			}
        }
        updateSkillPanel();
    }

    /// <summary>
    /// Countdown example: the press frame sets waitCount to 30 and this call drops it to 29. The
    /// 30th call reaches 0 and moves seq to 2, and the next frame sets b_End, so IsEnd turns true
    /// on the 31st Update counting the press frame. Seq then stays at 2.
    /// </summary>
    private void updateSkillPanel() {
        switch (seq) {
        case 0:
            return;
        case 1:
            if (--waitCount <= 0)
            {
				seq++;
            }
            break;
        case 2:
			b_End = true;
			break;
        }
    }

    /// <summary>
    /// The caller polls this; once it is true, IsOk, IsCharge and GetChargeIdx hold the panel's
    /// outcome.
    /// </summary>
    public bool IsEnd()
    {
        return b_End;
    }



	public bool IsOk()
	{
		return b_Ok;
    }

	public bool IsCharge()
	{
		return b_Charge;
	}

	public int GetChargeIdx()
	{
		return skillChargeIdx;
	}

	/// <summary>
	/// Picks the gem sprite from the element's suffix, then tints the panel through
	/// set_element_color, which needs the frame widgets and LeaderSkillTitleUILabel assigned.
	/// </summary>
	public void SetElementInfo(ELEMENT elementID){
		Transform t = transform.Find("ds_confimation/skill/cost/zi_gem");
		UISprite img = t.GetComponent<UISprite>();
		img.spriteName = "dsc_gems_" + ElementUtil.Suffix(elementID) ;
		set_element_color(elementID);
	}

    /// <summary>
    /// The overlay appears only when the start button is currently shown, so call this after a
    /// gauge method; the message text is set either way.
    /// </summary>
    public void OnceLock()
    {
        GameObject obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
        if (obj.activeSelf) {
            lockObject.SetActive(true);
        }
        lockInfo.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "stage_once_skill_info");
    }

    /// <summary>
    /// Same rule as OnceLock, with the auto-exec message.
    /// </summary>
    public void AutoExecLock()
    {
        GameObject obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
        if (obj.activeSelf) {
            lockObject.SetActive(true);
        }
        lockInfo.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "stage_auto_exec_skill_info");
    }

	/// <summary>
	/// Converts the element to an index, fetches its colour, and applies it to the children matched
	/// by "zc", the frame pieces, the leader title and each button's colour states.
	/// </summary>
	private void set_element_color(ELEMENT elementID){
		int ElementsNum = ElementUtil.ToIndex(elementID) ;
		Color c = SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor(ElementsNum);

		MenuUtil.ChildListWidgetColor(gameObject, "zc", c);
		MenuUtil.WidgetColor(gameObject,"ds_confimation/skill/skill_bg/zc_skill_frame/btn_base",c);
		LeaderSkillTitleUILabel.color = c;

		FrameLTUIWidget.color = c;
		FrameLBUIWidget.color = c;
		FrameRTUIWidget.color = c;
		FrameRBUIWidget.color = c;
		FrameBaseUIWidget.color = c;

		// ボタン色変更
		UIButton button = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start/zc_skill_start").GetComponent<UIButton>();
		if (button != null) {
			UIButtonColor bc = button.GetComponent<UIButtonColor>();
			bc.hover = c;
			bc.disabledColor = c;
			bc.defaultColor = c;
			bc.pressed = c;
		}

		button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge/button_skill_diver/zc_skill_charge").GetComponent<UIButton>();
		if (button != null) {
			UIButtonColor bc = button.GetComponent<UIButtonColor>();
			bc.hover = c;
			// Both ticket buttons keep gray as their disabled colour, so a button disabled in
			// SetSkillItemEnable at a count of 0 looks unavailable. The start, yes and no buttons
			// use the element colour even when disabled.
			bc.disabledColor = Color.gray;
			bc.defaultColor = c;
			bc.pressed = c;
		}

		button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge/button_skill_all_diver/zc_skill_all_charge").GetComponent<UIButton>();
		if (button != null) {
			UIButtonColor bc = button.GetComponent<UIButtonColor>();
			bc.hover = c;
			bc.disabledColor = Color.gray;
			bc.defaultColor = c;
			bc.pressed = c;
		}

		button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_yes/zc_skill_yes").GetComponent<UIButton>();
		if (button != null) {
			UIButtonColor bc = button.GetComponent<UIButtonColor>();
			bc.hover = c;
			bc.disabledColor = c;
			bc.defaultColor = c;
			bc.pressed = c;
		}

		button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_no/zc_skill_no").GetComponent<UIButton>();
		if (button != null) {
			UIButtonColor bc = button.GetComponent<UIButtonColor>();
			bc.hover = c;
			bc.disabledColor = c;
			bc.defaultColor = c;
			bc.pressed = c;
		}
	}

    /// <summary>
    /// Hides the overlay only; lockInfo keeps its text.
    /// </summary>
    public void UnLock()
    {
        lockObject.SetActive( false );
    }
}
