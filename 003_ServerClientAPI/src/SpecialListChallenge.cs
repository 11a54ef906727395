/*
 * Shows one challenge grade row with its stage name and cleared count, and sends taps to other
 * menus using the stored grade's stage ID.
 */
using UnityEngine;

public class SpecialListChallenge : MonoBehaviour
{
	[SerializeField] private UILabel m_stageNameLabel;
	[SerializeField] private UILabel m_clearedCountLabel;
	
	private SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA gradeData;

	/// <summary>
	/// Must run before any click handler, because each handler reads gradeData.stage_id. The count
	/// is inserted into the localized challenge_cleared_count message with string.Format.
	/// </summary>
	public void SetData(SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA data)
	{
		gradeData = data;
		
		m_stageNameLabel.text = gradeData.stage_name;
		m_clearedCountLabel.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "challenge_cleared_count"), gradeData.challenge_cleared_count);
	}
	
	/// <summary>
	/// リワード画面へ
	/// </summary>
	public void OnClickBody()
	{
		// All three handlers store the stage id and set the reward tab to 1 before changing menu.
		// Only the list button opens the quest screen instead of the challenge reward screen.
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		gp.EventStageID = gradeData.stage_id;
		gp.RewardTab = 1;
		
		MenuSubRoot root = Menu.MenuSubRoot;
		root.ChangeMenu(MenuItem.MENU_ID_SPECIAL_CHALLENGE_REWARD, false, 20);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
	
	/// <summary>
	/// Same steps as OnClickBody, also opening the challenge reward menu.
	/// </summary>
	public void OnClickRewardButton()
	{
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		gp.EventStageID = gradeData.stage_id;
		gp.RewardTab = 1;
		
		MenuSubRoot root = Menu.MenuSubRoot;
		root.ChangeMenu(MenuItem.MENU_ID_SPECIAL_CHALLENGE_REWARD, false, 20);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
	
	public void OnClickListButton()
	{
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		gp.EventStageID = gradeData.stage_id;
		gp.RewardTab = 1;
		
		MenuSubRoot root = Menu.MenuSubRoot;
		root.ChangeMenu(MenuItem.MENU_ID_SPECIAL_QUEST, false, 20);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

	}
}
