/*
 * Builds the scenario detail screen from the detail data that the preceding request has already
 * stored. Start fills the labels, loads a random character image and wires the back button. It
 * then adds an opening button, followed by one button per grade that passes the event check, and
 * stacks them down a scroll view. When pressed, each grade button sets the recollection flags,
 * stores the scenario title and starts the special stage event.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuScenarioGalleryDetailView : MonoBehaviour {

	private static ButtonObject.callbackButton	 f_cbBack	= null;
	
	[SerializeField]	private UILabel _lblTitle;
	[SerializeField]	private UILabel _lblDesc;
	[SerializeField]	private GameObject _charObj;
	[SerializeField]	private GameObject _scrollObject;
	[SerializeField]	private UIScrollView _scrollView;
	[SerializeField]	private UIWidget _buttonWidget;
	[SerializeField]	private ButtonObject _backButtonObj;
	[SerializeField]	private GameObject _openingButton;
	[SerializeField]	private GameObject _storyButton;
	
	void Start()
	{
		// キャラ画像
		SCAPI_ScenarioGalleryDetail._SCENARIO_MASTER master = SCAPI_ScenarioGalleryDetail.Data.SCENARIO_MASTER;
		_lblTitle.text = master.stage_name;
		_lblDesc.text = master.chapter_title;
		// Random.Range with ints excludes its upper bound, so any list entry can be picked, and an
		// empty list falls back to 1. The image name is zero padded to four digits, so 12 becomes
		// chB_0012.
		int charaId = 0 < master.story_standing_diver_ids.Count ? master.story_standing_diver_ids[Random.Range(0, master.story_standing_diver_ids.Count)] : 1;
		MenuUtil.TextureASync( _charObj, "character_image", string.Format( "chB_{0:D4}", charaId), null, ".png");
		// ボタン
		initBackButton();
		int slot = 0;
		// The opening button takes slot 0 and grade index 0. Its text and click title therefore
		// come from the first grade entry, and it is always passed as cleared.
		createButton(_openingButton, SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID, 0, 0, true);
		slot ++;
		List<SCAPI_ScenarioGalleryDetail._SCENARIO_GRADE_LIST> gradeList = SCAPI_ScenarioGalleryDetail.Data.SCENARIO_GRADE_LIST;
		for (int i = 0; i < gradeList.Count; i++)
		{
			// Only grades for which EventManager.Start returns true get a button. Because slot
			// counts only those, skipped grades leave no gaps in the column.
			if(SingletonMonoBehaviour<EventManager>.Instance.Start("dive_special", gradeList[i].stage_id, 0, 0, false))
			{
				// The slot and the grade index (i) differ once a grade is skipped, so both
				// are passed. The index picks the text and the slot picks the position.
				createButton(_storyButton, gradeList[i].stage_id, slot, i, 0 < gradeList[i].stage_clear_count);
				slot ++;
			}
		}
		// Reset only after all children are added, so the scroll view accounts for the whole
		// column.
		_scrollView.ResetPosition();
	}
	
	private void initBackButton()
	{
		if(_backButtonObj != null)
		{
			_backButtonObj.callBack = delegate( int _, int __ )
			{
				// 中止
				Menu.MenuSubRoot.ChangeMenu(MenuItem.MENU_ID_SCENARIO_GALLERY, false, 20);
				// SE
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			};
			_backButtonObj.enableBack();
		}
	}
	
	private void createButton(GameObject buttonMaterial, int stageId, int count, int index = 0, bool bclear = false)
	{
		GameObject obj = NGUITools.AddChild(this._scrollObject, buttonMaterial);
		// Each slot steps down by the button height plus 30. With a height of 100, slot 2 sits at
		// y = -260.
		obj.transform.localPosition = new Vector3(115f, count * (-_buttonWidget.localSize.y-30f), 0);
		RecollectionParts pt = obj.GetComponent<RecollectionParts>();
		if (pt == null)
		{
			return;
		}
		if (pt.m_button != null)
		{
			// The delegate captures stageId and index, so each button starts its own stage even
			// though every button is built by this one method.
			pt.m_button.callBack = delegate(int _dummy1, int _dummy2) 
			{  
				GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
				EventManager em = SingletonMonoBehaviour<EventManager>.Instance;
				gp.isEventRecollectionFlag = true;
				em.m_ScenarioGallery = true;
				SaveData.Data.eventTitle = SCAPI_ScenarioGalleryDetail.Data.SCENARIO_GRADE_LIST[index].scenario_title;
				em.reserveClearTrigger = "clear_special_stg";
				em.Start("dive_special", stageId, 0, 0, true);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			};
		}
		if(pt.m_title != null)
		{
			pt.m_title.text = SCAPI_ScenarioGalleryDetail.Data.SCENARIO_GRADE_LIST[index].scenario_title;
		}
		if(pt.m_description != null)
		{
			pt.m_description.text = SCAPI_ScenarioGalleryDetail.Data.SCENARIO_GRADE_LIST[index].scenario_desc;
		}
		pt.SetActive(bclear);
	}
}
