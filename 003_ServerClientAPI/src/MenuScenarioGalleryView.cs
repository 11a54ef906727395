/*
 * Lists the scenario gallery after fetching it from the server. Start wires the back button and
 * starts a coroutine that requests the list and waits while the server client is busy. The
 * coroutine then copies the stored master list into cell data and instantiates one cell view per
 * entry under the grid. Update keeps a scroll button aligned with the scroll bar's thumb every
 * frame.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

public class MenuScenarioGalleryView : MonoBehaviour {

	private static ButtonObject.callbackButton	 f_cbBack	= null;
	private List<ScenarioGalleryCell>	_cellList	= new List<ScenarioGalleryCell>();
	
	[SerializeField]	private GameObject _prefabCell;
	[SerializeField]	private ButtonObject _backButtonObj;
	[SerializeField]	private UIScrollView _scrollView;
	[SerializeField]	private UIGrid _grid;
	[SerializeField]	private UIScrollBar _scrollBar;
	[SerializeField]	private GameObject _scrollBtn;
	[SerializeField]	private GameObject _txtNone;
	
	void Start()
	{
		initBackButton();
		StartCoroutine(getDataFromServer());
	}
	
	void Update ()
	{
		if (null != _scrollBtn  && null != _scrollBar )
		{
			// Places the button at the thumb centre. With a background height of 400 and a bar
			// size of 0.25, value 0 gives 200 - 0 - 50 = 150 and value 1 gives 200 - 300 - 50 =
			// -150.
			float posy = _scrollBar.backgroundWidget.height * 0.5f - (_scrollBar.backgroundWidget.height - _scrollBar.backgroundWidget.height * _scrollBar.barSize) * _scrollBar.value - _scrollBar.backgroundWidget.height * _scrollBar.barSize * 0.5f;
			_scrollBtn.transform.localPosition = new Vector3( 0.0f, posy, 0.0f );
		}
	}
	
	private IEnumerator getDataFromServer()
	{
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SCENARIO_GALLERY_LIST);
		// サーバー通信完了を待つ
		while ( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() )
			yield return null;
		initCellList();
		updateCell();
		yield return null;
	}
	
	
	private void initBackButton()
	{
		if(_backButtonObj != null)
		{
			_backButtonObj.callBack = delegate( int _, int __ )
			{
				// 中止
				Menu.MenuSubRoot.ChangeMenu(MenuItem.MENU_ID_PAUSE, false, 20);
				// SE
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			};
			_backButtonObj.enableBack();
		}
	}
	
	/// <summery>
	/// 送られてきたシナリオギャラリーリストを格納
	/// </summery>
	private void initCellList()
	{
		if (0 < _cellList.Count)
		{
			_cellList.Clear();
		}
		for (int i=0; i<SCAPI_ScenarioGalleryMaster.Data.SCENARIO_MASTER_LIST.Count ; i++)
		{
			SCAPI_ScenarioGalleryMaster._SCENARIO_MASTER_LIST cell = SCAPI_ScenarioGalleryMaster.Data.SCENARIO_MASTER_LIST[i];
			// An entry counts as complete only when the cleared count equals the total, for
			// example 3 of 3. The long stage ID is cast to int.
			ScenarioGalleryCell sc = new ScenarioGalleryCell( ( int )cell.stage_master_id, cell.stage_name, cell.chapter_title, ( 0 == (cell.total_scenario_count - cell.user_clear_scenario_count) ) );
			_cellList.Add( sc );
		}
	}
	
	/// <summery>
	/// セル表示更新
	/// </summery>
	private void updateCell()
	{
		if (_cellList.Count == 0)
		{
			_txtNone.SetActive(true);
		}
		else
		{
			_txtNone.SetActive(false);
			for (int i=0; i<_cellList.Count ; i++)
			{
				GameObject obj = NGUITools.AddChild( _grid.gameObject, _prefabCell);
				MenuScenarioGalleryCellView cell = obj.GetComponent<MenuScenarioGalleryCellView>();
				cell.updateCell(_cellList[i]);
			}
		}
		// Reset the scroll bar to the top and lay out the new cells before the view position is
		// refreshed.
		_scrollBar.value = 0;
	    _grid.Reposition();
		_scrollView.UpdatePosition();
	}
}
