/*
 * Drives the substory side panel of a stage info window. SetStory picks the substory entry whose
 * cond_main_stage_id equals the stage number, fills the title, name and banner, and hooks the
 * centering callback that flips the arrows. The two arrow handlers slide the panel between the
 * main and sub stage transforms. OnClick_GoSubStory reads the entry stored by SetStory and the
 * button passed to SetCloseButton, so both calls must come first.
 */
using System.Linq;
using UnityEngine;

namespace RailMap
{
	public class StageInfoSubstory : MonoBehaviour
	{
		[SerializeField]
		private GameObject			m_substoryWindow;
		[SerializeField]
		private GachaArrow			m_arrow;
		[SerializeField]
		private UICenterOnChild		m_childrenWindows;
		[SerializeField]
		private UILabel				m_name;
		[SerializeField]
		private UILabel				m_title;

		private ButtonObject		m_closeButton;

		[SerializeField]
		private Transform			m_mainStage;
		[SerializeField]
		private Transform			m_subStage;

		private SCAPI_StageInfo._SUBSTORY_STAGE_LIST
									stageInfo;

		public void SubstoryOff()
		{
			m_arrow.gameObject.SetActive(false);
			m_substoryWindow.SetActive(false);
		}

		public void SetStory(int stageNo)
		{
			// LINQ First throws when no substory entry matches the stage number, so callers should
			// only call this for stages that have one.
			stageInfo = SCAPI_StageInfo.Data.SUBSTORY_STAGE_LIST
				.First((_substory) => { return _substory.cond_main_stage_id == stageNo; });

			m_title.text = stageInfo.stage_name;
			m_name.text = stageInfo.character_name;

            SingletonMonoBehaviour<WebFileManager>.Instance.Texture(gameObject, "scroll/pos_sub/character/image", stageInfo.banner_url, WebFileManager.TYPE.BANNER);

			// Runs when centering settles: with the substory window centered, the right arrow
			// collapses to Y scale 0 and the left stays mirrored (X -1); otherwise the left
			// collapses and the right shows, each over 0.2 seconds.
			m_childrenWindows.onFinished = () => {
				if(m_childrenWindows.centeredObject == m_substoryWindow)
				{
					TweenScale.Begin(m_arrow.left, 0.2f, new Vector3(-1.0f, 1.0f, 1.0f));
					TweenScale.Begin(m_arrow.right, 0.2f, new Vector3(1.0f, 0.0f, 1.0f));
				}
				else
				{
					TweenScale.Begin(m_arrow.left, 0.2f, new Vector3(-1.0f, 0.0f, 1.0f));
					TweenScale.Begin(m_arrow.right, 0.2f, new Vector3(1.0f, 1.0f, 1.0f));
				}
			};
		}

		public void OnClick_GoSubStory()
		{
			// Closes the stage info window through the shared close button's callback, with index
			// 0, before switching menus.
			m_closeButton.callBack(0, m_closeButton.callBackParam);

			SingletonMonoBehaviour<GlobalParamObject>.Instance.SetReturnTargetQuest (stageInfo.stage_master_id,  0, StageType.Substory, TermStageType.Normal);
			Menu.MenuSubRoot.ChangeMenu (53/*menu*/, false, 20, null/*Action*/);

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}

		public void SetCloseButton(ButtonObject button)
		{
			m_closeButton = button;
		}

		public void TapCallback()
		{
			if(m_closeButton != null)
				m_closeButton.callBack(0, m_closeButton.callBackParam);
		}

		public void OnClick_RightArrow()
		{
			m_childrenWindows.CenterOn(m_subStage);
		}

		public void OnClick_LeftArrow()
		{
			m_childrenWindows.CenterOn(m_mainStage);
		}
	}
}
