/*
 * Popup comparing the custom skill currently set with a candidate from the custom-skill inventory;
 * when no skill is set, an empty marker is shown in its place. Confirming passes the candidate's
 * inventory id to callBack and destroys the popup, while cancel only destroys it.
 */
using UnityEngine;

public class PopupConfirm : MonoBehaviour
{
	public delegate void callbackSelect(int select);

	[HideInInspector]
	[SerializeField]
	public int callBackParam;

	[HideInInspector]
	[SerializeField]
	public callbackSelect callBack;

	[SerializeField]
	private CustomSkillItem _curItem;

	[SerializeField]
	private GameObject _curNone;

	[SerializeField]
	private CustomSkillItem _newItem;

	[SerializeField]
	private ButtonObject _btnCancel;

	private void Start()
	{
		_btnCancel.callBack = onClickCancel;
		_btnCancel.enableBack();
	}

	public void initWithID(int mid, int sidx)
	{
		// A mid of 0 or less means no current skill, so the empty marker is shown instead.
		if (0 < mid)
		{
			_curItem.InitWithSid(mid);
		}
		else
		{
			_curNone.SetActive(true);
		}
		// sidx is an index into CUSTOM_SKILL_INVENTORY, not a skill id.
		_newItem.InitWithSid(SCAPI_CustomSkillList.Data.CUSTOM_SKILL_INVENTORY[sidx].skill_id);
	}

	public void onClickOK()
	{
		if (callBack != null)
		{
			// callBackParam is also read as an index into that inventory, and the entry's id, not
			// its skill_id, is passed on.
			callBack(SCAPI_CustomSkillList.Data.CUSTOM_SKILL_INVENTORY[callBackParam].id);
		}
		NGUITools.Destroy(base.gameObject);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 15);
	}

	public void onClickCancel(int idx, int param)
	{
		NGUITools.Destroy(base.gameObject);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}
}
