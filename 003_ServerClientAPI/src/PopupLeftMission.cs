/*
 * Shows a popup that lists missions. SetupMissionPopup adds one item per MissionInfo under the
 * table, enables dragging and the scrollbar only above five items, and clips the view to at most
 * five rows. While MenuSubRoot reports a popup active, Escape closes this one. ShowDetail and
 * Close both turn the "switch" bool off and clear the popup flag before waiting. Detail then opens
 * the mission sub-menu, while Close destroys this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupLeftMission : MonoBehaviour {
	private const int maximumItem = 5;
	private const int itemHeight = 100;

	[SerializeField]
	private GameObject	prefabMissionItem;

	//横並びの時は横に、縦並びの時は縦にスクロールを回避するための配置用物
	[SerializeField]
	private UITable table;

	[SerializeField]
	private UIScrollView scrollview;

	[SerializeField]
	private GameObject scrollbar;

	private List<MissionInfo> missionList = new List<MissionInfo>();

	//現在表示されているアイテム
	public UIViewMissionItem currentItem;

	//---------------------------------------------------------------------
	/**
	 * ミッションポップアップのセットアップ
	 * ミッション情報のリストをセットして使用する
	 */
	//---------------------------------------------------------------------
	public void SetupMissionPopup( List<MissionInfo> list ) {
		// The list is kept by reference. An empty list creates no items and leaves a clip height
		// of 0.
		missionList = list;

		foreach( MissionInfo missionInfo in missionList ) {
			GameObject itemObj = NGUITools.AddChild( table.gameObject, prefabMissionItem );

			//GameObject.AddChildによりScaleが0になるため、補正
			itemObj.transform.localScale = prefabMissionItem.transform.localScale;
			itemObj.SetActive( true );

			UIViewMissionItem view = itemObj.gameObject.GetComponent<UIViewMissionItem>();
			view.Setup( missionInfo );

			//アイテムの数がMaxを越えた場合のドラッグ可能判定
			view.SetDragScroll( maximumItem < missionList.Count );
		}

		//アイテムの配置
		table.Reposition();

		//アイテム数がMaxを越えた場合に、スクロールバーを表示する
		scrollbar.SetActive( maximumItem < missionList.Count );

		//スクロール幅を設定
		Vector4 vec = scrollview.panel.baseClipRegion;
		// The clip height is itemHeight times the smaller of the item count and 5. Three items
		// give 300, and eight give 500 with scrolling.
		scrollview.panel.baseClipRegion = new Vector4( vec.x, vec.y, vec.z, (itemHeight*Mathf.Min(missionList.Count,maximumItem)) );

		scrollview.ResetPosition();

		//ポップアップ開き中に変更
		Menu.MenuSubRoot.SetPopupActive( true );
	}

	private void Update() {

		if( Menu.MenuSubRoot.IsPopupActive() ) {
			if( Input.GetKeyDown( KeyCode.Escape ) ) {
				this.Close();
			}
		}
	}

	/// <summary>
	/// 詳細の表示.
	/// </summary>
	public void ShowDetail( UIViewMissionItem item ) {

		// The mission mode is saved as Term before the sub-menu change in ShowDetailPopup.
		SaveData.Data.missionMode = MenuMission.MissionMode.Term;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		this.currentItem = item;

		StartCoroutine(ShowDetailPopup());
	}

	private IEnumerator ShowDetailPopup() {
		MenuUtil.SetBool( this.gameObject, null, "switch", false );

		//ポップアップを閉じた状態に変更
		Menu.MenuSubRoot.SetPopupActive( false );

		// The 0.3 s wait gives the close animation time to play before the menu switches.
		yield return new WaitForSeconds(0.3f);

		//詳細表示
		Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_MISSION, false, 20, null);

		yield return null;
	}

	/// <summary>
	/// 一覧を消す.
	/// </summary>
	public void Close() {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		StartCoroutine(ClosePopup());
	}

	private IEnumerator ClosePopup() {
		MenuUtil.SetBool( this.gameObject, null, "switch", false );

		//ポップアップを閉じた状態に変更
		Menu.MenuSubRoot.SetPopupActive( false );

		// The 0.2 s wait comes before Destroy, so the object survives until then.
		yield return new WaitForSeconds(0.2f);

		Destroy( this.gameObject );

		yield return null;
	}
}
