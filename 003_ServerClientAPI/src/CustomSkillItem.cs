/*
 * Fills one custom-skill cell from RootController's overDiveSkillDictionary: an icon loaded
 * asynchronously, description text formatted with an attack value, and a grade label.
 * InitWithInventoryID uses SCAPI_CustomSkillList to turn an inventory id into a skill id and
 * attack, then takes the same path. The Set* methods switch the cell to other states: a remove
 * entry, or a grayed-out cell with an info line explaining why it can't be chosen.
 */
using UnityEngine;

public class CustomSkillItem : MonoBehaviour
{
	[SerializeField]
	private UISprite _box;

	[SerializeField]
	private GameObject _icon;

	[SerializeField]
	private UILabel _text;

	[SerializeField]
	private GameObject _grayout;

	[SerializeField]
	private UILabel lblInfo;

	[SerializeField]
	private UILabel gradeLabel;

	public void InitWithSid(int sid, int atk = 0)
	{
		System.Collections.Generic.Dictionary<int, OverDiveSkillData> dictionary = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		// An unknown skill id returns before any widget is touched, so the cell keeps whatever it
		// showed before.
		if (!dictionary.ContainsKey(sid))
		{
			return;
		}
		OverDiveSkillData overDiveSkillData = dictionary[sid];
		if (!string.IsNullOrEmpty(overDiveSkillData.skill_icon))
		{
			MenuUtil.TextureASync(_icon, null, dictionary[sid].skill_icon);
		}
		if (!string.IsNullOrEmpty(overDiveSkillData.skill_description))
		{
			// The text comes from ToString(atk) on the skill data rather than from
			// skill_description itself; atk is 0 when only a skill id is given.
			_text.text = dictionary[sid].ToString(atk);
		}
		// A skill with neither a previous nor a next id is not part of an upgrade chain, so its
		// grade label is left blank.
		if (overDiveSkillData.skill_prev_id == 0 && overDiveSkillData.skill_next_id == 0)
		{
			gradeLabel.text = string.Empty;
		}
		else
		{
			gradeLabel.text = SingletonMonoBehaviour<MessageData>.Instance.GetFormat("menu", "cs_icon_grade", overDiveSkillData.skill_grade);
		}
	}

	public void InitWithInventoryID(int iid)
	{
		InitWithSid(SCAPI_CustomSkillList.GetSkillIDWithInventoryID(iid), SCAPI_CustomSkillList.GetSkillAtkWithInventoryID(iid));
	}

	public void SetRemoveItem()
	{
		MenuUtil.TextureASync(_icon, null, "chF_RM");
		_text.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "popup_csitem_remove");
		_box.spriteName = "common_button_line";
	}

	public void SetItemInfoCategory()
	{
		lblInfo.gameObject.SetActive(true);
		lblInfo.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_set_noti_category");
		_grayout.SetActive(true);
	}

	public void SetItemInfoGrade(int grade, int overdive)
	{
		lblInfo.gameObject.SetActive(true);
		lblInfo.text = SingletonMonoBehaviour<MessageData>.Instance.GetFormat("menu", "cs_set_noti_grade", grade.ToString(), overdive.ToString());
		_grayout.SetActive(true);
	}

	public void SetItemGrayout()
	{
		_grayout.SetActive(true);
	}
}
