/*
 * Popup that lets the player choose how the custom-skill list is ordered. Each sort button stores
 * a code in SaveData.Data.SortTypeCustomSkill (0 id, 1 use, 2 grade, 3 attack), then ClosePopup
 * runs the CallbackClosed hook and closes the popup by the id stored through SetButtonClose. The
 * static text lookup maps a sort enum value to its label.
 */
using UnityEngine;

public class CustomSkillPopupSort : CommonPopup
{
	public delegate void callbackClose();

	[SerializeField]
	private ButtonObject btnClose;

	public callbackClose CallbackClosed;

	private string thisPopupID;

	public void OnButtonGrade()
	{
		SaveData.Data.SortTypeCustomSkill = 2;
		ClosePopup();
	}

	public void OnButtonAttack()
	{
		SaveData.Data.SortTypeCustomSkill = 3;
		ClosePopup();
	}

	public void OnButtonUse()
	{
		SaveData.Data.SortTypeCustomSkill = 1;
		ClosePopup();
	}

	public void OnButtonID()
	{
		SaveData.Data.SortTypeCustomSkill = 0;
		ClosePopup();
	}

	/// <summary>
	/// Must receive the id that PopupManager knows this popup by; without it neither the close
	/// button nor the sort buttons can close the popup.
	/// </summary>
	public void SetButtonClose(string popupID)
	{
		thisPopupID = popupID;
		if (null != btnClose)
		{
			btnClose.callBack = delegate
			{
				if (!string.IsNullOrEmpty(thisPopupID))
				{
					SingletonMonoBehaviour<PopupManager>.Instance.Close(thisPopupID);
				}
			};
			btnClose.enableBack();
		}
	}

	private void ClosePopup()
	{
		// The sort code is saved before this hook runs, so the listener can read the new order
		// right away.
		if (CallbackClosed != null)
		{
			CallbackClosed();
		}
		if (!string.IsNullOrEmpty(thisPopupID))
		{
			SingletonMonoBehaviour<PopupManager>.Instance.Close(thisPopupID);
		}
	}

	public static string GetCustomSkillSortTypeText(Constant.Sort.CustomSkill type)
	{
		switch (type)
		{
			case Constant.Sort.CustomSkill.Id:
				return SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_sort_popup_id");
			case Constant.Sort.CustomSkill.Use:
				return SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_sort_popup_use");
			case Constant.Sort.CustomSkill.Grade:
				return SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_sort_popup_grade");
			case Constant.Sort.CustomSkill.Atk:
				return SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_sort_popup_atk");
			// Any value outside the four named cases falls back to the generic sort label.
			default:
				return SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_customskill");
		}
	}
}
