/*
 * Builds a challenge menu screen when the object starts. It fills the title labels from global
 * event parameters, wires the back button to return to the special menu, and stretches the
 * background on 5x8 aspect screens. It then adds one list item for each grade flagged as a
 * challenge target. Start runs these steps in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuChallengeRoot : MonoBehaviour
{
  [SerializeField]
  private GameObject m_table;
  [SerializeField]
  private UILabel m_titleLabel;
  [SerializeField]
  private UILabel m_subTitleLabel;
  [SerializeField]
  private ButtonObject m_backButton;
  [SerializeField]
  private GameObject m_listItemPrefab;

  private void Start()
  {
    this.initTitleLabel();
    this.initBackButton();
    this.initBg();
    this.generateItemList();
  }

  private void initTitleLabel()
  {
    this.m_titleLabel.text = GlobalParamObject.Instance.EventTitle;
    this.m_subTitleLabel.text = GlobalParamObject.Instance.EventSubTitle;
  }

  private void initBackButton()
  {
    // The back button is optional; without it, no callback or back handling is set up.
    if (!(bool) ((UnityEngine.Object) this.m_backButton))
      return;
    // Both callback arguments are ignored; a press switches to the special root sub-menu and plays
    // the confirm sound.
    this.m_backButton.callBack = new ButtonObject.callbackButton((int _, int __) =>
    {
      Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_SPECIAL_ROOT, false, 20, null);
      SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    });
    this.m_backButton.enableBack();
  }

  private void initBg()
  {
    // Only 5x8 aspect screens get the background resized to fw by fh.
    if (!RootViewController.aspect5x8)
      return;
    MenuUtil.WidgetSize(this.gameObject, "challenge_bg/bg_img", RootViewController.fw, RootViewController.fh);
  }

  private void generateItemList()
  {
    // Keeps only challenge-target grades and sorts them by grade_type, highest first; grade types
    // 1, 3, 2 become 3, 2, 1. An empty result adds no items.
    List<SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA> list1 = ((IEnumerable<SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA>) SCAPI_EventStageLevelList_Base.Data.TERM_EVENT_STAGE_GRADE_DATA).Where<SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA>((Func<SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA, bool>) (x => x.is_challenge_target)).OrderByDescending<SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA, int>((Func<SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA, int>) (x => x.grade_type)).ToList<SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA>();
    foreach (SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA eventStageGradeData in list1)
    {
      // Each item is parented under m_table and receives its grade data through
      // SpecialListChallenge.
      GameObject child = NGUITools.AddChild(this.m_table, this.m_listItemPrefab);
      child.GetComponent<SpecialListChallenge>().SetData(eventStageGradeData);
    }
  }
}
