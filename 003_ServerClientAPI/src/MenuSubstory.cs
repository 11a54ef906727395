/*
 * Exposes a substory menu's list view and lets callers install a back button callback with its
 * parameter, after which the button is enabled.
 */
using UnityEngine;

public class MenuSubstory : MonoBehaviour
{
	public enum ObjectType
	{
		NEW = 0,
		CLEAR,
		LOCK,
		QUEST,
		TIME,
		NO_CONTINUE,
		KEY
	}

	[SerializeField] private ButtonObject m_backButton;
	[SerializeField] private GameObject m_listView;

	public void SetBackButton(ButtonObject.callbackButton callback, int param)
	{
		m_backButton.callBackParam = param;
		m_backButton.callBack = callback;
		m_backButton.enableBack();
	}

	public GameObject GetScrollView()
	{
		return m_listView;
	}
}
