/*
 * Builds the scrollable replay list for one special event. SetEventData must run before Start,
 * because Start reads the root, event info and stage types it stores and does nothing past the
 * back button when info is null. Start fills the labels and loads a random standing character
 * image. It then stacks an optional opening button and one button per level, taking the levels
 * from last to first and skipping any level that EventManager.Start rejects when its fifth
 * argument is false. Clicking a cleared button records return data in GlobalParamObject and starts
 * that stage.
 */
using UnityEngine;

public class MenuSpecialRecollection : MonoBehaviour {
	[SerializeField]
	private GameObject m_screen;

	/// <summary>スクロール部分.</summary>
	[SerializeField]
	private GameObject m_scrollObject;

	[SerializeField]
	private UIScrollView m_scrollView;

	[SerializeField]
	private GameObject m_character;

	[SerializeField]
	private UIWidget m_buttonWidget;

	[SerializeField]
	private GameObject m_sroryButton;

	[SerializeField]
	private GameObject m_openingButton;

	[SerializeField]
	private ButtonObject m_backButton;

	[SerializeField]
	private UILabel m_subtitleLabel;

	[SerializeField]
	private UILabel m_subjectLabel;

	private MenuSpecialRoot m_specialRoot;

	private MenuSpecialRoot.EventInfo m_info;

	private TermStageType m_termStageType;

	private StageType m_stageType = StageType.Term;

	/// <summary>
	/// Static, so it outlives this object. Awake resets it to false, and a replay click sets it to
	/// true.
	/// </summary>
	public static bool isBackRecollections { get; set; }

	private void Awake() {
		isBackRecollections = false;
	}

	// Use this for initialization
	private void Start () {
		if(m_specialRoot != null) {
			m_backButton.callBack = (_dummy1,_dummy2)=>{
				m_specialRoot.RecollectionCallback();
			};
			m_backButton.enableBack();
		}

		if(m_info == null) {
			return;
		}
		m_subtitleLabel.text = m_info.master.title;
		m_subjectLabel.text = m_info.master.sub_title;

		// Random.Range with ints excludes the maximum, so three ids give an index of 0, 1 or 2. An
		// empty list falls back to id 1. D4 pads the id, so 12 becomes "chB_0012".
		int charId = 0 < m_info.master.story_standing_diver_ids.Count ? m_info.master.story_standing_diver_ids[UnityEngine.Random.Range(0, m_info.master.story_standing_diver_ids.Count)] : 1;
		MenuUtil.TextureASync(m_character, "character_image", string.Format("chB_{0:D4}", charId), null, ".png");

		int count = 0;
		if (m_info.master.opening_flag) {
			// The opening button takes the event id as its stage id and is always clickable. Its
			// index defaults to 0, so its title and description come from levels[0].
			CreateButton(m_openingButton, m_info.master.id, 0, true);
			count++;
		}

		// The count keeps running after the opening button, so the level rows stack below it, with
		// the last level placed first.
		for(int i = m_info.levels.Count - 1; 0 <= i; i--) {
            if(!SingletonMonoBehaviour<EventManager>.Instance.Start("dive_special", m_info.levels[i].stage_id, 0, 0, false, null)) {
                continue;
            }

			// A level is clickable only if it is unlocked and has been cleared at least once.
			CreateButton(m_sroryButton, m_info.levels[i].stage_id, count, m_info.levels[i].isStageUnlock && m_info.levels[i].clearCount > 0, i);
            count++;
		}
		m_scrollView.ResetPosition();
	}

	public void SetEventData(MenuSpecialRoot specialRoot, MenuSpecialRoot.EventInfo info, StageType type, TermStageType termType = TermStageType.Normal) {
		m_specialRoot = specialRoot;
		m_info = info;
		m_stageType = type;
		m_termStageType = termType;
	}

	/// <summary>
	/// 回想ボタンの作成.
	/// </summary>
	private void CreateButton(GameObject buttonMaterial, int stageId, int count, bool isClear, int index = 0) {
		GameObject newObject = NGUITools.AddChild(m_scrollObject, buttonMaterial);
		// Each row sits the widget height plus 30 lower than the last. With a height of 120, row 2
		// is at y = -300.
		newObject.transform.localPosition = new Vector3(115, count * (-m_buttonWidget.localSize.y - 30), 0);
		RecollectionParts newParts = newObject.GetComponent<RecollectionParts>();
		if(newParts == null) {
			return;
		}

		if (newParts.m_button != null) {
			newParts.m_button.callBack = (_dummy1, _dummy2)=>{
				if(isClear) {
					GlobalParamObject gpObj = SingletonMonoBehaviour<GlobalParamObject>.Instance;
					EventManager em = SingletonMonoBehaviour<EventManager>.Instance;
					gpObj.SetReturnTargetQuest(m_info.master.schedule_master_id, m_info.master.id, stageId, m_stageType, m_termStageType);
					gpObj.isEventRecollectionFlag = true;
					MenuSpecialRecollection.isBackRecollections = true;
					em.reserveClearTrigger = "clear_special_stg";
					// Unlike the filter check in Start, this call passes true.
					em.Start("dive_special", stageId, 0, 0, true, null);
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
				else {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}
			};
		}

		if (newParts.m_title != null) {
			newParts.m_title.text = m_info.levels[index].scenario_title;
		}
		if (newParts.m_description != null) {
			newParts.m_description.text = m_info.levels[index].scenario_description;
		}

		newParts.SetActive(isClear);
	}
}
