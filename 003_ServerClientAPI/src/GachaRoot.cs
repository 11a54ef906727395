/*
 * Runs the gacha menu as a state machine driven once per frame. Update switches on Seq, a
 * GACHA_SEQ value, and each state's handler steps through SubSeq; SetWait parks the machine in
 * WAIT for a number of frames and then returns to a chosen state. The flow is: fetch the gacha
 * list, sort it into three tab windows, confirm a play through popups, send the play request, then
 * show the reveal animation, one card per diver, profile windows for new divers and a grid summary
 * for multi-draws, and finally reload the list. Button callbacks mostly set bTouch or bSkip or
 * advance SubSeq, and selectCallback decodes an integer param whose ranges start at the GACHA_SEQ
 * values. curBInfo, getDiverList, newDiverList, getIndex and objects are shared between stages, so
 * the play response must fill the diver lists before the in-event stage reads them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class GachaRoot : MonoBehaviour
{
	/// <summary>
	/// Besides serving as Seq values, several members mark param ranges in selectCallback:
	/// BUTTON_ST (4) starts gacha-button params, BANNER_ST (10000) banner params, POPUP (20000)
	/// popup-button params, IN_EVENT (30001) the reveal touch and GOTO_SHOP (30002) the shop jump.
	/// </summary>
	public enum GACHA_SEQ
	{
		ERROR			= -2,
		WAIT			= -1,
		LOADVIEW		= 0,
		SC_CHECK,
		SELECT,
		BUTTON_ST		= 4,
		BANNER_ST		= 10000,
		POPUP			= 20000,
		STANDBY_ACTION	= 30000,
		IN_EVENT		= 30001,
		GOTO_SHOP		= 30002,
		END				= 99999,
	}

	/// <summary>
	/// Only NETWORK_ERROR is passed to callErrorPopup here, and InitErrorPopup shows the same text
	/// for any id.
	/// </summary>
	private enum ERROR_ID
	{
		NONE		= 0,
		NETWORK_ERROR,
	}

	/// <summary>
	/// These values match the popupIndex cases 1 to 5 in InitGachaPopup and setNextScenePopup,
	/// which switch on the raw ints rather than on this enum.
	/// </summary>
	private enum POPUP_ID
	{
		NONE			= 0,
		NORMAL_CHECK,
		CARD_OVER,
		NO_GC_POINT,
		NO_DC_POINT,
		UPDATE_GACHA_LIST,
	}

	/// <summary>
	/// The numbering has to match data.gacha_type from the server: setGachaInfo and makeGachaList
	/// test the raw values 1, 2, 5 and 6, and GetPrefabName builds a prefab name from the
	/// lowercased member name.
	/// </summary>
	public enum GACHA_TYPE
	{
		NONE			= 0,
		NORMAL,
		RARE,
		EVENT_NORMAL,
		EVENT_RARE,
		BEGINNER,
		TICKET,
	}

	/// <summary>
	/// Compared with ButtonInfo.usePointType; only TICKET is tested here, to choose ticket-count
	/// text and to skip the shortage popup.
	/// </summary>
	public enum POINT_TYPE
	{
		NONE			= 0,
		DP,
		DC,
		TICKET,
	}

	// 回す結果からプロフィールへのイベント
	public enum EVENT_SEQ
	{
		EVENT_START			= 0,
		EVENT_WAITE			= 1,
		
		GET_DIVER_SET		= 2,
		GET_DIVER_WAITE		= 3,

		GET_DIVER_NEW_DIVER_PROFILE			= 4,
		GET_DIVER_PROFILE_SET				= 5,
		GET_DIVER_PROFILE_WAITE				= 6,

		GET_DIVER_LIST_WAIT 	= 7,
		GET_DIVER_LIST_RESULT	= 8,

		GET_DIVER_END			= 9,
		GET_DIVER_END_SYNC		= 10,
	}

	// 取得diver_id
	private int getDiverID = 0;
	// 取得lvl
	private int getDiverLevel = 1;
	// 取得SubID;
	private int getDiverOverDive = 0;

	//newDiver?
	private List<getDiverInfo> newDiverList = new List<getDiverInfo>();
	// 取得diver
	private List<getDiverInfo> getDiverList = new List<getDiverInfo>();

	/// <summary>
	/// Loaded once in initViews for the header, which holds the tab buttons and receives
	/// updateGemValues.
	/// </summary>
	private static readonly string prefab_header = "gacha_header";
	[HideInInspector][SerializeField]public GameObject objHeader;
	
	/// <summary>
	/// The same prefab is instantiated three times in initViews, once per tab.
	/// </summary>
	private static readonly string prefab_window = "gacha_window";
	[HideInInspector][SerializeField]public GameObject tabRare;
	[HideInInspector][SerializeField]public GameObject tabNormal;
	[HideInInspector][SerializeField]public GameObject tabTicket;

	/// <summary>
	/// The visible tab window; showView, hideView, SetWindowScroll and onGachaButton act only on
	/// it, and the show*Window coroutines replace it.
	/// </summary>
	[HideInInspector][SerializeField]public GameObject curTab;
	
	/// <summary>
	/// True while a tab-switch coroutine runs, about 0.8 s, so callBackChangeTab ignores taps until
	/// the old window has hidden and the new one has shown.
	/// </summary>
	[HideInInspector][SerializeField]public bool bTabMoving;

	public enum Tabs
	{
		Premium,
		Normal,
		Ticket,
	}

	/// <summary>
	/// Rebuilt from gachaList by makeGachaList each time the select state initializes.
	/// </summary>
	private List<GachaInfo> listGachaRare = new List<GachaInfo>();
	private List<GachaInfo> listGachaNormal = new List<GachaInfo>();
	private List<GachaInfo> listGachaTicket = new List<GachaInfo>();

	/// <summary>
	/// The pressed gacha button's data. The confirm popup, the play request and the post-play
	/// server refreshes all read it, so it must stay the same from the press until
	/// InitGachaInEvent.
	/// </summary>
	public ButtonInfo curBInfo;

	public class GachaInfo
	{
		public ServerClientAPI.ResponseData.GachaData data;
		
		public GachaInfo()
		{
		}
		
		/// <summary>
		/// Example: gacha_type 3 gives "menu_gacha_event_normal". A value outside the enum formats
		/// as its number, so 7 gives "menu_gacha_7".
		/// </summary>
		public string GetPrefabName()
		{
			string key = ( (GACHA_TYPE)this.data.gacha_type ).ToString().ToLower();
			return string.Format( "menu_gacha_{0}", key );
		}
	}

	/// <summary>
	/// Passed in through onGachaButton. point is compared with costMax when bAccess is false,
	/// master_id is the gacha id sent to the server and matched against gachaList, and seq is
	/// forwarded unchanged in the play request.
	/// </summary>
	public class ButtonInfo
	{
		public GameObject bobj;
		
		public int guid;
		public int usePointType;
		public int point;
		public int costMax;
		public int gacha_count;
		public bool bAccess;
		public int master_id;
		public int gacha_type;
		public int non_free_gem_flag;
		public int seq;
		public string ticket_name = string.Empty;
	}

	// 回したDiver情報
	public class getDiverInfo
	{
		/// <summary>
		/// Copied from one GET_DIVER_INFOS entry. diverImageName is set only when the server sent
		/// img_chb, and then holds the local name of the downloaded texture; the three promote
		/// fields are not filled here.
		/// </summary>
		public int	diver_id;
		public int	diver_level;
		public int 	diver_skill_level;
		public int  diver_overlap_reinforce_count;
		public string diverImageName;

		public int diver_life_promote;
		public int diver_attack_promote;
		public int diver_heal_promote;
	}

	private GachaHeader _gachaHeader;

	/// <summary>
	/// Sets up the shared state, builds the header and tab windows, and starts at LOADVIEW so the
	/// first Update calls showView.
	/// </summary>
	void Awake()
	{
		this.curBInfo = new ButtonInfo();
		// Profile window prefab, instantiated lazily in the in-event stage when a new diver is
		// shown.
		this.detailRc = Resources.Load("diver_profile_window") as GameObject;
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( 2, 30 );
		this.gachaTicketinfo = null;
		// Tutorial mode lasts until the tutorial play reaches InitGachaInEvent, which clears it
		// and sets the saved flag.
		this.bTutorial = ( SaveData.Data.bTutorialGacha == false );
		this.bTabMoving = false;
		this.initViews();
		this.Seq = ( int )GACHA_SEQ.LOADVIEW;
	}
	
	/// <summary>
	/// Current GACHA_SEQ value that Update dispatches on.
	/// </summary>
	private int Seq;
	/// <summary>
	/// State that WAIT returns to when its count runs out.
	/// </summary>
	private int BackSeq;
	/// <summary>
	/// Frames left in WAIT; it is decremented before the test, so the wait lasts one frame more
	/// than the value set.
	/// </summary>
	private int WaitCount;
	/// <summary>
	/// Step within the current state. ChangeScreen and callErrorPopup reset it to 0, and each Init*
	/// method moves it to 1.
	/// </summary>
	private int SubSeq;
	private GameObject proabilityPopupObject;
	/// <summary>
	/// Creates the probability popup under this object on first access and returns that same
	/// instance afterward, until it is destroyed.
	/// </summary>
	public GameObject ProabilityPopupObject
	{
		get
		{
			if( null == this.proabilityPopupObject )
			{
				proabilityPopupObject = NGUITools.AddChild( this.gameObject,  Resources.Load("popup_gacha_probability") as GameObject );
				
			}
			return proabilityPopupObject;
		}
	}
	
	/// <summary>
	/// Position in getDiverList of the card being shown. nextResultDiver advances it and clamps it
	/// to Count once the list is exhausted.
	/// </summary>
	private int getIndex;
	/// <summary>
	/// bTouch and bSkip are set by button callbacks and consumed and cleared by UpdateGachaInEvent.
	/// bSkipBefore keeps a skip in effect for the rest of the reveal, so nextResultDiver jumps only
	/// to new divers.
	/// </summary>
	private bool bTouch;
	private bool bSkip;
	private bool bSkipBefore;
	private GameObject	detailRc;
	// Diver情報のウィンドウ
	private GameObject	diverDetail;
	/// <summary>
	/// Chooses the popup InitGachaPopup builds: 1 play confirm, 2 diver count over, 3 short DP, 4
	/// short DC with a shop button, 5 list updated.
	/// </summary>
	private int 		popupIndex;
	/// <summary>
	/// Index of the pressed popup button, computed as param minus 20000.
	/// </summary>
	private int 		popupSelect;

	/// <summary>
	/// Result of SaveData.FindItem(1002), refreshed in setGachaInfo; null means none is held, and
	/// getGachaTicketNum and the popup text then use 0.
	/// </summary>
	private SaveData.ItemInfo gachaTicketinfo;
	
	private bool bTutorial;
	/// <summary>
	/// During the tutorial, only this id is listed among rare and beginner gachas; afterward it is
	/// hidden.
	/// </summary>
	private static readonly int TUTORIAL_GACHA_ID = 4001;

	/// <summary>
	/// Set by checkGachaListUpdate when a listed gacha has ended. The select state and the play
	/// step turn it into popup 5, which goes home; only InitSCCheck clears it.
	/// </summary>
	private bool bGachaListUpdate;

	// Update is called once per frame
	void Update( )
	{
		// END and GOTO_SHOP have no case, so after leaving for another menu the machine does
		// nothing here; only the expiry check below may still run.
		switch( this.Seq )
		{
			case ( int )GACHA_SEQ.WAIT :
				// SetWait(x, n) therefore holds for n + 1 frames. For example, SetWait(x, 0)
				// resumes x on the next frame.
				if( ( this.WaitCount -= 1 ) < 0 )
				{
					this.Seq = this.BackSeq;
					this.WaitCount = 0;
				}
				break;
			case ( int )GACHA_SEQ.LOADVIEW :
				// showView parks the machine in WAIT, which then enters SC_CHECK, where the list
				// is requested.
				showView( ( int )GACHA_SEQ.SC_CHECK );
				break;
			case ( int )GACHA_SEQ.SC_CHECK :
				UpdateSCCheck( );
				break;
			case ( int )GACHA_SEQ.SELECT :
				UpdateGachaSelect( );
				break;
			case ( int )GACHA_SEQ.POPUP :
				UpdateGachaPopup( );
				break;
			case ( int )GACHA_SEQ.STANDBY_ACTION  :
				UpdateGachaStandbyAction( );
				break;
			case ( int )GACHA_SEQ.IN_EVENT :
				UpdateGachaInEvent( );
				break;
			case ( int )GACHA_SEQ.ERROR :
				UpdateErrorPopup( );
				break;
		}

		// The expiry check runs in every state except SC_CHECK (while the list is being
		// refetched), never during the tutorial, and stops once an expiry has been flagged.
		if( Seq != ( int )GACHA_SEQ.SC_CHECK && !bTutorial && !bGachaListUpdate  )
		{
			checkGachaListUpdate();
		}
	}

	private bool bInitialize;

	/// <summary>
	/// Called only from Awake. The header is created once and its tab buttons call
	/// callBackChangeTab; the three windows start empty and are filled later by setGachaList.
	/// </summary>
	private void initViews()
	{
		bInitialize = false;

		// ヘッダー
		if( null == objHeader ) {
			objHeader = NGUITools.AddChild( this.gameObject, Resources.Load(prefab_header) as GameObject );
			_gachaHeader = objHeader.GetComponent<GachaHeader>();
			ButtonsObject btn = objHeader.transform.Find("tabs").GetComponent<ButtonsObject>();
			btn.callBackParam = 0;
			btn.callBack = new ButtonsObject.callbackButton( callBackChangeTab );
		}

		// ガチャ一覧
		tabRare 	= NGUITools.AddChild( this.gameObject, Resources.Load(prefab_window) as GameObject );
		tabNormal 	= NGUITools.AddChild( this.gameObject, Resources.Load(prefab_window) as GameObject );
		tabTicket 	= NGUITools.AddChild( this.gameObject, Resources.Load(prefab_window) as GameObject );
		
		// The premium tab is shown first; callBackChangeTab's idx 1 maps to it.
		curTab = tabRare;


	}

	/// <summary>
	/// seq is the state to enter after a one-frame wait.
	/// </summary>
	private void showView( int seq )
	{
		// ヘッダーの表示
		objHeader.SendMessage("updateGemValues");		
		MenuUtil.SetTrigger( objHeader, null, "start" );
		
		// タブの表示
		if( String.IsNullOrEmpty( SingletonMonoBehaviour<GlobalParamObject>.Instance.gachaWebID ) )
		{
			// The tab gets its start trigger, with its scroll panel alpha zeroed first, only when
			// no gachaWebID is set; otherwise the tab is left as it is.
			curTab.transform.Find("pos/scroll_offset/scroll").GetComponent<UIPanel>().alpha = 0;
			MenuUtil.SetTrigger( curTab, null, "start" );
		}

		// 次へ
		SetWait( seq, 0 );

		// Turns back on the dragging and arrows that hideView disabled.
		SetWindowScroll( true );
	}
	
	/// <summary>
	/// Called when the tutorial gacha starts and when a popup's first button is pressed. It ends
	/// the header and tab animations and disables scrolling, so a drag cannot reach the hidden
	/// list.
	/// </summary>
	public void hideView()
	{
		// ヘッダー
		MenuUtil.SetTrigger( objHeader, null, "end" );
		
		// タブ
		MenuUtil.SetTrigger( curTab, null, "end" );

		SetWindowScroll( false );
	}

	/// <summary>
	/// Expects curTab to carry a GachaWindow component.
	/// </summary>
	private void SetWindowScroll( bool isEnavbled )
	{
		GachaWindow window = curTab.GetComponent<GachaWindow>();
		UIScrollView scrollView = window.GetUIScrollView();
		scrollView.enabled = isEnavbled;
		window.SetActiveArrows( isEnavbled );
	}
	
	/// <summary>
	/// gachaList is emptied before the request, so if the response fails or is rejected, the tabs
	/// are rebuilt empty rather than with old entries. This also clears the expiry flag and locks
	/// the menu until UpdateSCCheck finishes.
	/// </summary>
	private void InitSCCheck()
	{
		bGachaListUpdate = false;
		Menu.Instance.IsLock = true;
		gachaList.Clear();
		SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.GACHA_LIST );
		this.bInitialize = true;
	}
	
	/// <summary>
	/// The first frame sends the request. Later frames return early while the client is busy, has
	/// patch files for "gacha" or reports an error, so an error keeps the machine here with the
	/// menu locked.
	/// </summary>
	private void UpdateSCCheck()
	{
		if( this.bInitialize == false )
		{
			this.InitSCCheck();
		}
		else
		{
			// パケット受信待ち
			if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) {
				return;
			}
			
			// パッチファイル有り
			if( SingletonMonoBehaviour<ServerClient>.Instance.CheckUpdatePatchFiles("gacha") ) {
				return;
			}
			
			// エラー時
			if( SingletonMonoBehaviour<ServerClient>.Instance.IsError() ) {
				return;
			}
			
			//いきなりチュートリアル回すと、サーバーにガチャIDが無くてエラーになるからここで処理はいる
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive && SCAPI_GachaList.Data.RESULT == 1 )
			{
				setGachaInfo();
			}
			
			Menu.Instance.IsLock = false;
			this.ChangeScreen( "select" );
			// Resetting bInitialize makes the select state run InitGachaSelect on its first frame.
			this.bInitialize = false;
		}
	}
	
	/// <summary>
	/// Appends the filtered server entries to gachaList, skipping null entries and ids of 0 or
	/// below.
	/// </summary>
	private void setGachaInfo()
	{
		if(SCAPI_GachaList.Data.GACHA_LIST != null)	{
			gachaTicketinfo = SaveData.FindItem(1002);

			foreach( ServerClientAPI.ResponseData.GachaData gachaData in SCAPI_GachaList.Data.GACHA_LIST )
			{
				if( gachaData == null || gachaData.id <= 0 )
				{
					continue;
				}
				
				GachaInfo gachaInfo = new GachaInfo();
				gachaInfo.data = gachaData;


				int gtype = gachaInfo.data.gacha_type;
				if( gtype == 1 ) {
					// 通常ガチャは、常に表示
					this.gachaList.Add( gachaInfo );
				}
				else if( gtype == 2 || gtype == 5 ) {
					// レア、ビギナーはチュートリアル中はチュートリアルガチャのみ、それ以外はチュートリアルガチャ以外を表示
					bool tutorial = (gachaInfo.data.id == TUTORIAL_GACHA_ID);
					// Example: during the tutorial, a rare gacha with id 4001 is kept and every
					// other rare or beginner gacha is dropped; after the tutorial it is the
					// reverse. Types other than 1, 2 and 5 appear only outside the tutorial.
					if( bTutorial == tutorial ) {
						this.gachaList.Add( gachaInfo );
					}
				}
				else {
					// その他は、チュートリアル以外の時のみ表示
					if( !bTutorial ) {
						this.gachaList.Add( gachaInfo );
					}
				}
			}
		}
	}

	private void InitGachaSelect()
	{
		// The tab lists are rebuilt synchronously, and the windows are filled over the next 0.2 s
		// by the coroutine.
		makeGachaList();
		base.StartCoroutine( setGachaList() );
		this.bInitialize = true;
	}
	
	/// <summary>
	/// Sorts by raw gacha_type: 1 to the normal tab, 6 to the ticket tab, and every other type to
	/// the premium tab, but only while it has plays left.
	/// </summary>
	private void makeGachaList()
	{
		debug_print();
		listGachaRare.Clear();
		listGachaNormal.Clear();
		listGachaTicket.Clear();
		
		foreach( GachaInfo gachaInfo in gachaList )
		{
			if( gachaInfo.data.gacha_type == 1 )
			{
				listGachaNormal.Add( gachaInfo );
			}
			else if( gachaInfo.data.gacha_type == 6 )
			{
				listGachaTicket.Add( gachaInfo );
			}
			else if( gachaInfo.data.gacha_play_limit_count == 0 )
			{
				listGachaRare.Add( gachaInfo );
			}
			else
			{
				// Example: a limit of 10, gachaPlayCountOnce 2, gacha_play_count_multiple 3 and
				// gachaPlayCountMultiple 2 give 10 - 2 - 3*2 = 2, so the gacha stays; at 0 or
				// below it is hidden. A limit of 0 skips this check and always lists the gacha.
				int playsLeft = gachaInfo.data.gacha_play_limit_count - gachaInfo.data.gachaPlayCountOnce - gachaInfo.data.gacha_play_count_multiple * gachaInfo.data.gachaPlayCountMultiple ;
				if( playsLeft > 0 )
				{
					listGachaRare.Add( gachaInfo );
				}
			}
		}
	}
	
	/// <summary>
	/// Fills the windows 0.1 s apart. The lists are passed as references, so the next makeGachaList
	/// clears and refills the same instances the windows were given.
	/// </summary>
	private IEnumerator setGachaList()
	{
		this.tabRare.SendMessage("setGachaInfo", listGachaRare );
		
		yield return new WaitForSeconds(0.1f);
		
		this.tabNormal.SendMessage("setGachaInfo", listGachaNormal );
		
		yield return new WaitForSeconds(0.1f);
		
		this.tabTicket.SendMessage("setGachaInfo", listGachaTicket );
		
		yield return null;
	}
	
	/// <summary>
	/// After init, SELECT only watches the expiry flag; gacha buttons act through selectCallback,
	/// which checks that Seq is SELECT.
	/// </summary>
	private void UpdateGachaSelect()
	{
		if( this.bInitialize == false )
		{
			this.InitGachaSelect();
		}
		else
		{
			if( bGachaListUpdate ) {
				this.setGachaPopup(5);
			}
		}
	}
	
	/// <summary>
	/// Each case opens a popup by number and then looks up the created clone by name as a sibling
	/// of this object; if it is not there, .gameObject on the null result throws. Buttons are wired
	/// to selectCallback with 20000 plus their index, and SubSeq moves to 1, where UpdateGachaPopup
	/// waits.
	/// </summary>
	private void InitGachaPopup()
	{
		switch( this.popupIndex )
		{
			case 1 :
				Menu.MenuSubRoot.OpenPopup( 2, null, false );
				{
					GameObject popup = this.gameObject.transform.Find("../normal_check_popup(Clone)").gameObject;
					ButtonObject b = null;
					b = popup.transform.Find("check_popup/btn_ok").gameObject.GetComponent<ButtonObject>();
					if( b != null )
					{
						b.callBackParam = 20000;
						b.callBack = selectCallback;
					}
					b = popup.transform.Find("check_popup/btn_no").gameObject.GetComponent<ButtonObject>();
					if( b != null )
					{
						b.callBackParam = 20001;
						b.callBack = selectCallback;
						b.enableBack();
					}

					// The text follows curBInfo.gacha_type; the held counts come from SaveData at
					// the moment the popup opens, not from the button.
					ButtonInfo info = curBInfo;
					switch( info.gacha_type )
					{
						case (int)GachaRoot.GACHA_TYPE.NORMAL :
						{
							int gacha_count = info.gacha_count;
							int costMax = info.costMax;
							int myPoint = SaveData.Data.GachaPoint;

							// A gacha_count of 1 or less uses the single text; larger counts use
							// the multi title with the count.
							if( gacha_count <= 1 )
							{
								MenuUtil.LabelText( popup, "check_popup/gacha_info/title_txt", MessageData.Instance.Get("menu", "gr_normal_title" ), false);
								
								string txt = string.Format( MessageData.Instance.Get("menu", "gr_normal_txt" ), costMax, myPoint );
								MenuUtil.LabelText( popup, "check_popup/gacha_info/txt", txt, false);
							}
							else
							{
								MenuUtil.LabelText( popup, "check_popup/gacha_info/title_txt", string.Format( MessageData.Instance.Get("menu", "gr_normal_multi_title" ), gacha_count ), false );
								
								string txt = string.Format( MessageData.Instance.Get("menu", "gr_normal_multi_txt" ), gacha_count, costMax, myPoint );
								MenuUtil.LabelText( popup, "check_popup/gacha_info/txt", txt , false);
							}
						}
						break;
					case (int)GachaRoot.GACHA_TYPE.BEGINNER :
						{
							MenuUtil.LabelText( popup, "check_popup/gacha_info/title_txt", MessageData.Instance.Get("menu", "gr_beginner_title" ), false );
							string txt;
							// Shows BuyPoint when non_free_gem_flag is 1, and the GetDCNum total
							// otherwise.
							if( info.non_free_gem_flag == 1 ) {
								txt = string.Format( MessageData.Instance.Get("menu", "gr_beginner_txt" ), info.costMax, SaveData.Data.BuyPoint );
							} else {
								txt = string.Format( MessageData.Instance.Get("menu", "gr_beginner_drop_txt" ), info.costMax, SaveData.GetDCNum() );
							}
							MenuUtil.LabelText( popup , "check_popup/gacha_info/txt", txt , false);
						}
						break;
					case (int)GachaRoot.GACHA_TYPE.RARE :
						{
							int gacha_count = info.gacha_count;
							int costMax = info.costMax;
							int myPoint = SaveData.GetDCNum();
							if( gacha_count <= 1 )
							{
								// A single play paid by ticket shows the held ticket count, or 0
								// when none is held; multi plays always show GetDCNum.
								if(info.usePointType == (int)POINT_TYPE.TICKET)
								{
									myPoint = (gachaTicketinfo != null) ? gachaTicketinfo.ItemNum : 0;
									MenuUtil.LabelText( popup, "check_popup/gacha_info/title_txt", MessageData.Instance.Get("menu", "gr_rare_title" ), false );
									string txt = string.Format( MessageData.Instance.Get("menu", "gr_rare_txt" ), costMax, myPoint );
									MenuUtil.LabelText( popup, "check_popup/gacha_info/txt", txt , false);
								}
								else
								{
									MenuUtil.LabelText( popup, "check_popup/gacha_info/title_txt", MessageData.Instance.Get("menu", "gr_rare_title" ), false );
									string txt = string.Format( MessageData.Instance.Get("menu", "gr_rare_drop_txt" ), costMax, myPoint );
									MenuUtil.LabelText( popup , "check_popup/gacha_info/txt", txt , false);
								}
							}
							else
							{
								MenuUtil.LabelText( popup, "check_popup/gacha_info/title_txt", string.Format( MessageData.Instance.Get("menu", "gr_rare_11_title" ), gacha_count ), false );
								string txt = string.Format( MessageData.Instance.Get("menu", "gr_rare_11_drop_txt" ), gacha_count, costMax, myPoint );
								MenuUtil.LabelText( popup , "check_popup/gacha_info/txt", txt , false);
							}
						}
						break;
					case (int)GachaRoot.GACHA_TYPE.EVENT_RARE :
						{
							int gacha_count = info.gacha_count;
							int costMax = info.costMax;
							int myPoint = SaveData.GetDCNum();
							if( gacha_count <= 1 )
							{
								if(info.usePointType == (int)POINT_TYPE.TICKET)
								{
									myPoint = (gachaTicketinfo != null) ? gachaTicketinfo.ItemNum : 0;
									MenuUtil.LabelText( popup, "check_popup/gacha_info/title_txt", MessageData.Instance.Get("menu", "gr_event_title" ), false );
									string txt = string.Format( MessageData.Instance.Get("menu", "gr_event_txt" ), costMax, myPoint );
									MenuUtil.LabelText( popup, "check_popup/gacha_info/txt", txt , false);
								}
								else
								{
									MenuUtil.LabelText( popup, "check_popup/gacha_info/title_txt", MessageData.Instance.Get("menu", "gr_event_title" ), false );
									string txt;
									// With non_free_gem_flag 1, both the single and multi event
									// texts reuse the beginner text and BuyPoint.
									if( info.non_free_gem_flag == 1 ) {
										txt = string.Format( MessageData.Instance.Get("menu", "gr_beginner_txt" ), info.costMax, SaveData.Data.BuyPoint );
									} else {
										txt = string.Format( MessageData.Instance.Get("menu", "gr_event_drop_txt" ), costMax, myPoint );
									}
									MenuUtil.LabelText( popup , "check_popup/gacha_info/txt", txt , false);
								}
							}
							else
							{
								MenuUtil.LabelText( popup, "check_popup/gacha_info/title_txt", string.Format( MessageData.Instance.Get("menu", "gr_event_11_title" ), gacha_count ), false );
								string txt;
								if( info.non_free_gem_flag == 1 ) {
									txt = string.Format( MessageData.Instance.Get("menu", "gr_beginner_txt" ), info.costMax, SaveData.Data.BuyPoint );
								} else {
									txt = string.Format( MessageData.Instance.Get("menu", "gr_event_11_drop_txt" ), gacha_count, costMax, myPoint );
								}
								MenuUtil.LabelText( popup , "check_popup/gacha_info/txt", txt , false);
							}
						}
						break;
					case (int)GachaRoot.GACHA_TYPE.TICKET :
						{
							int gacha_count = info.gacha_count;
							int costMax = info.costMax;
							int myPoint = info.point;
							string ticketName = info.ticket_name;

							// Labelled only when paid by ticket; the held amount here is the
							// button's own point, not a SaveData value.
							if(info.usePointType == (int)POINT_TYPE.TICKET)
							{
								MenuUtil.LabelText( popup, "check_popup/gacha_info/title_txt", MessageData.Instance.Get("menu", "gr_ticket_title" ), false );
								string txt = string.Format( MessageData.Instance.Get("menu", "gr_ticket_txt" ), gacha_count, ticketName, costMax, myPoint );
								MenuUtil.LabelText( popup, "check_popup/gacha_info/txt", txt , false);
							}
						}
						break;
					}
				}
				break;
			case 2 :
				Menu.MenuSubRoot.OpenPopup( 6, null, false );
				{
					GameObject popup = this.gameObject.transform.Find("../common_popup_3btn(Clone)").gameObject;
					ButtonObject b = null;
					b = popup.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
					if( b != null )
					{
						b.callBackParam = 20000;
						b.callBack = selectCallback;
						b.enableBack();
					}
					b = popup.transform.Find("pos/btn_01").GetComponent<ButtonObject>();
					if( b != null )
					{
						b.callBackParam = 20001;
						b.callBack = selectCallback;
						MenuUtil.LabelText( popup, "pos/btn_01/txt", MessageData.Instance.Get("menu", "gr_extend_btn" ), false );
					}
					b = popup.transform.Find("pos/btn_02").GetComponent<ButtonObject>();
					if( b != null )
					{
						b.callBackParam = 20002;
						b.callBack = selectCallback;
						MenuUtil.LabelText( popup, "pos/btn_02/txt", MessageData.Instance.Get("menu", "gr_intension_btn" ), false );
					}
					b = popup.transform.Find("pos/btn_03").GetComponent<ButtonObject>();
					if( b != null )
					{
						b.callBackParam = 20003;
						b.callBack = selectCallback;
						MenuUtil.LabelText( popup, "pos/btn_03/txt", MessageData.Instance.Get("menu", "gr_sell_btn" ), false );
					}

					MenuUtil.LabelText( popup, "pos/title_txt", MessageData.Instance.Get("menu", "gr_error_diver_count_over_title" ), false );
					// Text variant 1 when GetCardOverNum is 0 or less, otherwise variant 2 with
					// that number.
					if(SaveData.GetCardOverNum() <= 0)
					{
						string txt = string.Format( MessageData.Instance.Get("menu", "gr_error_diver_count_over_txt_1" ) );
						MenuUtil.LabelText( popup, "pos/txt", txt , false);
					}
					else
					{
						string txt = string.Format( MessageData.Instance.Get("menu", "gr_error_diver_count_over_txt_2" ), SaveData.GetCardOverNum() );
						MenuUtil.LabelText( popup, "pos/txt", txt , false);

					}
				}
				break;
			case 3 :
				Menu.MenuSubRoot.OpenPopup( 4, null, false );
				{
					GameObject popup = this.gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
					ButtonObject b = null;
					b = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					if( b != null )
					{
						b.callBackParam = 20000;
						b.callBack = selectCallback;
					}
					MenuUtil.LabelText( popup, "pos/title_txt", MessageData.Instance.Get("menu", "gr_error_short_dp_title" ), false );
					MenuUtil.LabelText( popup, "pos/txt", MessageData.Instance.Get("menu", "gr_error_short_dp_txt" ), false );
				}
				break;
			case 4 :
				Menu.MenuSubRoot.OpenPopup( 5, null, false );
				{
					GameObject popup = this.gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
					ButtonObject b = null;
					b = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
					if( b != null )
					{
						b.callBackParam = 20000;
						b.callBack = selectCallback;
						b.enableBack();
					}
					b = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
					if( b != null )
					{
						b.callBackParam = 20001;
						b.callBack = selectCallback;
						MenuUtil.LabelText( popup, "pos/btn_yes/ok_txt", MessageData.Instance.Get("menu", "gr_go_to_shop_btn" ), false );
					}
					MenuUtil.LabelText( popup, "pos/title_txt", MessageData.Instance.Get("menu", "gr_error_short_drop_title" ), false );
					MenuUtil.LabelText( popup, "pos/txt", MessageData.Instance.Get("menu", "gr_error_short_drop_txt" ), false );
				}
				break;
			case 5 :
				Menu.MenuSubRoot.OpenPopup( 4, null, false );
				{
					GameObject popup = this.gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
					ButtonObject b = null;
					b = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					if( b != null )
					{
						b.callBackParam = 20000;
						b.callBack = selectCallback;
					}
					MenuUtil.LabelText( popup, "pos/title_txt", MessageData.Instance.Get("menu", "gr_update_list_title" ), false );
					MenuUtil.LabelText( popup, "pos/txt", MessageData.Instance.Get("menu", "gr_update_list_txt" ), false );
				}
				break;
		}
		SubSeq++;
	}
	
	/// <summary>
	/// Runs at SubSeq 2, after the popup closed and the 20-frame wait. Going back to SELECT leaves
	/// bInitialize true from the earlier InitGachaSelect, so the tabs are not rebuilt.
	/// </summary>
	private void setNextScenePopup()
	{
		switch( this.popupIndex )
		{
			case 1 :
				// Button 0 (OK) starts the play request; button 1 cancels.
				if( popupSelect == 0 ) {
					ChangeScreen("standby_action");
				} else if( popupSelect == 1 ) {
					// キャンセル
					this.Seq = ( int )GACHA_SEQ.SELECT;
					this.SubSeq = 1;
				}
				break;
			case 2 :
				if( popupSelect == 0 ) {
					// 閉じる
					this.Seq = ( int )GACHA_SEQ.SELECT;
					this.SubSeq = 1;
				} else if( popupSelect == 1 ) {
					// DC追加
					ChangeScreen("go_to_shop");
				} else if( popupSelect == 2 ) {
					// Diver整理
					ChangeScreen("go_to_powerup");
				} else if( popupSelect == 3 ) {
					// ダイバー売却
					ChangeScreen("go_to_diverview");
				}
				break;
			case 3 :
				this.Seq = ( int )GACHA_SEQ.SELECT;
				this.SubSeq = 1;
				break;
			case 4 :
				if( popupSelect == 0 ) {
					// キャンセル
					this.Seq = ( int )GACHA_SEQ.SELECT;
					this.SubSeq = 1;
				} else {
					// DC購入
					ChangeScreen("go_to_shop");
				}
				break;
			// The list is out of date, so this releases the button lock and leaves for home.
			case 5 :
				Menu.Instance.WaitButtonLock(false, -1);
				ChangeScreen("back_to_home");
				break;
		}
	}
	
	/// <summary>
	/// SubSeq 1 waits; selectCallback closes the popup and advances SubSeq to 2.
	/// </summary>
	private void UpdateGachaPopup()
	{
		switch( this.SubSeq )
		{
			case 0 :
				this.InitGachaPopup();
				break;
			case 1 :
				break;
			case 2 :
				this.setNextScenePopup();
				break;
		}
	}
	
	/// <summary>
	/// The expiry flag is checked first, so a gacha seen as ended is never requested.
	/// </summary>
	private void InitGachaStandbyAction()
	{
		if( bGachaListUpdate ) {
			this.setGachaPopup(5);
			return;
		}

		Menu.Instance.WaitButtonLock( true );
		
		ButtonInfo info = curBInfo;
		// Cleared so that diver results from an earlier play never mix with this one.
		getDiverList.Clear();
		newDiverList.Clear();

		// Example: during the tutorial, a 10-count press on gacha 4001 is sent as count 1; other
		// ids, and any press outside the tutorial, send the count as pressed.
		int gachaID = info.master_id;
		int countType = info.gacha_count;
		int seq = info.seq;

		// チュートリアルガチャの場合
		if( bTutorial && gachaID == TUTORIAL_GACHA_ID && countType > 1 ) {
			// 10連を一回分に書き換える
			countType = 1;
		}
		
		SCAPI_Gacha.playGachaId = gachaID;
		
		// The request completes later; SubSeq 1 polls for it.
		SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.GACHA, gachaID, countType ,seq);
		
		this.getDiverID = 0;
		this.getIndex = 0;
		
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow( false );
		
		// The connect popup shown by the request is hidden by PopupConnectHide in SubSeq 1.
		this.SubSeq++;
	}
	
	private void UpdateGachaStandbyAction()
	{
		switch( this.SubSeq )
		{
			case 0 :
				this.InitGachaStandbyAction();
				break;
			case 1 :
				
				// Without an active connection, the result handling is skipped and SubSeq 3 starts
				// the reveal with the lists cleared above.
				if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
				{
					// This break leaves the outer switch, so Save and PopupConnectHide run only
					// once the response has arrived.
					if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) {
						break;
					}
	
					if( SingletonMonoBehaviour<ServerClient>.Instance.IsError() ) {
						Menu.Instance.WaitButtonLock( false );
						this.callErrorPopup( ( int )ERROR_ID.NETWORK_ERROR, ( int )GACHA_SEQ.SELECT, 1 );
					} else {
						switch( SCAPI_Gacha.Data.RESULT )
						{
						// Each returned diver is added to SaveData and mirrored into getDiverList
						// in server order.
						case 1 :
							// 画像NAME収集
							List<string> names = new List<string>();
							foreach( ServerClientAPI.ResponseData.GetDiverInfos result in SCAPI_Gacha.Data.GET_DIVER_INFOS )
							{
								SaveData.AddDiver( result.diver_id );
								getDiverInfo info = new getDiverInfo();
								info.diver_id = result.diver_id;
								info.diver_level = result.diver_level;
								info.diver_skill_level = result.diver_skill_level;
								info.diver_overlap_reinforce_count = result.diver_overlap_reinforce_count;

								// レア進化している場合
								if( !String.IsNullOrEmpty( result.img_chb ) ) {
									// 別のアセットにあるURLの場合
									if( result.img_chb.IndexOf("chB_ined.png") != -1 ) {
										// NoExtendNameを置換する
										result.img_chb = result.img_chb.Remove(result.img_chb.Length - "chB_ined.png".Length);
									}
									// A trailing "chB_ined.png" is cut from img_chb, and the
									// diver's image id is appended padded to four digits; for
									// example, image_id 37 gives "…chB_0037.png". The download
									// starts here and SubSeq 2 waits for it.
									int image_id = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[result.diver_id].image_id;
									string url = result.img_chb + ( string.Format("chB_{0:D4}.png", image_id) );
									SingletonMonoBehaviour<WebFileManager>.Instance.Texture(null,null,url, WebFileManager.TYPE.DIVER);
									info.diverImageName = SingletonMonoBehaviour<WebFileManager>.Instance.UrlToName(url);
								}
								this.getDiverList.Add( info ); 
							}
							
							// Uses SaveData.CheckNewDiverID after AddDiver has run. CheckNewDiver
							// later matches entries against this list by id, level and overlap
							// count.
							this.newDiverList = this.getDiverList.Where(o => SaveData.CheckNewDiverID(o.diver_id) == true).ToList();
		
							//ガチャプレイ回数のカウントアップ
							GachaInfo _info  = gachaList.FirstOrDefault( item => item.data.id == curBInfo.master_id );
							if( null != _info ) _info.data.gachaPlayCountOnce++;
							

							this.SubSeq = 2;
							break;
						// Play limit reached (-4103) or period over (-4101) leads to popup 5 and
						// then home; any other result shows the network error, which reloads the
						// list.
						case -4103: // ガチャプレイ回数オーバー
						case -4101: // ガチャ期間終了
							Menu.Instance.WaitButtonLock( false );
							this.setGachaPopup( 5 );
							break;
						default:
							Menu.Instance.WaitButtonLock( false );
							this.callErrorPopup( ( int )ERROR_ID.NETWORK_ERROR, ( int )GACHA_SEQ.SELECT, 1 );
							break;
						}
					}
				}
				else
				{
					this.SubSeq = 3;
					Menu.Instance.WaitButtonLock( false );
				}
				// Saves after any finished response, errors included.
				SaveData.Save();
				SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
				break;
			case 2 :
				
				// Holds the reveal until the server is idle and no web file download is running.
				if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) {
					break;
				}
				
				// DL失敗チェック
				if( SingletonMonoBehaviour<WebFileManager>.Instance.IsDownloading ) {
					break;
				}
				
				this.SubSeq = 3;
				break;
			case 3 :
				this.ChangeScreen( "in_event" );
				break;
		}
	}
	
	/// <summary>
	/// Runs every frame of SubSeq 0 but returns until the "in_event" menu task is active, because
	/// it looks up gacha_in_root(Clone) as a sibling.
	/// </summary>
	private void InitGachaInEvent()
	{
		if( this.isScreen("in_event") == false )
		{
			return;
		}
		
		Menu.Instance.WaitButtonLock( false );
		
		GameObject root = this.gameObject.transform.Find("../gacha_in_root(Clone)").gameObject;
		UISprite go = root.transform.Find("bg_white").GetComponent<UISprite>();
		// The white backdrop matches the UI root's manual size; releaseResultDiver hides it again.
		go.width  = Menu.Instance.MyPanel.root.manualWidth;
		go.height = Menu.Instance.MyPanel.root.manualHeight;
		go.gameObject.SetActive( true );
		
		this.getDiverID = 0;
		
		this.releaseObjects();//閉じる系では呼ぶ
		// Becomes objects[0]: SubSeq 1 reads its Animator, and pressing it counts as both a touch
		// and a skip.
		GameObject eventObj = NGUITools.AddChild( root, Resources.Load("event/prd_gacha_01") as GameObject );
		ButtonObject b = eventObj.GetComponent<ButtonObject>();
		if( b != null )
		{
			b.callBackParam = 30001;
			b.callBack = cbOnButtonSkip;
		}
		
		int maxRarity = 0;
		int maxEvolveRarity = 0;
		int Attribution = 0;
		// Example: rarity 4 with evolve_num 3 and evolve_num_status 1 gives an evo value of 6.
		// Attribution comes from the first diver reaching the highest evo value, since the
		// comparison is strict; divers missing from DiverSets are ignored.
		for (int i = 0; i < getDiverList.Count; i++)
		{
			if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(getDiverList[i].diver_id))
			{
				DiversData.DiverData setData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[getDiverList[i].diver_id];
				if (maxRarity < setData.rarity)
				{
					maxRarity = setData.rarity;
				}
				int evo_num = setData.rarity + (setData.evolve_num - setData.evolve_num_status);
				if (maxEvolveRarity < evo_num)
				{
					maxEvolveRarity = evo_num;
					Attribution = setData.attribution;
				}
			}
		}
		
		// pre_sheep and pre_18 use the evolved value, while Moon uses the plain max rarity. For
		// example, maxRarity 4 with maxEvolveRarity 6 gives pre_sheep 2, Moon 3 and pre_18 2.
		MenuUtil.SetInteger( eventObj, null, "atr", Attribution );
		MenuUtil.SetInteger( eventObj, null, "atr_r", Attribution );
		MenuUtil.SetInteger( eventObj, null, "pre_sheep", getEventPreSheep( maxEvolveRarity ) );
		MenuUtil.SetInteger( eventObj, null, "Moon", getEventMoon( maxRarity ) );
		MenuUtil.SetInteger( eventObj, null, "pre_18", getEventPre18( maxEvolveRarity ) );
		MenuUtil.SetTrigger( eventObj, null, "1ren_start" );
		this.objects.Add( eventObj );
		// SubSeq moves to 1 before the refresh requests below are queued. They run while the
		// animation plays, and SubSeq 10 waits for them.
		this.SubSeq++;
		
		ButtonInfo info = curBInfo;
		// Types 1 and 3 refresh player info. Types 2, 4 and 5 track analytics and refresh bank
		// info, or the item list for single ticket plays. Type 6 gets neither.
		switch(info.gacha_type)
		{
			case 1:
			case 3:
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 6);
				// DP用
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.PLAYER_INFO );
				break;
			case 2:
			case 4:
			case 5:
				// DC用
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 7);
				if (SCAPI_Analystycs.enable) {
					TapjoyUnity.Tapjoy.TrackEvent("Gacha", 0L);
				}
				
				GachaRoot.GACHA_TYPE type = (GachaRoot.GACHA_TYPE)info.gacha_type;
				AdjustSDKManager.TrackEvent_GachaPlay(type);
				
				// チュートリアル時は無課金PT取得
				if( info.master_id == TUTORIAL_GACHA_ID ) 
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.GALLEREX_BANK_INFO );
				} 
				// 御守り関連時はアイテム取得
				else if( info.usePointType == (int)POINT_TYPE.TICKET && info.gacha_count == 1 ) 
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_ITEM_LIST );
				} 
				// それ以外は課金PT取得
				else 
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.GALLEREX_BANK_INFO );
				}
				
				// チュートリアルの場合はログイン、ステータスを取る
				if(bTutorial)
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.LOGIN );
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_PROFILE );
				}
				
				if( info.master_id == TUTORIAL_GACHA_ID ) 
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.GALLEREX_BANK_INFO );
				} 
				else if( info.usePointType == (int)POINT_TYPE.TICKET && info.gacha_count == 1 ) 
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_ITEM_LIST );
				} 
				else 
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.GALLEREX_BANK_INFO );
				}
				
				if(bTutorial)
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.LOGIN );
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_PROFILE );
				}
				break;
		}
		
		// DIVER取得
		SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.DIVER_LIST );
		// パーティー取得
		SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.PARTY_LIST );
		
		// The connect popup is suppressed while these refreshes run; SubSeq 10 turns it back on.
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(false);
		// Ends the tutorial and stores that in SaveData. Otherwise, count 1 marks the first single
		// play and counts of 10 or more mark the first multi play; counts 2 to 9 mark neither.
		if( bTutorial ) {
			bTutorial = false;
			SaveData.Data.bTutorialGacha = true;
		} else {
			// ガチャ結果演出を開始した時点で初回実施フラグを更新する
			if( info.gacha_count == 1 ) { // 單発ガチャの場合、実施回数をカウント
				SCAPI_GachaList.SetFirstPlayOnce();
			} else if( 10 <= info.gacha_count ) { // 10連ガチャの場合、実施回数をカウント
				SCAPI_GachaList.SetFirstPlayMultiple();
			}
		}
	}
	
	/// <summary>
	/// Example: 6 or more gives 2, exactly 5 gives 1, and anything lower gives 0.
	/// </summary>
	private int getEventPreSheep( int MaxRarity )
	{
		if( MaxRarity >= 6 ) {
			return 2;
		}
		if( MaxRarity >= 5 ) {
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Example: 2 gives 1, 3 gives 2, 4 to 6 give 3; any other value, including 7 or more, gives 0.
	/// </summary>
	private int getEventMoon( int Rarity )
	{
		int moon;
		switch( Rarity )
		{
			case 2 :
				moon = 1;
				break;
			case 3 :
				moon = 2;
				break;
			case 4 :
			case 5 :
			case 6 :
				moon = 3;
				break;
			default :
				moon = 0;
				break;
		}
		return moon;
	}
	
	/// <summary>
	/// Example: 3 gives 1, 4 to 6 give 2; any other value gives 0.
	/// </summary>
	private int getEventPre18( int Rarity )
	{
		int pre;
		switch( Rarity )
		{
			case 3 :
				pre = 1;
				break;
			case 4 :
			case 5 :
			case 6 :
				pre = 2;
				break;
			default :
				pre = 0;
				break;
		}
		return pre;
	}
	
	/// <summary>
	/// Builds the single-diver card for getDiverList[getIndex] and replaces everything in objects,
	/// so the card becomes objects[0], which SubSeq 3 ends.
	/// </summary>
	private void setResultDiver()
	{
		GameObject root = this.gameObject.transform.Find("../gacha_in_root(Clone)").gameObject;
		
		releaseObjects();
		this.objects.Add( NGUITools.AddChild( root, Resources.Load("result/result_get_diver") as GameObject ) );
		// The quest balloon in the shared result prefab is hidden when it exists.
		if( null != this.objects[ this.objects.Count -1].transform.Find("quest_result/baloon") )
		{
			this.objects[ this.objects.Count -1].transform.Find("quest_result/baloon").gameObject.SetActive(false);
		}
		
		ButtonObject b = this.objects[ this.objects.Count - 1 ].GetComponent<ButtonObject>(); 
		if( b != null )
		{
			b.callBackParam = 30001;
			b.callBack = selectCallback;
		}
		
		Transform skip = this.objects[ this.objects.Count - 1 ].transform.Find("btn_skip");
		if( null != skip )
		{
			// With one diver there is nothing to skip, so the button is hidden; with more,
			// pressing it sets both touch and skip.
			if( this.getDiverList.Count <= 1 )
			{
				skip.gameObject.SetActive(false);
			}
			else
			{
				skip.gameObject.SetActive(true);
				ButtonObject btn = skip.GetComponent<ButtonObject>(); 
				if( btn != null )
				{
					btn.callBackParam = 30001;
					btn.callBack = cbOnButtonSkip;
				}
			}
		}
		
		// ワイド用調整
		if( RootViewController.aspect5x8 == true )
		{
			// On 5:8 screens, the bars and dummies are stretched to the full frame width.
			MenuUtil.WidgetSize( this.objects[ this.objects.Count - 1 ], "black_top", RootViewController.fw, 640);
			MenuUtil.WidgetSize( this.objects[ this.objects.Count - 1 ], "black_bottom", RootViewController.fw, 640);
			MenuUtil.WidgetSize( this.objects[ this.objects.Count - 1 ], "get_diver_dummy", RootViewController.fw, RootViewController.fh);
			MenuUtil.WidgetSize( this.objects[ this.objects.Count - 1 ], "get_diver_dummy_tex", RootViewController.fw, RootViewController.fh);
		}
		
		// SubSeq 5 later uses getDiverID to decide whether to open the profile window and to fill
		// it.
		this.getDiverID = this.getDiverList[getIndex].diver_id;
		this.getDiverLevel = this.getDiverList[getIndex].diver_level;
		this.getDiverOverDive = this.getDiverList[getIndex].diver_overlap_reinforce_count;
		DiversData.DiverData diverSetData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[ this.getDiverID ];
		// A downloaded evolved image is read from the web cache; otherwise the chB_ image is
		// loaded with its id padded to four digits.
		if( !String.IsNullOrEmpty( getDiverList[getIndex].diverImageName ) ) {
			// レア進化している場合
			Texture2D texture = SingletonMonoBehaviour<WebFileManager>.Instance.LoadTexture( getDiverList[getIndex].diverImageName, WebFileManager.TYPE.DIVER );
			MenuUtil.Texture( this.objects[ this.objects.Count - 1 ], "pos/diver", texture );
		} else {
			// ダウンロードしていない通常画像の場合
			MenuUtil.TextureASync( this.objects[ this.objects.Count - 1 ], "pos/diver", "chB_" + (string.Format("{0:D4}", diverSetData.image_id)), null , ".png" );

		}
		MenuUtil.DiverOffset( this.objects[ this.objects.Count - 1 ], "pos", diverSetData, "diverget" );
		
		// The level label appears only from level 2.
		if(getDiverList[getIndex].diver_level >= 2 )
		{
			MenuUtil.LabelText( this.objects[ this.objects.Count - 1 ], "pos/level/level_scale/level_value", "Lv."+getDiverList[getIndex].diver_level, false );
			MenuUtil.Active( this.objects[ this.objects.Count - 1 ], "pos/level", true );
		}
		
		MenuUtil.SetInteger( this.objects[ this.objects.Count - 1 ], null, "rarity", diverSetData.rarity + 1 );
		MenuUtil.SetBool( this.objects[ this.objects.Count - 1 ], null, "evolution", false );
		MenuUtil.SetBool( this.objects[ this.objects.Count - 1 ], null, "multiple", false );
		
		MenuUtil.SetTrigger( this.objects[ this.objects.Count - 1 ], null, "start" );
		
		bool bNew = SaveData.CheckNewDiverID( this.getDiverID );
		MenuUtil.SetBool( this.objects[ this.objects.Count - 1 ], null, "new", bNew );
		
		// The Animator and the sound use rarity + 1: a stored rarity of 1 gives 2 and the normal
		// sound, 2 gives the rare sound, and 3 or more the super-rare sound.
		int rarity = diverSetData.rarity + 1;
		if( rarity < 3 ) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_normal", false);
		} else if( 3 == rarity ) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_rare", false);
		} else {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_superrare", false);
		}
		
		// Holds 61 frames before SubSeq 3 reads touches; a tap during the wait stays in bTouch and
		// is seen afterward.
		SetWait( Seq, 60 );
	}
	
	/// <summary>
	/// Reached only through SubSeq 8, which runs for more than one diver.
	/// </summary>
	private void setResultDiverList()
	{
		GameObject root = this.gameObject.transform.Find("../gacha_in_root(Clone)").gameObject;
		
		releaseObjects();
		this.objects.Add( NGUITools.AddChild( root, Resources.Load("result/result_get_diver") as GameObject ) );
		if( null != this.objects[ this.objects.Count -1].transform.Find("quest_result/baloon") )
		{
			this.objects[ this.objects.Count -1].transform.Find("quest_result/baloon").gameObject.SetActive(false);
		}
		
		ButtonObject b = this.objects[ this.objects.Count - 1 ].GetComponent<ButtonObject>();
		if( b != null )
		{
			b.callBackParam = 30001;
			b.callBack = selectCallback;
		}
		
		Transform skip = this.objects[ this.objects.Count - 1 ].transform.Find("btn_skip");
		if( null != skip )
		{
			// The summary has no skip button.
			skip.gameObject.SetActive(false);
		}
		
		// ワイド用調整
		if( RootViewController.aspect5x8 == true )
		{
			MenuUtil.WidgetSize( this.objects[ this.objects.Count - 1 ], "black_top", RootViewController.fw, 640);
			MenuUtil.WidgetSize( this.objects[ this.objects.Count - 1 ], "black_bottom", RootViewController.fw, 640);
			MenuUtil.WidgetSize( this.objects[ this.objects.Count - 1 ], "get_diver_dummy", RootViewController.fw, RootViewController.fh);
			MenuUtil.WidgetSize( this.objects[ this.objects.Count - 1 ], "get_diver_dummy_tex", RootViewController.fw, RootViewController.fh);
		}
		
		Transform icons = this.objects[ this.objects.Count - 1 ].transform.Find("icons");
		float total = 0;
		int diver_id = 0;
		int sub_id = 0;
		int wx = 0;
		int wy = 0;
		int wxAbs = 0;
		float positionX = 0f;
		float positionY = 0f;
		UnityEngine.Object obj = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;
		for( int i =0; i < getDiverList.Count; i++ )
		{
			GameObject go = NGUITools.AddChild( icons.gameObject, obj as GameObject );
			MenuUtil.SetLayer( go, icons.gameObject.layer );
			// タッチ判定は不要
			GameObject.Destroy( go.GetComponent<BoxCollider>() );
			
			diver_id = getDiverList[i].diver_id;
			sub_id = getDiverList[i].diver_overlap_reinforce_count;
			// DiverSets is indexed directly, so every returned diver id must exist there or a
			// KeyNotFoundException is thrown.
			DiversData.DiverData setData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[ diver_id ];
			
			FaceIconSimpleObject faceIcon = go.GetComponent<FaceIconSimpleObject>();
			faceIcon.SetFaceIcon(setData.image_id);
			faceIcon.SetAttribute((ELEMENT)setData.attribution);
			faceIcon.SetSubAttribute((ELEMENT)setData.attribution_sub);
			faceIcon.SetRarity(setData.rarity);
			if(sub_id > 0)
			{
				// The overlap count shows as "+n" only when it is above 0.
				MenuUtil.LabelText( go , "overlap_count", string.Format("+{0}", sub_id.ToString()) , false);
			}
			
			// 更新時点でのNEW取得
			total += setData.rarity + 1;
			// Divers matched in newDiverList get the NEW icon and are marked in SaveData at the
			// same time.
			if( this.CheckNewDiver(getDiverList[i]) == true )
			{
				MenuUtil.Active( go, "new_icon", true );
				SaveData.UpdateGetDiverList( diver_id );
			}
			else
			{
				MenuUtil.Active( go, "new_icon", false );
			}
			// 配置処理
			wx = i % 5;
			// The grid is 5 per row, 128 apart, and centered. Example with 11 divers: rows 0 and 1
			// are full and run from -256 to 256; row 2 holds only i = 10, with wxAbs 11 % 5 = 1,
			// so it sits at x = 0 and y = -300.
			wy = i / 5;
			wxAbs = (wy >= getDiverList.Count / 5) ? getDiverList.Count % 5 : 5;
			positionX = -(wxAbs - 1) * 64;
			positionX += 128 * wx;
			positionY = -wy * 150;
			go.transform.localPosition = new Vector3(positionX, positionY, 0);
		}
		
		// 平均レアリティ
		total /= getDiverList.Count;
		
		// total is now the average of rarity + 1. For example, 11 divers summing to 35 give about
		// 3.18, which sets the "rarity" parameter to 3 by truncation and plays the rare sound,
		// since it is below 4.
		MenuUtil.LabelText( this.objects[ this.objects.Count - 1 ], "multiple_gacha_result/baloon/label", MenuUtil.ReplaceTagToBR(SCAPI_Gacha.Data.MESSAGE ), false );
		MenuUtil.SetBool( this.objects[ this.objects.Count - 1 ], null, "get_multiple", false );
		MenuUtil.SetBool( this.objects[ this.objects.Count - 1 ], null, "evolution", false );
		MenuUtil.SetBool( this.objects[ this.objects.Count - 1 ], null, "multiple", true );
		MenuUtil.SetTrigger( this.objects[ this.objects.Count - 1 ], null, "start" );
		MenuUtil.SetInteger( this.objects[ this.objects.Count - 1 ], null, "rarity", (int)total );
		
		// 女神画像登録
		switch( SCAPI_Gacha.Data.MESSAGE_SPEAKER )
		{
			// デフォルト画像
			case 0 :
				// Speaker 0 gets a fixed sprite and 1 the currently set goddess's image; any other
				// value leaves the commenter unchanged.
				MenuUtil.SpriteName( this.objects[ this.objects.Count - 1 ], "multiple_gacha_result/commenter", "evB_0005" );
				break;
			// 女神画像
			case 1 :
				GoddessesData.GoddessData currentGoddess = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[ SaveData.Data.setGoddess ];
				string url = string.Format( "evB_{0:D4}", currentGoddess.image_id);
				MenuUtil.TextureASync( this.objects[ this.objects.Count - 1 ], "multiple_gacha_result/commenter", url, "megami", ".png" );
				break;
		}
		
		// SE変更
		if( total < 3 ) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_normal", false);
		} else if( total < 4 ) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_rare", false);
		} else {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_superrare", false);
		}
		
		// Tracked so that releaseObjects also destroys the icon container.
		this.objects.Add( icons.gameObject );
		
		SetWait( Seq, 60 );
	}

	/// <summary>
	/// Returns true when getIndex has passed the last diver, and false when a card should be shown
	/// at the new index.
	/// </summary>
	private bool nextResultDiver()
	{
		// 全表示モードの場合
		if (bSkipBefore == true)
		{
			// 全表示済みのNEW diver かどうかをチェックする
			for (int i = 0; i < getDiverList.Count; i++)
			{
				// In skip mode this advances until a new diver is found or the list ends. Example:
				// 10 divers at index 2 with new divers only at 6 step through 3, 4 and 5 and stop
				// at 6.
				this.getIndex++;
				if( this.getIndex >= getDiverList.Count ) {
					this.getIndex = getDiverList.Count;
					return true;
				}
				if( this.CheckNewDiver(getDiverList[getIndex]) == true )
				{
					break;
				}
			}
		}
		else
		{
			// 通常はindex + 1
			this.getIndex++;
			// Without skip mode, every diver gets a card in order.
			if( this.getIndex >= getDiverList.Count ) {
				this.getIndex = getDiverList.Count;
				return true;
			}
		}
		return false;
	}

	//一致するレベルのnewDiverList（new状態）じゃないとfalse
	private bool CheckNewDiver(getDiverInfo DiverInfo)
	{
		// True only when an entry in newDiverList has the same id, level and overlap count, so
		// repeats of one diver at a different level do not count as new.
		bool NewDiver = false;
		foreach (getDiverInfo getDiverInTmpNew in newDiverList)
		{
			if(getDiverInTmpNew.diver_id == DiverInfo.diver_id && getDiverInTmpNew.diver_level == DiverInfo.diver_level && getDiverInTmpNew.diver_overlap_reinforce_count == DiverInfo.diver_overlap_reinforce_count)
			{
				NewDiver = true;
				break;
			}
		}
		return NewDiver;
	}

	/// <summary>
	/// Hides the white backdrop and destroys every tracked result object.
	/// </summary>
	private void releaseResultDiver()
	{
		GameObject root = this.gameObject.transform.Find("../gacha_in_root(Clone)").gameObject;
		MenuUtil.Active( root , "bg_white", false );
		releaseObjects();
	}
	
	private void UpdateGachaInEvent()
	{
		
		// Order of steps: 0 init, 1 reveal animation, 2 and 3 a card, 4 to 6 the profile for a new
		// diver, 9 advance, 8 and 7 the multi summary, 10 wait for the server and reload.
		switch( this.SubSeq )
		{
			case 0 :
				this.InitGachaInEvent();
				bTouch = false;
				bSkip = false;
				bSkipBefore = false;//全部のdiver表示後にこれ入れてリセットする奴
				break;
			case 1 :
				// objects[0] is the reveal object created by InitGachaInEvent.
				Animator anim = this.objects[0].GetComponent<Animator>();
				int hashPattern = Animator.StringToHash("Root.prd_gc_1ren_end");
				if(bTouch == true){
					SingletonMonoBehaviour<SoundManager>.Instance.ResetSE();
					this.SubSeq = 2;
					// A skip here, with several divers, goes straight to 9 when the current diver
					// is not new. Since nextResultDiver increments first, index 0 then gets no
					// card.
					if(bSkip == true && 1 < getDiverList.Count && CheckNewDiver(getDiverList[getIndex]) == false)
					{
						this.SubSeq = 9;
					}
					
					bSkipBefore = (bSkip == true) ? true : bSkipBefore;
					bTouch = false;
					bSkip = false;
				}else if( anim.GetCurrentAnimatorStateInfo(0).nameHash == hashPattern){
					//animationにより既に通常再生が終わった
					
					SingletonMonoBehaviour<SoundManager>.Instance.ResetSE();
					this.SubSeq = 2;
					if(bSkip == true && 1 < getDiverList.Count && CheckNewDiver(getDiverList[getIndex]) == false)
					{
						this.SubSeq = 9;
					}
					
					bSkipBefore = (bSkip == true) ? true : bSkipBefore;
					bTouch = false;
					bSkip = false;
				}
				
				break;
			case 2 :
				
				this.setResultDiver();
				this.SubSeq = 3;
				break;
			case 3 :
				if( bTouch == true )
				{
					// Ends the card's animation and waits 20 frames; a skip bypasses the profile
					// step.
					SingletonMonoBehaviour<EventManager>.Instance.Touch(0);
					if(objects.Count > 0 && objects[0] != null)
					{
						MenuUtil.SetTrigger( this.objects[0] , null, "end" );
					}
					SetWait( this.Seq, 20 );
					
					if( bSkip == true )
					{
						this.SubSeq = 9;
					}
					else
					{
						this.SubSeq = 4;
					}
					
					bSkipBefore = (bSkip == true) ? true : bSkipBefore;
					
					bTouch = false;
					bSkip = false;
				}
				break;
			case 4 :
				
				// Only divers in newDiverList go on to the profile window.
				if( this.CheckNewDiver(getDiverList[getIndex]) == true )
				{
					this.SubSeq = 5;
				}
				else
				{
					this.SubSeq = 9;
				}
				break;
			case 5 :
				// Re-checked against SaveData, since divers already marked by UpdateGetDiverList
				// no longer open a profile.
				bool bNew = SaveData.CheckNewDiverID( getDiverID );
				this.releaseObjects();
				if( bNew == true )
				{
					if( null == this.diverDetail)
					{
						this.diverDetail = NGUITools.AddChild( this.gameObject, this.detailRc );
						MenuUtil.SetLayer( diverDetail, detailRc );
					}
					DiverProfileWindow detail = this.diverDetail.GetComponent<DiverProfileWindow>();
					// Find returns the first entry with this id.
					getDiverInfo getDiver = getDiverList.Find( x => x.diver_id == getDiverID );
					
					SaveData.DiverInfo info = new SaveData.DiverInfo();
					DiversData.DiverData current = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[this.getDiverID];
					info.DiverID = getDiver.diver_id;
					info.Level = getDiver.diver_level;
					// サーバーからのスキル取得の有効無効が不明の為クライアント側を見に行ってもらう
					SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(info);
					// After GetDiverInfo has filled client-side data, lock, inventory id, skill
					// level and overlap count are overwritten with the play result values.
					info.bLock = false;
					info.InventoryDID = 0;
					info.SkillLevel = getDiver.diver_skill_level;
					info.overlap_count = getDiver.diver_overlap_reinforce_count;
					DiverProfile DProfile = detail.makeDiverProfileWithDiverInfoData(info, current);
					detail.initWithDiverProfile(DProfile);
					detail.hideLock();
					detail.showNew();
					
					detail.ShowDefaultBottomTab();
					
					detail.callBack = selectCallbackDetail;
					
					SetWait( Seq, 20 );
					
					// Marks the diver as seen, so a later duplicate in the same draw skips the
					// profile in SubSeq 5.
					SaveData.UpdateGetDiverList( getDiverID );
					
					this.SubSeq = 6;
					bTouch = false;
				}
				else
				{
					this.SubSeq = 9;
				}
				break;
			case 6 :
				// selectCallbackDetail sets bTouch and destroys the window.
				if( bTouch == true )
				{
					this.SubSeq = 9;
					bTouch = false;
				}
				break;
			case 8 :
				this.setResultDiverList();
				this.SubSeq = 7;
				break;
			case 7 :
				// 集合リザルトのタッチ
				if( bTouch == true )
				{
					this.SubSeq = 10;
					// The 30-frame wait lets the summary settle before step 10.
					SetWait( Seq, 30 );
					bTouch = false;
				}
				break;
			case 9 :
				// 演出が飛ばされた場合の次データに進める処理
				// マルチ取得時の、＋表示無しのリザルトへ遷移を実施
				if( nextResultDiver() == true ) {
					// A single draw ends without a summary; multi draws go to the grid.
					if( this.getDiverList.Count <= 1 ) {
						this.SubSeq = 10;
					} else {
						this.SubSeq = 8;
					}
				} else {
					this.SubSeq = 2;
				}
				break;
			case 10 :
				// Waits for the post-play refreshes to finish without error before reloading.
				if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
					break;
				if( SingletonMonoBehaviour<ServerClient>.Instance.IsError())
					break;
				
				SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(true);
				releaseResultDiver();
				// LOADVIEW refetches the list, so the tabs show updated play counts.
				ChangeScreen( "loadview" );
				
				break;
		}
	}
	
	/// <summary>
	/// The OK button sends -2 like the back key, which closes the popup and advances SubSeq to 2.
	/// </summary>
	private void InitErrorPopup()
	{
		Menu.MenuSubRoot.OpenPopup( 4, null, false );
		GameObject go = this.gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
		var b = go.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if( b != null )
		{
			b.callBackParam = -2;
			b.callBack = this.selectCallback;
		}
		switch( this.ErrorID )
		{
			case (int)ERROR_ID.NETWORK_ERROR :
			default :
				//Error!
				MenuUtil.LabelText( go, "pos/title_txt", MessageData.Instance.Get("menu", "gr_error_title" ), false );
				MenuUtil.LabelText( go, "pos/txt", MessageData.Instance.Get("menu", "gr_error_connect_net_txt" ), false );
				break;
		}
		this.SubSeq++;
	}
	
	private void UpdateErrorPopup()
	{
		switch( this.SubSeq )
		{
			case 0 :
				this.InitErrorPopup();
				break;
			case 1 :
				break;
			case 2 :
				// For SELECT, ChangeScreen resets SubSeq to 0 and reloads from LOADVIEW, so the
				// stored SubSeq is replaced.
				this.Seq = this.ErrorPopupNextSeq;
				this.SubSeq = this.ErrorPopupNextSubSeq;
				switch( this.ErrorPopupNextSeq )
				{
					case ( int )GACHA_SEQ.SELECT :
						this.ChangeScreen( "loadview" );
						break;
				}
				break;
		}
	}
	
	/// <summary>
	/// Once the elapsed ServerTime exceeds request_check_time, every listed gacha's end time is
	/// tested. The check time advances only when none has ended, so after a hit the flag stays set
	/// and polling stops.
	/// </summary>
	private void checkGachaListUpdate()
	{
		long d = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - this.gacha_check_time;
		if( d > this.request_check_time )
		{
			foreach( GachaInfo info in gachaList ) {
				ServerClientAPI.ResponseData.GachaData data = info.data;
				if( SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(data.gacha_end_at) == true )
				// ガチャが終了している
				{
					this.bGachaListUpdate = true;
					return;
				}
			}
			this.gacha_check_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
		}
	}
	
	// 内部コールバック群

	public void callBackChangeTab( int idx, int param )
	{
		// Taps during a switch, and taps on the tab already shown, are ignored.
		if( bTabMoving ) return;

		switch( idx ) {
			case 1 :
				if( curTab == tabRare ) return;
				bTabMoving = true;
				StartCoroutine( showPremiumWindow() );
				break;
			case 2 :
				if( curTab == tabNormal ) return;
				bTabMoving = true;
				StartCoroutine( showNormalWindow() );
				break;
			case 3 :
				if( curTab == tabTicket ) return;
				bTabMoving = true;
				StartCoroutine( showTicketWindow() );
				break;
		}
	}


	/// <summary>
	/// Hides the current window, waits 0.3 s, shows the premium one, then keeps bTabMoving set
	/// another 0.5 s.
	/// </summary>
	private IEnumerator showPremiumWindow()
	{		
		// ヘッダー押下
		objHeader.SendMessage("onTabPremium");
		
		// 現在のタブ消去
		curTab.SendMessage("hideWindow");
		
		yield return new WaitForSeconds(0.3f);
		
		// プレミアム表示
		tabRare.SendMessage("showWindow");
		curTab = tabRare;
		
		yield return new WaitForSeconds(0.5f);
		
		bTabMoving = false;
		
		yield return null;
	}
	
	private IEnumerator showNormalWindow()
	{
		// ヘッダー押下
		objHeader.SendMessage("onTabNormal");

		// 現在のタブ消去
		curTab.SendMessage("hideWindow");
		
		yield return new WaitForSeconds(0.3f);
		
		// ノーマル表示
		tabNormal.SendMessage("showWindow");
		curTab = tabNormal;
		
		yield return new WaitForSeconds(0.5f);
		
		bTabMoving = false;

		yield return null;
	}

	private IEnumerator showTicketWindow()
	{
		// ヘッダー押下
		objHeader.SendMessage("onTabTicket");
		
		// 現在のタブ消去
		curTab.SendMessage("hideWindow");

		// Opening the ticket tab clears its header badge.
		setTicketTabBadge(false);
		
		yield return new WaitForSeconds(0.3f);
		
		// チケットタブ表示
		tabTicket.SendMessage("showWindow");
		curTab = tabTicket;
		
		yield return new WaitForSeconds(0.5f);
		
		bTabMoving = false;

		yield return null;
	}

	/// <summary>
	/// Ignored while the list is being dragged. A null info keeps the previous curBInfo, and param
	/// + 4 places the press in the gacha-button range.
	/// </summary>
	public void onGachaButton( ButtonInfo info, int param )
	{
		UIScrollView scr = curTab.GetComponent<GachaWindow>().GetUIScrollView();
		if( scr.isDragging){ 
			return;
		}
		
		if( info != null ) {
			curBInfo = info;
		}
		
		selectCallback( 0, param + 4 );
	}
	// 外部参照用
	
	public bool isTutorial()
	{
		return bTutorial;
	}

	public int getTutorialID()
	{
		return TUTORIAL_GACHA_ID;
	}

	public int getGachaTicketNum()
	{
		return (gachaTicketinfo == null) ? 0 : gachaTicketinfo.ItemNum;
	}

	/// <summary>
	/// An object that is none of the three tabs maps to idx 1, the premium tab.
	/// </summary>
	public void changeTab( GameObject go )
	{
		if( curTab == go) return;

		int type = 1;
		if( go == tabRare ) {
			type = 1;
		} else 	if( go == tabNormal ) {
			type = 2;
		} else 	if( go == tabTicket ) {
			type = 3;
		}

		callBackChangeTab( type, 0 );

	}

	public void setTicketTabBadge( bool flag )
	{
		MenuUtil.Active( objHeader, "tabs/pos/tab_ticket/badge_root", flag );
	}
	
	/// <summary>
	/// Decodes param ranges; clicks during a menu transition are ignored.
	/// </summary>
	public void selectCallback( int idx, int param )
	{
		if(Menu.MenuSubRoot.IsMoveMenu())
		{
			return;
		}
		
		// The back key acts only while a popup or error popup waits at SubSeq 1: it closes the
		// popup and advances to the next step.
		if( param == -2 ) {
			// 戻るキー
			if( this.SubSeq == 1 ) {
				// ロジック中に使用された場合
				Menu.MenuSubRoot.ClosePopup( );
				SubSeq++;
				
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				
			}
			return;
		}
		
		// Gacha-button and banner params count only in SELECT.
		if( param >= 2 && param < 20000 ) {
			if( this.Seq != ( int )GACHA_SEQ.SELECT ) {
				return;
			}

			if( param > 3 && param < 10000 ) {
				// ガチャボタン選択時の比較処理
				ButtonInfo info = curBInfo;

				// チュートリアル時
				if( bTutorial ) {
					// During the tutorial, only the single play of the tutorial gacha responds,
					// and it skips the confirm popup.
					if( info.master_id == TUTORIAL_GACHA_ID && info.gacha_count == 1 ) {
  						SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
						ChangeScreen("standby_action");
						hideView();
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",0);
					}
				}
				// 通常時
				else {
					// 到達可能かチェック
					if( info.bAccess == true ) {
						// ガチャ開始ポップアップ
						this.setGachaPopup(1);
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",0);
					} else {
						// チケットのときは何もしない
						if(info.usePointType == (int)POINT_TYPE.TICKET) {
							return;
						}
						// Without access, premium-type gachas whose point is below costMax open
						// the short-DC shop popup; other cases do nothing.
						if( info.point < info.costMax )
						{
							switch( info.gacha_type ) {
								case (int)GachaRoot.GACHA_TYPE.RARE :
								case (int)GachaRoot.GACHA_TYPE.EVENT_RARE :
								case (int)GachaRoot.GACHA_TYPE.BEGINNER :
								case (int)GachaRoot.GACHA_TYPE.TICKET :
									setGachaPopup(4);
									SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",0);
									break;
							}
						}
					}
				}
			} else if( param >= 10000 && param < 20000 ) {
				// バナー情報
				int bannerIndex = param - 10000;
				// banners entries equal to "error" are skipped.
				if( this.banners[bannerIndex] != "error" ) {
					Menu.MenuSubRoot.OpenPopup( 15, banners[bannerIndex], true );
				}
			}
		} else if( param >= 20000 && param < 30000 ) {
			
			// Popup buttons count only while the popup waits at SubSeq 1, so a second tap cannot
			// run twice.
			if( this.SubSeq == 1 ) {
				this.popupSelect = ( param - 20000 );
				
				switch( this.popupIndex )
				{
				case 4 :
					if( this.popupSelect == 0 ) {
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
					} else {
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					}
					break;
				default:
					// For every popup except 4, the first button (param 20000) hides the view and
					// plays the OK sound; other buttons play NG.
					if( param == 20000 ) {
						this.hideView();
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					}  else {
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
					}
					break;
				}

				Menu.MenuSubRoot.ClosePopup( );
				// The wait is set before SubSeq++, so the popup state resumes 21 frames later at
				// SubSeq 2.
				SetWait( this.Seq, 20 );
				this.SubSeq++;
			}
		} else if( param >= 30000 && param < 30001 ) {
			// 回転表示
		} else if( param >= 30001 && param < 30002 ) {
			// Repeated taps play the sound once but keep bTouch set.
			if( bTouch == false ) {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			bTouch = true;
		} else if( param >= 30002 && param < 99999 ) {
			ChangeScreen("go_to_shop");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",0);
		}
	}

	/// <summary>
	/// Sets both flags; UpdateGachaInEvent reads bSkip only together with bTouch.
	/// </summary>
	public void cbOnButtonSkip( int idx, int param )
	{
		if( bTouch == false ) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		bTouch = true;
		bSkip = true;
	}
	
	/// <summary>
	/// Counts as the touch that SubSeq 6 waits for, and destroys the profile window so SubSeq 5
	/// creates a fresh one next time.
	/// </summary>
	public void selectCallbackDetail( int idx, int param )
	{
		bTouch = true;
		
		if( null != this.diverDetail )
		{
			UnityEngine.Object.Destroy( this.diverDetail );
			this.diverDetail = null;
		}
		SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
	}
	
	/// <summary>
	/// Resets SubSeq for every tag. The tags leaving the gacha menu set END, which Update does not
	/// handle.
	/// </summary>
	private void ChangeScreen( string tag )
	{
		this.SubSeq = 0;
		// While WAIT is running only SubSeq is reset; the target state is not applied.
		if( Seq == -1 ) return;
		
		if( tag == "loadview" ) {
			this.bInitialize = false;
			this.Seq = ( int )GACHA_SEQ.LOADVIEW;
		} else if( tag == "select" ) {

			Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.GACHA_SELECT, false, 20 );
			Menu.Instance.ActiveFooter( true );
			this.Seq = ( int )GACHA_SEQ.SELECT;
		} else if( tag == "popup" ) {
			this.Seq = ( int )GACHA_SEQ.POPUP;
		} else if( tag == "standby_action" ) {
			this.Seq = ( int )GACHA_SEQ.STANDBY_ACTION;
		} else if( tag == "in_event" ) {
			this.Seq = ( int )GACHA_SEQ.IN_EVENT;

			Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.GACHA_IN_ROOT, false, 20 );
			Menu.Instance.ActiveFooter( false );
		} else if( tag == "go_to_shop" ) {
			Menu.MenuSubRoot.ChangeMenu( (int)Constant.SUB_MENU.SHOP_ROOT, false, 20);
			Menu.Instance.bShopDCMode = true;
			
			this.SubSeq = 0;
			this.Seq = ( int )GACHA_SEQ.END;
		} else if( tag == "go_to_powerup") { 
			//DIVER整理
			Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.POWERUP_ROOT,false,20);
			this.Seq = ( int )GACHA_SEQ.END;
		} else if( tag == "go_to_diverview") { 
			//DIVER一覧画面への移動
			Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.MENU_NEW_DIVERLIST,false,20);
			Menu.Instance.bDiversViewSellMode = true;
			this.Seq = ( int )GACHA_SEQ.END;
		} else if( tag == "back_to_home") { 
			//ホーム画面に戻る
			Menu.MenuSubRoot.ChangeMenu((int)Constant.SUB_MENU.HOME_ROOT,false,20);
			this.SubSeq = 0;
			this.Seq = ( int )GACHA_SEQ.END;
		}
	}
	
	/// <summary>
	/// Maps tags to menu task numbers 19 to 22; "popup" is always true, and an unknown tag checks
	/// task 0.
	/// </summary>
	private bool isScreen( string tag )
	{
		int t = 0;
		if( tag == "select" ) {
			t = 19;
		} else if( tag == "popup" ) {
			return true;
		} else if( tag == "standby_action" ) {
			t = 20;
		} else if( tag == "in_event" ) {
			t = 21;
		} else if( tag == "result_event" ) {
			t = 22;
		}
		return Menu.MenuSubRoot.IsMenuTask( t );
	}
	
	/// <summary>
	/// Destroys every tracked object and empties the list, so objects[0] afterwards always refers
	/// to what was added next.
	/// </summary>
	private void releaseObjects()
	{
		for( int i = 0; this.objects.Count > i; i++ )
		{
			UnityEngine.Object.Destroy( this.objects[ i ] );
		}
		this.objects.Clear();
	}
	
	/// <summary>
	/// Returns the first gachaList entry with the id, or null.
	/// </summary>
	private GachaInfo GetGachaInfoID( int id )
	{
		foreach( GachaInfo g in this.gachaList )
		{
			if( g.data.id == id )
			{
				return g;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Goes through ChangeScreen, so SubSeq is 0 and InitGachaPopup builds the popup next frame.
	/// </summary>
	private void setGachaPopup( int popupID ) {
		popupIndex = popupID;
		ChangeScreen("popup");
	}

	/// <summary>
	/// Example: SetWait(Seq, 20) from IN_EVENT waits 21 frames, then resumes IN_EVENT at the
	/// current SubSeq.
	/// </summary>
	private void SetWait( int nextSeq, int Count )
	{
		this.WaitCount = Count;
		this.BackSeq = nextSeq;
		this.Seq = ( int )GACHA_SEQ.WAIT;
	}

	/// <summary>
	/// UpdateErrorPopup moves to next_seq and next_subseq after the popup closes.
	/// </summary>
	private void callErrorPopup( int error_id, int next_seq, int next_subseq )
	{
		this.ErrorID = error_id;
		this.ErrorPopupNextSeq = next_seq;
		this.ErrorPopupNextSubSeq = next_subseq;
		this.Seq = ( int )GACHA_SEQ.ERROR;
		this.SubSeq = 0;
	}

	private void debug_print()
	{
		foreach(GachaInfo info in gachaList)
		{
			ServerClientAPI.ResponseData.GachaData data = info.data;
		}
	}

	private int ErrorID;
	/// <summary>
	/// Starts as ERROR until callErrorPopup sets it.
	/// </summary>
	private int ErrorPopupNextSeq = ( int )GACHA_SEQ.ERROR;
	private int ErrorPopupNextSubSeq = 0;
	
	private List<string> banners = new List<string>();
	private List<GameObject> objects = new List<GameObject>();
	
	private List<GachaInfo> gachaList = new List<GachaInfo>();
	private long gacha_check_time;
	/// <summary>
	/// Compared with differences in ServerClient.ServerTime, in the same units.
	/// </summary>
	private long request_check_time = 20000;
	private List<ButtonInfo> buttons = new List<ButtonInfo>();
}
