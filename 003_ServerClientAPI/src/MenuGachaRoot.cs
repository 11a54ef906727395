/*
 * Runs the gacha menu as a state machine that Update steps once per frame. Seq holds the phase
 * (list fetch, selection, popup, draw request, draw presentation, timed wait, error) and SubSeq
 * holds the step inside that phase. The list of gachas is fetched from the server and turned into
 * panels with buy buttons. Every press comes back through selectCallback as an integer param, and
 * the range the param falls in tells which control sent it. A confirmed draw sends a GACHA
 * request, stores the returned divers, rolls animation parameters from their cost and attribution,
 * then shows the results singly or as a grid. The buttons, banners and objects lists are shared
 * across phases and indexed by offsets fixed while the panels are built, so their build order must
 * match the params handed out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


using TapjoyUnity;

public class MenuGachaRoot : MonoBehaviour
{
    /// <summary>
    /// Codes stored by callErrorPopup. InitErrorPopup has only a default branch, so any value shows
    /// the same connection-error title and text.
    /// </summary>
    private enum ERROR_ID {
        NONE					= 0,
        NETWORK_ERROR			= 1,
    };

    private float grid_sx				= 0.0f;
    private static float grid_dy_rare	= -400.0f;

    /// <summary>
    /// Each built panel is placed at (grid_sx, grid_sy + posY), and posY then moves by this step.
    /// Panels therefore stack downwards 350 units apart, starting at grid_sy.
    /// </summary>
    private float grid_dy				= (0.0f - 350.0f);
    private float grid_sy				= 0.0f;

    /// <summary>
    /// The numeric values match gacha_type in the server records. GachaInfo.GetPrefabName also uses
    /// the lowercased member name to build a resource path, so renaming a member changes which
    /// prefab is loaded.
    /// </summary>
    public enum GACHA_TYPE {
        NONE                = 0,
        NORMAL              = 1,
        RARE                = 2,
        EVENT_NORMAL        = 3,
        EVENT_RARE          = 4,
    };

    /// <summary>
    /// Wraps one server gacha record. The record is kept by reference, so the play-count increment
    /// after a draw edits that same data object.
    /// </summary>
    public class GachaInfo
    {
        public ServerClientAPI.ResponseData.GachaData data = null;

        public GachaInfo() {}

        public string GetPrefabName()
        {
            // Example: gacha_type 2 gives "rare" and the path "menu/menu_gacha/menu_gacha_rare". A
            // value outside the enum prints as its number, so 7 would give "menu_gacha_7".
            string tag_name = ((GACHA_TYPE)data.gacha_type).ToString().ToLower();
            return string.Format("menu/menu_gacha/menu_gacha_{0}", tag_name);
        }
    };

    /// <summary>
    /// State of one buy button. point is the balance seen when the panel was built, costMax is the
    /// price, and bAccess records whether point covered costMax. guid is the callback param, and
    /// the entry's index in buttons equals that param minus BUTTON_ST.
    /// </summary>
    public class ButtonInfo {
        public GameObject bobj = null;

        public int guid                     = 0;
        public int usePointType             = 0;
        public int point                    = 0;
        public int costMax                  = 0;
        public int gacha_count              = 0;
        public bool bAccess                 = false;
        public int master_id                = 0;
        public int gacha_type               = 0;
    }

    /// <summary>
    /// Seq holds a GACHA_SEQ value. BackSeq is the phase that WAITE returns to once WaitCount runs
    /// out. SubSeq is the step inside the current phase, and it is left untouched by a wait, so the
    /// phase resumes at the step set before SetWait.
    /// </summary>
    private int Seq						= 0;
    private int BackSeq					= 0;
    private int WaitCount				= 0;
    private int SubSeq					= 0;

    /// <summary>
    /// Index into buttons of the button the player chose. It stays -1 until a press is accepted,
    /// and the popup, standby and event phases all read buttons at this index.
    /// </summary>
    private int gachaIndex				= -1;

    /// <summary>
    /// getDiverID and getDiverLevel describe the diver currently on screen. getIndex is the cursor
    /// that the result steps move through the drawn divers.
    /// </summary>
    private int getDiverID				= 0;
    private int getDiverLevel			= 1;
    private int getIndex				= 0;
    /// <summary>
    /// newDiverList is the subset of getDiverList that SaveData.CheckNewDiverID reports as new.
    /// Both lists are cleared before each draw request.
    /// </summary>
    private List<getDiverInfo> newDiverList = new List<getDiverInfo>();
    private List<getDiverInfo> getDiverList = new List<getDiverInfo>();

    /// <summary>
    /// Set by selectCallback for IN_EVENT presses and by selectCallbackDetail. The presentation
    /// steps in UpdateGachaInEvent use it as "the player tapped" and clear it when they act on it.
    /// </summary>
    private bool bTouch					= false;

    /// <summary>
    /// Filled from the drawn divers in InitGachaInEvent. maxCost selects the probability row for
    /// the Moon, pre_18 and pre_sheep parameters. diversAttribution counts divers per attribution
    /// 0..4 for the atr parameters.
    /// </summary>
    private int maxCost					= 0;
    private int[] diversAttribution		= new int[5];

    private GameObject detailRc = null;
    private GameObject diverDetail = null;

    public enum EVENT_SEQ {
        EVENT_START				= 0,
        EVENT_WAITE				= 1,

        GET_DIVER_LIST_SET		= 2,
        GET_DIVER_LIST_WAIT		= 3,

        GET_DIVER_SET			= 4,
        GET_DIVER_WAITE			= 5,

        GET_DIVER_NEW_DIVER_PROFILE		= 6,
        GET_DIVER_PROFILE_SET	= 7,
        GET_DIVER_PROFILE_WAITE	= 8,

        GET_DIVER_END			= 9,
    };

    /// <summary>
    /// These values are both Seq phases and the bases of callback params. BUTTON_ST+n means button
    /// n, BANNER_ST+n means banner n and POPUP+k means popup choice k. selectCallback tells them
    /// apart by range, so up to 9996 buttons and 10000 banners fit before the ranges overlap.
    /// </summary>
    public enum GACHA_SEQ {
        ERROR					= -2,
        WAITE					= -1,

        SC_CHECK				= 0,
        SELECT					= 1,

        BUTTON_ST				= 4,

        BANNER_ST				= 10000,

        POPUP					= 20000,

        STANDBY_ACTION			= 30000,

        IN_EVENT				= 30001,

        GOTO_SHOP				= 30002,

        END						= 99999,
    };

    /// <summary>
    /// Matches gacha_payment_method, where GetGachaPointRateString treats 1 and 2 as unit labels.
    /// TICKET is set only locally, when a rare panel's one-shot button is switched to spend
    /// tickets.
    /// </summary>
    private enum POINT_TYPE {
        NONE					= 0,
        DP						= 1,
        DC						= 2,
        TICKET					= 3,
    };

    /// <summary>
    /// Stored in popupIndex. InitGachaPopup uses it to choose the popup layout, and
    /// setNextScenePopup uses it to decide what each choice leads to.
    /// </summary>
    private enum POPUP_ID {
        NONE                    = 0,
        NORMAL_CHECK            = 1,
        CARD_OVER               = 2,
        NO_GC_POINT             = 3,
        NO_DC_POINT             = 4,
        UPDATE_GACHA_LIST       = 5,
    };

    /// <summary>
    /// popupSelect is the pressed popup button's offset from GACHA_SEQ.POPUP: 0 for the first
    /// button (ok, close or no) and 1 to 3 for the others.
    /// </summary>
    private int popupIndex				= 0;
    private int popupSelect				= 0;

    /// <summary>
    /// Set while rare panels are built and read again by the confirm popup to show the ticket
    /// count. It is reset to null each time the selection screen is rebuilt.
    /// </summary>
    private SaveData.ItemInfo gachaTicketinfo		= null;

    /// <summary>
    /// Objects that releaseObject destroys. During the presentation, objects[0] is the animation
    /// object whose Animator state step 1 polls, so nothing may be added ahead of it.
    /// </summary>
    private List<GameObject> objects	= new List<GameObject>();
    private List<ButtonInfo> buttons	= new List<ButtonInfo>();

    private List<string> banners		= new List<string>();

    private List<GachaInfo> gachaList	= new List<GachaInfo>();

    /// <summary>
    /// While bTutorial is set, only this master id's one-shot button responds. It is drawn straight
    /// away without a confirm popup and with the count forced to 1.
    /// </summary>
    private int TUTORIAL_GACHA_ID		= 4001;
    private bool bTutorial				= false;

    private long request_check_time     = 20000; // ミリ秒の為、20秒
    /// <summary>
    /// Set once any listed gacha's end time has passed. This stops further checks and makes the
    /// selection or standby phase open the UPDATE_GACHA_LIST popup, which leaves the screen. Only
    /// InitSCCheck clears it.
    /// </summary>
    private bool bGachaListUpdate		= false;
    private long gacha_check_time		= 0;

    /// <summary>
    /// callErrorPopup fills these three fields. When the error popup is dismissed, UpdateErrorPopup
    /// jumps to ErrorPopupNextSeq and ErrorPopupNextSubSeq.
    /// </summary>
    private int ErrorID                 = (int)ERROR_ID.NONE;
    private int ErrorPopupNextSeq       = (int)GACHA_SEQ.ERROR;
    private int ErrorPopupNextSubSeq    = 0;
    
    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Phase 0 is SC_CHECK, so the first Update requests the gacha list before anything is
        // shown.
        Seq				= 0;

        // Loaded once here and instantiated on demand in presentation step 7. The one instance is
        // reused until selectCallbackDetail destroys it.
        detailRc = Resources.Load("menu/menu_common/diver_detail_profile") as GameObject;

        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(2, 30);

        gachaTicketinfo = null;

        // bTutorial stays true until a tutorial draw reaches InitGachaInEvent, which clears it and
        // saves bTutorialGacha.
        bTutorial = !SaveData.Data.bTutorialGacha;
    }

    // Update is called once per frame
    void Update()
    {
        // Phases without a case here, END and GOTO_SHOP, do nothing. Once ChangeScreen hands
        // control to another menu, this component sits idle.
        switch(Seq)
        {
          // Example: SetWait(SELECT, 10) sets WaitCount to 10. The decrements give 9, 8, … 0, and
          // only the eleventh Update reaches -1 and restores Seq to SELECT.
          case (int)GACHA_SEQ.WAITE:		if(--WaitCount < 0) { Seq = BackSeq; WaitCount = 0; }		break;

          case (int)GACHA_SEQ.ERROR:		UpdateErrorPopup();											break;

          case (int)GACHA_SEQ.SC_CHECK:		UpdateSCCheck();											break;

          case (int)GACHA_SEQ.SELECT:		UpdateGachaSelect();										break;

          case (int)GACHA_SEQ.POPUP:		UpdateGachaPopup();											break;

          case (int)GACHA_SEQ.STANDBY_ACTION:	UpdateGachaStandbyAction();										break;

          case (int)GACHA_SEQ.IN_EVENT:			UpdateGachaInEvent();										break;
        }

		// The expiry check is skipped while the list is being fetched, during the tutorial, and
		// once an update has already been flagged.
		if( Seq != (int)GACHA_SEQ.SC_CHECK && !bTutorial && !bGachaListUpdate ) {
			//ガチャリストを更新するか確認
			checkGachaListUpdate();
		}

	}

	//リストの確認
	//  ガチャのリストが更新されていないか確認する
    //  ガチャの終了時間になったら、ガチャが更新されている可能性も考慮して、リストを再取得する
	void checkGachaListUpdate()
    {
    	// Scans at most once per request_check_time of server time. gacha_check_time starts at 0,
    	// so the first call scans at once. An expired entry sets the flag and returns before the
    	// timestamp is stored, which is harmless because the flag stops later calls.
    	ServerClient serverClient = SingletonMonoBehaviour<ServerClient>.Instance;
    	
        long diff = serverClient.ServerTime - gacha_check_time;
        if( diff > request_check_time ) {
        	//チェック
        	foreach( var item in gachaList ) {
	        	ServerClientAPI.ResponseData.GachaData data = item.data;
		        if( serverClient.IsTimeOver(data.gacha_end_at) ) {
		        	//終わっていたら更新
		        	bGachaListUpdate = true;
		        	return;
		        }
	        }
        	
        	// The timestamp is stored only after a scan finds nothing expired. The next scan then
        	// waits another full interval.
        	gacha_check_time = serverClient.ServerTime;
		}
	}

	//エラーダイアログ
    void InitErrorPopup()
    {
        // The popup is looked up by its clone name under the parent. Its OK button sends
        // GACHA_SEQ.ERROR, which selectCallback accepts only while SubSeq is 1.
        MenuSubRoot.OpenPopup((int)CommonUI.PopupType.POPUP_1BTN);

        var popup = transform.Find("../common_popup_1btn(Clone)").gameObject;

        var btn = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
        if(btn != null)
        {
            btn.callBackParam = (int)GACHA_SEQ.ERROR;
            btn.callBack = selectCallback;
        }

        switch(ErrorID)
        {
            default:
            {
                MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_title"));
                MenuUtil.LabelText(popup, "pos/txt",       SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_connect_net_txt"));
            }
            break;
        }

        // Moves to step 1, where the popup waits. selectCallback closes it and moves to step 2.
        ++SubSeq;
    }
    
    void UpdateErrorPopup()
    {
        switch(SubSeq)
        {
            // Step 0 opens the popup, step 1 waits for the OK press, and step 2 restores the phase
            // and step saved by callErrorPopup.
            case 0:		InitErrorPopup();																break;
            case 1:		break;
            case 2:		Seq = ErrorPopupNextSeq;		SubSeq = ErrorPopupNextSubSeq;				break;
        }
    }
    
    /// <summary>
    /// Records where to resume, then switches to the error phase at step 0. After a failed draw
    /// this resumes at SELECT step 1, which reuses the panels already built.
    /// </summary>
    void callErrorPopup(int error_id, int next_seq, int next_subseq)
    {
        ErrorID                 = error_id;
        ErrorPopupNextSeq       = next_seq;
        ErrorPopupNextSubSeq    = next_subseq;

        Seq     = (int)GACHA_SEQ.ERROR;
        SubSeq  = 0;
    }

    void InitSCCheck()
    {
        // Clears the flag so expiry checks resume once the new list is loaded. gachaList is
        // emptied before the request so stale entries are never mixed with the reply.
        bGachaListUpdate = false;

        // Locks the menu tabs while the list request is in flight. UpdateSCCheck unlocks them when
        // the server is idle again.
        Menu.Instance.bMenuTabLock = true;

        gachaList.Clear();

        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GACHA_LIST);

        ++SubSeq;
    }

    /// <summary>
    /// The order of the Add calls sets the display order: rare event, rare, normal event, normal,
    /// then each GACHA_LIST entry. Null entries and ids ≤ 0 are skipped. During the tutorial, event
    /// gachas are left out; the fixed GACHA_RARE slot is added whatever its id.
    /// </summary>
    void setGachaInfo()
    {
        if(!bTutorial && SCAPI_GachaList.Data.GACHA_RARE_EVENT != null && SCAPI_GachaList.Data.GACHA_RARE_EVENT.id > 0)
        {
            GachaInfo tmp = new GachaInfo();
            tmp.data = SCAPI_GachaList.Data.GACHA_RARE_EVENT;
            gachaList.Add(tmp);
        }
        if(SCAPI_GachaList.Data.GACHA_RARE != null && SCAPI_GachaList.Data.GACHA_RARE.id > 0)
        {
            GachaInfo tmp = new GachaInfo();
            tmp.data = SCAPI_GachaList.Data.GACHA_RARE;
            gachaList.Add(tmp);
        }
        if(!bTutorial && SCAPI_GachaList.Data.GACHA_NORMAL_EVENT != null && SCAPI_GachaList.Data.GACHA_NORMAL_EVENT.id > 0)
        {
            GachaInfo tmp = new GachaInfo();
            tmp.data = SCAPI_GachaList.Data.GACHA_NORMAL_EVENT;
            gachaList.Add(tmp);
        }
        if(SCAPI_GachaList.Data.GACHA_NORMAL != null && SCAPI_GachaList.Data.GACHA_NORMAL.id > 0)
        {
            GachaInfo tmp = new GachaInfo();
            tmp.data = SCAPI_GachaList.Data.GACHA_NORMAL;
            gachaList.Add(tmp);
        }
        if(SCAPI_GachaList.Data.GACHA_LIST != null)
        {
            for (int i = 0; i < SCAPI_GachaList.Data.GACHA_LIST.Count; i++)
            {
                var data = SCAPI_GachaList.Data.GACHA_LIST[i];
                if(data == null || data.id <= 0)
                {
                    continue;
                }

                GachaInfo tmp = new GachaInfo();
                tmp.data = data;

                // Each extra entry is filtered by type. Event types are shown only outside the
                // tutorial, RARE goes through the tutorial-id test, and every other type is added
                // as is.
                switch(data.gacha_type)
                {
                case (int)GACHA_TYPE.EVENT_NORMAL:
                case (int)GACHA_TYPE.EVENT_RARE:
                    {
                        if(!bTutorial)
                        {
                            gachaList.Add(tmp);
                        }
                    }
                    break;

                case (int)GACHA_TYPE.RARE:
                    {
                        // The entry is kept when the tutorial state matches whether this is the
                        // tutorial gacha. During the tutorial only id 4001 passes; afterwards
                        // every rare entry except 4001 passes.
                        bool isTutorialId = tmp.data.id == TUTORIAL_GACHA_ID;
                        if (bTutorial == isTutorialId)
                        {
                            gachaList.Add(tmp);
                        }
                    }
                    break;

                // NORMAL and any unlisted type are added here. setGachaGameObject builds panels
                // only for NORMAL, RARE and EVENT_RARE, so EVENT_NORMAL entries get no panel.
                default:	gachaList.Add(tmp);																	break;
                }
            }
        }
    }
    
    void UpdateSCCheck()
    {
        switch(SubSeq)
        {
            case 0:		
			InitSCCheck();
			break;
            
            case 1:
            {
                // Polled every frame until the server client is idle. If
                // CheckUpdatePatchFiles("gacha") returns true, the step stays at 1 and is tried
                // again next frame.
                if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                {
                	if( SingletonMonoBehaviour<ServerClient>.Instance.CheckUpdatePatchFiles("gacha") ) {
						break;
					}
                    if(SingletonMonoBehaviour<ServerClient>.Instance.IsError())
                    {
                    }

                    // The list is filled only when the connection is active and RESULT is 1.
                    // Otherwise the selection screen opens with an empty gachaList and no panels.
                    if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive && SCAPI_GachaList.Data.RESULT == 1)
                    {
                        setGachaInfo();
                    }

                    Menu.Instance.bMenuTabLock = false;

                    // Goes to SELECT at step 0. InitGachaSelect then waits for the menu system to
                    // show the select screen before it builds.
                    ChangeScreen("select");
                }
            }
            break;
        }
    }

    GachaInfo GetGachaInfoID(int id)
    {
        for(int i=0; i<gachaList.Count; ++i)
        {
            if(gachaList[i].data.id == id)
            {
                return (gachaList[i]);
            }
        }

        return null;
    }

    /// <summary>
    /// Appends one ButtonInfo to buttons, so each entry's position equals callbackID minus
    /// BUTTON_ST only while the calls follow param order. Example: point 300 with costMax 300 gives
    /// bAccess true, which hides btn_gray and shows both light objects.
    /// </summary>
    ButtonInfo setButtonInfo(GameObject parent, string path, int master_id, int point, int costMax, string rate, int callbackID, int usePointType, bool bCardMax, int gacha_count, int gacha_type)
    {
        ButtonInfo newInfo			= new ButtonInfo();

        newInfo.guid				= callbackID;
        newInfo.point				= point;
        newInfo.costMax				= costMax;
        newInfo.bAccess				= point >= costMax ? true : false;
        newInfo.usePointType		= usePointType;
        newInfo.gacha_count			= gacha_count;
        newInfo.master_id			= master_id;
        newInfo.gacha_type			= gacha_type;
        newInfo.bobj				= parent.transform.Find(path).gameObject;

        if(newInfo.bobj != null)
        {
            MenuUtil.Active(newInfo.bobj, "btn_gray",   newInfo.bAccess ? false : true);
            MenuUtil.Active(newInfo.bobj, "light2",   newInfo.bAccess ? true : false);
            MenuUtil.Active(newInfo.bobj, "light",   newInfo.bAccess ? true : false);

            ButtonObject btn	= newInfo.bobj.GetComponent<ButtonObject>();
            btn.callBackParam	= callbackID;
            btn.callBack		= selectCallback;

            // The label joins the price, the unit from GetGachaPointRateString and a localized
            // suffix. For payment types other than 1 or 2 the unit is empty.
            MenuUtil.LabelText(newInfo.bobj, "info_txt", costMax.ToString() + rate + SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_use_btn"));
        }

        buttons.Add(newInfo);

        return newInfo;
    }

    /// <summary>
    /// Normal gachas are priced in GachaPoint. The one-shot button uses the first-sale price when
    /// the record's sale flag is positive and the first single play is still pending, outside the
    /// tutorial.
    /// </summary>
    GameObject createNormalGacha(GameObject parent, GachaInfo info, int index, int offset, int offset_banner, ref float posY)
    {
        int point               = SaveData.Data.GachaPoint;
        string rate             = GetGachaPointRateString(info.data.gacha_payment_method);
        var gachaObj            = NGUITools.AddChild(parent, Resources.Load(info.GetPrefabName()) as GameObject);

        if(gachaObj != null)
        {
            gachaObj.transform.localPosition    = new Vector3(grid_sx, grid_sy + posY, 0.0f);
            posY += grid_dy;

            int play_price_once = info.data.gacha_play_price_once;
            if(!bTutorial && 0 < info.data.gacha_first_play_once_sale_flag && info.data.isFirstPlayOnce) {
                play_price_once = info.data.gacha_play_price_once_first_sale;
            }

            ButtonInfo btn1         = setButtonInfo(gachaObj, "buttons/btn_one", info.data.id, point, play_price_once, rate, offset, info.data.gacha_payment_method, SaveData.IsCardMax(true, 1), 1, info.data.gacha_type);

            // 特定ガチャのみ半額でご提供いたします
            if(!bTutorial 
            && 0 < info.data.gacha_first_play_once_sale_flag && info.data.isFirstPlayOnce) {
                // Adds the sale badge to the one-shot button under the same condition that chose
                // the sale price above, so the badge and the discounted price appear together.
                NGUITools.AddChild(btn1.bobj, Resources.Load("menu/menu_gacha/gacha_firstsale") as GameObject);
            }

            int play_price_multiple = info.data.gacha_play_price_multiple;

            // The multi button gets param offset+1 and is priced from the record before the
            // balance check below may replace its price and count.
            ButtonInfo btn11        = setButtonInfo(gachaObj, "buttons/btn_eleven", info.data.id, point, play_price_multiple, rate, offset + 1, info.data.gacha_payment_method, SaveData.IsCardMax(true, info.data.gacha_play_count_multiple), info.data.gacha_play_count_multiple, info.data.gacha_type);

            // A one-shot price of 0 is treated as 1, so the division below cannot fail and a free
            // gacha counts every point as one play.
            int once                = info.data.gacha_play_price_once == 0 ? 1 : info.data.gacha_play_price_once;
            int eleven_gacha_count  = point / once;

            // When the balance covers 2 to 9 single plays, the multi button becomes a
            // buy-what-you-can button. Example: 550 points at 100 each gives 5, so costMax becomes
            // 500, gacha_count 5 and the button is enabled. With 0, 1 or 10+ plays it keeps the
            // record's multi price and count.
            if( eleven_gacha_count > 1 && eleven_gacha_count < 10 ) {
                btn11.costMax = eleven_gacha_count * once;
                btn11.gacha_count = eleven_gacha_count;
                btn11.bAccess = true;
                MenuUtil.Active(btn11.bobj, "btn_gray",   btn11.bAccess ? false : true);
                MenuUtil.Active(btn11.bobj, "light2",   btn11.bAccess ? true : false);
                MenuUtil.Active(btn11.bobj, "light",   btn11.bAccess ? true : false);
                MenuUtil.LabelText(gachaObj, "buttons/btn_eleven/time_txt", eleven_gacha_count.ToString() + SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_count_btn"));
                MenuUtil.LabelText(gachaObj, "buttons/btn_eleven/info_txt", btn11.costMax.ToString() + rate + SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_use_btn"));
            }else{
                MenuUtil.LabelText(gachaObj, "buttons/btn_eleven/time_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_ten_count_btn"));
            }

            // Shows the current GachaPoint on the panel, read again from SaveData rather than from
            // the local point copy.
            MenuUtil.LabelText(gachaObj, "buttons/have_coin/coin_value", SaveData.Data.GachaPoint.ToString());

            if(!String.IsNullOrEmpty(info.data.gacha_banner_url))
            {
                SingletonMonoBehaviour<WebFileManager>.Instance.Texture(gachaObj, "banner", info.data.gacha_banner_url, WebFileManager.TYPE.BANNER);
            }

            // Exactly one banners entry is added per built panel, so banners[n] lines up with
            // param BANNER_ST+n. A missing link or "0" adds "error", and no tap handler is wired
            // for that banner.
            if(!String.IsNullOrEmpty(info.data.gacha_banner_link_url) && info.data.gacha_banner_link_url != "0")
            {
                banners.Add(info.data.gacha_banner_link_url);
                ButtonObject bannerBtn	= gachaObj.transform.Find("banner").GetComponent<ButtonObject>();
                bannerBtn.callBackParam = offset_banner;
                bannerBtn.callBack		= selectCallback;
            } else {
                banners.Add("error");
            }
        }

        return gachaObj;
    }

    /// <summary>
    /// Rare gachas are priced in the sum of GiftPoint and BuyPoint. During the tutorial both
    /// buttons carry TUTORIAL_GACHA_ID, whatever the record's id, so the tutorial check in
    /// selectCallback matches.
    /// </summary>
    GameObject createRareGacha(GameObject parent, GachaInfo info, int index, int offset, int offset_banner, ref float posY)
    {
        int point				= SaveData.Data.GiftPoint + SaveData.Data.BuyPoint;
        string rate				= GetGachaPointRateString(info.data.gacha_payment_method);
        int id					= bTutorial ? TUTORIAL_GACHA_ID : info.data.id;
        var gachaObj			= NGUITools.AddChild(parent, Resources.Load(info.GetPrefabName()) as GameObject);

        // A positive limit outside the tutorial caps plays. Example: limit 3 with 3 plays gives 0,
        // so the panel is hidden and null returned; with 1 play the label shows 2. A null return
        // consumes no button or banner slot in setGachaGameObject.
        int remainingCount = info.data.gacha_play_limit_count - info.data.gachaPlayCountOnce;
        if(!bTutorial && info.data.gacha_play_limit_count > 0)
        {
            if(remainingCount <= 0)
            {
                gachaObj.SetActive(false);
                return null;
            }
            // LabelText returns the label. Its parent, the remaining-count frame, is then made
            // visible.
            var remainingText = MenuUtil.LabelText(gachaObj, "text_remaining_count", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "remaining_gacha_count"), remainingCount));
            remainingText.transform.parent.gameObject.SetActive(true);
        }

        if(gachaObj != null)
        {
            gachaObj.transform.localPosition	= new Vector3(grid_sx, grid_sy + posY, 0.0f);
            posY += grid_dy;

            int play_price_once         = info.data.gacha_play_price_once;
            if(!bTutorial && 0 < info.data.gacha_first_play_once_sale_flag && info.data.isFirstPlayOnce) {
                play_price_once         = info.data.gacha_play_price_once_first_sale;
            }

            // The one-shot button may be repurposed for tickets further down. Its ButtonInfo is
            // reached again through buttons, not through btn1.
            ButtonInfo btn1				= setButtonInfo(gachaObj, "buttons/btn_one", id, point, play_price_once, rate, offset, info.data.gacha_payment_method, SaveData.IsCardMax(true, 1), 1, info.data.gacha_type);

            // 特定ガチャのみ半額でご提供いたします
            if(!bTutorial && 0 < info.data.gacha_first_play_once_sale_flag && info.data.isFirstPlayOnce) {
                NGUITools.AddChild(btn1.bobj, Resources.Load("menu/menu_gacha/gacha_firstsale") as GameObject);
            }

            // btn11 starts as btn1, so when no multi button is built the multi-sale badge below
            // lands on the one-shot button.
            ButtonInfo btn11			= btn1;

            ///  ガチャの回数で 1回、11回の判定を行う
            ///  １回から開始の場合は、buttons　の左右は変更しない
            if(info.data.gacha_play_count_multiple <= 1)
            {
                //1回表記
                btn1.bobj.GetComponent<Transform>().localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                // Each panel must use two entries in buttons, because params are assigned as
                // BUTTON_ST + setID*2 (+1). Skipping the entry added next would shift every later
                // panel's index.
                gachaObj.transform.Find("buttons/btn_eleven").gameObject.SetActive(false);
                // Placeholder for the hidden multi button, so later params still match buttons.
                buttons.Add(new ButtonInfo());
            }
            else
            {
                int play_price_multiple     = info.data.gacha_play_price_multiple;
                // The multi price switches to its first-sale value under a separate flag and the
                // isFirstPlayMultiple state.
                if(!bTutorial && 0 < info.data.gacha_first_play_multiple_sale_flag && info.data.isFirstPlayMultiple) {
                    play_price_multiple     = info.data.gacha_play_price_multiple_first_sale;
                }

                btn11						= setButtonInfo(gachaObj, "buttons/btn_eleven", id, point, play_price_multiple, rate, offset + 1, info.data.gacha_payment_method, SaveData.IsCardMax(true, info.data.gacha_play_count_multiple), info.data.gacha_play_count_multiple, info.data.gacha_type);
                // The multi label shows the record's multi count followed by a localized suffix.
                MenuUtil.LabelText(gachaObj, "buttons/btn_eleven/time_txt", info.data.gacha_play_count_multiple.ToString() + SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_count_btn"));
            }

            // 特定ガチャのみ半額でご提供いたします
            if(!bTutorial && 0 < info.data.gacha_first_play_multiple_sale_flag && info.data.isFirstPlayMultiple) {
              NGUITools.AddChild(btn11.bobj, Resources.Load("menu/menu_gacha/gacha_firstsale") as GameObject);
            }

    ///  チュートリアル中は無効
            if(!bTutorial)
            {
				//チケットによるガチャボタンを表示
				gachaTicketinfo = SaveData.FindItem(1002);
				// When the player holds at least one of this item, the one-shot button is turned
				// into a one-ticket button. gachaTicketinfo keeps the last rare panel's lookup,
				// which the confirm popup reads again.
				if (gachaTicketinfo != null && gachaTicketinfo.ItemNum > 0)
				{
					// offset is BUTTON_ST + setID*2, so subtracting 4 gives this panel's one-shot
					// index in buttons. Example: setID 1 gives offset 6 and index 2.
					int offset_num				= offset - 4;
					ButtonInfo btnTicket		= buttons[offset_num];
					int ticket_num				= (gachaTicketinfo != null) ? gachaTicketinfo.ItemNum : 0;
					// The balance becomes the ticket count with a cost of 1 and a count of 1. The
					// stored gacha_type is kept, and popup and refresh logic then branch on
					// usePointType TICKET.
					btnTicket.point				= ticket_num;
					btnTicket.costMax 			= 1;
					btnTicket.gacha_count		= 1;
					btnTicket.usePointType		= (int)POINT_TYPE.TICKET;
					btnTicket.bAccess			= ticket_num > 0 ? true : false;

					MenuUtil.LabelText(gachaObj, "buttons/btn_one/time_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_by_ticket_btn"));
					MenuUtil.LabelText(gachaObj, "buttons/btn_one/info_txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_by_ticket_btn"), ticket_num));
				}
			}

            if(!String.IsNullOrEmpty(info.data.gacha_banner_url))
            {
                SingletonMonoBehaviour<WebFileManager>.Instance.Texture(gachaObj, "banner", info.data.gacha_banner_url, WebFileManager.TYPE.BANNER);
            }

            if(!String.IsNullOrEmpty(info.data.gacha_banner_link_url) && info.data.gacha_banner_link_url != "0")
            {
                banners.Add(info.data.gacha_banner_link_url);
                ButtonObject bannerBtn	= gachaObj.transform.Find("banner").GetComponent<ButtonObject>();
                bannerBtn.callBackParam = offset_banner;
                bannerBtn.callBack		= selectCallback;
            } else {
                banners.Add("error");
            }
        }

        return gachaObj;
    }

    /// <summary>
    /// posY accumulates panel offsets, and the two offsets equal BUTTON_ST and BANNER_ST. Example:
    /// a rare panel then a normal panel get params 4,5 and 6,7 and banners 10000 and 10001.
    /// </summary>
    void setGachaGameObject(GameObject parent)
    {
        float posY				= 0.0f;

        int btnOffset			= 4;
        int bannerOffset		= 10000;

        GameObject gachaObj		= null;

        int gachaSetID			= 0;

        // gachaSetID advances only for panels actually built, so hidden limit-exhausted gachas
        // leave no gaps in the params. Types without a case, including EVENT_NORMAL, are skipped.
        for(int i=0; i<gachaList.Count; ++i)
        {
            switch(gachaList[i].data.gacha_type)
            {
                case (int)GACHA_TYPE.RARE:
                    gachaObj	= createRareGacha(parent, gachaList[i], gachaSetID, btnOffset + gachaSetID * 2, bannerOffset + gachaSetID, ref posY);

                    if(gachaObj != null) {
                        objects.Add(gachaObj);
                        ++gachaSetID;
                    }
                    break;

                case (int)GACHA_TYPE.NORMAL:
                    gachaObj	= createNormalGacha(parent, gachaList[i], gachaSetID, btnOffset + gachaSetID * 2, bannerOffset + gachaSetID, ref posY);

                    if(gachaObj != null) {
                        objects.Add(gachaObj);
                        ++gachaSetID;
                    }
                    break;

                case (int)GACHA_TYPE.EVENT_RARE:
                    {
                    // チュートリアル中はイベントガチャを表示しない
						if(bTutorial) {
							break;
						}

						gachaObj	= createRareGacha(parent, gachaList[i], gachaSetID, btnOffset + gachaSetID * 2, bannerOffset + gachaSetID, ref posY);

						if(gachaObj != null) {
							objects.Add(gachaObj);
							++gachaSetID;
						}
					}
    		        break;
            }
        }
    }

    void InitGachaSelect()
    {
        // Returns without advancing until the menu system reports the select screen, so this step
        // is retried each frame.
        if(!isScreen("select")) {
            return;
        }

        GameObject stageSelect				= transform.Find("../menu_gacha_select(Clone)").gameObject;
        GameObject dragObj					= stageSelect.transform.Find("scroll_offset/scroll").gameObject;
        GameObject btnParent				= null;
        ButtonObject btn					= null;

        // buttons and banners are cleared and old panels destroyed before the rebuild, so indices
        // restart at 0 and match the params set below.
        buttons.Clear();
        banners.Clear();

        releaseObject();

        gachaTicketinfo						= null;

        if(RootViewController.aspect5x8)
        {
            // スマホ
            MenuUtil.WidgetSize(stageSelect, "bg", RootViewController.fw, RootViewController.fh);
        }

        // The back button sends GACHA_SEQ.SELECT, which selectCallback turns into leaving to the
        // map.
        btnParent							= stageSelect.transform.Find("btn_back").gameObject;
        if(btnParent != null)
        {
            btn								= btnParent.GetComponent<ButtonObject>();
            if(btn != null)
            {
                btn.callBackParam			= (int)GACHA_SEQ.SELECT;
                btn.callBack				= selectCallback;
                btn.enableBack();
            }
        }

        setGachaKeys(stageSelect);

        // With a UITable, panels go under it and repositionNow lets NGUI lay them out. Without
        // one, they go under the scroll object at the manual posY positions.
        var scrollTable = dragObj.GetComponentInChildren<UITable>();
        if(scrollTable)
        {
            setGachaGameObject(scrollTable.gameObject);
            scrollTable.repositionNow = true;
        }
        else
        {
            setGachaGameObject(dragObj);
        }

        // The scroll view is reset before its position is forced to y 150, so the list opens at
        // its top with that offset.
        dragObj.GetComponent<UIScrollView>().ResetPosition();
        dragObj.transform.localPosition		= new Vector3(0.0f, 150.0f, 0.0f);
        
        Menu.Instance.SetBadgeValue("gacha", SCAPI_GachaList.GetNormalGachaPlayCount());

        // The order matters: SetWait switches Seq to WAITE, and the ++ makes the returning SELECT
        // phase resume at step 1, the idle step that accepts presses, after 11 frames.
        SetWait((int)GACHA_SEQ.SELECT, 10);
        ++SubSeq;
    }

    /// <summary>
    /// The gem total uses the same GiftPoint + BuyPoint sum as rare prices. The plus button sends
    /// GOTO_SHOP, which leaves for the shop.
    /// </summary>
    void setGachaKeys(GameObject obj)
    {
        int point		= SaveData.Data.GachaPoint;
        MenuUtil.LabelText(obj, "menu_gacha_keys/point/value", point.ToString());

        point			= SaveData.Data.GiftPoint + SaveData.Data.BuyPoint;
        MenuUtil.LabelText(obj, "menu_gacha_keys/gem/value",   point.ToString());

        ButtonObject btn    = obj.transform.Find("menu_gacha_keys/gem/plus").GetComponent<ButtonObject>();
        if(btn != null)
        {
            btn.callBackParam	= (int)GACHA_SEQ.GOTO_SHOP;
            btn.callBack		= selectCallback;
        }
    }

    /// <summary>
    /// Type 1 gives the dp_unit text and type 2 the ko_unit text, matching POINT_TYPE DP and DC.
    /// Any other type adds no unit.
    /// </summary>
    string GetGachaPointRateString(int type)
    {
        switch(type)
        {
            case 1:	return SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dp_unit");
            case 2:	return SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ko_unit");
            default: break;
        }

        return String.Empty;
    }
    
    void UpdateGachaSelect()
    {
        switch(SubSeq)
        {
            case 0:		InitGachaSelect();	break;

            case 1:
            {
                // Step 1 is where presses are accepted. An expired list interrupts it here with
                // the update popup.
                if (bGachaListUpdate)
                {
                    setGachaPopup((int)POPUP_ID.UPDATE_GACHA_LIST);
                }
            }
            break;
        }
    }

    /// <summary>
    /// Only records the popup id and switches to POPUP step 0. InitGachaPopup builds the matching
    /// layout on the next frame.
    /// </summary>
    void setGachaPopup(int popupID)
    {
        popupIndex	= popupID;
        ChangeScreen("popup");
    }

    void InitGachaPopup()
    {
        switch(popupIndex)
        {
            // ガチャを引きますか?
            case (int)POPUP_ID.NORMAL_CHECK:
            {
                // The confirm popup's OK sends POPUP+0, which setNextScenePopup turns into the
                // draw. No sends POPUP+1, which returns to the selection idle step.
                MenuSubRoot.OpenPopup((int)CommonUI.PopupType.POPUP_NORMAL_CHECK);

                var popup               = transform.Find("../normal_check_popup(Clone)").gameObject;

                ButtonObject btn		= null;

                btn						= popup.transform.Find("check_popup/btn_ok").gameObject.GetComponent<ButtonObject>();
                if(btn != null)
                {
                    btn.callBackParam	= (int)GACHA_SEQ.POPUP;
                    btn.callBack		= selectCallback;
                }

                btn						= popup.transform.Find("check_popup/btn_no").gameObject.GetComponent<ButtonObject>();
                if(btn != null)
                {
                    btn.callBackParam	= (int)GACHA_SEQ.POPUP + 1;
                    btn.callBack		= selectCallback;
                    btn.enableBack();
                }

                if(gachaIndex != -1)
                {
                    ButtonInfo b = buttons[gachaIndex];

                    switch(b.gacha_type)
                    {
                        // NORMAL shows the button's price against GachaPoint. One play uses the
                        // single text; more plays use the multi text with the count.
                        case (int)GACHA_TYPE.NORMAL:
                            {
                                int play_num             = b.gacha_count;
                                int play_price		    = b.costMax;
                                int point				= SaveData.Data.GachaPoint;

                                if( play_num <= 1 ) {
                                    MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_normal_title"));
                                    string message	= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_normal_txt"), play_price, point);
                                    MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message);
                                }else{
                                    MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_normal_multi_title"), play_num ));
                                    string message	= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_normal_multi_txt"), play_num, play_price, point);
                                    MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message);
                                }
                            }
                            break;

                        case (int)GACHA_TYPE.RARE:
                            {
                                int play_num            = b.gacha_count;
                                int play_price		    = b.costMax;
                                // Rare balances come from SaveData.GetDCNum. A ticket one-shot
                                // shows the ticket count instead, taken from gachaTicketinfo and
                                // shown as 0 if that is null.
                                int point				= SaveData.GetDCNum();

                                if( play_num <= 1 ) {
                                    if (b.usePointType == (int)POINT_TYPE.TICKET) {
                                        point				    = (gachaTicketinfo != null) ? gachaTicketinfo.ItemNum : 0;
                                        MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_title"));
                                        string message	        = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_txt"), play_price, point);
                                        MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message);
                                    } else {
                                        MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_title"));
                                        string message	= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_drop_txt"), play_price, point);
                                        MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message);
                                    }
                                }else{
                                    MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_11_title"), play_num));
                                    string message	= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_11_drop_txt"), play_num, play_price, point);
                                    MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message);
                                }
                            }
                            break;

                        // EVENT_RARE uses the same price, count and ticket logic as RARE with the
                        // event message keys. Other types leave the prefab's own text.
                        case (int)GACHA_TYPE.EVENT_RARE:
                            {
                                int play_num            = b.gacha_count;
                                int play_price		    = b.costMax;
                                int point				= SaveData.GetDCNum();

                                if( play_num <= 1 ) {
                                    if (b.usePointType == (int)POINT_TYPE.TICKET) {
                                        point				    = (gachaTicketinfo != null) ? gachaTicketinfo.ItemNum : 0;
                                        MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_title"));
                                        string message	        = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_txt"), play_price, point);
                                        MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message);
                                    } else {
                                        MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_title"));
                                        string message	= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_drop_txt"), play_price, point);
                                        MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message);
                                    }
                                }else{
                                    MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_11_title"), play_num));
                                    string message	= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_11_drop_txt"), play_num, play_price, point);
                                    MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message);
                                }
                            }
                            break;
                    }
                }
            }
            break;

            // カードを整理してください
            case (int)POPUP_ID.CARD_OVER:
            {
                // Close sends POPUP+0 back to the selection. Choices 1, 2 and 3 lead to the shop,
                // the power-up menu and the diver list, through setNextScenePopup.
                MenuSubRoot.OpenPopup((int)CommonUI.PopupType.POPUP_CARD_OVER);

                var popup               = transform.Find("../common_popup_3btn(Clone)").gameObject;

                var btn						= popup.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
                if(btn != null)
                {
                    btn.callBackParam	= (int)GACHA_SEQ.POPUP;
                    btn.callBack		= selectCallback;
                    btn.enableBack();
                }

                btn							= popup.transform.Find("pos/btn_01").GetComponent<ButtonObject>();
                if(btn != null)
                {
                    btn.callBackParam	= (int)GACHA_SEQ.POPUP + 1;
                    btn.callBack		= selectCallback;
                    MenuUtil.LabelText(popup, "pos/btn_01/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_extend_btn"));
                }

                btn							= popup.transform.Find("pos/btn_02").GetComponent<ButtonObject>();
                if(btn != null)
                {
                    btn.callBackParam	= (int)GACHA_SEQ.POPUP + 2;
                    btn.callBack		= selectCallback;
                    MenuUtil.LabelText(popup, "pos/btn_02/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_intension_btn"));
                }

                btn							= popup.transform.Find("pos/btn_03").GetComponent<ButtonObject>();
                if(btn != null)
                {
                    btn.callBackParam	= (int)GACHA_SEQ.POPUP + 3;
                    btn.callBack		= selectCallback;
                    MenuUtil.LabelText(popup, "pos/btn_03/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_sell_btn"));
                }

                MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_diver_count_over_title"));
                // Without an over-capacity count the generic text is used; otherwise the count is
                // formatted into the second text.
                if(SaveData.GetCardOverNum() <= 0)
                {
                    string message	= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_diver_count_over_txt_1"));
                    MenuUtil.LabelText(popup, "pos/txt", message);
                }else{
                    string message	= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_diver_count_over_txt_2"), SaveData.GetCardOverNum());
                    MenuUtil.LabelText(popup, "pos/txt", message);
                }
            }
            break;

            // ガチャポイントが足りません
            case (int)POPUP_ID.NO_GC_POINT:
            {
                MenuSubRoot.OpenPopup((int)CommonUI.PopupType.POPUP_1BTN);

                var popup               = transform.Find("../common_popup_1btn(Clone)").gameObject;


                var btn						= popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
                if(btn != null)
                {
                    // The single button sends POPUP+0, which setNextScenePopup maps back to the
                    // selection idle step.
                    btn.callBackParam	= (int)GACHA_SEQ.POPUP;
                    btn.callBack		= selectCallback;
                }

                MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_short_dp_title"));
                MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_short_dp_txt"));
            }
            break;

            // ジェムが足りません
            case (int)POPUP_ID.NO_DC_POINT:
            {
                // No sends POPUP+0 back to the selection and Yes sends POPUP+1 to the shop.
                // selectCallback swaps the OK and NG sounds for this popup only.
                MenuSubRoot.OpenPopup((int)CommonUI.PopupType.POPUP_2BTN);

                var popup               = transform.Find("../common_popup_2btn(Clone)").gameObject;
                var btn					= popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
                if(btn != null)
                {
                    btn.callBackParam	= (int)GACHA_SEQ.POPUP;
                    btn.callBack		= selectCallback;
                    btn.enableBack();
                }

                btn						= popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
                if(btn != null)
                {
                    btn.callBackParam	= (int)GACHA_SEQ.POPUP + 1;
                    btn.callBack		= selectCallback;
                    MenuUtil.LabelText(popup, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_go_to_shop_btn"));
                }

                MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_short_drop_title"));
                MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_short_drop_txt"));
            }
            break;

            // ガチャリストの更新が必要です
            case (int)POPUP_ID.UPDATE_GACHA_LIST:
            {
                MenuSubRoot.OpenPopup((int)CommonUI.PopupType.POPUP_1BTN);

                var popup               = transform.Find("../common_popup_1btn(Clone)").gameObject;

                var btn						= popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
                if(btn != null)
                {
                    // Any press leads home through setNextScenePopup, after releasing the button
                    // lock taken in standby.
                    btn.callBackParam	= (int)GACHA_SEQ.POPUP;
                    btn.callBack		= selectCallback;
                }

                MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_update_list_title"));
                MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_update_list_txt"));
            }
            break;
        }

        // Step 1 waits for a press. selectCallback accepts popup params only at step 1, closes the
        // popup and waits 20 frames before step 2 calls setNextScenePopup.
        ++SubSeq;
    }

    void setNextScenePopup()
    {
        switch(popupIndex)
        {
            case (int)POPUP_ID.NORMAL_CHECK:
            {
                // Choice 0 starts the draw. Choice 1 returns to SELECT step 1, reusing the built
                // panels without rebuilding them.
                if(popupSelect == 0)
                {
                    ChangeScreen("standby_action");
                }
                else
                if(popupSelect == 1)
                {
                    Seq			= (int)GACHA_SEQ.SELECT;
                    SubSeq		= 1;
                }
            }
            break;

            case (int)POPUP_ID.CARD_OVER:
            {
                if(popupSelect == 0)
                {
                    Seq			= (int)GACHA_SEQ.SELECT;
                    SubSeq		= 1;
                }
                else
                if(popupSelect == 1)
                {
                    ChangeScreen("go_to_shop");
                }
                else
                if(popupSelect == 2)
                {
                    ChangeScreen("go_to_powerup");
                }
                else
                if(popupSelect == 3)
                {
                    ChangeScreen("go_to_diverview");
                }
            }
            break;

            case (int)POPUP_ID.NO_GC_POINT:
                Seq			        = (int)GACHA_SEQ.SELECT;
                SubSeq		        = 1;
                break;

            case (int)POPUP_ID.NO_DC_POINT:
            {
                if(popupSelect == 0)
                {
                    Seq			        = (int)GACHA_SEQ.SELECT;
                    SubSeq		        = 1;
                }
                else
                {
                    ChangeScreen("go_to_shop");
                }
            }
            break;

            case (int)POPUP_ID.UPDATE_GACHA_LIST:
            {
                // Releases the button lock that standby may have taken before leaving for home.
                Menu.Instance.WaitButtonLock(false, -1);
                ChangeScreen("back_to_home");
            }
            break;
        }
    }
    
    void UpdateGachaPopup()
    {
        switch(SubSeq)
        {
            case 0:		InitGachaPopup();															break;
            case 1:		break;
            case 2:		setNextScenePopup();														break;
        }
    }

    void InitGachaStandbyAction()
    {
        // A list flagged as expired cancels the draw before any request is sent and shows the
        // update popup instead.
        if (bGachaListUpdate)
        {
            setGachaPopup((int)POPUP_ID.UPDATE_GACHA_LIST);
            return;
        }

        Menu.Instance.WaitButtonLock(true, -1);

        // The GACHA request carries the chosen button's master id and count. A multi count on the
        // tutorial gacha is cut to 1 during the tutorial.
        if(gachaIndex != -1)
        {
            ButtonInfo b			= buttons[gachaIndex];

            getDiverList.Clear();
            newDiverList.Clear();
            

            int masterID			= b.master_id;
            int play_num            = b.gacha_count;

            if(bTutorial && masterID == TUTORIAL_GACHA_ID && play_num > 1)
            {
                play_num			= 1;
            }

            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GACHA, masterID, play_num);
        }

        getDiverID				= 0;
        getIndex				= 0;
        SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);


        // Step 1 polls the server, since the request was only queued here.
        ++SubSeq;
    }

    void UpdateGachaStandbyAction()
    {
        switch(SubSeq)
        {
            case 0:		InitGachaStandbyAction();	break;

            case 1:
            {
                // When the connection is active the step waits while busy, so Save below runs only
                // once the reply is in. An inactive connection jumps to step 3 instead.
                if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
                {
                    if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                    {
                        break;
                    }

                    // A failed request unlocks the buttons and shows the error popup, which
                    // resumes at SELECT step 1.
                    if(SingletonMonoBehaviour<ServerClient>.Instance.IsError())
                    {
                        Menu.Instance.WaitButtonLock(false, -1);

                        callErrorPopup((int)ERROR_ID.NETWORK_ERROR, (int)GACHA_SEQ.SELECT, 1);
                    }
                    else
                    {
                        switch(SCAPI_Gacha.Data.RESULT)
                        {
                            case 1:
                            {
                                // Each returned diver is added to the save data and copied into
                                // getDiverList in server order. The presentation later walks that
                                // order.
                                for(int i=0; i<SCAPI_Gacha.Data.GET_DIVER_INFOS.Count; ++i)
                                {
                                    var div		= SCAPI_Gacha.Data.GET_DIVER_INFOS[i];
                                    SaveData.AddDiver(div.diver_id);
                                    getDiverInfo get1	= new getDiverInfo();
                                    get1.diver_id		= div.diver_id;
                                    get1.diver_level	= div.diver_level;
                                    get1.diver_skill_level = div.diver_skill_level;
                                    getDiverList.Add(get1);
                                }

                                // New divers are filtered only after all have been added.
                                // newDiverList drives the profile pages in presentation steps 6
                                // and 7.
                                newDiverList			= getDiverList.Where(o => SaveData.CheckNewDiverID(o.diver_id)).ToList();

                                // The matching record's local play count grows by one per request,
                                // whatever the count drawn. The remaining-count label on the next
                                // rebuild reflects this without a refetch.
                                GachaInfo info = gachaList.FirstOrDefault(item => item.data.id == buttons[gachaIndex].master_id);
                                if (info != null) {
                                    info.data.gachaPlayCountOnce += 1;
                                }

                                SubSeq		= 2;
                            }
                            break;

                            // Both a point shortage and a diver-capacity error go to the
                            // update-list popup, which leads home.
                            case (int)ServerClient.ERROR_TYPE.DP_SHORTAGE:
                            {
                                Menu.Instance.WaitButtonLock(false, -1);

                                setGachaPopup((int)POPUP_ID.UPDATE_GACHA_LIST);
                            }
                            break;

                            case (int)ServerClient.ERROR_TYPE.DIVER_CARD_OVER:
                            {
                                Menu.Instance.WaitButtonLock(false, -1);

                                setGachaPopup((int)POPUP_ID.UPDATE_GACHA_LIST);
                            }
                            break;

                            default:
                            {
                                Menu.Instance.WaitButtonLock(false, -1);

                                callErrorPopup((int)ERROR_ID.NETWORK_ERROR, (int)GACHA_SEQ.SELECT, 1);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    SubSeq		= 3;
                    Menu.Instance.WaitButtonLock(false, -1);
                }

                // Saves and hides the connection popup on every pass that gets past the busy
                // check, whether or not the request succeeded.
                SaveData.Save();
                SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
            }
            break;

            // Step 2 waits for the server client to finish anything still pending before the
            // presentation starts.
            case 2:
            {
                if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                {
                    break;
                }
                
                SubSeq		= 3;
            }
            break;

            case 3:
            {
                ChangeScreen("in_event");
            }
            break;
        }
    }

    void InitGachaInEvent()
    {
        // Returns without advancing until the menu system shows the event screen, so the step is
        // retried each frame.
        if(!isScreen("in_event")) {
            return;
        }

        Menu.Instance.WaitButtonLock(false, -1);

        GameObject gachaInEvent				     = transform.Find("../gacha_in_root(Clone)").gameObject;
        MenuUtil.Active(gachaInEvent, "bg_white",	false);

        getDiverID							    = 0;

        // Destroys the selection panels still held in objects, so the animation object added below
        // becomes objects[0].
        releaseObject();

        // イベント演出
        GameObject obj						    = NGUITools.AddChild(gachaInEvent, Resources.Load("event/prd_gacha_01") as GameObject);

        // Tapping the animation sends IN_EVENT, which sets bTouch and lets the presentation skip
        // ahead.
        ButtonObject btn					    = obj.GetComponent<ButtonObject>();
        if(btn != null)
        {
            btn.callBackParam				    = (int)GACHA_SEQ.IN_EVENT;
            btn.callBack					    = selectCallback;
        }

        maxCost								    = 0;
        for(int i=0; i<5; ++i)
        {
            diversAttribution[i]                = 0;
        }

        int rare_attribution				    = -1;
        // Example: costs 5, 12 and 150 give maxCost 12, since costs of 100 or more are ignored.
        // Each attribution below 5 is counted, and the first diver whose rarity+1 equals 5 sets
        // rare_attribution.
        for(int i=0; i<getDiverList.Count; ++i)
        {
            // 念のため存在チェック
            if( !SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(getDiverList[i].diver_id) )
            {
				continue;
			}

            var div	                = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[getDiverList[i].diver_id];
            if(div.cost < 100 && maxCost < div.cost) {
                maxCost         = div.cost;
            }
            if(div.attribution < 5) {
                ++diversAttribution[div.attribution];
            }
            if(rare_attribution == -1 && div.rarity+1 == 5) {
                rare_attribution    = div.attribution;
            }
        }

        setEventAttribution(obj, rare_attribution);

        // The Moon, pre_18 and pre_sheep parameters are rolled only when some diver had a counted
        // cost. Otherwise the animator keeps its defaults.
        if(maxCost > 0)
        {
            int moon            = getEventMoon();
            MenuUtil.SetInteger(obj, null, "Moon", moon);

            int pre_18          = getEventPre18();
            MenuUtil.SetInteger(obj, null, "pre_18", pre_18);

            bool pre_sheep      = getEventPreSheep();
            MenuUtil.SetBool(obj, null, "pre_sheep", pre_sheep);
        }

        MenuUtil.SetTrigger(obj, null, "1ren_start");

        objects.Add(obj);

        // The step advances before buttons[gachaIndex] is read. gachaIndex still holds the choice
        // made on the selection screen.
        ++SubSeq;

        ButtonInfo b						    = buttons[gachaIndex];

        switch(b.gacha_type)
        {
            case (int)GACHA_TYPE.NORMAL:
            default:
            {
                //ガチャ通常
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 6);
            }
            break;

            case (int)GACHA_TYPE.RARE:
            case (int)GACHA_TYPE.EVENT_RARE:
            {
                //ガチャレアイベント
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 7);
            }
            break;
        }

        // Normal types refresh player info. Rare types refresh either the item list (ticket
        // one-shot) or the bank info, plus login and profile in the tutorial. Presentation step 9
        // waits on IsBusy, so these finish before the selection is rebuilt.
        switch(b.gacha_type)
        {
            case (int)GACHA_TYPE.EVENT_NORMAL:
            case (int)GACHA_TYPE.NORMAL:
            {
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PLAYER_INFO);
            }
            break;

            case (int)GACHA_TYPE.EVENT_RARE:
            case (int)GACHA_TYPE.RARE:
            {
                // The tracking event from the Tapjoy library is sent only when the server client
                // reports the production environment.
                if(SingletonMonoBehaviour<ServerClient>.Instance.ProductionEnvironment) {
                    //Tapjoy
                    Tapjoy.TrackEvent("Gacha", 0);
                }

                if(b.master_id == TUTORIAL_GACHA_ID)
                {
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
                }
                else if(b.usePointType == (int)POINT_TYPE.TICKET && b.gacha_count == 1)
                {
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_ITEM_LIST);
                }
                else
                {
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
                }

				if(bTutorial) {
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.LOGIN);
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_PROFILE);
				}

                if(b.master_id == TUTORIAL_GACHA_ID)
                {
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
                }
                else if(b.usePointType == (int)POINT_TYPE.TICKET && b.gacha_count == 1)
                {
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_ITEM_LIST);
                }
                else
                {
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
                }

				if(bTutorial) {
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.LOGIN);
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_PROFILE);
				}
			}
            break;
        }

        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_LIST);
        SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(false);

		// The tutorial ends here: bTutorial is cleared so the next rebuild shows every gacha, and
		// the saved flag keeps Start from re-entering it. Otherwise first-sale state is spent: a
		// count of 1 marks single, 10+ marks multiple, and 2 to 9 marks neither.
		if(bTutorial) {
			bTutorial									= false;
			SaveData.Data.bTutorialGacha				= true;
		} else {
	        if(b.gacha_count == 1) {
	            SCAPI_GachaList.SetFirstPlayOnce();
	        }
	        else if(b.gacha_count >= 10) {
	            SCAPI_GachaList.SetFirstPlayMultiple();
	        }
		}
    }

    void setEventAttribution(GameObject obj, int rare_attribution)
    {
        int attribution		    = 0;
        // Range(1,100) returns 1..99, so this is true for 49 of the 99 values.
        bool altAttribution	    = UnityEngine.Random.Range(1,100) < 50 ? true : false;

        // With a rarity-5 diver the counts are replaced by a single 1 at its attribution. Both atr
        // and atr_r then get that attribution, with no random swap.
        if(rare_attribution != -1)
        {
            for(int i=0; i<5; ++i)
            {
                diversAttribution[i]    = 0;
            }
            diversAttribution[rare_attribution] = 1;
        }

        // Otherwise one of atr and atr_r gets the dominant attribution and the other a randomly
        // chosen one. altAttribution is flipped between the calls, so exactly one call is random.
        attribution				= getEventAttribution((rare_attribution != -1) ? false : altAttribution);
        MenuUtil.SetInteger(obj, null, "atr", attribution);

        altAttribution			= altAttribution ? false : true;
        attribution				= getEventAttribution((rare_attribution != -1) ? false : altAttribution);
        MenuUtil.SetInteger(obj, null, "atr_r", attribution);
    }

    int getEventAttribution(bool f)
    {
        int attribution			= 0;
        int maxAttribution		= 0;

        for(int i=0; i<5; ++i)
        {
            // The strict comparison keeps the first index on ties. With all counts 0 the result is
            // attribution 0.
            if(maxAttribution < diversAttribution[i])
            {
                attribution		= i;
                maxAttribution	= diversAttribution[i];
            }
        }

        if(!f)
        {
            return attribution;
        }

        // Each row gives its own attribution weight 0 and the others 25, and the running total
        // below picks a column.
        int[,] rate				= new int[,] { {  0, 25, 25, 25, 25 }, { 25,  0, 25, 25, 25 }, { 25, 25,  0, 25, 25 }, { 25, 25, 25,  0, 25 }, { 25, 25, 25, 25,  0 } };

        int ret					= UnityEngine.Random.Range(1,100);

        for(int i=0; i<5; ++i)
        {
            // The total starts from the dominant count left in maxAttribution. Example:
            // attribution 1 with count 2 gives totals 27, 27, 52, 77, 102, so ret 1..27 picks 0,
            // 28..52 picks 2, 53..77 picks 3 and 78..99 picks 4.
            maxAttribution		+= rate[attribution, i];

            if(ret <= maxAttribution)
            {
                return i;
            }
        }
        
        return 0;
    }

    /// <summary>
    /// Maps a cost to a row of the probability tables: 0-3 gives 0, 4-6 gives 1, 7-13 gives 2,
    /// 14-20 gives 3 and 21-24 gives 4. Anything else, including negatives and 25 or more, gives 5.
    /// Example: 12 gives 2.
    /// </summary>
    int getMaxCostIndex(int max_cost)
    {
        int max_cost_index			= 0;

        if(max_cost >= 0 && max_cost <= 3)
        {
            max_cost_index			= 0;
        }else
        if(max_cost >= 4 && max_cost <= 6)
        {
            max_cost_index			= 1;
        }else
        if(max_cost >= 7 && max_cost <= 13)
        {
            max_cost_index			= 2;
        }else
        if(max_cost >= 14 && max_cost <= 20)
        {
            max_cost_index			= 3;
        }else
        if(max_cost >= 21 && max_cost <= 24)
        {
            max_cost_index			= 4;
        }else{
            max_cost_index			= 5;
        }

        return max_cost_index;
    }

    int getEventMoon()
    {
        int[,] rate					= new int[,] { { 50, 50,  0, 0 }, { 40, 57,  3,  0 }, { 50, 40, 10,  0 }, { 10, 20, 60, 10 }, {  5, 10, 55, 30 }, {  3,  7, 50, 40 } };

        int max_cost_index			= getMaxCostIndex(maxCost);

        // ret is 0..99 and a column is chosen when ret ≤ the running total, with zero-weight
        // columns skipped. Example row 2 (50, 40, 10, 0): 0..50 gives 0, 51..90 gives 1 and 91..99
        // gives 2.
        int ret						= UnityEngine.Random.Range(0, 100);
        int rate_pos				= 0;

        for(int i=0; i<4; ++i)
        {
            rate_pos				+= rate[max_cost_index, i];

            if(rate[max_cost_index, i] > 0 && ret <= rate_pos)
            {
                return i;
            }
        }

        return 0;
    }

    int getEventPre18()
    {
        int[,] rate					= new int[,] { { 80, 20,  0,  0 }, { 50, 50,  0,  0 }, { 20, 80,  0,  0 }, { 10, 70, 10, 10 }, { 20, 20, 30, 30 }, {  0,  0, 50, 50 } };

        int max_cost_index			= getMaxCostIndex(maxCost);

        // Same scheme with the pre_18 table. Example row 3 (10, 70, 10, 10): 0..10 gives 0, 11..80
        // gives 1, 81..90 gives 2 and 91..99 gives 3.
        int ret						= UnityEngine.Random.Range(0, 100);
        int rate_pos				= 0;

        for(int i=0; i<4; ++i)
        {
            rate_pos				+= rate[max_cost_index, i];

            if(rate[max_cost_index, i] > 0 && ret <= rate_pos)
            {
                return i;
            }
        }

        return 0;
    }

    bool getEventPreSheep()
    {
        float[] rate				= new float[] { 	0.0f,   0.0f, 0.0f,  5.0f, 12.50f, 50.0f   };

        int max_cost_index			= getMaxCostIndex(maxCost);

        // ret is 0..9999 and is compared with the percentage times 100. Example: row 4 at 12.5
        // gives 1250, true for 1251 of 10000 values. Rows 0 to 2 never return true.
        int ret						= UnityEngine.Random.Range(0, 10000);

        if(rate[max_cost_index] > 0.0f && ret <= (int)(rate[max_cost_index] * 100))
        {
            return true;
        }

        return false;
    }

    void UpdateGachaInEvent()
    {
        switch(SubSeq)
        {
            case 0:
            {
                InitGachaInEvent();
                // bTouch is cleared after the setup so a tap from before the animation cannot skip
                // it.
                bTouch				= false;
            }
            break;

            case 1:
            {
                Animator animator	= objects[0].GetComponent<Animator>();
                int hash			= Animator.StringToHash("Root.prd_gc_1ren_end");

                // Step 1 continues when the player taps or the animator reaches the end state. A
                // single diver goes to the single-result step 4 and more than one to the grid at
                // step 2.
                if(bTouch || animator.GetCurrentAnimatorStateInfo(0).nameHash == hash)
                {
                    bTouch			= false;
                    SingletonMonoBehaviour<SoundManager>.Instance.ResetSE();

                    if(getDiverList.Count == 1)
                    {
                        SubSeq		= 4;
                    }else{
                        SubSeq		= 2;
                    }
                }
            }
            break;

            case 2:
            {
                setResultDiverList();

                SubSeq				= 3;
            }
            break;

            case 3:
            {
                // After a tap on the grid the step is set to 6 before SetWait, so the 20-frame
                // wait resumes at the new-diver profile loop.
                if(bTouch)
                {
                    SubSeq			= 6;
                    SetWait((int)GACHA_SEQ.IN_EVENT, 20);
                    bTouch			= false;
                }
            }
            break;

            case 6:
            {
                // getIndex walks newDiverList here. Each new diver leads to a profile page at step
                // 7, and running out leads to the cleanup at step 9.
                if(newDiverList.Count > getIndex)
                {
                    getDiverID		= newDiverList[getIndex].diver_id;
                    SubSeq			= 7;
                }else{
                    SubSeq			= 9;
                }
            }
            break;

            case 4:
            {
                setResultDiver();

                ++SubSeq;
            }
            break;

            case 5:
            {
                if(bTouch)
                {
                    // After the single-result tap, the end trigger fires on objects[0] and the ++
                    // leads to step 6 after the wait.
                    SingletonMonoBehaviour<EventManager>.Instance.Touch(0);

                    if(objects.Count > 0 && objects[0] != null)
                    {
                        MenuUtil.SetTrigger(objects[0], null, "end");
                    }

                    SetWait((int)GACHA_SEQ.IN_EVENT, 20);
                    ++SubSeq;
                    bTouch		= false;
                }
            }
            break;

            case 7:
            {
                // A profile is shown for a new diver, and for any single draw even if not new.
                // Otherwise the step jumps to cleanup.
                bool new_diver			= SaveData.CheckNewDiverID(getDiverID) || getDiverList.Count == 1 ? true : false;

                releaseObject();

                if(new_diver)
                {
                    // The profile object is created from detailRc on first use.
                    // selectCallbackDetail destroys it and nulls it, so the next profile recreates
                    // it.
                    if(diverDetail == null)
                    {
                        diverDetail = NGUITools.AddChild(gameObject, detailRc);
                        MenuUtil.SetLayer(diverDetail, detailRc);
                    }

                    MenuDiverProfile root	= diverDetail.GetComponent<MenuDiverProfile>();
                    root.SetDiverInfoDiverID(getDiverID, getDiverLevel);
                    root.callBack		= selectCallbackDetail;
                    root.IsNew			= true;
                    MenuUtil.SetBool(diverDetail, null, "switch", true);

                    SetWait((int)GACHA_SEQ.IN_EVENT, 20);
                    SaveData.UpdateGetDiverList(getDiverID);
                    ++SubSeq;
                    bTouch				= false;
                }
                else
                {
					SubSeq				= 9;
				}
            }
            break;

            case 8:
            {
                // Step 8 waits for the tap that closes the profile, then goes to step 9.
                if(bTouch)
                {
                    ++SubSeq;
                    bTouch				= false;
                }
            }
            break;

            case 9:
            {
                // releseResultDiver advances getIndex. When done, the step waits for the queued
                // refresh requests, re-enables the connection popup and goes back to a rebuilt
                // selection. Otherwise a single draw goes to step 4 and a multi draw to step 6.
                if(releseResultDiver())
                {
                    if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                    {
                        if(SingletonMonoBehaviour<ServerClient>.Instance.IsError())
                        {
                        }

                        SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(true);
                        ChangeScreen("select");
                    }
                }else{
                    if(getDiverList.Count == 1)
                    {
                        SubSeq		= 4;
                    }else{
                        SubSeq		= 6;
                    }
                }
            }
            break;
        }
    }

    void setResultDiverList()
    {
        GameObject gachaInEvent				= transform.Find("../gacha_in_root(Clone)").gameObject;

        releaseObject();

        GameObject obj						= null;

        obj									= NGUITools.AddChild(gachaInEvent, Resources.Load("result/result_get_diver") as GameObject);

        ButtonObject btn					= obj.GetComponent<ButtonObject>();
        if(btn != null)
        {
            btn.callBackParam				= (int)GACHA_SEQ.IN_EVENT;
            btn.callBack					= selectCallback;
        }

        if(RootViewController.aspect5x8)
        {
            // スマホ
            MenuUtil.WidgetSize(obj, "black_top", RootViewController.fw, 640);
            MenuUtil.WidgetSize(obj, "black_bottom", RootViewController.fw, 640);
            MenuUtil.WidgetSize(obj, "get_diver_dummy", RootViewController.fw, RootViewController.fh);
            MenuUtil.WidgetSize(obj, "get_diver_dummy_tex", RootViewController.fw, RootViewController.fh);
        }

        var diverIcons                      = obj.transform.Find("icons");

        float quality						= 0;
        int diver_id						= 0;
        int count							= 0;
        int row_max							= 0;

        float lx							= 0.0f;
        float ly							= 0.0f;

        var prefab                          = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;

        // Each drawn diver gets a face icon with its collider removed, so taps reach the result
        // object's own button.
        for(int i=0; i<getDiverList.Count; ++i)
        {
            GameObject faceIcon				= NGUITools.AddChild(diverIcons.gameObject, prefab);
            MenuUtil.SetLayer(faceIcon, diverIcons.gameObject.layer);

            Destroy(faceIcon.GetComponent<BoxCollider>());

            diver_id					= getDiverList[i].diver_id;
            var div						= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver_id];

            MenuUtil.TextureASync(faceIcon,"faceicon","chF_"+string.Format("{0:D4}", div.image_id), null, ".png");
            MenuUtil.SpriteName(faceIcon, "icon_mat", "party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)div.attribution));
            MenuUtil.SpriteName(faceIcon, "atb_icon", "atb_icon_48_"   + ElementUtil.Suffix((ELEMENT)div.attribution));
            MenuUtil.SpriteName(faceIcon, "atb_frame","atb_frame_"+ ElementUtil.Suffix((ELEMENT)div.attribution));
            MenuUtil.SpriteName(faceIcon, "rare_frame","party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(div.rarity));

            if(div.attribution_sub != -1) {
                MenuUtil.Active(faceIcon, "atb_icon_sub", true);
                MenuUtil.SpriteName(faceIcon, "atb_icon_sub",   "atb_icon_48_" + ElementUtil.Suffix( (ELEMENT)div.attribution_sub ) );
            }

            quality							+= (float)(div.rarity + 1);

            MenuUtil.Active(faceIcon, "new_icon", SaveData.CheckNewDiverID(diver_id));

            // Icons sit five per row and are centred using the number in that row. Example with 11
            // divers: rows 0 and 1 hold 5 each at x -256..256, and row 2 holds 11 % 5 = 1 icon at
            // x 0; each row is 150 units lower.
            count							= i / 5;
            row_max							= i % 5;
            int col_max						= (count >= getDiverList.Count / 5 ) ? getDiverList.Count % 5 : 5;
            lx								= -((col_max - 1) * 64.0f) + 128 * row_max;
            ly								= -count * 150.0f;
            faceIcon.transform.localPosition	= new Vector3(lx, ly, 0.0f);
        }

        // quality is the average of rarity+1. Example: 3, 3 and 5 give 3.67, which plays the rare
        // sound and sets the animator's rarity to 3.
        quality								/= (float)getDiverList.Count;

        MenuUtil.LabelText(obj, "multiple_gacha_result/baloon/label", MenuUtil.ReplaceTagToBR(SCAPI_Gacha.Data.MESSAGE));
        MenuUtil.SetBool(obj, null, "get_multiple", false);
        MenuUtil.SetBool(obj, null, "evolution", false);
        MenuUtil.SetBool(obj, null, "multiple", true);
        MenuUtil.SetTrigger(obj, null, "start");
        MenuUtil.SetInteger(obj, null, "rarity", (int)quality);

        // Speaker 0 uses a fixed sprite. Speaker 1 loads the texture of the goddess set in the
        // save data.
        switch(SCAPI_Gacha.Data.MESSAGE_SPEAKER)
        {
            case 0:	MenuUtil.SpriteName(   obj, "multiple_gacha_result/commenter", "evB_0005");						break;
            case 1:	var megami = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[SaveData.Data.setGoddess];
                string texture_name = String.Format("evB_{0:D4}", megami.image_id);
                MenuUtil.TextureASync(obj, "multiple_gacha_result/commenter", texture_name, "megami", ".png");
            break;
        }
        if(quality < 3.0f)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_normal");
        }else
        if(quality < 4.0f)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_rare");
        }else{
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_superrare");
        }

        // The result object and the icons container are both held for releaseObject.
        objects.Add(obj);
        objects.Add(diverIcons.gameObject);

        SetWait((int)GACHA_SEQ.IN_EVENT, 60);
    }

    void setResultDiver()
    {
        GameObject gachaInEvent		= transform.Find("../gacha_in_root(Clone)").gameObject;

        releaseObject();

        GameObject obj				= null;

        obj							= NGUITools.AddChild(gachaInEvent, Resources.Load("result/result_get_diver") as GameObject);

        ButtonObject btn			= obj.GetComponent<ButtonObject>();
        if(btn != null)
        {
            btn.callBackParam		= (int)GACHA_SEQ.IN_EVENT;
            btn.callBack			= selectCallback;
        }

        if(RootViewController.aspect5x8)
        {
            // スマホ
            MenuUtil.WidgetSize(obj, "black_top", RootViewController.fw, 640);
            MenuUtil.WidgetSize(obj, "black_bottom", RootViewController.fw, 640);
            MenuUtil.WidgetSize(obj, "get_diver_dummy", RootViewController.fw, RootViewController.fh);
            MenuUtil.WidgetSize(obj, "get_diver_dummy_tex", RootViewController.fw, RootViewController.fh);
        }

        // Shows getDiverList[getIndex]. The level is stored so that step 7 opens the profile at
        // the level the server returned.
        getDiverID					= getDiverList[getIndex].diver_id;
        getDiverLevel				= getDiverList[getIndex].diver_level;
        var div						= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[getDiverID];

        MenuUtil.TextureASync(obj, "pos/diver","chB_"+string.Format("{0:D4}", div.image_id), null, ".png");
        MenuUtil.DiverOffset(obj, "pos", div, "diverget");

        if(getDiverList[getIndex].diver_level >= 2)
        {
            MenuUtil.LabelText(obj,"pos/level/level_scale/level_value","Lv." + getDiverList[getIndex].diver_level);
            MenuUtil.Active(obj,"pos/level",true);
        }

        MenuUtil.SetInteger(obj, null, "rarity", div.rarity + 1);
        MenuUtil.SetBool(obj, null, "evolution", false);
        MenuUtil.SetBool(obj, null, "multiple", false);
        MenuUtil.SetTrigger(obj, null, "start");

        bool new_one				= SaveData.CheckNewDiverID(getDiverID);
        MenuUtil.SetBool(obj, null, "new", new_one);

        int rarity					= div.rarity + 1;
        // rarity+1 below 3 plays the normal sound, 3 plays the rare sound, and 4 or more plays the
        // super-rare sound.
        if(rarity < 3)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_normal");
        }else if(rarity == 3){
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_rare");
        }else{
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_superrare");
        }

        objects.Add(obj);

        SetWait((int)GACHA_SEQ.IN_EVENT, 60);
    }

    /// <summary>
    /// Destroys what is shown and advances the cursor. Past the end, getIndex is clamped to the
    /// count and true reports that every diver has been shown.
    /// </summary>
    bool releseResultDiver()
    {
        releaseObject();

        ++getIndex;

        if(getIndex >= getDiverList.Count)
        {
            getIndex				= getDiverList.Count;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Marks the tap for step 8 and destroys the profile, so step 7 creates a new one for the next
    /// diver.
    /// </summary>
    public void selectCallbackDetail(int idx, int param)
    {
        bTouch						= true;

        if(diverDetail != null)
        {
            Destroy(diverDetail);
            diverDetail				= null;
        }
        SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
    }

    /// <summary>
    /// Only sets the counters. The current SubSeq is kept, so the wait resumes exactly where the
    /// caller left the phase.
    /// </summary>
    void SetWait(int nextSeq, int Count)
    {
        WaitCount				= Count;
        BackSeq					= nextSeq;
        Seq						= (int)GACHA_SEQ.WAITE;
    }

    void releaseObject()
    {
        for(int i=0; i<objects.Count; ++i)
        {
            Destroy(objects[i]);
        }
        objects.Clear();
    }

    public void selectCallback(int idx, int param)
    {
        // Presses are ignored while the menu system is switching screens.
        if(MenuSubRoot.IsMoveMenu()) {
            return;
        }

        if(param == (int)GACHA_SEQ.ERROR)
        {
            // Only the first OK press at step 1 closes the popup. Repeated presses cannot advance
            // past step 2.
            if(SubSeq == 1)
            {
                MenuSubRoot.ClosePopup();
                ++SubSeq;

    			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            }
            return;
        }

        if(param >= (int)GACHA_SEQ.SELECT && param < (int)GACHA_SEQ.POPUP)
        {
            // Buttons and banners respond only in the SELECT phase, so presses during a wait or a
            // popup are dropped.
            if(Seq != (int)GACHA_SEQ.SELECT) {
                return;
            }

            switch(param)
            {
                case (int)GACHA_SEQ.SELECT:
                {
                    ChangeScreen("back_to_map");
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
                }
                break;

                default:
                {
                    if(param >= (int)GACHA_SEQ.BUTTON_ST && param < (int)GACHA_SEQ.BANNER_ST)
                    {
                        int offset_num		= param - (int)GACHA_SEQ.BUTTON_ST;
                        // The param maps straight to an index in buttons, which relies on the
                        // two-entries-per-panel order kept during the build.
                        ButtonInfo b		= buttons[offset_num];

                        // In the tutorial only the tutorial gacha's one-shot reacts. It skips the
                        // confirm popup and starts the draw.
                        if(bTutorial)
                        {
                            if(b.master_id == TUTORIAL_GACHA_ID && b.gacha_count == 1)
                            {
                                SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);

                                gachaIndex	= offset_num;
                                ChangeScreen("standby_action");
                                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
                            }
                        }
                        else{
                            // An affordable button opens the confirm popup. An unaffordable rare
                            // or event-rare button opens the shop prompt, and other unaffordable
                            // presses do nothing.
                            if(b.bAccess)
                            {
                                gachaIndex	= offset_num;
                                setGachaPopup((int)POPUP_ID.NORMAL_CHECK);
                                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
                            }
                            else
                            if(b.point < b.costMax)
                            {
                                switch(b.gacha_type)
                                {
                                    case (int)GACHA_TYPE.RARE:
                                    case (int)GACHA_TYPE.EVENT_RARE:
                                        {
                                            setGachaPopup((int)POPUP_ID.NO_DC_POINT);
                                            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    else
                    if(param >= (int)GACHA_SEQ.BANNER_ST && param < (int)GACHA_SEQ.POPUP)
                    {
                        // Opens the image banner for the panel's link. Entries stored as "error"
                        // are ignored.
                        int banner		= param - (int)GACHA_SEQ.BANNER_ST;
                        if(banners[banner] != "error") {
                            MenuSubRoot.OpenPopup((int)CommonUI.PopupType.IMAGE_BANNER, banners[banner], true);
                        }
                    }
                }
                break;
            }
        }else
        if(param >= (int)GACHA_SEQ.POPUP && param < (int)GACHA_SEQ.STANDBY_ACTION)
        {
            // Popup choices count only while the popup waits at step 1. The choice is recorded,
            // the popup closed and, after 20 frames, step 2 acts on it.
            if(SubSeq == 1)
            {
                popupSelect		= param - (int)GACHA_SEQ.POPUP;
                switch(popupIndex)
                {
                    case (int)POPUP_ID.NO_DC_POINT:
                        if( param == (int)GACHA_SEQ.POPUP )
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                        else 
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                    break;
                default:
                        if( param == (int)GACHA_SEQ.POPUP )
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                        else 
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                    break;
                }
                MenuSubRoot.ClosePopup();
                SetWait((int)GACHA_SEQ.POPUP, 20);
                ++SubSeq;
            }
        }else
        if(param >= (int)GACHA_SEQ.STANDBY_ACTION && param < (int)GACHA_SEQ.IN_EVENT)
        {
            // スタンバイ中にボタンを押せちゃうとカオス
        }else
        if(param >= (int)GACHA_SEQ.IN_EVENT && param < (int)GACHA_SEQ.GOTO_SHOP)
        {
            // イベント中もボタンを押せちゃうとカオス
            if(param == (int)GACHA_SEQ.IN_EVENT)
            {
                // Only the first tap plays a sound. Later taps set bTouch again silently.
                if(!bTouch) {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
                bTouch					= true;
            }
        }else
        if(param >= (int)GACHA_SEQ.GOTO_SHOP && param < (int)GACHA_SEQ.END)
        {
            ChangeScreen("go_to_shop");
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
        }
        return;
    }

    void ChangeScreen(string tag)
    {
        // Calls made while Seq is WAITE are dropped, so the requested screen change does not
        // happen.
        if(Seq == (int)GACHA_SEQ.WAITE) {
            return;
        }

        // ガチャセレクト画面へ
        if(tag == "select")
        {
            // Entering the selection shows the menu tabs, refreshes the gacha badge and restarts
            // SELECT at step 0, which rebuilds every panel.
            MenuSubRoot.ChangeMenu((int)MenuRoot.MENU_SEQ.GACHA_SELECT, false, (int)FADE.LOAD_TIME);

            Menu.Instance.ActiveMenuTab(true);
            MenuSubRoot.ActiveFillBG(false);

	        Menu.Instance.SetBadgeValue("gacha", SCAPI_GachaList.GetNormalGachaPlayCount());

            SubSeq						= 0;
            Seq							= (int)GACHA_SEQ.SELECT;
        }else
        // ポップアップ
        if(tag == "popup")
        {
            // The popup and standby phases change only Seq and SubSeq; the menu screen stays as it
            // is.
            Seq							= (int)GACHA_SEQ.POPUP;
            SubSeq						= 0;
        }else
        if(tag == "standby_action")
        {
            Seq							= (int)GACHA_SEQ.STANDBY_ACTION;
            SubSeq						= 0;
        }else
        // ガチャイベントアクション
        if(tag == "in_event")
        {
            // The event screen hides the tabs and turns on the fill background. InitGachaInEvent
            // waits for this menu to become active.
            MenuSubRoot.ChangeMenu((int)MenuRoot.MENU_SEQ.GACHA_PLAY_EVENT, false, (int)FADE.LOAD_TIME);

            Menu.Instance.ActiveMenuTab(false);
            MenuSubRoot.ActiveFillBG(true);

            SubSeq						= 0;
            Seq							= (int)GACHA_SEQ.IN_EVENT;
        }else
        // DC足りず→ショップへ
        if(tag == "go_to_shop")
        {
            MenuSubRoot.ChangeMenu((int)MenuRoot.MENU_SEQ.GET_DC, false, (int)FADE.LOAD_TIME);
            // The shop and diver-list switches set a mode flag on Menu before leaving, and Seq END
            // leaves this component idle.
            Menu.Instance.bShopDCMode	= true;
            SubSeq						= 0;
            Seq							= (int)GACHA_SEQ.END;
        }else
        // キャパ制限→強化・進化へ
        if(tag == "go_to_powerup")
        {
            MenuSubRoot.ChangeMenu((int)MenuRoot.MENU_SEQ.EVOLUTION, false, (int)FADE.LOAD_TIME);
            SubSeq						= 0;
            Seq							= (int)GACHA_SEQ.END;
        }else
        // キャパ制限→売却へ
        if(tag == "go_to_diverview")
        {
            MenuSubRoot.ChangeMenu((int)MenuRoot.MENU_SEQ.DIVER_LIST, false, (int)FADE.LOAD_TIME);
            Menu.Instance.bDiversViewSellMode = true;
            SubSeq						= 0;
            Seq							= (int)GACHA_SEQ.END;
        }else
        // ガチャ画面からでていく
        if(tag == "back_to_map")
        {
            MenuSubRoot.ChangeMenu((int)MenuRoot.MENU_SEQ.INVALID, true, (int)FADE.LOAD_TIME);
            SubSeq						= 0;
            Seq							= (int)GACHA_SEQ.END;
        }else
        // ホームへ戻る
        if(tag == "back_to_home")
        {
            MenuSubRoot.ChangeMenu((int)MenuRoot.MENU_SEQ.INVALID, false, (int)FADE.LOAD_TIME);
            SubSeq						= 0;
            Seq							= (int)GACHA_SEQ.END;
        }
    }

    /// <summary>
    /// Maps a tag to a menu id and asks MenuSubRoot whether that menu is active. "popup" always
    /// counts as shown, and unknown tags check menu 0.
    /// </summary>
    bool isScreen(string tag)
    {
        int menu		= 0;

        if(tag == "select")
        {
            menu = (int)MenuRoot.MENU_SEQ.GACHA_SELECT;
        }else{
            if(tag == "popup")
            {
                return true;
            }else{
                if(tag == "standby_action")
                {
                    menu = (int)MenuRoot.MENU_SEQ.GACHA_PLAY_ACTION;
                }else{
                    if(tag == "in_event")
                    {
                        menu = (int)MenuRoot.MENU_SEQ.GACHA_PLAY_EVENT;
                    }else{
                        if(tag == "result_event")
                        {
                            menu = (int)MenuRoot.MENU_SEQ.GACHA_PLAY_RESULT;
                        }else{
                            if(tag == "back_to_map")
                            {
                                menu = (int)MenuRoot.MENU_SEQ.INVALID;
                            }else{
                                if(tag == "back_to_home")
                                {
                                    menu = (int)MenuRoot.MENU_SEQ.INVALID;
                                }
                            }
                        }
                    }
                }
            }
        }

        return MenuSubRoot.IsMenuTask(menu);
    }

    /// <summary>
    /// Per-diver data copied from the GACHA reply, used by the presentation and the result screens.
    /// </summary>
    public class getDiverInfo
    {
        public int diver_id;                // ディバーID
        public int diver_level;             // ディバーレベル
        public int diver_skill_level;       // ディバースキルレベル
    };
}
