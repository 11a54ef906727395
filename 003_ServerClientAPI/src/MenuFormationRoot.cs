/*
 * Runs the team formation menu as a per-frame state machine. Update dispatches on Seq, and each
 * screen's update method uses SubSeq 0 to call an Init that retries every frame until the matching
 * sub-menu task is active, then builds its UI and moves SubSeq on. The formation check screen lays
 * out MAX_PARTY party pages side by side in a horizontally scrolled panel. It keeps PartyIndex,
 * the panel position and the clip offset in step, and saves PartyIndex to SaveData. Buttons carry
 * callBackParam codes that selectCallback and selectCallbackTap decode into ChangeScreen calls,
 * which only set Seq and SubSeq so that the next Update runs the new Init. Diver selection writes
 * party slots or element leaders to SaveData and then returns to the formation check or the leader
 * select screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Constant;

/// <summary>
/// メニュー部隊.
/// </summary>
public class MenuFormationRoot : MonoBehaviour
{
	/// <summary>
	/// プレハブ.
	/// </summary>
	private static readonly string prefab_diver = "menu/menu_diver/diver_info";

	/// <summary>
	/// インスタンス.
	/// </summary>
	public static MenuFormationRoot instance;

	/// <summary>
	/// フォーメーション順序.
	/// </summary>
	public enum FORMATION_SEQ
	{
		/// <summary>
		/// 破棄.
		/// </summary>
		REMOVE = -1,

		/// <summary>
		/// 待機.
		/// </summary>
		WAITE = -1,

		/// <summary>
		/// 編成確認.
		/// </summary>
		CHECK = 0,

		/// <summary>
		/// 女神選択.
		/// </summary>
		GODDESS_SELECT = 1,

		/// <summary>
		/// フォーメーションリーダー選択.
		/// </summary>
		FORMATION_LEADER_SELECT = 3,

		/// <summary>
		/// ダイバー部隊番号.
		/// </summary>
		PARTY_DIVER_INDEX = 6,		// 6~ +5

		/// <summary>
		/// ソート.
		/// </summary>
		SORT = 100,

		/// <summary>
		/// ダイバー選択.
		/// </summary>
		DIVER_SELECT = 101,

		/// <summary>
		/// ダイバープロフィール.
		/// </summary>
		DIVER_PROFILE = 10000,

		/// <summary>
		/// 終了.
		/// </summary>
		END = 999999,

	}//FORMATION_SEQ

	/// <summary>
	/// スクロール移動ステート.
	/// </summary>
	private enum ScrollMoveState
	{
		/// <summary>
		/// Idle state; arrowTouch only starts a scroll in this state.
		/// </summary>
		none,
		/// <summary>
		/// Set for the whole run of the MoveScroll coroutine, so further arrow presses are ignored
		/// until it ends.
		/// </summary>
		move,
	}

	/// <summary>
	/// グリッドのX方向の個数.
	/// </summary>
	private int grid_x = 5;

	/// <summary>
	/// グリッドのX方向のドット幅.
	/// </summary>
	private float grid_dx = 120;

	/// <summary>
	/// グリッドのY方向のドット幅.
	/// </summary>
	private float grid_dy = -150;

	/// <summary>
	/// X軸の表示開始位置.
	/// </summary>
	private float grid_sx = -256;

	/// <summary>
	/// Y軸の表示開始位置.
	/// </summary>
	private float grid_sy = -80;

	/// <summary>
	/// 部隊毎のパーティ最大数.
	/// </summary>
	private const int MAX_PARTY = 7; 	// パーティ数

	/// <summary>
	/// 戻るスクリーン.
	/// </summary>
	private FORMATION_SEQ backSeqForDiverSelect = FORMATION_SEQ.CHECK;

	/// <summary>
	/// ダイバー割り当てID.
	/// </summary>
	private List<int> diversID = new List<int>();

	/// <summary>
	/// 生成したダイバー一覧.
	/// </summary>
	private List<GameObject> divers = new List<GameObject>();

	/// <summary>
	/// シーケンス.
	/// </summary>
	private int Seq;

	/// <summary>
	/// 小シーケンス
	/// </summary>
	private int SubSeq;

	/// <summary>
	/// 待ちカウント.
	/// </summary>
	public int WaitCount = 0;

	/// <summary>
	/// 作成中のパーティリスト.
	/// </summary>
	private MenuPartyListCommon tmpMenuPartyListCommon;

	/// <summary>
	/// フェイスアイコン.
	/// </summary>
	private GameObject faceIcon;

	/// <summary>
	/// ダイバーリスト詳細プレハブ.
	/// </summary>
	private GameObject diverDetailRc;

	/// <summary>
	/// 現在選択中の番号.
	/// </summary>
	private int currentIndex = 0;

	/// <summary>
	/// 選択されたダイバー.
	/// </summary>
	private int selectDiver = 0;

	/// <summary>
	/// スクロール画面.
	/// </summary>
	private GameObject PartyScroll;

	/// <summary>
	/// パーティ情報.
	/// </summary>
	public List<GameObject> partys = new List<GameObject>();

	/// <summary>
	/// 現在の部隊番号.
	/// </summary>
	private int PartyIndex = 0;

	/// <summary>
	/// スクロール場所.
	/// </summary>
	private float partyScrollOffset = 700f;

	/// <summary>
	/// クリップ場所.
	/// </summary>
	private Vector2 partyPanelClipOffset = new Vector2(0f, 0f);

	/// <summary>
	/// オートフォーカスするか.
	/// </summary>
	private bool bAutoFocus = false;

	/// <summary>
	/// 配置ダイバー数カウント.
	/// </summary>
	private int diverListCount;

	/// <summary>
	/// スクロール番号.
	/// </summary>
	private int ScrollIndex = 0;

	/// <summary>
	/// ポジション.
	/// </summary>
	private float ScrollPosX_S = 0;

	/// <summary>
	/// ポジション.
	/// </summary>
	private float ScrollPosX_E = 0;

	/// <summary>
	/// スクロール方向.
	/// </summary>
	private float ScrollDir = 0;

	/// <summary>
	/// 強制セットスクロール方向.
	/// </summary>
	private int ScrollDirForce = 0;

	/// <summary>
	/// スクロールビュー.
	/// </summary>
	private UIScrollView scrollView;

	/// <summary>
	/// ウィジェット.
	/// </summary>
	private UIWidget widget;

	/// <summary>
	/// スクロール移動のステート.
	/// </summary>
	private ScrollMoveState scrollMoveState;

	/// <summary>
	/// 女神画像.
	/// </summary>
	public GameObject _objGoddessImg;

	/// <summary>
	/// ボタン画像.
	/// </summary>
	private UISprite _objButtonImg;

	/// <summary>
	/// 女神切り替えフラグ.
	/// <c>true</c>なら、切り替え中.
	/// </summary>
	private bool isChangingGoddess = false;
	/// <summary>
	/// Page indicator objects, one per created party page, looked up as page_01, page_02 and so on;
	/// page_switch activates only the one at PartyIndex.
	/// </summary>
	private List<GameObject> scrollBarList = new List<GameObject>();

	// シーンした選択しタブ
	private bool m_isTeamSelect = true;
	/// <summary>
	/// Element key passed in by GoToDiverList and used to read or update that element's leader in
	/// SaveData; stays -1 until GoToDiverList is called.
	/// </summary>
	private int m_elementIndex = -1;
    /// <summary>
    /// Raised by callbackTouch from any touch object on a party page, and consumed once by
    /// UpdateFormationCheck in SubSeq 1.
    /// </summary>
    private bool isTouch = false;

	#region Monobehaviour methods
	/// <summary>
	/// Resets all state so that the first Update enters the formation check screen with SubSeq 0,
	/// which runs InitFormationCheck.
	/// </summary>
	private void Awake()
	{
		// Static handle for other code to reach this component; OnDestroy clears it so no
		// destroyed object stays reachable.
		MenuFormationRoot.instance = this;
		Seq = (int)FORMATION_SEQ.CHECK;
		WaitCount = 0;
		SubSeq = 0;
		PartyIndex = 0;
		divers.Clear();
		diversID.Clear();
		partys.Clear();
		m_isTeamSelect = true;
	}//Awake()

	/// <summary>
	/// Only clears the static handle; the created party pages are children of the scene hierarchy
	/// and are not released here.
	/// </summary>
	private void OnDestroy()
	{
		MenuFormationRoot.instance = null;
	}//OnDestroy()

	/// <summary>
	/// Loads the face icon and profile window prefabs, which later Init methods instantiate.
	/// </summary>
	private void Start()
	{
		faceIcon = Resources.Load("menu/menu_common/faceicon_for_list_v2") as GameObject;
		diverDetailRc = Resources.Load("diver_profile_window") as GameObject;
		// While EventManager reports active, the menu always opens on page 0 instead of the saved
		// party index.
		PartyIndex = SingletonMonoBehaviour<EventManager>.Instance.IsActive() ? 0 : SaveData.Data.partyIndex;

		// BGM 再生
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(1, 30);

		// 部隊選択の場合はデフォルトのソート
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.DIVER;

		// Refreshes the shared diver scroll view right away so that it uses the DIVER sort
		// category set above.
		Menu.MenuSubRoot.DiverScrollView.UpdateScrollViewWithDiverList(true);
	}//Start()

	/// <summary>
	/// Every frame, drag scrolling of the party pages is turned off while EventManager is active
	/// and turned back on otherwise.
	/// </summary>
	private void Update()
	{
		if( PartyScroll != null )
		{
			if( SingletonMonoBehaviour<EventManager>.Instance.IsActive() )
			{
				PartyScroll.GetComponent<UIScrollView>().enabled = false;
			}
			else
			{
				PartyScroll.GetComponent<UIScrollView>().enabled = true;
			}
		}
		// Seq values without a case here, such as FORMATION_LEADER_SELECT or the 999999 written
		// when leaving to party select, make Update do nothing for this component. WAITE shares
		// the value -1 with REMOVE.
		switch( Seq )	// シーケンスで分岐
		{
		case (int)FORMATION_SEQ.WAITE:
			// Counts WaitCount down and clamps it at 0; nothing in this branch moves Seq out of
			// the wait state.
			if ( --WaitCount < 0 )
			{
				WaitCount = 0;
			}

			break;

		case (int)FORMATION_SEQ.CHECK:
			{
				UpdateFormationCheck();
			}

			break;

		case (int)FORMATION_SEQ.DIVER_SELECT:
			{
				UpdateFormationDiverSelect();
			}

			break;

		case (int)FORMATION_SEQ.DIVER_PROFILE:
			{
				UpdateFormationDiverProfile();
			}

			break;
		}
	}//Update()
	#endregion

	/// <summary>
	/// ダイバーリスト位置算出.
	/// </summary>
	/// <returns>位置.</returns>
	/// <param name="num">リスト番号.</param>
	private Vector3 listPos(int num)
	{
		// Converts a flat list index into a 5-column grid position. For example, num 7 gives x 2
		// and y 1, so the result is (2*120-256, 1*(-150)-80) = (-16, -230).
		int x = num % grid_x;
		int y = num / grid_x;
		return new Vector3((float)x * grid_dx + grid_sx, (float)y * grid_dy + grid_sy, 0);
	}//listPos()

	/// <summary>
	/// The arguments are ignored; any touch only raises isTouch, which UpdateFormationCheck checks
	/// on its next frame.
	/// </summary>
	private void callbackTouch(bool touch, Vector3 dir, int param)
	{
        if( isTouch == false )
        {
            isTouch = true;
        }
	}

	/// <summary>
	/// Refreshes everything tied to the shown page: the page indicator, the 1-based page number
	/// label (index 2 shows "3"), the goddess art when it is visible, and the restore tween if the
	/// goddess was shrunk for a page change.
	/// </summary>
	private void setPageToScrollPosition(int index)
	{
		// Expects the formation_party_check clone to be a sibling of this object, as
		// InitFormationCheck also assumes.
		GameObject p_obj = this.gameObject.transform.Find("../formation_party_check(Clone)").gameObject;
		page_switch();


		MenuUtil.LabelText(p_obj, "main_frame/pages/party_num/party_num_value", (index + 1).ToString());

		if (_objGoddessImg.activeSelf){
			// saveGoddess must run first, because it writes the SaveData.Data.setGoddess value
			// that is read on the next lines.
			saveGoddess(PartyIndex);
			var data = SingletonMonoBehaviour<RootController>.Instance.goddessData;
			GoddessesData.GoddessData goddessData = data.GoddessDataSets[SaveData.Data.setGoddess];
			// The texture name pads the image id to four digits, so image_id 12 loads
			// "chF_0012_mcb".
			MenuUtil.TextureASync(_objGoddessImg, null, string.Format("chF_{0:D4}_mcb", goddessData.image_id ), "megami", ".png");

			// The button sprite suffix comes from the DiverSelect.PATHS entry for the element of
			// the goddess now set.
			_objButtonImg.spriteName = "megami_button_" + DiverSelect.PATHS[(int)GameFieldObject.GetNowSetGoddessElement()] ;
		}
		if( isChangingGoddess )
		{
			StartCoroutine(ChangeGoddess());
		}
	}

	/// <summary>
	/// Scales the goddess frame back to full size over 0.1 s, waits for that, and only then clears
	/// isChangingGoddess, so the next swipe or arrow press can shrink it again.
	/// </summary>
	IEnumerator ChangeGoddess()
	{
		if(isChangingGoddess){
			GameObject g = _objGoddessImg.transform.parent.gameObject;
			TweenScale.Begin(g, 0.1f, Vector3.one);
			yield return new WaitForSeconds(0.1f);
			isChangingGoddess = false;
		}
		yield return null;
	}

	/// <summary>
	/// Resolves the goddess assigned to a party by matching the party's goddess inventory id
	/// against goddessList. When nothing matches, it falls back to the first entry, so goddessList
	/// must not be empty.
	/// </summary>
	private void saveGoddess(int index)
	{
		long __inventory_id = SaveData.Data.partySets[index].goddess_inventory_id;
		int __goddess_id = SaveData.Data.goddessList[0].GoddessID;
		SaveData.GoddessInfo _gid = SaveData.Data.goddessList.Find(x => x.InventoryGID == __inventory_id );
		if( _gid != null )
		{
			__goddess_id = _gid.GoddessID;
		}
		SaveData.Data.setGoddess = __goddess_id;
	}

	/// <summary>
	/// Only the indicator at PartyIndex stays active; all the others are turned off.
	/// </summary>
	private void page_switch(){
		for( var i = 0; i < scrollBarList.Count; i++ )
		{
			scrollBarList [i].gameObject.SetActive( i == PartyIndex );
		}
	}

	/// <summary>
	/// Calls SetActive only when the requested state differs from the current one.
	/// </summary>
	private void showIndex(int index, bool show)
	{
		if(show)
		{
			if( !partys[index].activeSelf )
			{
				partys[index].SetActive(true);
			}
		}
		else
		{
			if( partys[index].activeSelf )
			{
				partys[index].SetActive(false);
			}
		}
    }

	/// <summary>
	/// A negative index shows every page; otherwise only the page at index is shown. The loop runs
	/// to MAX_PARTY, so partys must hold at least 7 entries.
	/// </summary>
	private void showIndex(int index)
	{
		for( int i = 0; i < MAX_PARTY; i++ )
		{
			if( index < 0 )
			{
				showIndex(i, true);
			}
			else
			{
				showIndex(i, (i == index));

			}
		}
    }

	/// <summary>
	/// フォーメーションチェック.
	/// </summary>
	private void UpdateFormationCheck()
	{
		// SubSeq 0 retries the init each frame until the screen is ready. SubSeq 1 waits for
		// touches. SubSeq 2 and 3 ease the panel toward a page while bAutoFocus is set.
		switch( SubSeq )
		{
			case 0:
			{
				InitFormationCheck();
			}
			break;
			
			case 1:
			{
				// Each touch is handled once. The goddess frame shrinks when the panel is off its
				// resting point, which is localPosition.x + PartyIndex*700. For example, with
				// PartyIndex 2 and x = -1450 the result is -50, which is below 0, so the frame
				// shrinks.
				if( isTouch )
				{
					isTouch = false;

					if( !isChangingGoddess )
					{
						Vector3 _localPosition = PartyScroll.transform.localPosition;

						if( (_localPosition.x + ( PartyIndex * partyScrollOffset )) < 0 || ScrollDirForce == 1 )
						{
							isChangingGoddess = true;
							GameObject g = _objGoddessImg.transform.parent.gameObject;
							TweenScale.Begin(g, 0.1f, Vector3.zero);
						}
						else if( (_localPosition.x + ( PartyIndex * partyScrollOffset )) > 0 || ScrollDirForce == -1 )
						{
							isChangingGoddess = true;
							GameObject g = _objGoddessImg.transform.parent.gameObject;
							TweenScale.Begin(g, 0.1f, Vector3.zero);
						}
					}
				}
			}
			break;
			
			// Each frame moves one eighth of the remaining gap between ScrollPosX_S and
			// ScrollPosX_E, starting from page ScrollIndex. When the panel comes within 1 unit of
			// the neighbouring page it snaps there and returns to SubSeq 1. For example, with S =
			// 0 and E = -700, the first step is -87.5.
			case 2:		// ←
			{
				ScrollDirForce = 0;
				if( bAutoFocus )
				{
					Vector3 pos = new Vector3( partyScrollOffset * -ScrollIndex, 0, 0);
					if( ScrollDir < 0 )
					{
						float dif = (ScrollPosX_E - ScrollPosX_S)/8;
						pos.x += ScrollPosX_S + dif;
						if( pos.x >= (partyScrollOffset * -ScrollIndex) - 1)
						{
							pos.x = partyScrollOffset * -ScrollIndex;
							SubSeq = 1;
						}
						ScrollPosX_S += dif;
					}
					else
					{
						float dif = (ScrollPosX_E - ScrollPosX_S)/8;
						pos.x += ScrollPosX_S + dif;
						if( pos.x <= (partyScrollOffset * -(ScrollIndex+1)) + 1)
						{
							pos.x = partyScrollOffset * -(ScrollIndex+1);
							SubSeq = 1;
						}
						ScrollPosX_S += dif;
					}
					PartyScroll.transform.localPosition = pos;
					UIPanel panel = PartyScroll.GetComponent<UIPanel>();
					// The clip offset is always the stored base x minus the panel x, so the
					// visible region stays in the same place on screen while the content moves;
					// every position update in this class keeps this relation.
					panel.clipOffset = new Vector2(partyPanelClipOffset.x + -pos.x, 0);
				}
			}
			break;
			
			// Mirror of case 2 for the other direction: it moves toward page ScrollIndex-1 instead
			// of ScrollIndex+1, with the snap comparisons reversed.
			case 3:		// →
			{
				ScrollDirForce = 0;
				if( bAutoFocus )
				{
					Vector3 pos = new Vector3( partyScrollOffset * -ScrollIndex, 0, 0);
					if( ScrollDir < 0 )
					{
						float dif = (ScrollPosX_E - ScrollPosX_S)/8;
						pos.x += ScrollPosX_S + dif;
						if( pos.x <= (partyScrollOffset * -ScrollIndex) + 1)
						{
							pos.x = partyScrollOffset * -ScrollIndex;
							SubSeq = 1;
						}
						ScrollPosX_S += dif;
					}
					else
					{
						float dif = (ScrollPosX_E - ScrollPosX_S)/8;
						pos.x += ScrollPosX_S + dif;
						if( pos.x >= (partyScrollOffset * -(ScrollIndex-1)) - 1)
						{
							pos.x = partyScrollOffset * -(ScrollIndex-1);
							SubSeq = 1;
						}
						ScrollPosX_S += dif;
					}
					PartyScroll.transform.localPosition = pos;
					UIPanel panel = PartyScroll.GetComponent<UIPanel>();
					panel.clipOffset = new Vector2(partyPanelClipOffset.x + -pos.x, 0);
				}
			}
			break;
		}
	}//UpdateFormationCheck

	/// <summary>
	/// フォーメーションチェック初期化.
	/// </summary>
	private void InitFormationCheck()
	{
		// Returns until sub-menu task 9 is active. SubSeq stays 0, so the whole init is retried on
		// the next frame.
		if( !isScreen("formation_check") )
		{
			return; 
		}
		GameObject obj = this.gameObject.transform.Find("../formation_party_check(Clone)").gameObject; 

		PartyScroll = obj.transform.Find("page_scrollview_offset/page_scrollview").gameObject;


		ButtonObject button;

		// 戻るボタン.
		button = obj.transform.Find("btn_back").GetComponent<ButtonObject>();
		// The back button sends CHECK (0), which selectCallback turns into a return to the party
		// select menu.
		if( button != null )
		{
			button.callBackParam = (int)FORMATION_SEQ.CHECK;
			button.callBack = new ButtonObject.callbackButton(selectCallback);
			button.enableBack ();
		}

		GameObject p_goddessObj = obj.transform.Find ("btn_goddess").gameObject;
		_objGoddessImg = p_goddessObj.transform.Find ("goddess_img").gameObject;
		_objButtonImg = p_goddessObj.transform.Find ("button_img").GetComponent<UISprite>();
		// The goddess button is wired only when a goddess is owned and the tutorial is finished.
		// Otherwise both images are hidden, and setPageToScrollPosition then skips the goddess
		// refresh because the image is inactive.
		if ( SaveData.Data.goddessList.Count > 0 && SaveData.Data.bTutorialEnd ) {  // チュートリアルがfalseなら女神は持ってない
			button = p_goddessObj.GetComponent<ButtonObject> ();
			if (button != null) {
				button.callBackParam = (int)FORMATION_SEQ.GODDESS_SELECT;
				button.callBack = new ButtonObject.callbackButton (selectCallback);
			}
		} else {
			_objGoddessImg.SetActive( false );
			_objButtonImg.gameObject.SetActive( false );
		}

		// リーダー設定ボタン.
		button = obj.transform.Find("btn_leader_diver").GetComponent<ButtonObject>();
		if( button != null )
		{
			button.callBackParam = (int)FORMATION_SEQ.FORMATION_LEADER_SELECT;
			// The leader button skips selectCallback and changes screen directly. BackToRoot
			// compares prevTab with 1, so the value 8 sends the later return back to the formation
			// check.
			button.callBack = new ButtonObject.callbackButton(
				(idx, param) =>
				{
					ChangeScreen( "leader_select" );
					Menu.MenuSubRoot.prevTab = 8;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
			);
		}

		GameObject parent = PartyScroll.transform.Find("ListPanel").gameObject;

		// Pages are placed 700 units apart (page i at x = 700*i), and each page's slot codes start
		// at 6 + 5*i; page 2, for example, uses 16 to 19.
		partys.Clear();
		for( int i = 0; i < MAX_PARTY; i++ )
		{
			this.createParty(parent,
				new Vector3( partyScrollOffset * i, 0f, 0f ), i,
				(int)FORMATION_SEQ.PARTY_DIVER_INDEX + (i * 5));
		}

		scrollBarList.Clear ();
		var scrollbarPanel = obj.transform.Find ("main_frame/pages/ScrollBarPanel").gameObject;

		// One indicator is looked up for each page created, by the names page_01 to page_07.
		for( var i = 0; i < partys.Count; i++ )
		{
			GameObject g = scrollbarPanel.transform.Find ("page_0" + (i+1).ToString()).gameObject;
			scrollBarList.Add (g);
		}

		// Centring callbacks: onFinished is replaced with onScrollFinished, which saves the page,
		// and PageCheck is added to onCenter to update labels while dragging.
		UIWrapContent wrapContent = parent.GetComponent<UIWrapContent>();
		wrapContent.SortBasedOnScrollMovement();

		UICenterOnChild center = parent.GetComponent<UICenterOnChild>();
		center.onFinished = onScrollFinished;
		center.onCenter += PageCheck;

		// スクロールviewの初期値をセットする
		int _idx = PartyIndex;
		Vector3 _localPosition = PartyScroll.transform.localPosition;
		_localPosition.x = -(partyScrollOffset * _idx);
		PartyScroll.transform.localPosition = _localPosition;
		
		UIPanel panel = PartyScroll.GetComponent<UIPanel>();
		// Captures the panel's clip offset before the first shift. ScrollPanelPosReset and
		// EndStart rebuild the offset from this base, so they depend on this init having run.
		partyPanelClipOffset = panel.clipOffset;
		panel.clipOffset = new Vector2(partyPanelClipOffset.x + -_localPosition.x, 0);

		setPageToScrollPosition(_idx);

		showIndex(PartyIndex);

		// Moves to the idle touch state; the arrow wiring below still runs in this same call.
		SubSeq++;
		GameObject p_obj = this.gameObject.transform.Find("../formation_party_check(Clone)").gameObject;
		button = p_obj.transform.Find("main_frame/pages/page_arrow/arrow_left").GetComponent<ButtonObject>();
		if( button != null ) {
			// Left sends -1 and right sends 1; arrowTouch treats only 1 as a move to the right.
			button.callBackParam = -1;
			button.callBack = new ButtonObject.callbackButton (this.arrowTouch);
		}

		button = p_obj.transform.Find("main_frame/pages/page_arrow/arrow_right").GetComponent<ButtonObject>();
		if( button != null ) {
			button.callBackParam = 1;
			button.callBack = new ButtonObject.callbackButton (this.arrowTouch);
		}

    }//InitFormationCheck()

	/// <summary>
	/// 矢印ボタン操作.
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	private void arrowTouch(int idx, int param){
		// Arrows act only on the idle formation check screen, with no menu transition or popup
		// open and no scroll already running.
		if( Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive() )
		{
			return;
		}
		if( Seq != (int)FORMATION_SEQ.CHECK )
		{
			return;
		}
		if( SubSeq != 1 )
		{
			return;
		}
		if( scrollMoveState == ScrollMoveState.move ) 
		{
			return;
		}


		bool _isRight = (param == 1)?true:false;
		StartCoroutine( MoveScroll(_isRight) );
	}

	/// <summary>
	/// ページをスクロールさせます.
	/// スクロールは_isRightで指定された側に移動します。
	/// </summary>
	IEnumerator MoveScroll(bool _isRight)
	{
		// Slides the panel 50 units per frame toward the neighbouring page. Going right from page
		// 0, the target is -700, and the loop stops on frame 15 at -750, because only passing the
		// target ends it. ScrollPanelPosReset then snaps the panel exactly onto the page.
		scrollMoveState = ScrollMoveState.move;
		if( !isChangingGoddess )
		{
			// Shrinks the goddess frame for the page change; setPageToScrollPosition later sees
			// the flag and starts ChangeGoddess to restore it.
			isChangingGoddess = true;
			GameObject g = _objGoddessImg.transform.parent.gameObject;
			TweenScale.Begin(g, 0.1f, Vector3.zero);
		}
		UIPanel _panel = PartyScroll.GetComponent<UIPanel>();
		UIScrollView _scrollView = PartyScroll.GetComponent<UIScrollView>();
		SpringPanel _spingPanel = PartyScroll.GetComponent<SpringPanel>();
		Vector3 _tp = _panel.transform.localPosition;
		Vector3 _lc = Vector3.zero;
		Vector2 _co = Vector2.zero;
		int _idx = PartyIndex;
		float _addVal = 50;
		if( _isRight )
		{
			_idx++;
			_addVal *= -1f;
			_tp.x -= partyScrollOffset;
		}
		else
		{
			_idx--;
			_tp.x += partyScrollOffset;
		}
		while( true )
		{
			// A user drag or an active SpringPanel stops the slide at once, without changing
			// PartyIndex; the state still drops back to none after the loop.
			if( _scrollView.isDragging || (_spingPanel != null && _spingPanel.enabled ) )
			{
				break;
			}
			_lc = _panel.transform.localPosition;
			_co = _panel.clipOffset;
			
			_lc.x += _addVal;
			// The clip offset moves opposite to the panel so that the visible window stays fixed
			// while the pages slide.
			_co.x -= _addVal; 

			_panel.transform.localPosition = _lc;
			_panel.clipOffset = _co;


			if( (_isRight && _lc.x < _tp.x) ||
			    (!_isRight && _lc.x > _tp.x ) )
			{
				// Page index wraps around: moving left from page 0 goes to the last page, and
				// moving right from page 6 goes to page 0, where the reset makes the panel jump.
				if( _idx < 0 )
				{
					_idx = partys.Count-1;
				}
				else if(_idx >= partys.Count)
				{
					_idx = 0;
				}
				PartyIndex = _idx;
				SaveData.Data.partyIndex = PartyIndex;
				ScrollPanelPosReset();
				break;
			}
			yield return null;
		}
		scrollMoveState = ScrollMoveState.none;
	}

	/// <summary>
	/// スクロールビューの表示領域をリセットします.
	/// </summary>
	private void ScrollPanelPosReset(){

		// スクロールビューの表示領域の設定
		UIPanel _panel = PartyScroll.GetComponent<UIPanel>();
		// Snaps the panel to the exact page position. For example, PartyIndex 4 gives x = -2800
		// and clip offset x = base + 2800, keeping the existing clip y.
		Vector3 _localPosition = _panel.transform.localPosition;
		Vector2 _clipOffset = _panel.clipOffset;
		
		// スクロールビューの初期値をセットする
		_localPosition = new Vector3((PartyIndex) * -partyScrollOffset, 0, 0);
		_clipOffset = new Vector2(partyPanelClipOffset.x + -_localPosition.x, _clipOffset.y);
		_panel.transform.localPosition = _localPosition;
		_panel.clipOffset = _clipOffset;
		
		// Puts every page back at i*700, so that pages moved by the wrap content match the
		// positions the index arithmetic assumes.
		for (int i = 0; i < partys.Count; i++)
		{
			Vector3 _localPositionRC = partys [i].transform.localPosition;
			_localPositionRC.x = (float)i * partyScrollOffset;
			partys [i].transform.localPosition = _localPositionRC;
		}

		// ページ数と女神の表示の更新
		setPageToScrollPosition(PartyIndex);
	}

	/// <summary>
	/// ページ番号の参照.
	/// </summary>
	/// <param name="go">GameObject.</param>
	private void PageCheck( GameObject go )
	{
		// Maps the newly centred object to its page. Objects that are not pages leave PartyIndex
		// unchanged. The index is not saved here; onScrollFinished saves it.
		int _idx = -1;

		for( int i = 0; i < partys.Count; i++ )
		{
			if( partys[i] == go )
			{
				_idx = i;
				break;
			}
		}

		if( _idx != -1 )
		{
			PartyIndex = _idx;
			setPageToScrollPosition(PartyIndex);
		}
	}

	/// <summary>
	/// スクロール終了.
	/// </summary>
	private void onScrollFinished()
	{
		if( PartyScroll == null ) 
		{
			return;
		}
		// When nothing is centred, or the centred object is not a page, the index falls back to
		// page 0.
		int _idx = 0;
		UIScrollView _scrollView = PartyScroll.GetComponent<UIScrollView>();
		if( _scrollView.centerOnChild != null && _scrollView.centerOnChild.centeredObject != null )
		{
			for (int i = 0; i < partys.Count; i++)
			{
				if(_scrollView.centerOnChild.centeredObject == partys[i])
				{
					_idx = i;
					break;
				}
			}
		}
		// Saves the settled page, re-aligns the panel and leaves only that page active.
		PartyIndex = _idx;
		SaveData.Data.partyIndex = PartyIndex;

		ScrollPanelPosReset();
		showIndex(PartyIndex);
	}
	
	/// <summary>
	/// パーティー作成.
	/// </summary>
	/// <param name="parent">Parentのゲームオブジェクト.</param>
	/// <param name="pos">Posのゲームオブジェクト.</param>
	/// <param name="index">Indexのため.</param>
	/// <param name="startIndex">開始index.</param>
	private void createParty(GameObject parent, Vector3 pos, int index, int startIndex)
	{
		// Instantiates one party page and fills it in. tmpMenuPartyListCommon is set and cleared
		// first because SetDiverInfo adds each slot's over-dive skill to it.
		GameObject prefab = Resources.Load("formation_party_list") as GameObject;
		GameObject obj = NGUITools.AddChild(parent, prefab);
		if( obj != null ) 
		{
			obj.transform.localPosition = pos;

			MenuPartyListCommon mplc = obj.GetComponent<MenuPartyListCommon>();
			tmpMenuPartyListCommon = mplc;     // 一時保存しておく
			tmpMenuPartyListCommon.ClearOverDiveSkillList();

			mplc.Initialize(index);

			// ダイバー情報セット.
			for( int j = 0; j < 4; j++ ) 
			{
				string path = "divers/diver_" + string.Format("{0:D2}", j+1);
				GameObject diverobj = obj.transform.Find(path).gameObject;
				GameObject faceicon = SetDiverInfo(diverobj, j, SaveData.GetPartySetsIndex(index, j));
				ButtonObject button = faceicon.GetComponent<ButtonObject>();
				if( button != null ) 
				{
					button.callBackParam = startIndex+j;
					button.callBack = new ButtonObject.callbackButton(selectCallback);//ダイバー詳細callback
					button.callBackTap = new ButtonObject.callbackButton(selectCallbackTap);
				}
			}
			// タッチ情報格納
			var touchInfo = obj.GetComponentsInChildren<TouchInfoObject>();
			// Every touch object on the page reports to callbackTouch, which ignores the party
			// index it is given.
			foreach( var ti in touchInfo )
			{
                ti.callBackParam = index;
				ti.callBackTouch = new TouchInfoObject.callbackTouchInfo(this.callbackTouch);
			}

			// 説明欄の設定（statusの計算）
			int hp = 0;
			int recover = 0;
			int cost = 0;
			for( int j = 0; j < 4; j++ ) 
			{
				int diverId = SaveData.GetPartySetsIndex(index, j);
				if( diverId > 0 )
				{
					SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex(diverId);
					DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
					cost += data.cost;
					recover += diver.heal;
					hp += diver.hp;
				}
			}
			MenuUtil.LabelText(obj, "diver_total/01.t_hp/t_hp_value", hp.ToString() );
			MenuUtil.LabelText(obj, "diver_total/02.t_recover/t_recover_value", recover.ToString() );
			MenuUtil.LabelText(obj, "diver_total/03.t_cost/t_cost_value", cost.ToString() );

			// 説明欄の設定（スキルの表示）
			if( SaveData.GetPartySetsIndex(index, 0) > 0 )
			{
				SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex(SaveData.GetPartySetsIndex(index, 0));
				DiversData.DiverData dData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
				if( dData.skill_id_auto > 0 )
				{
					SkillsData.LeaderSkillData skillData = SingletonMonoBehaviour<RootController>.Instance.skillData.LeaderSkillSets[dData.skill_id_auto];
					MenuUtil.LabelText(obj, "skill_info/skill_base_learder/skill_info", skillData.info_text);
					MenuUtil.LabelText(obj, "skill_info/skill_base_learder/skill_name", skillData.name);
				}
				else
				{
					MenuUtil.LabelText(obj, "skill_info/skill_base_learder/skill_name", string.Empty);
					MenuUtil.LabelText(obj, "skill_info/skill_base_learder/skill_info",
						SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cmn_not_skill"));
				}
			}
			// A page is added only when AddChild returned an object, and partys order matches page
			// index.
			partys.Add(obj);
		}
	}//createParty()

	/// <summary>
	/// ダイバー情報の設定.
	/// </summary>
	private GameObject SetDiverInfo(GameObject diver, int index, int id)
	{
		// An id of 0 means an empty slot; it is still passed to initWithDiverInfo and additionally
		// gets "showStates". Slot 0 is marked as leader and the other slots get "setInvisible";
		// only the leader receives the master frame, and only when MasterCnt is above 0.
		GameObject icon = NGUITools.AddChild(diver, Resources.Load(prefab_diver) as GameObject);
		SaveData.DiverInfo diverInfoData = SaveData.GetDiverInfoIndex(id);

		// 各情報を取得して設定する.
		MenuDiverInfo mdi = icon.GetComponent<MenuDiverInfo>();
		mdi.initWithDiverInfo(diverInfoData, 0, true);
		tmpMenuPartyListCommon.AddOverDiveSkill(diverInfoData, index);

		// リーダー判定
		icon.SendMessage((index == 0) ? "setLeader" : "setInvisible");

		if( id == 0 ){
			icon.SendMessage("showStates",true);
		}

        if (index == 0 && 0 < SaveData.Data.MasterCnt) {
            // リーダーの場合
            icon.SendMessage("setFrameMaster", SaveData.Data.MasterCnt);
        }

		return icon;
	}//SetDiverInfo()

	/// <summary>
	/// ダイバーセレクション.
	/// </summary>
	private void UpdateFormationDiverSelect()
	{
		// SubSeq 0 retries the init until the screen is ready; SubSeq 1 idles while the scroll
		// view callbacks do the work.
		switch( SubSeq )
		{
			case 0:
			{
				InitFormationDiverSelect();
			}
			break;
			
			case 1:
			{
			}
			break;
		}
	}//UpdateFormationDiverSelect()

	/// <summary>
	/// ダイバーセレクトの初期化.
	/// </summary>
	private void InitFormationDiverSelect()
	{
		// Waits for sub-menu task 11, the same way InitFormationCheck waits for task 9.
		if( !isScreen("diver_select") )
		{
			return; 
		}

		GameObject obj = this.gameObject.transform.Find("../diver_select(Clone)").gameObject; 
		MenuDiverSelect menuDS = obj.GetComponent<MenuDiverSelect>();

		// Resets the sort category and category filter; the rarity filter is restored only in
		// element leader mode.
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.DIVER;
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverCategoryFilter();

		if( !m_isTeamSelect )
		{
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverRarityFilter();
		}

		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(diversID);

		var scrollView = Menu.MenuSubRoot.DiverScrollView;
		scrollView.Show(true);

		// Team mode: the leader slot (currentIndex 0) uses the TEAM_LEADER list and other slots
		// use TEAM_SELECT. The diver already in the slot is marked as the current item.
		if( m_isTeamSelect ) {
			menuDS.setPageTitle(MenuDiverType.Team);
			menuDS.setCostValues(PartyIndex);
			scrollView.InitDiverListWithIndexList(currentIndex == 0 ? Constant.MENU_DIVER_SCROLL.TEAM_LEADER
			                                  : Constant.MENU_DIVER_SCROLL.TEAM_SELECT, CallBackTeamDiverSelect, null, SortCallBack);
			scrollView.TeamIndex = PartyIndex;
			scrollView.CurrentIndex = currentIndex;
			scrollView.CurrentItem = SaveData.DiverIndexToInventoryID(SaveData.Data.partySets[PartyIndex].partys[currentIndex]);
			scrollView.UpdateScrollViewWithDiverList(true);
		} else {
			menuDS.setPageTitle(MenuDiverType.Leader);
			if (0 < diversID.Count)
			{
				// Leader mode orders candidates by rarity, then level, then overlap_count, each
				// descending. For example, two divers of equal rarity and level are ordered by
				// overlap_count, higher first.
				diversID = diversID.OrderByDescending(x=>
				                                      SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[
					SaveData.GetDiverInfoIndex(x).DiverID].rarity)
					.ThenByDescending(x=>SaveData.GetDiverInfoIndex(x).Level)
						.ThenByDescending(x=>SaveData.GetDiverInfoIndex(x).overlap_count)
					.ToList();
			}
			scrollView.InitDiverListWithIndexList(MENU_DIVER_SCROLL.ELEMENT_LEADER_SELECT, CallBackElementLeaderSelect, null, null);
			scrollView.HideSortButton();
			scrollView.CurrentItem = SaveData.GetElementLeader(m_elementIndex);
			scrollView.UpdateScrollViewWithDiverList(true);
		}
		// Back sends DIVER_SELECT (101), which selectCallback handles only while Seq is
		// DIVER_SELECT.
		menuDS.setBackButton(selectCallback, (int)FORMATION_SEQ.DIVER_SELECT);
		
		SubSeq++;
	}//InitFormationDiverSelect()

	/// <summary>
	/// Takes over the newly sorted list and rebuilds the view with the same list type as
	/// InitFormationDiverSelect, so later taps index into the new order.
	/// </summary>
	public void SortCallBack(int idx, int param, List<int> list)
	{
		diversID = list;
		var scrollView = Menu.MenuSubRoot.DiverScrollView;
		scrollView.UpdateSortText();
		scrollView.InitDiverListWithIndexList(currentIndex == 0 ? Constant.MENU_DIVER_SCROLL.TEAM_LEADER
		                                      : Constant.MENU_DIVER_SCROLL.TEAM_SELECT, CallBackTeamDiverSelect, null, SortCallBack);
		scrollView.UpdateScrollViewWithDiverList(true);
	}

	public void CallBackTeamDiverSelect(int iid)
	{
		// Index 0 is the "none" entry: the slot is cleared, and the screen goes back to the
		// formation check with the NG sound.
		int idx = SaveData.DiverInventoryIDToIndex(iid);
		SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);

		if (idx == 0)
		{
			SaveData.SetPartySetsIndex(PartyIndex, currentIndex, 0);
			SaveData.Data.partyIndex = PartyIndex;
			//未所持

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			Menu.MenuSubRoot.DiverScrollView.Hide();
			ChangeScreen("formation_check");
		}
		else if (!MenuUtil.CheckParty(PartyIndex, idx))
		{
			// A diver not yet in this party is written only when CheckPartyJoin allows it and the
			// diver is not already in another slot. The fix sound plays once CheckPartyJoin
			// passes, even if the diver is not written.
			if (MenuUtil.CheckPartyJoin(PartyIndex, currentIndex, idx))
			{
				// selectDiver stores the diver's position in diversID, which the profile screen
				// later reads.
				selectDiver = diversID.FindIndex(x => (x == idx));
				int __nomber = MenuUtil.CheckPartyNomber(PartyIndex, diversID[selectDiver]);
				if (-1 == __nomber)
				{
					//選択されたところに同じダイバーがいない場合
					SaveData.SetPartySetsIndex(PartyIndex, currentIndex, diversID[selectDiver]);
					SaveData.Data.partyIndex = PartyIndex;

					Menu.MenuSubRoot.DiverScrollView.Hide();
					ChangeScreen("formation_check");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
			}
		}
		else
		{
			// A diver already in this party swaps slots with the current slot's occupant. For
			// example, picking B from slot 3 for slot 1 (which holds A) leaves slot 1 = B and slot
			// 3 = A.
			int __nomberClick = MenuUtil.CheckPartyNomber(PartyIndex, idx);
			int __nowNomber = SaveData.GetPartySetsIndex(PartyIndex, currentIndex);
			if (__nomberClick != currentIndex)
			{
				// Picking the diver in the leader slot for an empty slot is ignored, so the leader
				// slot never becomes empty through a swap.
				if (!((__nomberClick == 0) && (__nowNomber <= 0)))
				{
					selectDiver = diversID.FindIndex(x => (x == idx));
					int select = MenuUtil.CheckPartyNomber(PartyIndex, diversID[selectDiver]);
					//ダイバー同士を入れ替え
					SaveData.SetPartySetsIndex(PartyIndex, currentIndex, diversID[selectDiver]);
					SaveData.SetPartySetsIndex(PartyIndex, select, __nowNomber);
					SaveData.Data.partyIndex = PartyIndex;

					Menu.MenuSubRoot.DiverScrollView.Hide();
					ChangeScreen("formation_check");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
				}
			}
		}
	}

	/// <summary>
	/// A chosen id of 0 is stored as -1 for the element, then the screen returns to leader select.
	/// </summary>
	public void CallBackElementLeaderSelect(int iid)
	{
		Menu.MenuSubRoot.DiverScrollView.Hide();
		SaveData.UpdateElementLeader(m_elementIndex, iid == 0 ? -1 : iid);
		ChangeScreen("leader_select");
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
	}

	/// <summary>
	/// ダイバーアイコン開放.
	/// </summary>
	private void releaseDiverList()
	{
		// Destroys every icon held in divers and empties the list.
		for( int i = 0; i < divers.Count; i++ )
		{
			GameObject.Destroy(divers[i]);
		}
		divers.Clear();
	}//releaseDiverList()

	/// <summary>
	/// ダイバープロフィールの更新
	/// </summary>
	private void UpdateFormationDiverProfile()
	{
		switch( SubSeq )
		{
			case 0:
			{
				InitFormationDiverProfile();
			}
			break;
			
			case 1:
			{

			}
			break;
		}
	}//UpdateFormationDiverProfile()

	/// <summary>
	/// ダイバープロフィールの初期化.
	/// </summary>
	private void InitFormationDiverProfile()
	{
		// Opens a profile window for diversID[selectDiver] under scroll_side, with a side list of
		// all diversID entries that starts on the selected diver.
		GameObject scroll_side = GameObject.Find("menu_sub_root/scroll_side");

		GameObject _dp = NGUITools.AddChild(scroll_side, diverDetailRc);

		MenuUtil.SetLayer(_dp, diverDetailRc);

		DiverProfileWindow dpw = _dp.GetComponent<DiverProfileWindow>();

		SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex(diversID[selectDiver]);

		DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
		DiverProfile _diverProfile = dpw.makeDiverProfileWithDiverInfoData(diver, data);

		dpw.callBack = selectCallbackProfile;
		dpw.callBackParam = (int)FORMATION_SEQ.DIVER_PROFILE;
		
		// ダイバープロフィールのスクロールリスト作成
		if( scroll_side != null )
		{
			DiverProfileScroller scroller = scroll_side.GetComponent<DiverProfileScroller>();
			scroller.CreateList(diversID, null);
			scroller.SetChildObject(diverDetailRc, _dp);
			scroller.SetCallback(selectCallbackProfile, (int)FORMATION_SEQ.DIVER_PROFILE);
			scroller.SetDiverInfoSelect(diversID [selectDiver], PartyIndex, currentIndex);
		}

		dpw.selectCallback(0, 1);

		// Leaves SubSeq at 0 when it returns.
		SubSeq = 0;
	}//InitFormationDiverProfile()

	/// <summary>
	/// ダイバープロフィールのコールバック処理.
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	private void selectCallbackProfile(int idx, int param)
	{
		// スクロールリスト化を消す
		GameObject scroll_side = GameObject.Find("menu_sub_root/scroll_side");
		// Reads the list position the user scrolled to before the scroller is destroyed, so
		// selectDiver follows it.
		if( scroll_side != null )
		{
			DiverProfileScroller scroller = scroll_side.GetComponent<DiverProfileScroller>();
			selectDiver = scroller.GetCurrentListIndex();
			scroller.DestroyObject();
		}
		// Forwards to selectCallback with idx 1 when the window closes with its own DIVER_PROFILE
		// param, and idx 2 otherwise.
		if( param == (int)FORMATION_SEQ.DIVER_PROFILE )
		{
			selectCallback(1, (int)FORMATION_SEQ.DIVER_PROFILE);
		}
		else
		{
			selectCallback(2, (int)FORMATION_SEQ.DIVER_PROFILE);
		}
	}//selectCallbackProfile()

	/// <summary>
	/// コールバック.
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	private void selectCallback(int idx, int param)
	{
		// Decodes button codes: -1 is back from diver select, 0 goes to party select, 1 opens the
		// goddess menu, 2 to 99 are slot codes 6 + 5*party + slot, and 101 is back from diver
		// select. Input is ignored during menu moves, popups and the wait state.
		if( Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive() )
		{
			return;
		}
		if( Seq == (int)FORMATION_SEQ.WAITE )
		{
			return;
		}

		// EventManager is told about the button before any screen change is made.
		SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);

		if( param == -1 )
		{
			// 戻る.
			if (m_isTeamSelect)
			{
				// In team mode, backing out clears the slot being edited; in leader mode, it
				// resets the element leader to -1.
				SaveData.SetPartySetsIndex(PartyIndex, currentIndex, 0);
				SaveData.Data.partyIndex = PartyIndex;
				ChangeScreen("formation_check");
			}
			else
			{
				SaveData.UpdateElementLeader(m_elementIndex, -1);
				ChangeScreen("leader_select");
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		}
		else if( param >= 0 && param < 100 )
		{
			// 女神選択
			if(Seq != (int)FORMATION_SEQ.CHECK ) { return; } 
			if( param == 0 )
			{
				ChangeScreen("back_to_party_select");	// パーティー選択に戻る

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			else if( param == 1 )
			{
				Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.GODDESS_ROOT, false, 20, null);
				Menu.Instance.m_SceneTransition = Menu.SceneTransition.TeamFormation; 
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			else if( param >= 2 )
			{
				// ダイバー選択.
				PartyIndex = (param - 6) / 5;		// 6, 11, 16 を計算で求める(5体x 7パーティ).
				currentIndex = (param - 6) % 5;	// 6, 11, 16 を計算で求める(5体x 7パーティ).
				backSeqForDiverSelect = FORMATION_SEQ.CHECK;
				ChangeScreen( "diver_select");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
			}
		}
		else if( param >= 101 && param < 10000 )
		{
			// 101~はダイバー選択での処理
			if(Seq != (int)FORMATION_SEQ.DIVER_SELECT ) { return; } 
			if( param == (int)FORMATION_SEQ.DIVER_SELECT )
			{
				// ダイバー選択から他のメニューに戻る場合
				if(m_isTeamSelect)
				{
					ChangeScreen("formation_check");	// フォーメーション選択に戻る
				}
				else
				{
					m_isTeamSelect = true;
					ChangeScreen("leader_select");
				}

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
		}
	}//selectCallback()
	
	/// <summary>
	/// ダイバーをタップした時.
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	private void selectCallbackTap(int idx, int param)
	{
		// Taps on slot codes (2 to 99) open the profile popup for that slot's diver, with the
		// party list as its side list. Codes 103 and up index diversID at param-103, so 105 opens
		// diversID[2].
		if( Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive() )
		{
			return;
		}

		if( param >= 2 && param < 100 )
		{
			// タップ出来るのはフォーメーション確認のダイバーのみ.
			if( Seq != (int)FORMATION_SEQ.CHECK ) { return; }

			// ダイバー詳細情報のウィンドウ出力（チームフォーメーション用）.
			int index_party = (param - 6) / 5;		// 6, 11, 16 を計算で求める(5体x 7パーティ).
			int index_diver = (param - 6) % 5;	// 6, 11, 16 を計算で求める(5体x 7パーティ).

			int diverIndex = SaveData.GetPartySetsIndex(index_party, index_diver);
			// Empty slots (index 0 or below) do not open a popup.
			if( diverIndex > 0 )
			{
				GameObject scroll_side = GameObject.Find("menu_sub_root/scroll_side");
				DiverProfileScroller scroller = scroll_side.GetComponent<DiverProfileScroller>();
				scroller.CreateList(SaveData.GetPartySetsList(index_party), null);
				
				Menu.MenuSubRoot.OpenProfileUserIndex_AddPowerup(
					SaveData.GetPartySetsIndex(index_party, index_diver),
					8, true, callBackProfile
				);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}

		}
		else if( param >= 103 && param < 10000 )
		{
			// 101~はダイバー選択での処理
			if(Seq != (int)FORMATION_SEQ.DIVER_SELECT ) { return; } 
			// ダイバー詳細情報のウィンドウ出力（ダイバー選択画面用）.
			GameObject scroll_side = GameObject.Find("menu_sub_root/scroll_side");
			DiverProfileScroller scroller = scroll_side.GetComponent<DiverProfileScroller>();
			scroller.CreateList( diversID, null );
			int diverScrollindex = (param - 103);
			Menu.MenuSubRoot.OpenProfileUserIndex_AddPowerup(diversID[diverScrollindex],
			                                                 m_isTeamSelect ? 8 : 10,
			                                                 true, callBackProfile);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		
	}//selectCallbackTap

	/// <summary>
	/// ポップアップのCallback.
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	private void callBackProfile(int idx, int param)
	{
		// After a popup closes during diver select, lock icons are refreshed and saved before the
		// popup is closed.
		switch( Seq )
		{
			case (int)FORMATION_SEQ.DIVER_SELECT:
			{
				checkDiverLockAll();
			}
			break;
		}
		Menu.MenuSubRoot.ClosePopup();
	}//callBackProfile()
	
	/// <summary>
	/// ダイバーのロック状態チェック.
	/// </summary>
	private void checkDiverLockAll()
	{
		// 更新対象になったダイバーを再表示.
		foreach( GameObject go in divers )
		{
			// Each element of divers must carry MenuFaceIcon, and its lock icon is set from the
			// saved diver's bLock flag.
			MenuFaceIcon mfi = go.GetComponent<MenuFaceIcon>();
			int idx = mfi.DiverFindIndex;
			SaveData.DiverInfo di = SaveData.GetDiverInfoIndex( idx );
			mfi.SetActiveLock(di.bLock);
		}
		
		// Saves once after all lock icons have been refreshed.
		SaveData.Save();
		
	}//checkDiverLockAll()

	/// <summary>
	/// パーティーアウトアクティブにするか.
	/// </summary>
	/// <param name="partyIndex">Party index.</param>
	private void ActivePartyOutHide(int partyIndex)
	{
		// Deactivates every page except partyIndex; the page at partyIndex is left in whatever
		// state it already has.
		for( int i = 0; i < partys.Count; i++ )
		{
			if( i != partyIndex )
			{
				MenuUtil.Active(partys[i], null, false);
			}
		}
	}//ActivePartyOutHide()

	/// <summary>
	/// Public entry that hides the other pages and snaps the panel to PartyIndex using the same
	/// position and clip rule. It relies on InitFormationCheck having set PartyScroll and the base
	/// clip offset.
	/// </summary>
	public void EndStart()
	{
		// パーティのアクティブ化
		ActivePartyOutHide(PartyIndex);

		// スクロールビューの表示領域の設定
		Vector3 _localPosition = new Vector3(-partyScrollOffset * PartyIndex, 0, 0);
		PartyScroll.transform.localPosition = _localPosition;
		UIPanel _panel = PartyScroll.GetComponent<UIPanel>();
		_panel.clipOffset = new Vector2(partyPanelClipOffset.x + -_localPosition.x, 0);
		ScrollDirForce = 0;
    }

	/// <summary>
	/// 画面移行.
	/// </summary>
	/// <param name="tag">画面名.</param>
	private void ChangeScreen(string tag)
	{
		// Ignored in the wait state. Every handled tag sets SubSeq to 0 so that the target
		// screen's Init runs on a later Update; unknown tags change nothing.
		if( Seq == (int)FORMATION_SEQ.WAITE )
		{
			return;
		}

		if( tag == "back_to_party_select" )
		{
			ActivePartyOutHide(PartyIndex);
			// メニューの移行処理の変更
			Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.PARTY_SELECT, false, 20, null);
			SubSeq = 0;
			// 999999 is the END value, which has no case in Update, so this component stops
			// updating after the menu switches to party select.
			Seq = 999999;
			SaveData.Data.partyIndex = PartyIndex;
		}
		else if( tag == "diver_select" )
		{
			ActivePartyOutHide(PartyIndex);
			Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.FORMATION_DIVER_SELECT, false, 20, null);
			SubSeq = 0;
			Seq = (int)FORMATION_SEQ.DIVER_SELECT;
		}
		else if( tag == "formation_check" )
		{
			// メニューの移行処理の変更
			Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.FORMATION_CHECK, false, 20, null);
			SubSeq = 0;
			Seq = (int)FORMATION_SEQ.CHECK;
		}
		else if( tag == "diver_profile" )
		{
			// Unlike the other tags, this one switches no sub-menu and only changes the sequence.
			SubSeq = 0;
			Seq = (int)FORMATION_SEQ.DIVER_PROFILE;
		}
		else if( tag == "leader_select" )
		{
			// メニューの移行処理の変更
			Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.FORMATION_LEADER_SELECT, false, 20, null);
			SubSeq = 0;
			Seq = (int)FORMATION_SEQ.FORMATION_LEADER_SELECT;
		}
	}//ChangeScreen()

	/// <summary>
	/// 画面の判定.
	/// </summary>
	/// <returns><c>true</c>, if screen was ised, <c>false</c> otherwise.</returns>
	/// <param name="tag">データタグ.</param>
	private bool isScreen(string tag)
	{
		// Maps tags to sub-menu task ids: 1 for party select, 11 for diver select, 9 for formation
		// check. "sort" always returns true, and other tags query id 0.
		int id = 0;

		if( tag == "back_to_party_select" )
		{
			id = 1;
		}
		else if( tag == "diver_select" )
		{
			id = 11;
		}
		else if( tag == "formation_check" )
		{
			id = 9;
		}
		else if( tag == "sort" )
		{
			return true;
		}
		return Menu.MenuSubRoot.IsMenuTask(id);

	}//isScreen()

	/// <summary>
	/// ルートに戻る.
	/// </summary>
	public void BackToRoot()
	{
		// Returns to party select when prevTab is 1, and to the formation check otherwise. Team
		// mode is restored after the screen change.
		if (Menu.MenuSubRoot.prevTab == 1)
		{
			ChangeScreen("back_to_party_select");
		}
		else
		{
			ChangeScreen("formation_check");
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
		m_isTeamSelect = true;
	}

	/// <summary>
	/// ChangeScreen only sets Seq, and InitFormationDiverSelect runs on a later Update. Clearing
	/// m_isTeamSelect after the call therefore still takes effect and selects element leader mode.
	/// </summary>
	public void GoToDiverList(int element)
	{
		m_elementIndex = element;
		backSeqForDiverSelect = FORMATION_SEQ.FORMATION_LEADER_SELECT;
		ChangeScreen("diver_select");
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
		m_isTeamSelect = false;
	}
}//MenuFormationRoot
