using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tabs at the bottom of the diver profile. setTab shows a tab's page and marks its button;
/// with save, the tab is kept in SaveData.Data.profileLastTab. A tap on a tab button (OnTab) does
/// the same until DisableTabEvent.
/// </summary>
public class BottomTabManager : MonoBehaviour
{
	[System.Serializable]
	public class Tab
	{
		public Diver_Tabs id;
		public GameObject page;
		public UIToggle button;
	}

	public List<Tab> tabs = new List<Tab>();

	private bool bTabEvent = true;

	public void setTab(Diver_Tabs id, bool save)
	{
		foreach (Tab tab in tabs)
		{
			bool on = tab.id == id;
			if (tab.page != null)
			{
				tab.page.SetActive(on);
			}
			if (tab.button != null)
			{
				tab.button.value = on;
			}
		}
		if (save)
		{
			SaveData.Data.profileLastTab = (int)id;
		}
	}

	public void OnTab(int id)
	{
		if (!bTabEvent)
		{
			return;
		}
		setTab((Diver_Tabs)id, true);
	}

	public void DisableTabEvent()
	{
		bTabEvent = false;
	}
}
