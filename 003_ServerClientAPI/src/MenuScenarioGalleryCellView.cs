/*
 * Shows one scenario gallery entry and, when selected, loads its detail before opening the detail
 * menu. updateCell stores the entry and fills the title, description and completion marker.
 * OnButtonSelect starts a coroutine that requests the detail for the stored sid and records that
 * sid as the event stage ID. It then polls until the server client is no longer busy, plays the
 * confirm sound and switches menus.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

public class ScenarioGalleryCell
{
	public ScenarioGalleryCell()
	{
		sid = 0;
		title = null;
		desc = null;
		complete = false;
	}
	
	public ScenarioGalleryCell(int idx, string t, string d, bool flag)
	{
		sid = idx;
		title = t;
		desc = d;
		complete = flag;
	}
	
	public int sid;
	public string title;
	public string desc;
	public bool complete;
}

public class MenuScenarioGalleryCellView : MonoBehaviour {
	
	[SerializeField]	private UILabel _lblTitle;
	[SerializeField]	private UILabel _lblDesc;
	[SerializeField]	private GameObject _completeObj;
	/// <summary>
	/// A blank entry with sid 0, so a select before updateCell still has data to send.
	/// </summary>
	private ScenarioGalleryCell _data = new ScenarioGalleryCell();
	
	public void updateCell(ScenarioGalleryCell data)
	{
		_data = data;
		_lblTitle.text = data.title;
		_lblDesc.text = data.desc;
		_completeObj.SetActive(data.complete);
	}
	
	public void OnButtonSelect()
	{
		StartCoroutine(getDataFromServer());
	}
	
	
	/* Private methods ----------------------------------------------------*/
	
	private IEnumerator getDataFromServer()
	{
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SCENARIO_GALLERY_DETAIL, _data.sid.ToString() );
		SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID = _data.sid;
		// サーバー通信完了を待つ
		while ( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() )
			yield return null;
		// SE
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.MenuSubRoot.ChangeMenu(MenuItem.MENU_ID_SCENARIO_GALLERY_DETAIL, true, 20);
		yield return null;
	}
}
