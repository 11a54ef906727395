/*
 * Drives the diver evolution menu as a state machine polled once per frame. Update dispatches on
 * Seq to one handler per screen, and each handler walks its own SubSeq (the evolution animation
 * uses evolveEventSubSeq) so that setup runs once and later steps wait on buttons, timers or the
 * server. The flow starts with picking a base diver from a scroll list. A confirmation screen then
 * assigns owned material divers to each required slot and checks money, party cost and locks,
 * before the evolve request, an animated result and a refresh of the diver, skill and party lists.
 * Button and popup callbacks mostly just change Seq, SubSeq or counters, and Update acts on that
 * on a later frame; SetWait parks the machine in WAITE for a number of frames before returning to
 * a saved sequence. baseIndex and each MaterialInfo.diverIndex are positions in diversID, not
 * save-data indexes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// ------------------------------------------------------------
// 進化
// ------------------------------------------------------------
public class MenuEvolveRoot : MonoBehaviour
{
	/// <summary>
	/// Stored as an int in ErrorID by callErrorPopup. InitErrorPopup opens a two-button popup for
	/// the party-cost and lock cases, and a one-button popup for NETWORK_ERROR and any other value.
	/// </summary>
	public enum ERROR_ID {
		NONE,
		NETWORK_ERROR,					// 通信エラー
		EVOLVE_PARTY_COST_OVER,			// パーティコストオーバー
		EVOLVE_LOCK_ITEM,				// ロック設定されているダイバーを使用しようとした
	}
	/// <summary>
	/// Held as an int in Seq. The same numbers also split button parameters into ranges:
	/// selectCallback sends a param in [BASE_SELECT, BASE_CHECK) to the selection screen,
	/// [BASE_CHECK, DETAIL) to the check screen, and so on. A button's param must therefore fall
	/// inside the range of the screen that owns it.
	/// </summary>
	public enum EVOLVE_SEQ
	{
		ERROR				= -10,
		/// <summary>
		/// Frame-wait state entered through SetWait; Update leaves it for BackSeq once WaitCount
		/// runs out.
		/// </summary>
		WAITE				= -1,
		BASE_SELECT			= 0,
		BASE_CHECK			= 1000,
		/// <summary>
		/// Base of the five material slot button params: slot i (0 to 4) reports MATERIAL_ST + i,
		/// which selectCallbackTap subtracts back out. These values lie inside the BASE_CHECK
		/// button range.
		/// </summary>
		MATERIAL_ST			= 1004,		// 1004-1008
		BASE_CHECK_MULTI	= 1100,
		DETAIL				= 2000,
		EVENT				= 3000,
		RESULT				= 4000,
		SORT				= 5000,

		END					= 99999

	}
	/// <summary>
	/// Steps of the evolution animation, walked in order by UpdateEvolveEvent. ResultODSkill jumps
	/// straight to Result2 when no skill popup is needed.
	/// </summary>
	private enum EvolveEvent_SubSeq
	{
		Init		 = 0,
		Start		 = 1,
		Result		 = 2,
		ResultWait	 = 3,
		ResultODSkill = 4,
		ResultODSkillWait = 5,
		Result2		 = 6,
		Result2Wait	 = 7,
		GetDiverInfo = 8,
		End			 = 9,
	}
	/// <summary>
	/// Current EVOLVE_SEQ value as an int; popup actions and lambdas also write it directly.
	/// </summary>
	private int Seq;
	/// <summary>
	/// Sequence to resume when a SetWait countdown ends.
	/// </summary>
	private int BackSeq;
	/// <summary>
	/// Step inside the current Seq's handler; each screen change resets it to 0 so the handler's
	/// setup runs first.
	/// </summary>
	private int SubSeq;

	private EvolveEvent_SubSeq evolveEventSubSeq;

	/// <summary>
	/// Frames left in WAITE. Update decrements before testing for below zero, so SetWait(x, 30)
	/// resumes after 31 Updates. The event skip button sets it to 0 so the wait ends on the next
	/// frame.
	/// </summary>
	public int WaitCount;


	/// <summary>
	/// One required material slot of the check screen; materials holds five of these in slot order.
	/// </summary>
	public class MaterialInfo
	{
		/// <summary>
		/// Position in diversID of the owned diver assigned to this slot, or -1 when no usable copy
		/// was found.
		/// </summary>
		public int			diverIndex;
		/// <summary>
		/// Master-data diver ID the slot requires; 0 marks a slot with no requirement.
		/// </summary>
		public int			diverID;
		/// <summary>
		/// Inventory ID of the assigned diver, or -1 when the slot has none.
		/// </summary>
		public long			diverInventoryID;

		public MaterialInfo()
		{
			diverIndex		= -1;
			diverID			= -1;
			diverInventoryID = -1;
		}
		~MaterialInfo()
		{
		}
		/// <summary>
		/// inventoryid defaults to -1 so setEvolveMaterial can record an empty slot with just its
		/// index and required ID.
		/// </summary>
		public void Set(int index, int id, long inventoryid = -1)
		{
			diverIndex			= index;
			diverID				= id;
			diverInventoryID	= inventoryid;
		}
	}

	/// <summary>
	/// Master-data ID the base turns into. A value of 0 or less makes the result steps skip their
	/// drawing.
	/// </summary>
	public int					evolveDiverID;
	/// <summary>
	/// Money needed for the evolve, compared with SaveData.Data.Money by isMoney.
	/// </summary>
	public int					evolveCost;
	/// <summary>
	/// Frame counter for the timed animation steps. It is set to 150 for ResultWait and 200 for
	/// Result2Wait, and event-screen touches force it to 0.
	/// </summary>
	public int					evolve_count;

	/// <summary>
	/// Snapshot of the base diver's overlap count and three promote values, taken just before the
	/// request is sent. The parameter-promotion result profile is built from these, not from server
	/// data.
	/// </summary>
	public int					prevBaseDiverOverlap;
	public int					prevBaseDiverParam1;
	public int					prevBaseDiverParam2;
	public int					prevBaseDiverParam3;

	/// <summary>
	/// Inventory ID of the base diver; refreshed before each request and read back by
	/// GetSkillLevel.
	/// </summary>
	private int					baseInventory;
	
	GameObject					faceIcon;
	GameObject					faceIconS;
	GameObject		evolveEventObj;
	GameObject		diverProfile;
	public List<GameObject>		divers				= new List<GameObject>();		// ユーザーの所持ダイバー
	/// <summary>
	/// Save-data diver indexes in list order, rebuilt by the inventory helper in Start,
	/// InitEvolveBaseSelect and CallBackDiverSelect.
	/// </summary>
	public List<int>			diversID			= new List<int>();
	public List<MaterialInfo>	materials			= new List<MaterialInfo>();		// （進化）素材となるダイバーindexの配列 baseにはなっていない船。diverIndexが-1の場合は空いている

	/// <summary>
	/// Master-data IDs of the materials actually sent, in slot order; they size and fill the
	/// material icons in the animation.
	/// </summary>
	public List<int>			materials_event		= new List<int>();
	/// <summary>
	/// Chooses which profile InitEvolveDetail builds: true shows the base as it is, false shows the
	/// evolved form. It also makes callBackDetail save.
	/// </summary>
	private bool				bBeforeProfile		= false;

	int		ErrorID;
	/// <summary>
	/// Actions for popup buttons 0 and 1. InitErrorPopup rebuilds them whenever a popup opens, and
	/// UpdateErrorPopup runs the chosen one.
	/// </summary>
	System.Action	actionButton0 = null;
	System.Action	actionButton1 = null;
	/// <summary>
	/// Which error popup button was pressed, as an offset from BUTTON0.
	/// </summary>
	int		ErrorSelect;
	/// <summary>
	/// Master-data ID of the base diver, set in InitEvolveBaseCheck and read by the request, event
	/// and result steps.
	/// </summary>
	public int baseDiverID			= -1;
	/// <summary>
	/// Position of the base in diversID; -1 while no base is chosen.
	/// </summary>
	public int baseIndex			= -1;


	/// <summary>
	/// Required material IDs for parameter-promotion evolution, filled in InitEvolveBaseCheck and
	/// tested by isEvolveGemCheckOk.
	/// </summary>
	private int[]				evolve_gem_card;

	float scrollNowPosY = 0;
	/// <summary>
	/// True only between an event-screen button callback and the end of the next Update, which
	/// clears it.
	/// </summary>
	bool isTouch = false;


	/// <summary>
	/// OD skills unlocked by the last normal evolve. Step 4 of the check screen copies them from
	/// the server response, and ResultODSkill shows them.
	/// </summary>
	List<int> releaseOverDiveSkillId = new List<int>();
	bool isCustomSkillRelease = false;

	#region UI
	[SerializeField]
	private GameObject _preFabFaceIcon;
	#endregion UI

	private UIScrollView scrollView;
	private UIWidget widget;
	//--------------

	int		grid_x				= 5;//1列に並べる個数
	float	grid_dx				= 120;
	float	grid_dy				= -150;
	float	grid_sx				= -256;
	float	grid_sy				= -80;

	// パーティ編集画面で選択されているダイバー
	[HideInInspector]
	[UnityEngine.SerializeField]
	public static int BaseDiverIndex		= -1;

	// 前回メニューで色々
	[HideInInspector]
	[UnityEngine.SerializeField]
	public static int BaseDiverIndexPrevMenu	= -1;
	//---------------------------------------------
	// Awake() : 依存解決
	//---------------------------------------------
	void Awake()
	{
		// Puts the machine at BASE_SELECT step 0 with no base and no cost before Start picks the
		// real first screen.
		Seq			= 0;
		SubSeq		= 0;
		WaitCount	= 0;
		baseIndex	= -1;
		evolveDiverID	= 0;
		evolveCost		= 0;

		// Five entries to match the five slot buttons. Entries never written keep 0, which
		// isEvolveGemCheckOk and setMaterialIcon treat as an unused slot.
		evolve_gem_card	= new int[5];
	}
	
	//---------------------------------------------
	// Start() : 初期化
	//---------------------------------------------
	void Start()
	{
		// Loads the two face icon prefabs, then chooses the first screen. When another menu left a
		// diver in BaseDiverIndex, the default diver list is built and searched for that save
		// index. A match makes it the base and opens the check screen directly; otherwise the
		// selection list opens.
		faceIcon				= Resources.Load( "menu/menu_common/faceicon_for_list_v2" ) as GameObject;
		faceIconS				= Resources.Load( "menu/menu_common/faceicon_for_list_simple" ) as GameObject;

		baseIndex				= -1;

		if ( BaseDiverIndex != -1 )
		{
			diversID.Clear();
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.setDefaultDiverList(diversID);
			// baseIndex becomes the list position, not the save index: with diversID {7, 3, 9} and
			// BaseDiverIndex 3, baseIndex is 1.
			for(int i=0; i<diversID.Count; i++)
			{
				if ( diversID[i] == BaseDiverIndex )
				{
					baseIndex			= i;
					break;
				}
			}
		}

		if ( baseIndex != -1 )
		{
			ChangeScreen( "base_check" );
		}
		else
		{
			ChangeScreen( "base_select" );
		}

		
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverCategoryFilter();
	}
	
	//---------------------------------------------
	// Update() : メインループ
	//---------------------------------------------
	void Update()
	{	
		// Runs one step of the current screen's handler each frame. SORT and END have no handler,
		// so the machine idles there until something else changes Seq.
		switch(Seq){
		case((int)EVOLVE_SEQ.WAITE):
			// The decrement comes before the test, so a count of N keeps the machine parked for
			// N+1 Updates; SetWait(EVENT, 6) returns to EVENT on the seventh.
			if ( (WaitCount-=1) < 0 )
			{
				Seq            = BackSeq;
				WaitCount      = 0;
			}
			break;
		case((int)EVOLVE_SEQ.ERROR):
			UpdateErrorPopup();
			break;
		case((int)EVOLVE_SEQ.BASE_SELECT):
			UpdateEvolveBaseSelect();
			break;
		case((int)EVOLVE_SEQ.BASE_CHECK):
			UpdateEvolveBaseCheck();
			break;
		case((int)EVOLVE_SEQ.DETAIL):
			UpdateEvolveDetail();
			break;
		case((int)EVOLVE_SEQ.BASE_CHECK_MULTI):
			UpdateEvolveBaseMultiCheck();
			break;
		case((int)EVOLVE_SEQ.EVENT):
			UpdateEvolveEvent();
			break;
		case((int)EVOLVE_SEQ.RESULT):
			UpdateEvolveResult();
			break;
		case((int)EVOLVE_SEQ.SORT):
			break;
		}

		// Cleared every frame, so Result2Wait only sees a touch reported since the previous
		// Update.
		isTouch = false;
	}

	//---------------------------------------------
	// ErrorPopup
	//---------------------------------------------
	private void UpdateErrorPopup()
	{
		// Step 0 locks the menu and builds the popup, which advances to step 1. Step 1 waits for
		// selectCallback to record the button, close the popup, wait 20 frames and advance. Step 2
		// unlocks the menu and runs the chosen action; each stored action moves Seq or SubSeq, so
		// step 2 does not repeat.
		switch ( SubSeq ) {
		case 0:
			Menu.Instance.IsLock    = true;
			InitErrorPopup();
			break;
		case 1:
			// ボタンを待つ
			break;
		case 2:
			Menu.Instance.IsLock    = false;
			switch ( ErrorSelect ) {
			case 0:
				if ( actionButton0 != null ) {
					actionButton0();
				}
				break;
			case 1:
				if ( actionButton1 != null ) {
					actionButton1();
				}
				break;
			}
			break;
		}
	}

	//---------------------------------------------
	// InitErrorPopup() :
	//---------------------------------------------
	private void InitErrorPopup()
	{
		// Opens the common popup for ErrorID and finds its clone beside this object. It fills the
		// title and text from the "menu" message table, stores the two button actions, and binds
		// each popup button to selectCallback with BUTTON0 or BUTTON1 as its param.
		GameObject errorPopup = null;
		ErrorSelect = 0;
		actionButton0 = null;
		actionButton1 = null;
		switch ( ErrorID ) {
		case (int)ERROR_ID.EVOLVE_PARTY_COST_OVER:
		case (int)ERROR_ID.EVOLVE_LOCK_ITEM:
			Menu.MenuSubRoot.OpenPopup((int)MenuDefine.CommonPopupType.TYPE_2BTN);
			errorPopup = gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
			break;
		case (int)ERROR_ID.NETWORK_ERROR:
		default:
			Menu.MenuSubRoot.OpenPopup((int)MenuDefine.CommonPopupType.ERROR);
			errorPopup = gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
			break;
		}
		switch ( ErrorID ) {
		case (int)ERROR_ID.EVOLVE_PARTY_COST_OVER:
			MenuUtil.LabelText( errorPopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ev_party_cost_over_title" ) );
			MenuUtil.LabelText( errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ev_party_cost_over_text" ) );
			// Button 0 in both two-button popups returns to the check screen's idle step 1 without
			// sending anything.
			actionButton0 = () => { Seq = (int)EVOLVE_SEQ.BASE_CHECK; SubSeq = 1; };
			// selectCallback tests party cost before the lock, so confirming a party-cost overrun
			// checks locks again here. A locked base or material chains into the lock popup;
			// otherwise step 2 sends the evolve request.
			actionButton1 = () => {
				bool bUnLockOk = isUnLockCheckOk();
				if (!bUnLockOk) {
					callErrorPopup( (int)ERROR_ID.EVOLVE_LOCK_ITEM );
				} else {
					Seq = (int)EVOLVE_SEQ.BASE_CHECK;
					SubSeq = 2;
				}
			};
			break;
		case (int)ERROR_ID.EVOLVE_LOCK_ITEM:
			MenuUtil.LabelText( errorPopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ev_lock_item_title" ) );
			MenuUtil.LabelText( errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ev_lock_item_text" ) );
			actionButton0 = () => { Seq = (int)EVOLVE_SEQ.BASE_CHECK; SubSeq = 1; };
			// Confirming the lock popup goes to step 2, which sends the evolve request.
			actionButton1 = () => { Seq = (int)EVOLVE_SEQ.BASE_CHECK; SubSeq = 2; };
			break;
		case (int)ERROR_ID.NETWORK_ERROR:
		default:
			// エラー表示
			MenuUtil.LabelText( errorPopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "pr_error_net_title" ) );
			string message = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "pr_error_net_txt" ) );
			MenuUtil.LabelText( errorPopup, "pos/txt", message );
			// Both network-error actions return to idle step 1, because the one-button popup only
			// reports BUTTON0.
			actionButton0 = () => { Seq = (int)EVOLVE_SEQ.BASE_CHECK; SubSeq = 1; };
			actionButton1 = () => { Seq = (int)EVOLVE_SEQ.BASE_CHECK; SubSeq = 1; };
			break;
		}

		switch ( ErrorID ) {
		case (int)ERROR_ID.EVOLVE_PARTY_COST_OVER:
			// "pos/btn_no" reports BUTTON0 and "pos/btn_yes" reports BUTTON1, which is how
			// ErrorSelect 0 and 1 line up with actionButton0 and actionButton1.
			ButtonObject NoButton = errorPopup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
			if (NoButton != null) {
				NoButton.callBackParam	= (int)MenuDefine.CommonPopupResult.BUTTON0;
				NoButton.callBack		= selectCallback;
			}
			NoButton = errorPopup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
			if (NoButton != null) {
				NoButton.callBackParam	= (int)MenuDefine.CommonPopupResult.BUTTON1;
				NoButton.callBack		= selectCallback;
			}
			break;
		case (int)ERROR_ID.EVOLVE_LOCK_ITEM:
			ButtonObject LockNoButton = errorPopup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
			if (LockNoButton != null) {
				LockNoButton.callBackParam	= (int)MenuDefine.CommonPopupResult.BUTTON0;
				LockNoButton.callBack		= selectCallback;
			}
			LockNoButton = errorPopup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
			if (LockNoButton != null) {
				LockNoButton.callBackParam	= (int)MenuDefine.CommonPopupResult.BUTTON1;
				LockNoButton.callBack		= selectCallback;
			}
			break;
		case (int)ERROR_ID.NETWORK_ERROR:
		default:
			ButtonObject okButton = errorPopup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if (okButton != null) {
				okButton.callBackParam	= (int)MenuDefine.CommonPopupResult.BUTTON0;
				okButton.callBack		= selectCallback;
			}
			break;
		}
		// Moves to step 1 so UpdateErrorPopup waits instead of building the popup again.
		SubSeq++;
	}

	//---------------------------------------------
	// callErrorPopup() :
	//---------------------------------------------
	private void callErrorPopup( int error_id )
	{
		// Only records the error kind and switches Seq; UpdateErrorPopup builds the popup itself
		// on the next Update.
		ErrorID			= error_id;
		Seq				= (int)EVOLVE_SEQ.ERROR;
		SubSeq			= 0;
	}

	//---------------------------------------------
	// UpdateEvolveBaseSelect() :
	//---------------------------------------------
	private void UpdateEvolveBaseSelect()
	{
		// Step 0 retries setup until the screen is up. Step 1 idles while CallBackDiverSelect and
		// the sort and back buttons drive the flow.
		switch ( SubSeq ) 
		{
		case 0:
			InitEvolveBaseSelect();
			break;
		case 1:
			break;
		}
	}

	// 
	private void InitEvolveBaseSelect()
	{
		// Returns without advancing SubSeq while this screen's sub-menu task is not yet running,
		// so setup is retried every frame until the screen exists.
		if ( !isScreen("base_select") ) {
			return;
		}

		GameObject menu_obj;
		menu_obj		= gameObject.transform.Find("../diver_select(Clone)").gameObject;

		MenuDiverSelect  diver_select_menu = menu_obj.GetComponent<MenuDiverSelect>();

		GameObject scrObj		= diver_select_menu.getScrollViewObject();
		GameObject grdObj		= diver_select_menu.getScrollGridObject();

		widget			        = diver_select_menu.getWidget();
		scrollView		        = diver_select_menu.getScrollView();

		diver_select_menu.setPageTitle( MenuDiverType.Evolve);

		diver_select_menu.setSortButton( selectCallback,  (int)MenuDefine.EvolveSelectButton.SORT );
		diver_select_menu.setBackButton( selectCallback,  (int)MenuDefine.DiverSelectButtonVal.RETURN );

		// Drops the previous base and list before the inventory helper refills diversID for this
		// screen.
		baseIndex = -1;
		diversID.Clear();

		releaseDiverList();

		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.EVOLVE;
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(diversID);

		MenuDiverScrollView menuDiverScroll = Menu.MenuSubRoot.DiverScrollView;
		menuDiverScroll.Show(true);
		// Tapping a diver in the shared scroll view calls CallBackDiverSelect with that diver's
		// inventory ID.
		menuDiverScroll.InitDiverListWithIndexList(Constant.MENU_DIVER_SCROLL.EVOLVE_BASE_SELECT, CallBackDiverSelect, null, null);
		menuDiverScroll.UpdateScrollViewWithDiverList(true);

		// Drops material slots left over from any earlier base.
		materials.Clear();		

		SubSeq++;
	}

	/// <summary>
	/// Looks up the tapped diver by inventory ID, rebuilds diversID in default order and finds the
	/// diver's position there. Only a diver that can evolve normally or by gem evolution becomes
	/// the base; other taps do nothing. BaseDiverIndex is cleared so Back later returns to this
	/// list instead of another menu.
	/// </summary>
	public	void CallBackDiverSelect( int iid )
	{
		// 合体できるか
		SaveData.DiverInfo	diverInfo = SaveData.GetDiverInfoDiverInventoryId(iid);
		int inventoryID = diverInfo.InventoryDID;

		// The position is looked up in the list rebuilt here, since baseIndex is later used
		// against diversID as it stands after this call.
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.setDefaultDiverList(diversID);

		int diverindex	= getIndexFromInventoryID(inventoryID);
		if ( isEvolve(diversID[diverindex]) || isGemEvolve(diversID[diverindex]) ) {
			BaseDiverIndex		= -1;
			baseIndex			= diverindex;

			ChangeScreen( "base_check" );
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
		}
	}
	//---------------------------------------------
	// UpdateEvolveBaseCheck() :
	//---------------------------------------------
	private void UpdateEvolveBaseCheck()
	{
		// Step 0 builds the screen and step 1 idles until OK passes every check in selectCallback
		// or a popup action jumps to 2. Step 2 sends the evolve request, step 3 waits for the
		// reply, and step 4 takes the unlocked-skill data and opens the animation.
		switch ( SubSeq ) 
		{
		case 0:
			InitEvolveBaseCheck();
			break;
		case 1:
			break;
		case 2:
			// （進化）情報をサーバからクライアントへ
			initServerClientEvolve();
			break;
		case 3:
			// （進化）情報をサーバからクライアントへ
			waitServerClientEvolve();
			break;
		case 4:
			// Cleared first, so a parameter-promotion evolve, whose response is not read here,
			// shows no skill popup.
			releaseOverDiveSkillId = new List<int>();
			isCustomSkillRelease = false;
			DiversData.DiverData baseDiverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverID];
			// 交配進化なら設定されてない
			if (baseDiverData.param_promote_evolve_flag != (int)Constant.MENU_OVER_DIVE_SKILL.RANK_TRUE)
			{
				releaseOverDiveSkillId = SCAPI_DiverEvolve.Data.RELEASE_OD_SKILL_ID;
				isCustomSkillRelease = SCAPI_DiverEvolve.Data.IS_CUSTOM_SKILL_RELEASE;
			}

			// Releases the button lock taken when the request was sent.
			Menu.Instance.WaitButtonLock( false );
			ChangeScreen( "event" );


			break;
		}
	}

	// 
	private void InitEvolveBaseCheck()
	{
		// Wires the four buttons, then for a chosen base fills the material slots, the before and
		// after portraits, the level pips, the money and price labels and the gray overlay on OK.
		// Parameter-promotion bases take ID, cost and materials from param_promote_* and
		// evolve_gem_card; other bases use evolve_id, evolve_cost and evolve_card. Like the other
		// Init steps, it retries until its screen is up.
		if ( !isScreen("base_check") ) {
			return;
		}

	    GameObject menu_obj;
		menu_obj	= gameObject.transform.Find("../evolve_check(Clone)").gameObject;

		ButtonObject backButton = menu_obj.transform.Find("btn_back").GetComponent<ButtonObject>();
		if ( backButton != null ) {
			backButton.callBackParam		= (int)MenuDefine.EvolveCheckButton.BACK;
			backButton.callBack				= selectCallback;
			backButton.enableBack();
		}
		ButtonObject okButton = menu_obj.transform.Find("btn_ok").GetComponent<ButtonObject>();
		if ( okButton != null ) {
			okButton.callBackParam			= (int)MenuDefine.EvolveCheckButton.OK;
			okButton.callBack				= selectCallback;
		}
		ButtonObject detailButton = menu_obj.transform.Find("btn_detail").GetComponent<ButtonObject>();
		if ( detailButton != null ) {
			detailButton.callBackParam			= (int)MenuDefine.EvolveCheckButton.SKILL_DETAIL;
			detailButton.callBack				= selectCallback;
		}
		ButtonObject beforeDetailButton = menu_obj.transform.Find("btn_detail_before").GetComponent<ButtonObject>();
		if ( beforeDetailButton != null ) {
			beforeDetailButton.callBackParam			= (int)MenuDefine.EvolveCheckButton.SKILL_DETAIL_BEFORE;
			beforeDetailButton.callBack					= selectCallback;
		}
		// Without a base the buttons are still wired, but nothing else is drawn.
		if ( baseIndex == -1 ) {
			return;
		}
		SaveData.DiverInfo			baseDiverInfo	= SaveData.GetDiverInfoIndex(diversID[baseIndex]);
		DiversData.DiverData        baseDiverData   = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverInfo.DiverID];
		baseDiverID = baseDiverInfo.DiverID;

		if (baseDiverData.param_promote_evolve_flag == (int)Constant.MENU_OVER_DIVE_SKILL.RANK_TRUE)
		{

			// 進化後のダイバーID
			evolveDiverID	= baseDiverData.param_promote_evolve_id;
			// 必要な御損
			evolveCost		= baseDiverData.param_promote_evolve_cost;

			// Slots 0 to 3 each require another copy of the base's own master ID, and slot 4 keeps
			// its zero. A base with ID 205 gives {205, 205, 205, 205, 0}.
			for (int i = 0; i < 4; ++i)
			{
				evolve_gem_card[i] = baseDiverInfo.DiverID;

			}
			// setEvolveMaterial appends, so the list is cleared first. Slot i must end up at
			// materials[i], because the checks index by slot.
			materials.Clear();
			// （進化）自分が１体必要
			for(int i=0; i<5; i++)
			{
				setEvolveMaterial( i, evolve_gem_card[i] );
			}

			// Portrait textures are named "chB_" plus the image ID padded to four digits, so image
			// 37 loads "chB_0037".
			MenuUtil.TextureASync( menu_obj, "diver_images/before/diver_tex", "chB_" + string.Format( "{0:D4}", baseDiverData.image_id), null, ".png" );
			setEvolveStatus( menu_obj, baseDiverInfo.DiverID, false);

			if ( baseDiverData.param_promote_evolve_id > 0 ) 
			{
				DiversData.DiverData afterDiverData   = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverData.param_promote_evolve_id];
				MenuUtil.TextureASync( menu_obj, "diver_images/after/diver_tex", "chB_" + string.Format( "{0:D4}", afterDiverData.image_id), null, ".png" );
				MenuUtil.TextureASync( menu_obj, "diver_images/after/after_mask/diver_tex_mask", "chB_" + string.Format( "{0:D4}", afterDiverData.image_id), null, ".png" );
				// The after-portrait mask is shown when SaveData.CheckNewDiverID reports the
				// evolved ID.
				MenuUtil.Active( menu_obj, "diver_images/after/after_mask", SaveData.CheckNewDiverID( baseDiverData.param_promote_evolve_id ) ? true : false );
				setEvolveStatus( menu_obj, baseDiverData.param_promote_evolve_id, true );
			}


			for(int i=0; i<materials.Count; i++)
			{
				if ( materials[i].diverIndex == -1 )
				{
					continue;
				}
				int inventoryID = SaveData.DiverIndexToInventoryID( diversID[materials[i].diverIndex] );
			}
			baseInventory = SaveData.DiverIndexToInventoryID( diversID[baseIndex] );
			// 素材ダイバーアイコン
			for(int i=0; i<5; i++)
			{
				if ( i < materials.Count ) {
					setMaterialIcon( menu_obj, i, materials[i], true );
				} else {
					setMaterialIcon( menu_obj, i, null, false );
				}
				
			}
			for(int i=0; i<5; i++)
			{
				string tapName	= string.Format("material_select/faceicon_tree/faceicon_connect_{0}", i+1);
				Transform t		= menu_obj.transform.Find( tapName );

				if ( t ) {
					backButton = menu_obj.transform.Find( tapName ).GetComponent<ButtonObject>();
					if ( backButton != null ) {
						// Slot i reports MATERIAL_ST + i (1004 to 1008) to selectCallbackTap,
						// which opens that slot's profile.
						backButton.callBackParam			= (int)EVOLVE_SEQ.MATERIAL_ST + i;
						backButton.callBack					= selectCallbackTap;
						backButton.callBackTap				= selectCallbackTap;
					}
				}
			}

			// OK is covered by the gray overlay when a required slot is empty or money is short.
			MenuUtil.LabelText( menu_obj, "money/money_value", SaveData.Data.Money.ToString() );
			MenuUtil.LabelText( menu_obj, "btn_ok/pos/gousei_price", evolveCost.ToString() );
			{
				bool	bMaterialErr	= false;
				if ( !isEvolveGemCheckOk(diversID[baseIndex]) ) {
					bMaterialErr	= true;
				}

				if ( bMaterialErr || !isMoney() ) {
					MenuUtil.Active( menu_obj, "btn_ok/pos/btn_ok_mat_gray", true );
					if ( bMaterialErr ) {
						MenuUtil.Active( menu_obj, "material_select/info_txt", true );
						MenuUtil.LabelText( menu_obj, "material_select/info_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "er_title" ) );	// 素材が足りない
					}
					MenuUtil.Active( menu_obj, "material_select/info_txt", isMoney() ? true : false );
				}
				else 
				{
					MenuUtil.Active( menu_obj, "btn_ok/pos/btn_ok_mat_gray", false );
					MenuUtil.Active( menu_obj, "material_select/info_txt", false );
					MenuUtil.Active( menu_obj, "material_select/use_diver", false );
				}
			}
		}
		else
		{
			
			// 進化後のダイバーID
			evolveDiverID	= baseDiverData.evolve_id;
			// 必要な御損
			evolveCost		= baseDiverData.evolve_cost;

			materials.Clear();

			// （進化）自分が１体必要
			for(int i=0; i<5; i++)
			{
				// Each slot's required master ID comes from the base's evolve_card; a 0 entry
				// leaves the slot unused.
				setEvolveMaterial( i, baseDiverData.evolve_card[i] );
			}

			MenuUtil.TextureASync( menu_obj, "diver_images/before/diver_tex", "chB_" + string.Format( "{0:D4}", baseDiverData.image_id), null, ".png" );
			setEvolveStatus( menu_obj, baseDiverInfo.DiverID, false);

			if ( baseDiverData.evolve_id > 0 ) 
			{
				DiversData.DiverData afterDiverData   = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverData.evolve_id];
				MenuUtil.TextureASync( menu_obj, "diver_images/after/diver_tex", "chB_" + string.Format( "{0:D4}", afterDiverData.image_id), null, ".png" );
				MenuUtil.TextureASync( menu_obj, "diver_images/after/after_mask/diver_tex_mask", "chB_" + string.Format( "{0:D4}", afterDiverData.image_id), null, ".png" );
				MenuUtil.Active( menu_obj, "diver_images/after/after_mask", SaveData.CheckNewDiverID( baseDiverData.evolve_id ) ? true : false );
				setEvolveStatus( menu_obj, baseDiverData.evolve_id, true );
			}


			for(int i=0; i<materials.Count; i++)
			{
				if ( materials[i].diverIndex == -1 )
				{
					continue;
				}
				int inventoryID = SaveData.DiverIndexToInventoryID( diversID[materials[i].diverIndex] );
			}
			baseInventory = SaveData.DiverIndexToInventoryID( diversID[baseIndex] );
			// 素材ダイバーアイコン
			for(int i=0; i<5; i++)
			{
				if ( i < materials.Count ) {
					setMaterialIcon( menu_obj, i, materials[i], true );
				} else {
					setMaterialIcon( menu_obj, i, null, false );
				}
				
			}
			for(int i=0; i<5; i++)
			{
				string tapName	= string.Format("material_select/faceicon_tree/faceicon_connect_{0}", i+1);
				backButton = menu_obj.transform.Find( tapName ).GetComponent<ButtonObject>();
				if ( backButton != null ) {
					backButton.callBackParam			= (int)EVOLVE_SEQ.MATERIAL_ST + i;
					backButton.callBack					= selectCallbackTap;
					backButton.callBackTap				= selectCallbackTap;
				}
			}

			MenuUtil.LabelText( menu_obj, "money/money_value", SaveData.Data.Money.ToString() );
			MenuUtil.LabelText( menu_obj, "btn_ok/pos/gousei_price", evolveCost.ToString() );
			{
				bool	bMaterialErr	= false;				// 素材ダブリ
				bool	bMaterialNo		= false;				// 素材不足
				if ( !isEvolveCheckOk(diversID[baseIndex]) ) {
					bMaterialNo		= true;
				}

				if ( bMaterialNo || bMaterialErr || !isMoney() ) {
					MenuUtil.Active( menu_obj, "btn_ok/pos/btn_ok_mat_gray", true );
					if ( bMaterialNo ) {
						MenuUtil.Active( menu_obj, "material_select/info_txt", true );
						MenuUtil.LabelText( menu_obj, "material_select/info_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "er_title" ) );	// 素材が足りない
					}
					MenuUtil.Active( menu_obj, "material_select/use_diver", bMaterialErr ? true : false );
					MenuUtil.Active( menu_obj, "material_select/info_txt", isMoney() ? true : false );
				}
				else 
				{
					MenuUtil.Active( menu_obj, "btn_ok/pos/btn_ok_mat_gray", false );
					MenuUtil.Active( menu_obj, "material_select/info_txt", false );
					MenuUtil.Active( menu_obj, "material_select/use_diver", false );
				}
			}
		}
		SubSeq++;
	}

	/// <summary>
	/// Draws up to eight evolution-stage pips and lights the one at evolve_num_status. Before the
	/// evolve the pips fill from the left; after it they fill from the right. With evolve_num 3 and
	/// status 2, the before view shows lv_01 to lv_03 with lv_02 lit, and the after view shows
	/// lv_06 to lv_08 with lv_07 lit, since 7 − (8 − 3) = 2. An evolve_num of 0 hides the group.
	/// </summary>
	private void setEvolveStatus( GameObject obj, int diverID, bool bAfter)
	{
		DiversData.DiverData        divData   = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverID];
		string target;
		if ( !bAfter ) {
			target = string.Format("diver_images/evolve_lv_before");
		}
		else {
			target = string.Format("diver_images/evolve_lv_after");
		}
		if ( divData.evolve_num == 0 ) {
			MenuUtil.Active( obj, target, false );
			return;
		} else {
			MenuUtil.Active( obj, target, true );
		}

		if ( !bAfter ) {
			for(int i=1; i<=8; i++)
			{
				string levelPath = target + string.Format("/lv_{0:D2}",i);
				if ( i <= divData.evolve_num ) {
					MenuUtil.Active( obj, levelPath, true );

					if ( i == divData.evolve_num_status ) {
						MenuUtil.Active( obj, levelPath+"/on", true );
						MenuUtil.Active( obj, levelPath+"/off", false );
					} else {
						MenuUtil.Active( obj, levelPath+"/on", false );
						MenuUtil.Active( obj, levelPath+"/off", true );
					}
				}
				else
				{
					MenuUtil.Active( obj, levelPath, false );
				}
			}
		}
		else
		{
			for(int i=1; i<=8; i++)
			{
				string levelPath = target + string.Format("/lv_{0:D2}",i);
				if ( i > 8-divData.evolve_num ) {
					MenuUtil.Active( obj, levelPath, true );

					if ( (i - (8 - divData.evolve_num)) == divData.evolve_num_status ) {
						MenuUtil.Active( obj, levelPath+"/on", true );
						MenuUtil.Active( obj, levelPath+"/off", false );
					} else {
						MenuUtil.Active( obj, levelPath+"/on", false );
						MenuUtil.Active( obj, levelPath+"/off", true );
					}
				}
				else
				{
					MenuUtil.Active( obj, levelPath, false );
				}
			}
		}

	}

	/// <summary>
	/// Draws slot index (0 to 4) into faceicon_connect_{index+1}. It reuses the slot's first child
	/// when one exists and otherwise adds _preFabFaceIcon, so repeated rebuilds do not stack icons.
	/// A null slot or a diver ID of 0 draws nothing.
	/// </summary>
	private void setMaterialIcon( GameObject obj, int index, MaterialInfo minfo, bool active )
	{
		string target	= string.Format( "material_select/faceicon_tree/faceicon_connect_{0}", index+1 );
		if (minfo == null || minfo.diverID == 0)
		{
			active = false;
		}
		else if ( minfo != null && active )
		{
			GameObject material_icon;
			if (0 < obj.transform.Find(target).childCount)
			{
				material_icon = obj.transform.Find(target).GetChild(0).gameObject;
			}
			else
			{
				material_icon		= NGUITools.AddChild( obj.transform.Find( target ).gameObject, _preFabFaceIcon);
			}
			

			DiversData.DiverData divData			= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[minfo.diverID];

			MenuFaceIcon faceIcon = material_icon.GetComponent<MenuFaceIcon>();
			if ( faceIcon ) {
				faceIcon.SetFaceIconDiverID( minfo.diverID );
				faceIcon.DisableSubject();

				// No owned copy was assigned, so the icon shows the required diver marked as not
				// usable.
				if ( minfo.diverIndex == -1 ) {
					faceIcon.SetActiveNotUse(true);
				}
				else if ( minfo.diverInventoryID != -1 ) {
					// For an assigned copy, the lock badge and the not-usable mark both follow the
					// diver's lock flag; a locked diver also fails isUnLockCheckOk.
					SaveData.DiverInfo	diverInfo = SaveData.GetDiverInfoDiverInventoryId(minfo.diverInventoryID);

					faceIcon.SetActiveLock(diverInfo.bLock);
					faceIcon.SetActiveNotUse(diverInfo.bLock);
				}
			}
		}
	}


	//---------------------------------------------
	// （進化）情報をサーバからクライアントへ
	// ------------------------------------------
	private void initServerClientEvolve()
	{
		// With a connection, gathers the inventory IDs of the assigned materials and their master
		// IDs for the animation, skipping empty slots. It snapshots the base's overlap and promote
		// values, then sends DIVER_EVOLVE, or DIVER_EVOLVE_PARAMETER for parameter promotion.
		if ( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
		{
			materials_event.Clear();

			// Re-read here so the request and GetSkillLevel use the base's current inventory ID.
			baseInventory = SaveData.DiverIndexToInventoryID( diversID[baseIndex] );

			List<int>  materialInventoryId = new List<int>() ;
			// （進化）情報をサーバからクライアントへ
			for(int i=0; i<materials.Count; i++)
			{
				if ( materials[i].diverIndex == -1 )
				{
					continue;
				}
				int inventoryID = SaveData.DiverIndexToInventoryID( diversID[materials[i].diverIndex] );
				materialInventoryId.Add( inventoryID );

				SaveData.DiverInfo	materialDiverInfo = SaveData.GetDiverInfoIndex(diversID[materials[i].diverIndex]);
				materials_event.Add(materialDiverInfo.DiverID);

			}
			SaveData.DiverInfo	diverInfo = SaveData.GetDiverInfoIndex(diversID[baseIndex]);
			// Snapshot taken before the request; the parameter-promotion result profile is shown
			// from these values.
			prevBaseDiverOverlap = diverInfo.overlap_count;
			prevBaseDiverParam1 = diverInfo.diver_life_promote;
			prevBaseDiverParam2 = diverInfo.diver_attack_promote;
			prevBaseDiverParam3 = diverInfo.diver_heal_promote;

			DiversData.DiverData        diverData   = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
			if (diverData.param_promote_evolve_flag != (int)Constant.MENU_OVER_DIVE_SKILL.RANK_TRUE)
			{
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_EVOLVE, baseInventory, materialInventoryId);
			}
			else
			{
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_EVOLVE_PARAMETER, baseInventory, materialInventoryId);
			}

		}
		// Taken even without a connection. It is released in UpdateEvolveBaseCheck step 4, just
		// before the event screen opens, or when the request fails.
		Menu.Instance.WaitButtonLock( true );

		SubSeq++;
	}

	private void waitServerClientEvolve()
	{
		// Steps to SubSeq 4 once the client is idle and reports no error; an error opens the
		// network popup instead. Without a connection it steps at once.
		if ( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
		{
			if ( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false )
			{
				if ( SingletonMonoBehaviour<ServerClient>.Instance.IsError() )
				{
					Menu.Instance.WaitButtonLock( false );
					callErrorPopup( (int)ERROR_ID.NETWORK_ERROR );
				}
				else
				{
					SubSeq++;
				}
			}
		}
		else
		{
			SubSeq++;
		}
	}

	//---------------------------------------------
	// UpdateEvolveDetail() : 
	//---------------------------------------------
	private	void UpdateEvolveDetail()
	{
		// Step 0 opens the profile. Step 1 idles until callBackDetail destroys it, waits 30 frames
		// and advances. Step 2 clears the reference and returns to the check screen's idle step,
		// leaving that screen as it was built.
		switch ( SubSeq ) 
		{
		case 0:
			InitEvolveDetail();
			break;
		case 1:
			break;
		case 2:			/** DiverProfile 終了 */
			if ( diverProfile != null ) {
				UnityEngine.Object.Destroy( diverProfile );
				diverProfile = null;
			}

			Seq			= (int)EVOLVE_SEQ.BASE_CHECK;
			SubSeq		= 1;
			break;
		}
	}

	//---------------------------------------------
	// InitEvolveDetail() : 
	//---------------------------------------------
	private void InitEvolveDetail()
	{
		// Builds a profile window under "menu_sub_root". The after view uses a level-1 DiverInfo
		// built from the evolved master data: grow_param bases use param_promote_evolve_id, others
		// evolve_id, and an empty DiverData when neither is set. Promote values and overlap count
		// carry over from the base, and skill level carries over only when the skill ID is
		// positive and unchanged. The before view shows the base's own data.
		GameObject cameraObj = GameObject.Find( "menu_sub_root" );
		GameObject diverProfileWindow = Resources.Load( "diver_profile_window" ) as GameObject;
		GameObject diverProfileObj = NGUITools.AddChild( cameraObj, diverProfileWindow );
		MenuUtil.SetLayer( diverProfileObj, diverProfileWindow );
		diverProfile = diverProfileObj;
		MenuUtil.SetBool(diverProfile, null, "switch", true);
		DiverProfileWindow diverProfileScript = diverProfile.GetComponent<DiverProfileWindow>();

		SaveData.DiverInfo	diverInfo		= SaveData.GetDiverInfoIndex(diversID[baseIndex]);
		DiversData.DiverData     diverData		= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];

		DiverProfile profile = null;
		if ( bBeforeProfile == false )
		{
			// 進化後のプロフィール画面
			DiversData.DiverData evolveData;
			if (diverData.category == "grow_param" && diverData.param_promote_evolve_id > 0) {
				evolveData			= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverData.param_promote_evolve_id];
			} else if ( diverData.evolve_id > 0 ) {
				evolveData			= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverData.evolve_id];
			} else {
				evolveData = new DiversData.DiverData();
			}
			SaveData.DiverInfo	evolveInfo = new SaveData.DiverInfo();

			evolveInfo.Level		= 1;
			evolveInfo.SkillLevel	= 1;
			evolveInfo.DiverID		= evolveData.id;

			evolveInfo.atk			= evolveData.base_attack;
			evolveInfo.heal			= evolveData.base_heal;
			evolveInfo.hp			= evolveData.base_life;

			evolveInfo.diver_life_promote		= diverInfo.diver_life_promote;
			evolveInfo.diver_attack_promote		= diverInfo.diver_attack_promote;
			evolveInfo.diver_heal_promote		= diverInfo.diver_heal_promote;
			evolveInfo.overlap_count			= diverInfo.overlap_count;

			evolveInfo.custom_od_skill_release_count	= evolveData.custom_od_skill_release_count;
			evolveInfo.overDiveSkill					= evolveData.overdiveSkill;
			evolveInfo.customOverDiveSkill				= evolveData.customOverdiveSkill;

			// スキルが変わらない場合
			if ( 0 < evolveData.skill_id && diverData.skill_id == evolveData.skill_id ) {
				evolveInfo.SkillLevel	= diverInfo.SkillLevel;

				diverProfileScript.showSkillInherit();
			}

			profile				= diverProfileScript.makeDiverProfileWithDiverInfoData( evolveInfo, evolveData );
			if ( SaveData.CheckNewDiverID(diverData.evolve_id) ) {
				diverProfileScript.showDiverMask();
			}
		}
		else
		{
			// 進化時のプロフィール画面
			profile			= diverProfileScript.makeDiverProfileWithDiverInfoData( diverInfo, diverData );
		}
		diverProfileScript.initWithDiverProfile( profile );
		diverProfileScript.hideLock();
		diverProfileScript.hideDiverComment();
		diverProfileScript.hideSound();

		diverProfileScript.callBack		= callBackDetail;

		// 他は、進化後を表示する
		if ( bBeforeProfile == false ) {
			// 新規のみ
			if ( SaveData.CheckNewDiverID(diverData.evolve_id) ) {
				diverProfileScript.SetAfterEvolveProfile();
			}
		}

		// SubSeq becomes 1 while the machine waits 31 frames, so the screen resumes in its idle
		// step with input blocked meanwhile.
		SetWait( Seq, 30);
		SubSeq++;
	}

	//---------------------------------------------
	// UpdateEvolveBaseMultiCheck() :
	//---------------------------------------------
	private void UpdateEvolveBaseMultiCheck()
	{
		// Step 0 wires the popup, step 1 idles while its buttons act, and step 2 sends the request
		// through initServerClientEvolve.
		switch ( SubSeq ) 
		{
		case 0:
			InitEvolveBaseMultiCheck();
			break;
		case 1:
			break;
		case 2:
			// （進化）情報をサーバからクライアントへ
			initServerClientEvolve();
			break;
		}
	}

	// 
	private void InitEvolveBaseMultiCheck()
	{
		// The popup created by ChangeScreen receives the base's inventory ID. Yes closes it and
		// starts PopupSuccessEvolve; No closes it and returns to BASE_SELECT.
		baseInventory		= SaveData.DiverIndexToInventoryID(diversID[baseIndex]);

		var popup = MenuSubRoot.MPopup.Object.GetComponent<EvolutionPopup>();
		popup.Initialize(baseInventory);
		popup.OnYesButtonClick = () => {
			MenuSubRoot.MPopup.ClosePopup();
			StartCoroutine(PopupSuccessEvolve());
		};
		popup.OnNoButtonClick = () => {
			MenuSubRoot.MPopup.ClosePopup();
			Seq = (int)MenuEvolveRoot.EVOLVE_SEQ.BASE_SELECT;
		};

		SubSeq++;
	}

	/// <summary>
	/// Waits one frame at a time until no popup is active, then shows a one-button success message.
	/// It restarts the selection screen at step 0 so the list is rebuilt.
	/// </summary>
	private IEnumerator PopupSuccessEvolve()
	{
		while (Menu.MenuSubRoot.IsPopupActive()) {
			yield return null;
		}

		PopupFactory.CommonPopupOneButton(string.Empty, SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "evolve_success_title"), SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "evolve_success_msg"));
		Seq = (int)EVOLVE_SEQ.BASE_SELECT;
		SubSeq = 0;
		yield return null;
	}

	//---------------------------------------------
	// UpdateEvolveEvent() : 
	//---------------------------------------------
	private void UpdateEvolveEvent()
	{
		// Walks evolveEventSubSeq. Most steps end with SetWait, so EVENT is re-entered only after
		// the wait and carries on at the next sub-step. The timeline is a 6-frame pause, 200
		// frames of effect, 60 frames of the new diver and 150 counted here. An optional skill
		// popup follows, then the profile with 20 frames plus a touch, and 20 frames before the
		// data refresh.
		switch ( evolveEventSubSeq )
		{
		case EvolveEvent_SubSeq.Init:
			InitEvolveEvent();
			break;
		case EvolveEvent_SubSeq.Start:
			InitEvolveEventStart();
			break;
		case EvolveEvent_SubSeq.Result:
			InitEvolveEventResult();
			break;
		case EvolveEvent_SubSeq.ResultWait:
			// evolve_count starts at 150 and reaches 120 after 30 frames, when the skill-unlock
			// animation is triggered if any OD skill was released. A touch sets it to 0, which
			// ends this step on the next frame without reaching that check.
			evolve_count--;
			if(evolve_count == 120)
			{
				if(releaseOverDiveSkillId.Count > 0)
				{
					MenuUtil.SetTrigger(evolveEventObj, null, "odskill_get");
				}
			}
			if ( evolve_count <= 0 ) {
				evolveEventSubSeq		= EvolveEvent_SubSeq.ResultODSkill;
				MenuUtil.SetTrigger( evolveEventObj, null, "end" );
			}
			break;
		case EvolveEvent_SubSeq.ResultODSkill:
			// A custom skill release alone also opens the popup, with an empty ID list.
			if(releaseOverDiveSkillId.Count > 0 || isCustomSkillRelease)
			{
				GetOverDiveSkillPopup popup = Menu.MenuSubRoot.OpenGetOverDiveSkillPopup();
				// If the popup cannot be opened this frame, the step stays put and tries again
				// next frame.
				if (popup != null)
				{
					popup.Initialize(releaseOverDiveSkillId, isCustomSkillRelease, () =>
					                 {
						Menu.MenuSubRoot.ClosePopup();
						evolveEventSubSeq		= EvolveEvent_SubSeq.Result2;
					});
					//進化が終わるたびに終了するのでここで初期化
					releaseOverDiveSkillId = new List<int>();
					isCustomSkillRelease = false;
					evolveEventSubSeq		= EvolveEvent_SubSeq.ResultODSkillWait;
				}
			}
			else
			{
				evolveEventSubSeq		= EvolveEvent_SubSeq.Result2;
			}
			break;
		case EvolveEvent_SubSeq.ResultODSkillWait:
			break;

		case EvolveEvent_SubSeq.Result2:
			InitEvolveResult2();
			break;
		case EvolveEvent_SubSeq.Result2Wait:
			evolve_count--;
			// A touch sets evolve_count to 0 and raises isTouch, so the step ends on the next
			// Update that still sees the flag. Without a touch the counter runs down, but nothing
			// happens until one arrives.
			if ( evolve_count <= 0  && isTouch) {
				// エフェクト破棄
				UnityEngine.Object.Destroy( evolveEventObj );

				SetWait( Seq, 20);
				evolveEventSubSeq		= EvolveEvent_SubSeq.GetDiverInfo;
			}
			break;

		case EvolveEvent_SubSeq.GetDiverInfo:
			// Divr List
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
			// Skill List
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CUSTOM_SKILL_LIST);
			// パーティ編成
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_LIST);

			// The three refresh requests are queued in one frame; End waits until the client is
			// idle before leaving.
			evolveEventSubSeq = EvolveEvent_SubSeq.End;
			break;
		case EvolveEvent_SubSeq.End:
			// Once the client is no longer busy, shows the footer again and returns to the
			// selection screen, whose setup rebuilds diversID.
			if ( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false )
			{
				// エラーチェック
				if ( SingletonMonoBehaviour<ServerClient>.Instance.IsError() == true )
				{
				}
				Menu.Instance.ActiveFooter( true );
				ChangeScreen( "base_select" );
			}
			break;
		}
	}

	// 
	private void InitEvolveEvent()
	{
		// Waits until the event sub-menu is running, then pauses 6 frames before the effect
		// starts.
		if ( !isScreen("event") ) {
			return;
		}

		SetWait(Seq, 6);
		evolveEventSubSeq	= EvolveEvent_SubSeq.Start;
	}

	// 
	private void InitEvolveEventStart()
	{
		// Hides the footer and instantiates the evolution effect under the evolve_event clone,
		// stretching its background on 5:8 screens. It sets the material count and icons, starts
		// "play", then waits 200 frames before the result.
		if ( !isScreen("event") ) {
			return;
		}

		Menu.Instance.ActiveFooter( false );

		GameObject evolveUIObj	= gameObject.transform.Find("../evolve_event(Clone)").gameObject;

		evolveEventObj = NGUITools.AddChild( evolveUIObj, Resources.Load("event/prd_evolution") as GameObject );
		if ( evolveEventObj != null ) {
			if ( RootViewController.aspect5x8 ) {
				MenuUtil.WidgetSize( evolveEventObj, "prd_evolution/success_bg/bg_image", RootViewController.fw, RootViewController.fh );
			}

			ButtonObject skipButton = evolveEventObj.transform.Find("btn_skip").GetComponent<ButtonObject>();
			// The skip button is hidden when SaveData.CheckNewDiverID reports the evolved ID.
			if ( SaveData.CheckNewDiverID(evolveDiverID) ) {
				skipButton.gameObject.SetActive(false);
			}
			else
			{
				skipButton.gameObject.SetActive(true);
				// Skip only ends the current WAITE countdown on the next frame; it does not jump
				// sub-steps.
				skipButton.callBack =  (int btnID, int param) => { WaitCount = 0; };
			}
			

			MenuUtil.SetInteger( evolveEventObj, "prd_evolution", "mat_count", materials_event.Count);
			DiversData.DiverData divData			= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverID];
			MenuUtil.TextureASync( evolveEventObj, "prd_evolution/success_main/mat_main", "chB_" + string.Format( "{0:D4}", divData.image_id), null, ".png" );
			// Icons go into mat_01, mat_02 and so on in materials_event order, matching the
			// mat_count given to the animator.
			for(int i=0;i<materials_event.Count; ++i)
			{
				DiversData.DiverData divData_s			= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[materials_event[i]];

				GameObject parent = evolveEventObj.transform.Find("prd_evolution/success_mat/mat_"+ string.Format( "{0:D2}", i+1)).gameObject;
				GameObject material_icon = NGUITools.AddChild(parent, faceIconS);
				if ( null != material_icon ) {

					FaceIconSimpleObject iconScript = material_icon.GetComponent<FaceIconSimpleObject>();
					iconScript.SetFaceIcon(divData_s.image_id);
					iconScript.SetAttribute((ELEMENT)divData_s.attribution);
					iconScript.SetSubAttribute((ELEMENT)divData_s.attribution_sub);
					iconScript.SetRarity(divData_s.rarity);

					// 交配進化用
					if (divData_s.category == "grow_param") {
						MenuUtil.Active( material_icon, "atb_icon", false );
						MenuUtil.SpriteName( material_icon, "rare_frame", "atb_frame_x" );
						var rare_frame = material_icon.transform.Find("rare_frame");
						rare_frame.GetComponent<UIWidget>().depth = 12;
						MenuUtil.SpriteName( material_icon, "atb_frame", "party_whitemat" );
						var atb_frame = material_icon.transform.Find("atb_frame");
						atb_frame.GetComponent<UIWidget>().depth = 10;
						atb_frame.gameObject.GetComponent<UISprite>().color = Color.gray;
					}
				}

			}

			MenuUtil.SetBool(evolveEventObj, "prd_evolution", "play", true);
		}

		SetWait(Seq, 200);
		evolveEventSubSeq	= EvolveEvent_SubSeq.Result;
	}

	/// <summary>
	/// Replaces the effect with result_get_diver showing the evolved diver, passing rarity + 1 to
	/// the animator. A touch on it ends ResultWait early. With no evolved ID nothing is drawn, but
	/// the timers still run.
	/// </summary>
	private void InitEvolveEventResult()
	{
		if ( evolveDiverID > 0 )
		{
			// ダミー
			GameObject parentUi		= gameObject.transform.Find("../evolve_event(Clone)").gameObject;
			UnityEngine.Object.Destroy( evolveEventObj );
			evolveEventObj = null;
			evolveEventObj = NGUITools.AddChild( parentUi, Resources.Load("result/result_get_diver") as GameObject );

			// Result吹き出しは非表示にしておく
			Transform tf = evolveEventObj.transform.Find("quest_result/baloon");
			if( null != tf )
			{
				tf.gameObject.SetActive( false );
			}

			ButtonObject okButton = evolveEventObj.GetComponent<ButtonObject>();
			if ( okButton != null ) {
				okButton.callBackParam			= (int)MenuDefine.EvolveEventButton.TOUCH;
				okButton.callBack				= selectCallback;
			}

			if ( RootViewController.aspect5x8 ) {
				MenuUtil.WidgetSize( evolveEventObj, "black_top", RootViewController.fw, 640 );
				MenuUtil.WidgetSize( evolveEventObj, "black_bottom", RootViewController.fw, 640 );
				MenuUtil.WidgetSize( evolveEventObj, "get_diver_dummy", RootViewController.fw, RootViewController.fh );
				MenuUtil.WidgetSize( evolveEventObj, "get_diver_dummy_tex", RootViewController.fw, RootViewController.fh );
			}

			DiversData.DiverData divData			= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[evolveDiverID];
			MenuUtil.TextureASync( evolveEventObj, "pos/diver", "chB_" + string.Format( "{0:D4}", divData.image_id), null, ".png" );
			MenuUtil.DiverOffset( evolveEventObj, "pos", divData, "diverget" );
			MenuUtil.SetInteger( evolveEventObj, null, "rarity", divData.rarity + 1 );
			MenuUtil.SetBool( evolveEventObj, null, "evolution", true );
			MenuUtil.SetTrigger( evolveEventObj, null, "start" );
		}

		// Sixty frames of WAITE, then ResultWait counts down from 150.
		SetWait(Seq, 60);
		evolve_count						= 150;
		evolveEventSubSeq					= EvolveEvent_SubSeq.ResultWait;
	}

	/// <summary>
	/// Replaces the previous object with a profile window parented to this object. A normal evolve
	/// fills it from the server's NEW_DIVER fields. Parameter promotion uses the evolved ID at
	/// level 1, with the promote values and overlap snapshotted before the request and the skill
	/// level from GetSkillLevel. Either way the evolved ID is recorded as obtained and the save is
	/// written.
	/// </summary>
	private void InitEvolveResult2()
	{

		// ダミー
		if ( evolveEventObj != null ) {
			UnityEngine.Object.Destroy( evolveEventObj );
			evolveEventObj = null;
		}

		if ( evolveDiverID > 0 )
		{
			GameObject obj				= Resources.Load( "diver_profile_window" ) as GameObject;
			evolveEventObj				= NGUITools.AddChild( gameObject, obj );
			MenuUtil.SetLayer( evolveEventObj, obj );
			DiverProfileWindow   result	= evolveEventObj.GetComponent<DiverProfileWindow>();
			result.callBack				= selectCallback;
			result.callBackParam		= (int)MenuDefine.EvolveEventButton.PROFILE;

			DiversData.DiverData        baseDiverData   = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverID];

			SaveData.DiverInfo newDiverInfo = new SaveData.DiverInfo();
			if (baseDiverData.param_promote_evolve_flag != (int)Constant.MENU_OVER_DIVE_SKILL.RANK_TRUE)
			{
				SCAPI_DiverEvolve.DiverEvolve apiData = SCAPI_DiverEvolve.Data;
				newDiverInfo.DiverID = apiData.NEW_DIVER.diver_id;
				newDiverInfo.Level = apiData.NEW_DIVER.diver_level;
				newDiverInfo.Exp = apiData.NEW_DIVER.diver_exp;
				newDiverInfo.SkillLevel = apiData.NEW_DIVER.diver_skill_level;
				// Flag and the three promotion counters are set to 0 here rather than read from
				// the response.
				newDiverInfo.Flag = 0;

				newDiverInfo.hp = apiData.NEW_DIVER.diver_base_life;
				newDiverInfo.atk = apiData.NEW_DIVER.diver_base_attack;
				newDiverInfo.heal = apiData.NEW_DIVER.diver_base_heal;

				newDiverInfo.diver_life_promote = apiData.NEW_DIVER.diver_life_promote;
				newDiverInfo.diver_attack_promote = apiData.NEW_DIVER.diver_attack_promote;
				newDiverInfo.diver_heal_promote = apiData.NEW_DIVER.diver_heal_promote;

				newDiverInfo.diver_param_promote_count = 0;
				newDiverInfo.diver_param_promote_reset_count = 0;
				newDiverInfo.param_promote_limit_count = 0;

				newDiverInfo.overlap_count = apiData.NEW_DIVER.diver_overlap_reinforce_count;
				newDiverInfo.diver_max_level = apiData.NEW_DIVER.diver_max_level;
				newDiverInfo.diver_max_level_over = apiData.NEW_DIVER.diver_max_level_over;
				newDiverInfo.diver_max_level_over_limit = apiData.NEW_DIVER.diver_max_level_over_limit;

				newDiverInfo.custom_od_skill_release_count = apiData.NEW_DIVER.custom_od_skill_release_count;
				newDiverInfo.overDiveSkill = apiData.NEW_DIVER.overdiveSkill;
				newDiverInfo.customOverDiveSkill = apiData.NEW_DIVER.customOverdiveSkill;
			}
			else
			{
				newDiverInfo.DiverID = evolveDiverID;
				// 1で良いかな
				newDiverInfo.Level = 1;
				// セットしておく
				newDiverInfo.diver_life_promote = prevBaseDiverParam1;
				newDiverInfo.diver_attack_promote = prevBaseDiverParam2;
				newDiverInfo.diver_heal_promote = prevBaseDiverParam3;
				// これはセットする＋数値変わってるので
				newDiverInfo.overlap_count = prevBaseDiverOverlap;

				// スキルが引き継ぎ条件にあてはまるか確認
				newDiverInfo.SkillLevel = GetSkillLevel();
			}
			DiversData.DiverData        newDiverData   = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[evolveDiverID];
			DiverProfile diverProfile		= result.makeDiverProfileWithDiverInfoData( newDiverInfo, newDiverData );
			result.initWithDiverProfile( diverProfile );
			result.hideLock();

			SaveData.UpdateGetDiverList( evolveDiverID );
			SaveData.Save();
		}


		// Twenty frames of WAITE, then Result2Wait counts down from 200.
		SetWait(Seq, 20);
		evolve_count						= 200;
		evolveEventSubSeq					= EvolveEvent_SubSeq.Result2Wait;
	}

	//---------------------------------------------
	// UpdateResult() :
	//---------------------------------------------
	private	void UpdateEvolveResult()
	{
		// Step 0 builds the screen; step 1 idles until BACK returns to the selection list.
		switch ( SubSeq ) 
		{
		case 0:
			InitEvolveResult();
			break;
		case 1:
			break;
		}
	}

	// 
	private void InitEvolveResult()
	{
		// Waits for the result screen and removes any leftover effect object, then wires OK. It
		// fills name, skill and leader-skill labels (the "no skill" text when an ID is 0 or less),
		// level 1 and base stats of the evolved master data.
		if ( !isScreen("result") ) {
			return;
		}

		// ダミー
		if ( evolveEventObj != null ) {
			UnityEngine.Object.Destroy( evolveEventObj );
			evolveEventObj = null;
		}


		GameObject menu_obj;
		menu_obj		= gameObject.transform.Find("../evolve_result(Clone)").gameObject;
		ButtonObject okButton = menu_obj.transform.Find("btn_ok").GetComponent<ButtonObject>();
		if ( okButton != null ) {
			okButton.callBackParam			= (int)MenuDefine.EvolveResultButton.BACK;
			okButton.callBack				= selectCallback;
		}

		if ( evolveDiverID <= 0 ) {
			return;
		}

		DiversData.DiverData        diverData   = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[evolveDiverID];
		MenuUtil.TextureASync( menu_obj, "get_diver/diver_img", "chB_" + string.Format( "{0:D4}", diverData.image_id), null, ".png" );
		MenuUtil.LabelText( menu_obj, "get_diver_info/after_param/diver_name", diverData.name );
		if ( diverData.skill_id > 0 ) {
			SkillsData.SkillData        skillData   = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[diverData.skill_id];
			MenuUtil.LabelText( menu_obj, "get_diver_info/after_param/skill_name", string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "cmn_skill"), skillData.name ) );
		} else {
			MenuUtil.LabelText( menu_obj, "get_diver_info/after_param/skill_name", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "cmn_not_skill") );
		}
		if ( diverData.skill_id_auto > 0 ) {
			SkillsData.LeaderSkillData        skillData   = SingletonMonoBehaviour<RootController>.Instance.skillData.LeaderSkillSets[diverData.skill_id_auto];
			MenuUtil.LabelText( menu_obj, "get_diver_info/after_param/leadskill_name", skillData.info_text );
		} else {
			MenuUtil.LabelText( menu_obj, "get_diver_info/after_param/leadskill_name", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "cmn_not_skill") );
		}
		MenuUtil.LabelText( menu_obj, "get_diver_info/after_param/level", string.Format( "Lv.{0}", 1) );
		MenuUtil.LabelText( menu_obj, "get_diver_info/after_param/hp_value", diverData.base_life.ToString() );
		MenuUtil.LabelText( menu_obj, "get_diver_info/after_param/atk_value", diverData.base_attack.ToString() );
		MenuUtil.LabelText( menu_obj, "get_diver_info/after_param/rec_value", diverData.base_heal.ToString() );

		scrollNowPosY			= 0;

		SubSeq++;
	}



	// 
	private void releaseDiverList()
	{
		// Destroys each icon object and empties the list.
		for(int i=0; i<divers.Count; i++)
		{
			UnityEngine.Object.Destroy( divers[i] );
		}
		divers.Clear();
	}

	/** スキルが引き継ぎ条件にあてはまるか確認 */
	private int GetSkillLevel()
	{
		// Maps the base's inventory ID back to a save index and returns that diver's skill level.
		// It returns 1 when the index is 0 or less or no info is found.
		int retLv = 1;
		var baseDiverIdx = SaveData.DiverInventoryIDToIndex(baseInventory);
		if (baseDiverIdx > 0)
		{
			SaveData.DiverInfo baseDiverInfo = SaveData.GetDiverInfoIndex(baseDiverIdx);
			if (baseDiverInfo != null)
			{
				retLv = baseDiverInfo.SkillLevel;
			}
		}
		return retLv;
	}

	// 
	private void SetWait(int nextSeq, int Count)
	{
		// Parks the machine in WAITE; Update counts WaitCount down and then restores Seq to
		// nextSeq. SubSeq is left alone, so callers set the step they want to resume at.
		// ChangeScreen and selectCallback ignore input during the wait.
		WaitCount		= Count;
		BackSeq         = nextSeq;
		Seq             = (int)EVOLVE_SEQ.WAITE;
	}

	//---------------------------------------------
	// ダイバー一覧で使われている
	//---------------------------------------------
	private void checkDiverLockAll()
	{
		// Refreshes the lock badge of each icon in divers from save data, then saves.
		foreach ( GameObject divrObj in divers ) 
		{
			MenuFaceIcon faceIconScript  = divrObj.GetComponent<MenuFaceIcon>();
			int       diverInventoryIndex	= faceIconScript.DiverFindIndex;
			SaveData.DiverInfo diverInfo   = SaveData.GetDiverInfoIndex( diverInventoryIndex );
			faceIconScript.SetActiveLock( diverInfo.bLock );
		}
		SaveData.Save();

	}

	
	//---------------------------------------------
	// リセット
	//---------------------------------------------
	public	void	Reset()
	{
	}

	//---------------------------------------------
	// 
	//---------------------------------------------
	private bool	isEvolve( int diverIndex )
	{
		return MenuUtil.IsEvolve( diverIndex );
	}

	private bool	isGemEvolve( int diverIndex )
	{
		return MenuUtil.IsGemEvolve( diverIndex );
	}
	
	// 「交配進化」かどうかを判定する
	private bool isMultiEvolve( int index )
	{
		// Any positive category_id counts; ChangeScreen then opens the multi-evolve popup instead
		// of the check menu.
		SaveData.DiverInfo diverInfo		= SaveData.GetDiverInfoIndex(diversID[index]);
		DiversData.DiverData	 divData		= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
		if (0 < divData.category_id)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Appends one MaterialInfo requiring master diverID. Candidates are owned copies, least
	/// developed first, and the first one regist_material does not reject is assigned. With slots
	/// requiring 205 twice and copies A (overlap 0) and B (overlap 1) besides the base, slot 0
	/// takes A and slot 1 skips A and takes B. With no usable copy the slot is stored with index
	/// -1. The slot number is the position in materials, not the index parameter.
	/// </summary>
	private void	setEvolveMaterial( int index, int diverID )
	{
		MaterialInfo	minfo = new MaterialInfo();

		List<int> tempList = getMaterialDiverIDList(diverID);
		for(int k=0; k<tempList.Count; k++)
		{
			if ( regist_material(tempList[k]) == false )
			{
				minfo.Set( tempList[k], diverID, SaveData.DiverIndexToInventoryID( diversID[tempList[k]] ) );
				materials.Add( minfo );
				return;
			}
		}
		minfo.Set( -1, diverID );
		materials.Add( minfo );
	}

	/// <summary>
	/// Normal evolve is ready when SaveData says the base's level allows it, all five slots exist
	/// and every slot with a nonzero evolve_card entry has an owned copy. diverIndex here is a save
	/// index.
	/// </summary>
	private	bool	isEvolveCheckOk( int diverIndex )
	{
		SaveData.DiverInfo diverInfo			= SaveData.GetDiverInfoIndex(diverIndex);
		DiversData.DiverData        divData     = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];

		if (!SaveData.IsDiverLevelMaxEvolve(diverIndex))
		{
			return false;
		}
		if ( materials.Count < 5 ) {
			return	false;
		}

		for(int i=0; i<5; i++)
		{
			int	card	= divData.evolve_card[i];
			if ( card != 0 && materials[i].diverIndex == -1 ) {
				return	false;
			}
		}

		return	true;
	}

	/// <summary>
	/// Same slot test against evolve_gem_card, without the level condition.
	/// </summary>
	private	bool	isEvolveGemCheckOk( int diverIndex )
	{
		SaveData.DiverInfo diverInfo			= SaveData.GetDiverInfoIndex(diverIndex);
		DiversData.DiverData        divData     = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];

		if ( materials.Count < 5 ) {
			return	false;
		}

		for(int i=0; i<5; i++)
		{
			int	card	= evolve_gem_card[i];
			if ( card != 0 && materials[i].diverIndex == -1 ) {
				return	false;
			}
		}

		return	true;
	}

	/// <summary>
	/// Checks from save data alone. The diver must be at max level unless it uses parameter
	/// promotion, own enough copies of each nonzero evolve_card ID, and have money for evolve_cost.
	/// Duplicate IDs are counted, and the base's own ID needs one extra copy: evolve_card {205,
	/// 205, 0, 0, 0} for a base of ID 205 passes with three 205s, since 3 − 1 = 2 ≥ 2.
	/// </summary>
	private	bool	isPossibleToEvolve( SaveData.DiverInfo diverInfo)
	{
		DiversData.DiverData divData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
		if (divData.param_promote_evolve_flag != (int)Constant.MENU_OVER_DIVE_SKILL.RANK_TRUE && diverInfo.Level < divData.max_level)
		{
			return false;
		}

		var evolveCards = new Dictionary<int, int>();
		foreach (int card in divData.evolve_card)
		{
			if (card == 0)
			{
				continue;
			}

			if (evolveCards.ContainsKey(card))
			{
				evolveCards[card] ++;
			}
			else
			{
				evolveCards[card] = 1;
			}
		}

		foreach (var element in evolveCards)
		{
			int count = SaveData.Data.diverList.Count(x => x.DiverID == element.Key);
			if (divData.id == element.Key)
			{
				count --;
			}

			if (count < element.Value)
			{
				return false;
			}
		}

		if (SaveData.Data.Money - divData.evolve_cost < 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// A diver outside the current party passes. One inside it passes only when
	/// MenuUtil.CheckPartyJoinDiverID accepts its evolve_id in that party slot.
	/// </summary>
	private	bool	isEvolvePartyCost( int diverIndex )
	{
		SaveData.DiverInfo diverInfo			= SaveData.GetDiverInfoIndex(diverIndex);
		DiversData.DiverData        divData     = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];

		int pNomber = MenuUtil.CheckPartyNomber( SaveData.Data.partyIndex, diverIndex );

		// サポートカード扱い
		if ( pNomber == -1 ) {
			return true;
		}

		return	MenuUtil.CheckPartyJoinDiverID( SaveData.Data.partyIndex, pNomber, divData.evolve_id );
	}

	private	bool	isMoney()
	{
		// Exact money passes: Money 500 with evolveCost 500 gives 0, which is not negative.
		return	(SaveData.Data.Money - evolveCost) < 0 ? false : true;
	}

	private bool	isUnLockCheckOk()
	{
		// Returns false when the base or any assigned material is locked; empty slots are skipped.
		SaveData.DiverInfo		diverInfo = SaveData.GetDiverInfoIndex(diversID[baseIndex]);
		if (diverInfo.bLock)
		{
			return false;
		}

		for (int i = 0; i < materials.Count; i ++)
		{
			if (materials[i].diverIndex != -1)
			{
				SaveData.DiverInfo diverInfoMat = SaveData.GetDiverInfoIndex(diversID[materials[i].diverIndex]);
				if (diverInfoMat.bLock)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns true when the candidate at position diverIndex cannot be used. That is the case when
	/// it is the base (compared by save index), in any party or the leader, or already assigned to
	/// an earlier slot.
	/// </summary>
	private bool	regist_material( int diverIndex )
	{
		// ベースと一緒なら使えない
		if ( diversID[baseIndex] == diversID[diverIndex] ) {
			return true;
		}

		// パーティにいるか
		if ( MenuUtil.CheckPartyAll( diversID[diverIndex] ) || MenuUtil.IsLeaderDiver( diversID[diverIndex] ) ) {
			return true;
		}

		// 格納時すでにある場合return
		for(int j=0; j<materials.Count; j++)
		{
			if ( diverIndex == materials[j].diverIndex ) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Collects the positions in diversID of owned divers with master ID diverID, sorted ascending
	/// by overlap count, then skill level, then level, so the least invested copy comes first.
	/// </summary>
	private	List<int>	getMaterialDiverIDList( int diverID )
	{
		List<int>	temp = new List<int>();
		for(int j=0; j<diversID.Count; j++)
		{
			SaveData.DiverInfo diverInfo	  = SaveData.GetDiverInfoIndex(diversID[j]);

			// 一致か
			if ( diverID == diverInfo.DiverID ) {
				temp.Add( j );
			}
		}
		if ( temp.Count > 0 ) {
			temp	= temp.OrderBy(x=>SaveData.GetDiverInfoIndex(diversID[x]).overlap_count )
				.ThenBy(x=>SaveData.GetDiverInfoIndex(diversID[x]).SkillLevel )
				.ThenBy(x=>SaveData.GetDiverInfoIndex(diversID[x]).Level )
				.ToList();
		}
		return temp;
	}
	/// <summary>
	/// Replaces the contents of to with the elements of from, in order.
	/// </summary>
	private	void	copyDiversID( List<int> from, List<int> to )
	{
		to.Clear();
		for(int i=0; i<from.Count; i++)
		{
			to.Add( from[i] );
		}
	}
	private	int		getIndexFromInventoryID(int inventoryid)
	{
		// Inventory ID 0 means no diver. Otherwise a linear scan returns the first position whose
		// diver has that inventory ID, or -1.
		if ( inventoryid == 0 ) {
			return -1;
		}
		for(int i=0; i<diversID.Count; i++)
		{
			SaveData.DiverInfo	diverInfo = SaveData.GetDiverInfoIndex(diversID[i]);
			if ( diverInfo.InventoryDID == inventoryid ) {
				return i;
			}
		}
		return -1;
	}
	//---------------------------------------------
	// --コールバック --callBackDetail----------------
	//---------------------------------------------
	private void callBackDetail(int idx, int param)
	{
		// Reacts only while the detail screen idles at step 1; SubSeq moves on afterwards, so
		// repeated calls are ignored. After destroying the window, step 2 is reached once a
		// 30-frame wait has passed.
		if ( Seq == (int)EVOLVE_SEQ.DETAIL && SubSeq == 1 )
		{
			//持ち越ししているステータス上昇値の更新はここで
			//途中で進化ボタンを押されると分からなくなるので
			if ( bBeforeProfile == true ) {
				SaveData.Save();
			}
			UnityEngine.Object.Destroy( diverProfile );
			SubSeq++;
			SetWait( Seq, 30);
		}
	}

	/// <summary>
	/// Handles every button of this menu and ignores input during a menu transition. While a popup
	/// is up, only a BUTTON0 to BUTTON_MAX param on an error popup waiting at step 1 counts: it
	/// records the choice, closes the popup and continues after 20 frames. Otherwise the param's
	/// EVOLVE_SEQ range selects the screen, and a param for a screen that is not current is
	/// ignored.
	/// </summary>
	private void selectCallback(int idx, int param)
	{
		// 誤って押せたものは破棄
		if ( Menu.MenuSubRoot.IsMoveMenu() ) {
			return;
		}

		if ( Menu.MenuSubRoot.IsPopupActive() ) {
			if ( (int)MenuDefine.CommonPopupResult.BUTTON0 <= param && param < (int)MenuDefine.CommonPopupResult.BUTTON_MAX ) {
				if ( Seq == (int)EVOLVE_SEQ.ERROR && SubSeq == 1 )
				{
					ErrorSelect = param - (int)MenuDefine.CommonPopupResult.BUTTON0;
					Menu.MenuSubRoot.ClosePopup();
					SetWait( Seq, 20);
					SubSeq++;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
				}
			}
			return;
		}
		if ( Seq == (int)EVOLVE_SEQ.WAITE ) {
			return;
		}
		if ( (int)EVOLVE_SEQ.BASE_SELECT <= param && param < (int)EVOLVE_SEQ.BASE_CHECK ) {
			if ( Seq != (int)EVOLVE_SEQ.BASE_SELECT ) {
				return;
			}
			if ( param == (int)MenuDefine.DiverSelectButtonVal.RETURN ) {
				//パーティ編成からきていたら
				if ( BaseDiverIndex != -1 ) {
					BaseDiverIndex		= -1;
					Menu.MenuSubRoot.ChangeMenu( BaseDiverIndexPrevMenu );
				}
				else
				{
					ChangeScreen( "back_to_party" );
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			else if ( param == (int)MenuDefine.EvolveSelectButton.SORT ) {
				ChangeScreen( "sort" );
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
			}
		} else if ( (int)EVOLVE_SEQ.BASE_CHECK <= param && param < (int)EVOLVE_SEQ.DETAIL ) {
			if ( Seq != (int)EVOLVE_SEQ.BASE_CHECK ) {
				return;
			}
			if ( param == (int)MenuDefine.EvolveCheckButton.BACK ) {
				//パーティ編成からきていたら
				if ( BaseDiverIndex != -1 ) {
					BaseDiverIndex		= -1;
					Menu.MenuSubRoot.ChangeMenu( BaseDiverIndexPrevMenu );
				}
				else
				{
					ChangeScreen( "base_select" );
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			else if ( param == (int)MenuDefine.EvolveCheckButton.OK ) {
				// Accepted only at idle step 1, so presses while the request is pending do
				// nothing.
				if ( SubSeq == 1 ) {
					bool	bPartyCostOk    = isEvolvePartyCost( diversID[baseIndex] );
					bool	bMaterialOk    = ( SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverID].param_promote_evolve_flag == (int)Constant.MENU_OVER_DIVE_SKILL.RANK_TRUE )
						? isEvolveGemCheckOk( diversID[baseIndex] )
						: isEvolveCheckOk( diversID[baseIndex] );
					bool	bMoneyOk       = isMoney();
					bool	bUnLockOk = isUnLockCheckOk();
					
					// Outcomes in order: everything passes and step 2 sends the request. With
					// materials and money fine but party cost failing, the party-cost popup opens,
					// and its confirm checks locks again. Otherwise a lock opens the lock popup.
					// Missing materials or money do nothing, matching the gray overlay drawn by
					// InitEvolveBaseCheck.
					if ( bMaterialOk && bMoneyOk && bPartyCostOk && bUnLockOk)
					{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
						SubSeq++;					// 判定中
					}
					else if ( bMaterialOk && bMoneyOk && !bPartyCostOk)
					{
						callErrorPopup( (int)ERROR_ID.EVOLVE_PARTY_COST_OVER );		// おぬくすとおーばー
					}
					else if ( bMaterialOk && bMoneyOk && !bUnLockOk)
					{
						callErrorPopup( (int)ERROR_ID.EVOLVE_LOCK_ITEM );		// ロックがかかっている
					}
					else
					{
					}
				}
			}
			else if ( param == (int)MenuDefine.EvolveCheckButton.SKILL_DETAIL ) {
				ChangeScreen( "detail" );

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
			}
			else if ( param == (int)MenuDefine.EvolveCheckButton.SKILL_DETAIL_BEFORE ) {
				ChangeScreen( "detail_before" );

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
			}
		} else if ( (int)EVOLVE_SEQ.DETAIL <= param && param < (int)EVOLVE_SEQ.EVENT ) {
			if ( Seq != (int)EVOLVE_SEQ.DETAIL ) {
				return;
			}
			if ( param == (int)MenuDefine.EvolveDetailButton.BACK ) {


				ChangeScreen( "base_check" );

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);

			}

		} else if ( (int)EVOLVE_SEQ.EVENT <= param && param < (int)EVOLVE_SEQ.RESULT ) {
			if ( Seq != (int)EVOLVE_SEQ.EVENT ) {
				return;
			}
			// Any event-screen button raises isTouch for the current frame, which Result2Wait
			// needs.
			isTouch = true;
			if ( param == (int)MenuDefine.EvolveEventButton.TOUCH ) {

				evolve_count	= 0;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);

			}
			else if ( param == (int)MenuDefine.EvolveEventButton.PROFILE ) {
				evolve_count	= 0;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();

			}
			

		} else if ( (int)EVOLVE_SEQ.RESULT <= param && param < (int)EVOLVE_SEQ.SORT ) {
			if ( Seq != (int)EVOLVE_SEQ.RESULT ) {
				return;
			}
			if ( param == (int)MenuDefine.EvolveResultButton.BACK ) {
				ChangeScreen( "base_select" );

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);

			}

		} else if ( (int)EVOLVE_SEQ.SORT <= param ) {
			if ( Seq != (int)EVOLVE_SEQ.SORT ) {
				return;
			}

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);

		}
	}


	/// <summary>
	/// On the selection screen, params 2 to 999 open the profile of diversID[param − 2]. On the
	/// check screen, MATERIAL_ST + i maps back to slot i: a filled slot opens the owned diver's
	/// profile, an empty one the master-data profile. A slot with diver ID 0 does nothing.
	/// </summary>
	private void selectCallbackTap(int idx, int param)
	{
		if ( 2 <= param && param < (int)EVOLVE_SEQ.BASE_CHECK ) {
			if ( Seq != (int)EVOLVE_SEQ.BASE_SELECT ) {
				return;
			}
			int matrial_index	= param-2;

			if ( Menu.MenuSubRoot.OpenProfileUserIndex( diversID[matrial_index], true, true, callBackProfile ) ) {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}

		} else if ( (int)EVOLVE_SEQ.MATERIAL_ST <= param && param < (int)EVOLVE_SEQ.DETAIL ) {
			if ( Seq != (int)EVOLVE_SEQ.BASE_CHECK ) {
				return;
			}
			int matrial_index	= param-(int)EVOLVE_SEQ.MATERIAL_ST;
			if(matrial_index < materials.Count)
			{

				if ( materials[matrial_index].diverID != 0 ) {
					bool becannot	= false;
					if ( materials[matrial_index].diverIndex != -1 ) {
						if ( Menu.MenuSubRoot.OpenProfileUserIndex( diversID[materials[matrial_index].diverIndex], false, false, callBackProfile ) ) {
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
						}
					} else 
					{
						if ( Menu.MenuSubRoot.OpenProfileDiverID( materials[matrial_index].diverID, becannot ) ) {
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
						}
					}
				}
			}
		} 
	}
	//---------------------------------------------
	// --コールバック --callback----------------
	//---------------------------------------------
	private void callBackProfile(int idx, int param)
	{
		// Runs when a profile popup closes, since lock state may have changed there. The selection
		// screen refreshes lock badges; the check screen rebuilds, then SubSeq is reset to 0 so
		// Update runs the setup again, and the save is written. The popup is closed in every case.
		switch(Seq)
		{
		case (int)EVOLVE_SEQ.BASE_SELECT:

			checkDiverLockAll();
			break;
		case (int)EVOLVE_SEQ.BASE_CHECK:
			InitEvolveBaseCheck();
			SubSeq = 0;
			SaveData.Save();
			break;
		default:
			break;
		}

		Menu.MenuSubRoot.ClosePopup();
	}

	
	//---------------------------------------------
	// 画面切替の際に使う callbacl callBack() ---
	//---------------------------------------------
	private void ChangeScreen(string tag)
	{
		// Switches the sub-menu for the tag and resets Seq and SubSeq so the target handler starts
		// at setup; calls during WAITE are ignored. "base_check" opens the multi-evolve popup or
		// the check menu depending on isMultiEvolve. "back_to_party" ends at END, which Update has
		// no handler for.
		if ( Seq == (int)EVOLVE_SEQ.WAITE ) {
			return;
		}
		if ( tag == "base_select" ) {		/** 合体素材選択画面 */
			Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.EVOLVE_BASE_SELECT/* 合体素材はダイバー一覧になる */ );

			SubSeq				= 0;
			Seq					= (int)EVOLVE_SEQ.BASE_SELECT;
		} else if ( tag == "base_check" ) { /** 進化の可否画面 */
			if (isMultiEvolve(baseIndex))
			{
				MenuSubRoot.MPopup.CreatePopup(gameObject, 22);
				Seq						= (int)EVOLVE_SEQ.BASE_CHECK_MULTI;
			}
			else
			{
				Menu.MenuSubRoot.DiverScrollView.Hide();
				Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.EVOLVE_CHECK /* 進化確認 */ );
				Seq						= (int)EVOLVE_SEQ.BASE_CHECK;
			}
			SubSeq					= 0;

		} else if ( tag == "detail" ) {			/** 進化後プロフィール画面 */
			bBeforeProfile = false;

			SubSeq = 0;
			Seq    = (int)EVOLVE_SEQ.DETAIL;
		} else if ( tag == "detail_before" ) {	/** 進化前プロフィール画面 */
			bBeforeProfile = true;

			SubSeq = 0;
			Seq    = (int)EVOLVE_SEQ.DETAIL;
		} else if ( tag == "event" ) {			/** 進化演出 */
			Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.EVOLVE_EVENT /* 進化後獲得ダイバー */ );

			SubSeq = 0;
			evolveEventSubSeq = EvolveEvent_SubSeq.Init;
			Seq    = (int)EVOLVE_SEQ.EVENT;
		} else if ( tag == "result" ) {			/** 進化完了 */
			Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.EVOLVE_RESULT /* 進化完了 */ );

			SubSeq = 0;
			Seq    = (int)EVOLVE_SEQ.RESULT;
		} else if ( tag == "back_to_party" ) {	/** なにもせずにパーティ編成に戻る */
			Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.PARTY_SELECT /* ダイバー編成に遷移 */ );

			SubSeq         = 0;
			Seq            = (int)EVOLVE_SEQ.END;
		}
	}

	private bool isScreen(string tag)
	{
		// Maps each tag to a fixed sub-menu number and asks whether that task is running. "sort"
		// always reports true.
		int menuNumber = 0;
		if ( tag == "base_select" ) {		/** 合体素材選択画面 */
			menuNumber = 13;
		} else if ( tag == "base_check" ) { /** 進化の可否画面 */
			menuNumber = 14;
		} else if ( tag == "detail" ) {			/** 進化後プロフィール画面 */
			menuNumber = 15;
		} else if ( tag == "event" ) {			/** 進化演出 */
			menuNumber = 16;
		} else if ( tag == "result" ) {			/** 進化完了 */
			menuNumber = 17;
		} else if ( tag == "back_to_party" ) {	/** パーティ編成に戻る */
			menuNumber = 1;
		} else if ( tag == "sort" ) {	/** ソート */
			return true;
		}
		return Menu.MenuSubRoot.IsMenuTask( menuNumber );
	}
}
