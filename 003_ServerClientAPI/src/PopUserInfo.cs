/*
 * Runs an NGUI popup that shows one player's profile: grade, rank, name, two crown counts, goddess
 * art, profile message, a party, element leaders, trophy counts and grade history. Start
 * pre-creates pooled slot objects at zero scale. One of the three public init methods stores the
 * ids and starts a coroutine. That coroutine opens the popup, sends a ServerClient request, waits
 * until the client is no longer busy, then reads the static SCAPI result into setTop and the
 * per-section coroutines, which scale items in and reposition the table. isShow controls closing;
 * closePopup collapses everything and fires the close callback, while friend requests and
 * profile-message edits go through ServerClient and shared common popups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Constant;
using UnityEngine;

public class PopUserInfo : MonoBehaviour
{
	/// <summary>
	/// Signature of the public callback field; Start resets that field to null on every instance.
	/// </summary>
	public delegate IEnumerator callbackFunc();
	
	/// <summary>
	/// Inspector references. masterPrefab fills the six trophy slots, scorePrefab the grade-history
	/// rows, and diverPrefab the three diver grids.
	/// </summary>
	[Header("Prefabs")]
	[SerializeField] GameObject masterPrefab = default;
    [SerializeField] GameObject scorePrefab = default;
    [SerializeField] GameObject diverPrefab = default;
    [SerializeField] UISprite gradeUISprite = default;
	[SerializeField] UILabel userRankUILabel	= default;
	[SerializeField] UILabel userNameUILabel	= default;
	[SerializeField] GameObject userCrownGameObject = default;
	[SerializeField] UILabel userCrownValueUILabel = default;
    [SerializeField] GameObject userCrownGameObject2 = default;
    [SerializeField] UILabel userCrownValueUILabel2 = default;
    [SerializeField] GameObject goddessGameObject = default;
    [SerializeField] UIWidget goddessColorUIWidget = default;
    /// <summary>
    /// scrollview is reset when a window opens and after the profile message is set; table is
    /// repositioned after each section scales in, so the layout follows the growing heights.
    /// </summary>
    [SerializeField] UIScrollView scrollview	= default;
    [SerializeField] UITable table	= default;
    [SerializeField] GameObject profileMessageParent = default;
    [SerializeField] GameObject mainTeamHeader = default;
    [SerializeField] UIGrid diverTableUIGrid = default;
    [SerializeField] UIGrid partyTableUIGrid = default;
    [SerializeField] GameObject elementLeaderHeader = default;
    [SerializeField] UIGrid elementMasterListUIGrid = default;
    [SerializeField] UIGrid otherMasterListUIGrid = default;
    [SerializeField] GameObject masterHeader = default;
    [SerializeField] GameObject gradeHeader = default;
    [SerializeField] UIGrid gradeListUIGrid = default;
    [SerializeField] GameObject btnFriend = default;
	[SerializeField] GameObject btnUserInfo = default;
    [SerializeField] UIGrid elementLeaderDiversTableUIGrid = default;
    [SerializeField] UILabel _lblSystemMsg = default;
    /// <summary>
    /// Text of the profile label when editing began. callBackInput compares the submitted text
    /// against it to skip unchanged input, and the error handler in updateProfileMessage restores
    /// the label to it.
    /// </summary>
    private string _curMessage = null;
    
	/// <summary>
	/// Indexed by trophy slot in the same order as master_title. setTrophy builds "trophy_sheep_"
	/// plus this entry as the sprite name, for slots 1 to 5 only.
	/// </summary>
	private static readonly string[] master_icon =  {"18", "fire", "water", "tree", "light", "dark"};

	/// <summary>
	/// Pool sizes: 4 slots for the current party, 5 for past parties and 5 for element leaders. The
	/// set* coroutines index a pool by the position in their input list, so an input list longer
	/// than its pool would run past the pool.
	/// </summary>
	private static readonly int MAX_DIVER_OBJECT = 4;
    private static readonly int MAX_PARTY_OBJECT = 5;
    private static readonly int MAX_ELEMENT_LEADER_OBJECT = 5;
	/// <summary>
	/// Used both as the per-item stagger (index times 0.01 s) and as the tween duration for headers
	/// and trophies.
	/// </summary>
	private static readonly float iconShowDelay = 0.01f;
	/// <summary>
	/// Short pause between sections so each table.Reposition runs after the previous section's
	/// scale tweens have started.
	/// </summary>
	private static readonly float animationWaitTime = 0.001f;
	
	private List<string> master_title;
    private List<GameObject> list_master;
    private List<GameObject> list_grade;
    private List<GameObject> list_diver;
    private List<GameObject> list_party;
    private List<GameObject> list_elementLeader;
    /// <summary>
    /// Kept as fields because the diver slot buttons later call SelectParty and
    /// SelectElementLeader, which read these lists by slot index.
    /// </summary>
    private List<SaveData.DiverInfo> _partyList;
    private List<SaveData.DiverInfo> _elementLeaderList;
    
	/// <summary>
	/// Compared with SaveData.Data.USER_ID to tell whether the viewed profile is the local player's
	/// own. That check controls the write button, the invite code and which action button is shown.
	/// </summary>
	private int userID;
    private int masterID;
    private int rankNum;
    /// <summary>
    /// Reset to 0 at the start of every open and set by setTrophy from the total title count.
    /// setCurParty and setPastParty pass it to the leader slot's frame.
    /// </summary>
    private int totalMaster;
    /// <summary>
    /// True only after a window coroutine has finished filling every section. Update,
    /// callBackCloseBtn, AddFriend and Hide check and clear it, so the close sequence starts only
    /// once and cannot start while the sections are still loading.
    /// </summary>
    private bool isShow = false;
    public PopUserInfo.callbackFunc		callback;
    
	/// <summary>
	/// Six trophy slots. Slot 0 is created in otherMasterListUIGrid and slots 1 to 5 in
	/// elementMasterListUIGrid; the count matches the six entries of master_icon and master_title.
	/// </summary>
	private static readonly int MAX_TROPHY	= 6;
	/// <summary>
	/// Passed to the input object as its maximum text length.
	/// </summary>
	private static readonly int MAX_PROFILE_MESSAGE = 45;
    
	/// <summary>
	/// Set through SetCloseCallback and invoked near the end of every closePopup run. It is never
	/// cleared here, so it fires on each later close too.
	/// </summary>
	private System.Action closeCallback;

    [SerializeField] ButtonObject btn_close = default;
    [SerializeField]UILabel _lblProfileMessage = default;
    [SerializeField]InputObject _inputProfileMessage = default;
    [SerializeField]GameObject _objWrite = default;
    [SerializeField] UILabel lblInviteID = default;
    [SerializeField] GameObject objInviteID = default;

    private List<SaveData.DiverInfo> savedataDiverInfoDiverList = new List<SaveData.DiverInfo>();
    private List<SaveData.DiverInfo> savedataDiverInfoPartyList = new List<SaveData.DiverInfo>();
    private List<SaveData.DiverInfo> savedataDiverInfoElementLeaderList = new List<SaveData.DiverInfo>();

    /// <summary>
    /// Creates the pools and wires the close button. The init methods and section coroutines use
    /// these lists, so they must not run before Start has.
    /// </summary>
    void Start()
    {
        list_master = new List<GameObject>();
        list_grade = new List<GameObject>();
        list_diver = new List<GameObject>();
        list_party = new List<GameObject>();
        master_title = new List<string>();
        list_elementLeader = new List<GameObject>();
        
		callback = null;
        
		// Titles are loaded first and the slot objects after them. Each init helper reuses
		// existing pool entries, so calling them again does not duplicate objects.
		initMasterTitle();
        initMasterObject();
        initDiversObject();
        initProfileMessage();

        // Filled again by each window coroutine; Clear there keeps one open from adding to the
        // previous one's divers.
        _partyList = new List<SaveData.DiverInfo>();
        _elementLeaderList = new List<SaveData.DiverInfo>();

        // The close button passes param 0 to callBackCloseBtn, the same values that Update and
        // Close use.
        btn_close.callBackParam = 0;
		btn_close.callBack = callBackCloseBtn;
    }

    /// <summary>
    /// Escape closes the popup only while it is shown and while MenuSubRoot reports a popup active;
    /// callBackCloseBtn still ignores it while the keyboard is open.
    /// </summary>
    void Update()
    {
        if (isShow)
        {
            if (Menu.MenuSubRoot.IsPopupActive())
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                    callBackCloseBtn(0, 0);
            }
        }
    }

    /// <summary>
    /// Six titles in slot order: slot 0 uses the "_18" key and slots 1 to 5 use atr0 to atr4,
    /// matching master_icon positions 1 to 5.
    /// </summary>
    private void initMasterTitle()
    {
        master_title.Add(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_ranking_master_18"));
        master_title.Add(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_ranking_master_atr0"));
        master_title.Add(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_ranking_master_atr1"));
        master_title.Add(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_ranking_master_atr2"));
        master_title.Add(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_ranking_master_atr3"));
        master_title.Add(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_ranking_master_atr4"));
    }

    /// <summary>
    /// Fills the trophy pool up to MAX_TROPHY, reusing any entry already present. Every slot ends
    /// with x scale 0 so it stays hidden until setTrophy tweens it to 1. On a first call the list
    /// is empty: i = 0 is created under otherMasterListUIGrid and i = 1 to 5 under
    /// elementMasterListUIGrid.
    /// </summary>
    private void initMasterObject()
    {
        for (int i = 0; i < MAX_TROPHY; i++)
        {
            GameObject g;
            if (list_master.Count > i)
            {
                g = list_master[i];
            }
            else
            {
                if (i == 0)
                {
                    g = NGUITools.AddChild(otherMasterListUIGrid.gameObject, masterPrefab);
                }
                else
                {
                    g = NGUITools.AddChild(elementMasterListUIGrid.gameObject, masterPrefab);
                }
                list_master.Add(g);
            }
            // An x scale of 0 collapses the slot; closePopup collapses these slots on y instead,
            // and setTrophy restores both axes to 1.
            g.transform.localScale = new Vector3(0f, 1f, 1f);
        }
        elementMasterListUIGrid.Reposition();
    }

    /// <summary>
    /// Same reuse-or-create pattern for the three diver pools. Each slot gets layer 23 and a y
    /// scale of 0 until a party coroutine tweens it in. Each grid is repositioned after its loop so
    /// the hidden slots keep their places.
    /// </summary>
    private void initDiversObject()
    {
        int max = PopUserInfo.MAX_DIVER_OBJECT;
        for (int i = 0; i < max; ++i) {
            GameObject g;
            if (list_diver.Count > i) {
                g = list_diver[i];
            }
            else {
                g = NGUITools.AddChild(diverTableUIGrid.gameObject, diverPrefab);
				// New slots are moved to layer 23, as is every diver slot in the three pools.
				MenuUtil.SetLayer(g, 23);
				list_diver.Add(g);
            }
            g.transform.localScale = new Vector3(1f, 0f, 1f);
		}

		diverTableUIGrid.Reposition();

		max = PopUserInfo.MAX_PARTY_OBJECT;
        for (int i = 0; i < max; ++i) {
            GameObject g;
            if (list_party.Count > i) {
                g = list_party[i];
            }
            else {
                g = NGUITools.AddChild(partyTableUIGrid.gameObject, diverPrefab);
				MenuUtil.SetLayer(g, 23);
				list_party.Add(g);
            }
            g.transform.localScale = new Vector3(1f, 0f, 1f);
		}
		partyTableUIGrid.Reposition();

        max = PopUserInfo.MAX_ELEMENT_LEADER_OBJECT;
        for (int i = 0; i < max; ++i)
        {
            GameObject g;
            if (list_elementLeader.Count > i)
            {
                g = list_elementLeader[i];
            }
            else
            {
                g = NGUITools.AddChild(elementLeaderDiversTableUIGrid.gameObject, diverPrefab);
				MenuUtil.SetLayer(g, 23);
				list_elementLeader.Add(g);
            }
            g.transform.localScale = new Vector3(1f, 0f, 1f);
		}
		elementLeaderDiversTableUIGrid.Reposition();
    }

    /// <summary>
    /// Does nothing when no input object is assigned. Otherwise it clears the status line, sets the
    /// length limit and routes submitted text to callBackInput.
    /// </summary>
    private void initProfileMessage()
    {
        if (null == _inputProfileMessage)
            return;

        _lblSystemMsg.text = null;
        _curMessage = null;

        _inputProfileMessage.MaxText = MAX_PROFILE_MESSAGE;
        _inputProfileMessage.InputString = null;
        _inputProfileMessage.callBack = callBackInput;
    }

    /// <summary>
    /// Set as the close callback of the diver detail window and its scroller. It closes that popup,
    /// then Show brings this popup back after ShowDiverDetail scaled it to zero.
    /// </summary>
    void callBackProfile(int idx, int param)
    {
        //表示中のPopUpWindowを閉じる
        Menu.MenuSubRoot.ClosePopup();
        StartCoroutine(Show());
       
    }
    /// <summary>
    /// Returns early while the on-screen keyboard is up, so a close does not drop an edit in
    /// progress. isShow is cleared before closePopup starts, so repeated taps or Escape presses
    /// start only one close.
    /// </summary>
    void callBackCloseBtn(int idx, int param)
    {
        if (_inputProfileMessage.IsShowKeyboard())
            return;

        if (isShow)
        { 
            isShow = false;
            StartCoroutine(closePopup());
        }

    }
    /// <summary>
    /// Bound to the friend button by the window coroutines when the server says a request is
    /// possible.
    /// </summary>
    void callBackAddFriend(int idx, int param)
    {
        StartCoroutine(AddFriend());
    }

    /// <summary>
    /// Closes this popup, plays the OK sound and waits 0.4 s. It then waits until no popup is
    /// active before opening common popup 5, and waits again until that popup is active so its
    /// cloned objects exist before they are looked up by name.
    /// </summary>
    IEnumerator AddFriend()
    {
        if (isShow)
        {
            isShow = false;
            StartCoroutine(closePopup());
        }

        SoundManager.Instance.PlaySE_ButtonSysOK();
        yield return new WaitForSeconds(0.4f);

        while (Menu.MenuSubRoot.IsPopupActive())
            yield return null;

        Menu.MenuSubRoot.OpenPopup(5);

        while (!Menu.MenuSubRoot.IsPopupActive())
            yield return null;

        // The two-button popup is found by its clone name. btn_no gets param 0 and btn_yes param
        // 1; both go to callBackInviteFriend, which branches on that param.
        GameObject popupObj = GameObject.Find("common_popup_2btn(Clone)");
        ButtonObject btnScr = popupObj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
        if (btnScr != null) 
        {
            btnScr.callBackParam = 0;
            btnScr.callBack = callBackInviteFriend;
            btnScr.enableBack();
        }
        btnScr = popupObj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
        if (btnScr != null)
        {
            btnScr.callBackParam = 1;
            btnScr.callBack = callBackInviteFriend;
        }

        // Title and body texts come from MessageData and are written into the popup's own labels.
        MenuUtil.LabelText(popupObj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_send_select_title"), false);
        MenuUtil.LabelText(popupObj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_send_select_txt"), false);
        yield return null;
    }
    /// <summary>
    /// param 0 (no) plays the NG sound and closes the confirmation. param 1 (yes) closes it, plays
    /// OK and starts the request coroutine; any other value does nothing.
    /// </summary>
    void callBackInviteFriend(int idx, int param)
    {
        if (param == 0)
        {
            SoundManager.Instance.PlaySE_ButtonSysNG();
            Menu.MenuSubRoot.ClosePopup();
        }
        else if (param == 1)
        {
            Menu.MenuSubRoot.ClosePopup();
            SoundManager.Instance.PlaySE_ButtonSysOK();
            StartCoroutine(requestFriend());
        }
    }

    /// <summary>
    /// Sends FRIEND_REQUEST for userID only when the client is idle. In either case it waits frame
    /// by frame until the client is not busy, then 1 more second, then shows the result popup.
    /// </summary>
    IEnumerator requestFriend()
    {
        if (!ServerClient.Instance.IsBusy())
        {
            ServerClient.Instance.Request(ServerClient.SEQ.FRIEND_REQUEST, userID);
        }
        while (ServerClient.Instance.IsBusy())
        {
            yield return null;
        }

        yield return new WaitForSeconds(1);
        // An error maps to 0, which reaches the default case in setPopup; otherwise the server's
        // RESULT code picks the text. For example, RESULT 1 shows the apply message and -3006
        // shows the friend-limit message.
        setPopup(ServerClient.Instance.IsError() ? 0 : SCAPI_FriendRequest.Data.RESULT);
        yield return null;
    }

    void callBackUserInfo(int idx, int param)
    {
        StartCoroutine(openUserInfo());
    }
    /// <summary>
    /// Closes this popup without going through callBackCloseBtn and waits 0.4 s, which is longer
    /// than the 0.1 s close tweens, before opening the player info popup.
    /// </summary>
    IEnumerator openUserInfo()
    {
        isShow = false;
        StartCoroutine(closePopup());
        yield return new WaitForSeconds(0.4f);

        SoundManager.Instance.PlaySE_ButtonSysOK();
        Menu.Instance.OpenPlayerInfoPopup();
        yield return null;
    }

    /// <summary>
    /// Opens common popup 10, finds its clone by name and binds the OK button to
    /// callBackResultPopup. It then fills title and body by result code. Codes are handled in pairs
    /// that share one text, and any code not listed, including 0 from an error, falls to the
    /// default texts.
    /// </summary>
    void setPopup(int i)
    {
        Menu.MenuSubRoot.OpenPopup(10);
        GameObject popupObj = GameObject.Find("common_popup_1btn_small(Clone)").gameObject;
        ButtonObject btnSrc = popupObj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
        if (btnSrc != null) {
			btnSrc.callBackParam = 0;
			btnSrc.callBack      = callBackResultPopup;
			btnSrc.enableBack();
		}

		switch (i) {
		case 1:
            MenuUtil.LabelText(popupObj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_send_select_title"), false);
			MenuUtil.LabelText(popupObj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_send_apply_txt"), false);
			break;

		case -3002:
		case -3001:
            MenuUtil.LabelText(popupObj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_search_title"), false);
			MenuUtil.LabelText(popupObj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_search_invalid_id"), false);
			break;

		case -3005:
		case -3017:
            MenuUtil.LabelText(popupObj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_regist_title"), false);
			MenuUtil.LabelText(popupObj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_regist_txt"), false);
			break;
		case -3006:
		case -3018:
            MenuUtil.LabelText(popupObj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_max_title"), false);
			MenuUtil.LabelText(popupObj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_max_text"), false);
			break;
		default:
            MenuUtil.LabelText(popupObj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_default_title"), false);
			MenuUtil.LabelText(popupObj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_default"), false);
			break;
		}
	}

    /// <summary>
    /// The OK button of the result popup closes it with the NG sound.
    /// </summary>
    void callBackResultPopup(int idx, int param)
    {
        SoundManager.Instance.PlaySE_ButtonSysNG();
        Menu.MenuSubRoot.ClosePopup();
    }

    /// <summary>
    /// Runs only for the local player's own profile and non-empty text. It shows a gray pending
    /// status and puts the text into currentStringParam before Request, which is how the request
    /// gets its argument. It then sets the success and error handlers on the API object registered
    /// for that sequence.
    /// </summary>
    private void updateProfileMessage(string str)
    {
        if (userID==SaveData.Data.USER_ID && !string.IsNullOrEmpty(str))
        {
            _lblSystemMsg.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "profile_message_request");
            _lblSystemMsg.color = Color.gray;

            ServerClient.Instance.currentStringParam = str;
            ServerClient.Instance.Request(ServerClient.SEQ.USER_PROFILE_MESSAGE);
            SCAPI_Base scAPI_Base = ServerClient.Instance.APIs[ServerClient.SEQ.USER_PROFILE_MESSAGE];
            scAPI_Base.OnSuccess = () =>
            {
                // On success the status turns black, the input is cleared and the write button
                // comes back. The label keeps the newly entered text.
                _lblSystemMsg.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "profile_message_success");
                _lblSystemMsg.color = Color.black;

                _inputProfileMessage.InputString = null;
                _objWrite.SetActive(true);
            };
            scAPI_Base.OnError = () =>
            {
                // On error the label goes back to _curMessage, the text from before editing, and
                // the status turns red.
                _lblSystemMsg.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "profile_message_error");
                _lblSystemMsg.color = Color.red;

                _inputProfileMessage.InputString = null;
                _lblProfileMessage.text = _curMessage;
                _objWrite.SetActive(true);
                SoundManager.Instance.PlaySE_ButtonSysOK();
            };
        }
    }

	/// <summary>
	/// Collapses the popup in one frame. Grade rows, trophy slots with their effects off, the
	/// profile message and all diver slots tween to y scale 0 over 0.1 s, and the top-area widgets
	/// are set to zero and deactivated. It then clears the "switch" flag, marks the popup inactive,
	/// plays the NG sound, fires closeCallback and disables the back key on the close button.
	/// </summary>
	private IEnumerator closePopup()
	{
		foreach (GameObject item in list_grade) {
			TweenScale.Begin(item, 0.1f, new Vector3(1f, 0f, 1f));
		}
        for (int i = 0; i < MAX_TROPHY; ++i) {
            if (list_master.Count > i) {
                GameObject g = list_master[i];
				MenuUtil.Active(g, "effect", false);
                TweenScale.Begin(g, 0.1f, new Vector3(1f, 0f, 1f));
            }
		}
		StopCoroutine(effectStart());

        TweenScale.Begin(profileMessageParent, 0.1f, new Vector3(1f, 0f, 1f)).delay = (0f);

        foreach (var item in list_diver)
        {
            TweenScale.Begin(item, 0.1f, new Vector3(1f, 0f, 1f)).delay = (0f);
        }

        foreach (var item in list_party)
        {
            TweenScale.Begin(item, 0.1f, new Vector3(1f, 0f, 1f)).delay = (0f);
        }

        foreach (var item in list_elementLeader)
        {
            TweenScale.Begin(item, 0.1f, new Vector3(1f, 0f, 1f)).delay = (0f);
        }

        // The grade sprite goes to full zero, while the other top widgets only collapse on y.
        // setTop tweens all of them back to a scale of 1.
        gradeUISprite.gameObject.transform.localScale           = Vector3.zero;
		userRankUILabel.gameObject.transform.localScale    		= new Vector3(1f, 0f, 1f);
		userNameUILabel.gameObject.transform.localScale    		= new Vector3(1f, 0f, 1f);
        userCrownGameObject.transform.localScale               = new Vector3(1f, 0f, 1f);
		userCrownGameObject2.transform.localScale               = new Vector3(1f, 0f, 1f);
		goddessGameObject.transform.localScale                  = new Vector3(1f, 0f, 1f);
        mainTeamHeader.transform.localScale                     = new Vector3(1f, 0f, 1f);
        elementLeaderHeader.transform.localScale                = new Vector3(1f, 0f, 1f);
        masterHeader.transform.localScale                       = new Vector3(1f, 0f, 1f);
        gradeHeader.transform.localScale                        = new Vector3(1f, 0f, 1f);

		gradeUISprite.gameObject.SetActive(false);
		userRankUILabel.gameObject.SetActive(false);
		userNameUILabel.gameObject.SetActive(false);
        userCrownGameObject.SetActive(false);
		userCrownGameObject2.SetActive(false);
		goddessGameObject.SetActive(false);
        
		// effectStart loops while this "switch" flag is true, so clearing it ends the trophy
		// particle loop on its next pass.
		MenuUtil.SetBool(this.gameObject, null, "switch", false);
        Menu.MenuSubRoot.SetPopupActive(false);
		SoundManager.Instance.PlaySE_ButtonSysNG();
		
		if (closeCallback != null)
			closeCallback();

        btn_close.disableBack();
        yield return null;
    }

    /// <summary>
    /// Field-for-field copy of a party search entry. Exp, the promote values and the max-level
    /// fields come straight from the server, whereas the DIVER_PARAM overload derives the promote
    /// values locally.
    /// </summary>
    private SaveData.DiverInfo makeDiverInfo(SCAPI_PartyListSearch.diver_info i)
    {
        return new SaveData.DiverInfo()
        {
            DiverID = i.diver_id,
            Level = i.diver_level,
            Exp = i.diver_exp,
            SkillLevel = i.diver_skill_level,
            hp = i.diver_life,
            atk = i.diver_attack,
            heal = i.diver_heal,
            overlap_count = i.diver_overlap_reinforce_count,
            diver_life_promote = i.diver_life_promote,
            diver_attack_promote = i.diver_attack_promote,
            diver_heal_promote = i.diver_heal_promote,
            diver_max_level = i.diver_max_level,
            diver_max_level_over = i.diver_max_level_over,
            diver_max_level_over_limit = i.diver_max_level_over_limit
        };
    }

    [System.Obsolete("APIで使用するDiverInfoを統一後、この関数を削除する")]
    private SaveData.DiverInfo makeDiverInfoFromElementLeaderDiverInfo(SCAPI_ElementLeaderSearch.DiverInfo diverInfo)
    {
        return new SaveData.DiverInfo()
        {
            DiverID = diverInfo.diver_id,
            Level = diverInfo.diver_level,
            Exp = diverInfo.diver_exp,
            SkillLevel = diverInfo.diver_skill_level,
            hp = diverInfo.diver_life,
            atk = diverInfo.diver_attack,
            heal = diverInfo.diver_heal,
            overlap_count = diverInfo.diver_overlap_reinforce_count,
            diver_life_promote = diverInfo.diver_life_promote,
            diver_attack_promote = diverInfo.diver_attack_promote,
            diver_heal_promote = diverInfo.diver_heal_promote,
            diver_max_level = diverInfo.diver_max_level,
            diver_max_level_over = diverInfo.diver_max_level_over,
            diver_max_level_over_limit = diverInfo.diver_max_level_over_limit
        };
    }

    /// <summary>
    /// Stores one callback, replacing any earlier one.
    /// </summary>
    public void SetCloseCallback(System.Action Callback)
    {
        closeCallback = Callback;
    }

    /// <summary>
    /// Goes through the same checks as the close button: it does nothing while the keyboard is up
    /// or the popup is not shown.
    /// </summary>
    public void Close()
    {
        callBackCloseBtn(0, 0);
    }

    /// <summary>
    /// Entry point for a plain profile. The invite ID row is hidden first; SetUserID shows it again
    /// only for the local player. The coroutine is started by name.
    /// </summary>
    public void initUserProfile(int uid)
    {
        userID = uid;
        objInviteID.SetActive(false);

        StartCoroutine("getUserProfile");
    }

    /// <summary>
    /// Opens the popup, resets the scroll, and hides both action buttons and the old message so
    /// nothing stale shows while loading. It waits one frame before sending PROFIE_SEARCH, polls
    /// IsBusy every frame, runs the whole window fill to completion, and then does a final
    /// reposition.
    /// </summary>
    private IEnumerator getUserProfile()
    {
        scrollview.ResetPosition();
        MenuUtil.SetBool(this.gameObject, null, "switch", true);
        Menu.MenuSubRoot.SetPopupActive(true);
        btn_close.enableBack();

        totalMaster = 0;
        
        btnFriend.SetActive(false);
        btnUserInfo.SetActive(false);
        _lblProfileMessage.text = string.Empty;

        yield return null;
		ServerClient.Instance.PopupConnectShow(true);
        ServerClient.Instance.Request(ServerClient.SEQ.PROFIE_SEARCH, userID);

        while (ServerClient.Instance.IsBusy())
        {
            yield return null;
        }
        yield return StartCoroutine(initUserProfileWindow());
        
		yield return new WaitForSeconds(animationWaitTime);
        table.Reposition();
    }

    /// <summary>
    /// Reads the static SCAPI_ProfileSearch results filled by the request. Sections run in a fixed
    /// order, each followed by a reposition and a short wait. The section coroutines are started by
    /// name and not awaited, so their animations overlap the following sections. isShow becomes
    /// true only at the very end.
    /// </summary>
    private IEnumerator initUserProfileWindow()
    {
		SCAPI_ProfileSearch._USER_DATA userdata    = SCAPI_ProfileSearch.Data.USER_DATA;
        SCAPI_ProfileSearch._USER_PARTY_DATA partylist = SCAPI_ProfileSearch.Data.USER_PARTY_DATA;

        //ユーザー名情報更新
        SaveData.friendPartySetsUserName = userdata.user_name;

        //	ユーザー情報設定
        setTop(userdata.grade_level, userdata.rank, userdata.user_name, userdata.total_stars, userdata.total_stars2, userdata.goddess_id);
		table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);

        SetProfileMessage(userdata.user_message);
        // The write (edit message) button appears only on the local player's own profile.
        _objWrite.SetActive(userID == SaveData.Data.USER_ID);
		yield return new WaitForSeconds(iconShowDelay);
        table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);

        SetUserID();
        table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);

        TweenScale.Begin(mainTeamHeader, iconShowDelay, new Vector3(1f, 1f, 1f));
        yield return new WaitForSeconds(iconShowDelay);
        table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);

        //	メイン部隊情報設定
        _partyList.Clear();
        // Four current-party divers, diver0 to diver3, fill the four-slot list_diver pool used by
        // setCurParty.
        _partyList.Add(makeDiverInfo(partylist.diver0));
        _partyList.Add(makeDiverInfo(partylist.diver1));
        _partyList.Add(makeDiverInfo(partylist.diver2));
        _partyList.Add(makeDiverInfo(partylist.diver3));
        StartCoroutine("setCurParty", _partyList);
		yield return new WaitForSeconds(animationWaitTime);

        //	属性長パーティ
        SCAPI_ProfileSearch._USER_ATTRIBUTE_LEADER elelist = SCAPI_ProfileSearch.Data.USER_ATTRIBUTE_LEADER;
        _elementLeaderList.Clear();
        // Five element leaders, diver0 to diver4, match the five-slot element-leader pool.
        _elementLeaderList.Add(makeDiverInfo(elelist.diver0));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver1));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver2));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver3));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver4));
        StartCoroutine("setElementLeader", _elementLeaderList);
        yield return new WaitForSeconds(animationWaitTime);

        //	トロフィー情報
        StartCoroutine("setTrophy", userdata.master_title_count);
		table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);
        //	ランク情報
        StartCoroutine("setGrade", userdata.gradePointList);
		table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);
        //	フレンド申請ボタン
        if (userID == SaveData.Data.USER_ID) {
			showUserInfoButton();
			ButtonObject btndata = btnUserInfo.GetComponent<ButtonObject>();
			btndata.callBackParam = 0;
			btndata.callBack = callBackUserInfo;

		} else {
			//フレンドマックスかどうかは、REQUEST出来ないので、押せないだけでボタンは出す（エラー出たら表示）
			if (SCAPI_ProfileSearch.Data.IS_FRIEND_POSSIBLE) {
				showFriendButton();
				ButtonObject btndata = btnFriend.GetComponent<ButtonObject>();
				btndata.callBackParam = 0;
				btndata.callBack = callBackAddFriend;
			}
		}

		isShow = true;
	}

    /// <summary>
    /// Entry point from a special-stage or challenge ranking. It stores only the user id; the stage
    /// ids come from GlobalParamObject. Unlike initUserProfile, it does not hide the invite ID row
    /// or clear the message label.
    /// </summary>
    public void initUserProfileForSpecialStage(int uid)
    {
        userID = uid;
        StartCoroutine("getSpecialRankingUserProfile");
    }

    /// <summary>
    /// Chooses the request by TermStageType. Challenge stages send the event stage id; other stages
    /// send 1 when ScoreRankingFlag is set and 2 otherwise. The client is polled every 0.1 s, and
    /// the same stage-type test then picks the window coroutine that reads the matching result.
    /// </summary>
    private IEnumerator getSpecialRankingUserProfile()
    {
        scrollview.ResetPosition();
        MenuUtil.SetBool(this.gameObject, null, "switch", true);
        Menu.MenuSubRoot.SetPopupActive(true);
        btn_close.enableBack();

        totalMaster = 0;
        
		btnFriend.SetActive(false);
		btnUserInfo.SetActive(false);

        yield return null;
        ServerClient.Instance.PopupConnectShow(true);
        if (GlobalParamObject.Instance.TermStageType == TermStageType.Challenge)
        {
            ServerClient.Instance.Request(ServerClient.SEQ.CHALLENGE_RANKING_SEARCH, GlobalParamObject.Instance.ScheduleMasterID, GlobalParamObject.Instance.EventMasterID, GlobalParamObject.Instance.EventStageID, userID);
        }
        else
        {
            ServerClient.Instance.Request(ServerClient.SEQ.SPECIALSTAGE_RANKING_SEARCH, GlobalParamObject.Instance.ScheduleMasterID, GlobalParamObject.Instance.EventMasterID, GlobalParamObject.Instance.ScoreRankingFlag ? 1 : 2, userID);
        }

        while (ServerClient.Instance.IsBusy())
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (GlobalParamObject.Instance.TermStageType == TermStageType.Challenge)
        {
            yield return StartCoroutine(initChallengeRankingWindow());
        }
        else
        {
            yield return StartCoroutine(initSpecialRankingWindow());
        }
    }

    /// <summary>
    /// Fills the window from SCAPI_ChallengeRankingSearch. Grade, rank and goddess come from the
    /// ranking party info, while crowns, message, trophies and grades come from the user data. The
    /// party is five divers, diver1 to diver5, shown through setPastParty and its five-slot pool.
    /// </summary>
    private IEnumerator initChallengeRankingWindow()
    {
        SCAPI_ChallengeRankingSearch._RANK_PARTY_INFO predata = SCAPI_ChallengeRankingSearch.Data.PARTY_DIVER_INFO;
        SCAPI_ChallengeRankingSearch._USER_DATA userdata = SCAPI_ChallengeRankingSearch.Data.USER_DATA;
        SCAPI_ChallengeRankingSearch._party_info partylist = predata.party_info;

        //ユーザー名情報更新
        SaveData.friendPartySetsUserName = string.IsNullOrEmpty(predata.user_name) ? userdata.user_name : predata.user_name;

        //	ユーザー情報設定
        setTop(predata.user_grade_level, predata.user_rank, SaveData.friendPartySetsUserName, userdata.total_stars, userdata.total_stars2, predata.goddess_id);
		table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);

        SetProfileMessage(userdata.user_message);
		yield return new WaitForSeconds(iconShowDelay);
        table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);

        TweenScale.Begin(mainTeamHeader, iconShowDelay, new Vector3(1f, 1f, 1f));
        yield return new WaitForSeconds(iconShowDelay);
        table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);

        //	メイン部隊情報設定
        _partyList.Clear();
        _partyList.Add(makeDiverInfo(partylist.diver1));
        _partyList.Add(makeDiverInfo(partylist.diver2));
        _partyList.Add(makeDiverInfo(partylist.diver3));
        _partyList.Add(makeDiverInfo(partylist.diver4));
        _partyList.Add(makeDiverInfo(partylist.diver5));
        StartCoroutine("setPastParty", _partyList);
		yield return new WaitForSeconds(animationWaitTime);

        //	属性長パーティ
        SCAPI_ChallengeRankingSearch._USER_ATTRIBUTE_LEADER elelist = SCAPI_ChallengeRankingSearch.Data.USER_ATTRIBUTE_LEADER;
        _elementLeaderList.Clear();
        _elementLeaderList.Add(makeDiverInfo(elelist.diver0));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver1));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver2));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver3));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver4));
        StartCoroutine("setElementLeader", _elementLeaderList);
        yield return new WaitForSeconds(animationWaitTime);

        //	トロフィー情報
        StartCoroutine("setTrophy", userdata.master_title_count);
		table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);
        //	ランク情報
        StartCoroutine("setGrade", userdata.gradePointList);
		table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);
        //	フレンド申請ボタン
        // チャレンジ状は自分のアバターの情報が取れないので、SCAPI_ChallengeRankingSearch.Data.IS_FRIEND_POSSIBLEで判定している
        if (SCAPI_ChallengeRankingSearch.Data.IS_FRIEND_POSSIBLE) {
            showFriendButton();
            ButtonObject btndata = btnFriend.GetComponent<ButtonObject>();
            btndata.callBackParam = 0;
            btndata.callBack = callBackAddFriend;
        }

        isShow = true;
    }

    private IEnumerator initSpecialRankingWindow()
    {
        // Uses the high-score party info when present and falls back to the accumulated-point
        // party info when it is null.
        SCAPI_SpecialRankingSearch._RANK_PARTY_INFO predata = SCAPI_SpecialRankingSearch.Data.HIGH_SCORE_PARTY_DIVER_INFO != null ? SCAPI_SpecialRankingSearch.Data.HIGH_SCORE_PARTY_DIVER_INFO : SCAPI_SpecialRankingSearch.Data.HIGH_ACCU_POINT_PARTY_DIVER_INFO;
        SCAPI_SpecialRankingSearch._USER_DATA userdata = SCAPI_SpecialRankingSearch.Data.USER_DATA;
        // From here the fill mirrors the challenge window, except that the write button is set by
        // comparing userID with the local player.
        SCAPI_SpecialRankingSearch._party_info partylist = predata.party_info;

        //ユーザー名情報更新
        SaveData.friendPartySetsUserName = string.IsNullOrEmpty(predata.user_name) ? userdata.user_name : predata.user_name;

        //	ユーザー情報設定
        setTop(predata.user_grade_level, predata.user_rank, SaveData.friendPartySetsUserName, userdata.total_stars, userdata.total_stars2, predata.goddess_id);
		table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);

        SetProfileMessage(userdata.user_message);
        _objWrite.SetActive(userID == SaveData.Data.USER_ID);
		yield return new WaitForSeconds(iconShowDelay);
        table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);

        TweenScale.Begin(mainTeamHeader, iconShowDelay, new Vector3(1f, 1f, 1f));
        yield return new WaitForSeconds(iconShowDelay);
        table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);

        //	メイン部隊情報設定
        _partyList.Clear();
        _partyList.Add(makeDiverInfo(partylist.diver1));
        _partyList.Add(makeDiverInfo(partylist.diver2));
        _partyList.Add(makeDiverInfo(partylist.diver3));
        _partyList.Add(makeDiverInfo(partylist.diver4));
        _partyList.Add(makeDiverInfo(partylist.diver5));
        StartCoroutine("setPastParty", _partyList);
		yield return new WaitForSeconds(animationWaitTime);

        //	属性長パーティ
        SCAPI_SpecialRankingSearch._USER_ATTRIBUTE_LEADER elelist = SCAPI_SpecialRankingSearch.Data.USER_ATTRIBUTE_LEADER;
        _elementLeaderList.Clear();
        _elementLeaderList.Add(makeDiverInfo(elelist.diver0));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver1));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver2));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver3));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver4));
        StartCoroutine("setElementLeader", _elementLeaderList);
        yield return new WaitForSeconds(animationWaitTime);

        //	トロフィー情報
        StartCoroutine("setTrophy", userdata.master_title_count);
		table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);
        //	ランク情報
        StartCoroutine("setGrade", userdata.gradePointList);
		table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);
        //	フレンド申請ボタン
        if (SCAPI_SpecialRankingSearch.Data.IS_FRIEND_POSSIBLE) {
            showFriendButton();
            ButtonObject btndata = btnFriend.GetComponent<ButtonObject>();
            btndata.callBackParam = 0;
            btndata.callBack = callBackAddFriend;
		}

		isShow = true;
	}

    /// <summary>
    /// Entry point for a dream master ranking. masterID and rankNum are stored with userID because
    /// getDreamMasterUserProfile sends all three in its request.
    /// </summary>
    public void initUserProfileForDreamMaster(int mid, int num, int uid)
    {
        masterID = mid;
        rankNum = num;
        userID = uid;
        StartCoroutine("getDreamMasterUserProfile");
    }

    /// <summary>
    /// Same open sequence as the special-stage path, but with a single request type,
    /// SPECIAL_RANKING_HIGHSCORE, and the same 0.1 s busy poll.
    /// </summary>
    private IEnumerator getDreamMasterUserProfile()
    {
        scrollview.ResetPosition();
        MenuUtil.SetBool(this.gameObject, null, "switch", true);
        Menu.MenuSubRoot.SetPopupActive(true);
        btn_close.enableBack();

        totalMaster = 0;
        
		btnFriend.SetActive(false);
		btnUserInfo.SetActive(false);

        yield return null;
        ServerClient.Instance.PopupConnectShow(true);
        ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_HIGHSCORE, masterID, rankNum, userID);

        while (ServerClient.Instance.IsBusy())
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return StartCoroutine(initDreamMasterWindow());
    }

    /// <summary>
    /// Reads SCAPI_DreamMasterSearch results; the party comes from the high-score info, and the
    /// rest mirrors initSpecialRankingWindow.
    /// </summary>
    private IEnumerator initDreamMasterWindow()
    {
		SCAPI_DreamMasterSearch._RANK_PARTY_INFO predata = SCAPI_DreamMasterSearch.Data.HIGH_SCORE_INFO;
        SCAPI_DreamMasterSearch._USER_DATA userdata = SCAPI_DreamMasterSearch.Data.USER_DATA;
        SCAPI_DreamMasterSearch._party_info partylist = predata.party_info;

        //ユーザー名情報更新
        SaveData.friendPartySetsUserName = string.IsNullOrEmpty(predata.user_name) ? userdata.user_name : predata.user_name;

        //	ユーザー情報設定
        setTop(predata.user_grade_level, predata.user_rank, SaveData.friendPartySetsUserName, userdata.total_stars, userdata.total_stars2, predata.goddess_id);
		table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);

        SetProfileMessage(userdata.user_message);
        _objWrite.SetActive(userID == SaveData.Data.USER_ID);
		yield return new WaitForSeconds(iconShowDelay);
        table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);

        TweenScale.Begin(mainTeamHeader, iconShowDelay, new Vector3(1f, 1f, 1f));
        yield return new WaitForSeconds(iconShowDelay);
        table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);

        //	メイン部隊情報設定
        _partyList.Clear();
        _partyList.Add(makeDiverInfo(partylist.diver1));
        _partyList.Add(makeDiverInfo(partylist.diver2));
        _partyList.Add(makeDiverInfo(partylist.diver3));
        _partyList.Add(makeDiverInfo(partylist.diver4));
        _partyList.Add(makeDiverInfo(partylist.diver5));
        StartCoroutine("setPastParty", _partyList);
		yield return new WaitForSeconds(animationWaitTime);

        //	属性長パーティ
        SCAPI_DreamMasterSearch._USER_ATTRIBUTE_LEADER elelist = SCAPI_DreamMasterSearch.Data.USER_ATTRIBUTE_LEADER;
        _elementLeaderList.Clear();
        _elementLeaderList.Add(makeDiverInfo(elelist.diver0));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver1));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver2));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver3));
        _elementLeaderList.Add(makeDiverInfo(elelist.diver4));
        StartCoroutine("setElementLeader", _elementLeaderList);
        yield return new WaitForSeconds(animationWaitTime);

        //	トロフィー情報
        StartCoroutine("setTrophy", userdata.master_title_count);
		table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);
        //	ランク情報
        StartCoroutine("setGrade", userdata.gradePointList);
		table.Reposition();
		yield return new WaitForSeconds(animationWaitTime);
        //	フレンド申請ボタン
        if (SCAPI_DreamMasterSearch.Data.IS_FRIEND_POSSIBLE) {
            showFriendButton();
            ButtonObject btndata = btnFriend.GetComponent<ButtonObject>();
            btndata.callBackParam = 0;
            btndata.callBack = callBackAddFriend;
        }

        isShow = true;
    }

    /// <summary>
    /// Fills the top area. Each part is activated and tweened to a scale of 1 over 0.1 s, staggered
    /// by multiples of iconShowDelay: grade at 0, rank at 0.01 s, name at 0.02 s, both crowns at
    /// 0.03 s and the goddess at 0.04 s. Grade 7 becomes sprite "grade_07".
    /// </summary>
    public void setTop(int grade, int rank, string name, int crown, int crown_ep2, int goddess_id)
    {
        gradeUISprite.spriteName = string.Format("grade_{0:D2}", grade);
        gradeUISprite.gameObject.SetActive(true);
        TweenScale.Begin(gradeUISprite.gameObject, 0.1f, new Vector3(1f, 1f, 1f)).delay = (0 * iconShowDelay);

        // Rank and both crown counts are inserted into format strings from MessageData; the two
        // crown rows share one format key.
        userRankUILabel.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "popup_user_info_rank"), rank);
        userRankUILabel.gameObject.SetActive(true);
        TweenScale.Begin(userRankUILabel.gameObject, 0.1f, new Vector3(1f, 1f, 1f)).delay = (1 * iconShowDelay);

        userNameUILabel.text = name;
        userNameUILabel.gameObject.SetActive(true);
        TweenScale.Begin(userNameUILabel.gameObject, 0.1f, new Vector3(1f, 1f, 1f)).delay = (2 * iconShowDelay);

        userCrownValueUILabel.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "popup_user_info_crown"), crown);
        userCrownGameObject.gameObject.SetActive(true);
        TweenScale.Begin(userCrownGameObject, 0.1f, new Vector3(1f, 1f, 1f)).delay = (3 * iconShowDelay);

        userCrownValueUILabel2.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "popup_user_info_crown"), crown_ep2);
        userCrownGameObject2.gameObject.SetActive(true);
        TweenScale.Begin(userCrownGameObject2, 0.1f, new Vector3(1f, 1f, 1f)).delay = (3 * iconShowDelay);

        // goddess_id indexes GoddessDataSets directly. The set gives the background color and the
        // image id, padded to four digits, so image id 12 loads "chN_0012_w" and "chF_0012_mcb"
        // asynchronously.
        GoddessesData.GoddessData goddessSet = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[goddess_id];
        goddessColorUIWidget.color = goddessSet.bg_color;
        MenuUtil.TextureASync(this.gameObject, "pos/window/top/megami/megami_name", string.Format("chN_{0:D4}_w", goddessSet.image_id), "megami", ".png");
		MenuUtil.TextureASync(this.gameObject, "pos/window/top/megami/megami_img", string.Format("chF_{0:D4}_mcb", goddessSet.image_id), "megami", ".png");
        goddessGameObject.gameObject.SetActive(true);
        TweenScale.Begin(goddessGameObject, 0.1f, new Vector3(1f, 1f, 1f)).delay = (4 * iconShowDelay);
    }

    /// <summary>
    /// Slot i of list_diver shows info[i]. Its button gets param i, which SelectParty later uses to
    /// pick the same entry from _partyList. Slot 0 is the leader and gets the master frame; slot 4
    /// would be the cooperator, but this path passes four divers, so slots 1 to 3 get setInvisible.
    /// Slots appear one frame apart, each staggered by i * 0.01 s.
    /// </summary>
    private IEnumerator setCurParty(List<SaveData.DiverInfo> info)
    {
        for (int i = 0; i < info.Count; i++)
        {
            GameObject g = list_diver[i];
            ButtonObject btndata = g.GetComponent<ButtonObject>();
            if (btndata != null)
            {
                btndata.callBackParam = i;
                btndata.callBack = SelectParty;
                btndata.callBackTap = SelectParty;
            }
            SaveData.DiverInfo dInfo = info[i];
            MenuDiverInfo info_diver = g.GetComponent<MenuDiverInfo>();
            info_diver.initWithDiverInfo(dInfo);
            info_diver.showStates(false);
            if (i == 0)
                info_diver.setFrameMaster(totalMaster);
            if (i == 0)
                info_diver.setLeader();
            else if (i == 4)
                info_diver.setCooperator();
            else
                info_diver.setInvisible();
			TweenScale.Begin(g, 0.1f, new Vector3(1f, 1f, 1f)).delay = (i * iconShowDelay);

            table.Reposition();
            yield return null;
        }
        
        yield return null;
    }

    /// <summary>
    /// Clears the status line, shows the message, disables and empties the input, and tweens the
    /// message block in before resetting the scroll.
    /// </summary>
    private void SetProfileMessage(string message)
    {
        _lblSystemMsg.text = null;
        _lblProfileMessage.text = message;
        _inputProfileMessage.InputDisable();
        _inputProfileMessage.InputString = null;

        TweenScale.Begin(profileMessageParent, iconShowDelay, new Vector3(1f, 1f, 1f));
        scrollview.ResetPosition();
    }

    /// <summary>
    /// The label always holds the local player's invite code, and the row is visible only when
    /// viewing the local player's own profile.
    /// </summary>
    private void SetUserID()
    {
        lblInviteID.text = SaveData.Data.INVITE_CODE;
        objInviteID.SetActive(userID == SaveData.Data.USER_ID);
    }

    /// <summary>
    /// Same per-slot setup as setCurParty, but against the five-slot list_party pool, so with five
    /// divers slot 4 gets the cooperator mark.
    /// </summary>
    private IEnumerator setPastParty(List<SaveData.DiverInfo> info)
    {
        for (int i = 0; i < info.Count; i++) {
                GameObject g = list_party[i];
                ButtonObject btndata = g.GetComponent<ButtonObject>();
			if (btndata != null) {
				btndata.callBackParam = i;
				btndata.callBack = SelectParty;
				btndata.callBackTap = SelectParty;
			}
			SaveData.DiverInfo dInfo = info[i];
			MenuDiverInfo info_diver = g.GetComponent<MenuDiverInfo>();
			info_diver.initWithDiverInfo(dInfo);
			info_diver.showStates(false);
			if (i == 0)
				info_diver.setFrameMaster(totalMaster);
			if (i == 0)
				info_diver.setLeader();
			else if (i == 4)
				info_diver.setCooperator();
			else
				info_diver.setInvisible();
			TweenScale.Begin(g, 0.1f, new Vector3(1f, 1f, 1f)).delay = (i * iconShowDelay);

			table.Reposition();

			yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Shows the header first, then fills each slot. Every slot is reset to y scale 0 right before
    /// its tween, so it animates again even when it is still visible from an earlier open. The
    /// buttons route to SelectElementLeader with the slot index.
    /// </summary>
    private IEnumerator setElementLeader(List<SaveData.DiverInfo> info)
    {
        TweenScale.Begin(elementLeaderHeader, iconShowDelay, new Vector3(1f, 1f, 1f));
        yield return new WaitForSeconds(iconShowDelay);
        table.Reposition();
        yield return new WaitForSeconds(animationWaitTime);

        for (int i = 0; i < info.Count; i++)
        {
            SaveData.DiverInfo dInfo = info[i];
            GameObject g = list_elementLeader[i];

            ButtonObject btndata = g.GetComponent<ButtonObject>();
            if (btndata != null)
            {
                btndata.callBackParam = i;
                btndata.callBack = SelectElementLeader;
                btndata.callBackTap = SelectElementLeader;
            }

            MenuDiverInfo info_diver = g.GetComponent<MenuDiverInfo>();
            info_diver.initWithDiverInfo(dInfo);
            info_diver.showStates(false);

            g.transform.localScale = new Vector3(1f, 0f, 1f);
            TweenScale.Begin(g, 0.1f, new Vector3(1f, 1f, 1f)).delay = (i * iconShowDelay);

            table.Reposition();
            yield return null;
        }
        elementLeaderDiversTableUIGrid.Reposition();
        yield return null;
    }

    /// <summary>
    /// Sets totalMaster from the title counts, then fills the six slots one every 0.01 s. Slot 0
    /// turns on the "icon/frame/18" frame and the others turn on "icon/frame/sheep" with their
    /// master_icon sprite. A count of 3 shows "x3".
    /// </summary>
    private IEnumerator setTrophy(MASTER_TITLE_COUNT info)
    {
        TweenScale.Begin(masterHeader, iconShowDelay, new Vector3(1f, 1f, 1f));
        yield return new WaitForSeconds(iconShowDelay);
        table.Reposition();
        yield return new WaitForSeconds(animationWaitTime);

        totalMaster = info.getTotalCount();

		for (int i = 0; i < MAX_TROPHY; i++)
        {
            GameObject g = list_master[i];
			string path = string.Format("icon/frame/{0}", i == 0 ? "18" : "sheep");
			MenuUtil.Active(g, path, true);

            if (0 < i)
				MenuUtil.SpriteName(g, "icon/frame/sheep/type", string.Format("trophy_sheep_{0}", master_icon[i]));

            int mc = info.getInfoFromIndex(i);

            MenuUtil.LabelText(g, "icon/count", string.Format("x{0}", mc), false);

            // A nonzero count turns the particle effect on (layer 25) and tints the frame white. A
            // zero count tints it gray at 0.3, with the shadow also at 0.392 alpha.
            if (0 < mc)
            {
				GameObject gEffect = g.transform.Find("effect").gameObject;
                MenuUtil.SetLayer(gEffect, 25);
                gEffect.SetActive(true);

				MenuUtil.WidgetColor(g, path, new Color(1f, 1f, 1f));
				MenuUtil.WidgetColor(g, path + "/type", new Color(1f, 1f, 1f));
				MenuUtil.WidgetColor(g, path + "/shadow", new Color(1f, 1f, 1f));
			}
			else
            {
				MenuUtil.WidgetColor(g, path, new Color(0.3f, 0.3f, 0.3f));
				MenuUtil.WidgetColor(g, path + "/type", new Color(0.3f, 0.3f, 0.3f));
				MenuUtil.WidgetColor(g, path + "/shadow", new Color(0.3f, 0.3f, 0.3f, 0.392f));
			}

			MenuUtil.LabelText(g, "title", master_title[i], false);
			TweenScale.Begin(g, iconShowDelay, new Vector3(1f, 1f, 1f));
            table.Reposition();
            yield return new WaitForSeconds(0.01f);
        }

        // The random particle loop starts only when at least one title is held.
        if (0 < totalMaster) {
            StartCoroutine(effectStart());
        }

        elementMasterListUIGrid.Reposition();

        yield return null;
    }

    /// <summary>
    /// Deactivates every existing grade row first, then activates or creates one row per entry. For
    /// example, five rows from an earlier profile and three entries now leave rows 3 and 4 hidden.
    /// Each row is set up with its season name and grade level and tweened in from y scale 0.
    /// </summary>
    private IEnumerator setGrade(List<GRADE_POINT_LIST> info)
    {
        TweenScale.Begin(gradeHeader, iconShowDelay, new Vector3(1f, 1f, 1f));
        yield return new WaitForSeconds(iconShowDelay);
        table.Reposition();
        yield return new WaitForSeconds(animationWaitTime);

        foreach (GameObject item in list_grade) {
            item.SetActive(false);
        }


        for (int i = 0; i < info.Count; ++i)
        {
			GameObject g;
			if (list_grade.Count > i) {
				g = list_grade[i];
			}
			else {
				g = NGUITools.AddChild(gradeListUIGrid.gameObject, scorePrefab);
				list_grade.Add(g);
			}

			g.SetActive(true);

			UserInfoItemScore uiis = g.GetComponent<UserInfoItemScore>();
			uiis.Setup(info[i].season_name, info[i].grade_level);
            g.transform.localScale = new Vector3(1f, 0f, 1f);
			TweenScale.Begin(g, iconShowDelay, new Vector3(1f, 1f, 1f));
			yield return null;
        }
        gradeListUIGrid.Reposition();
		table.Reposition();
		yield return null;
    }

    /// <summary>
    /// While the "switch" flag stays true, it picks a random trophy slot every 0.2 s. Random.Range
    /// with int arguments excludes the upper bound, so it picks 0 to Count-1. The slot's particle
    /// plays only if its effect object is active and not already playing.
    /// </summary>
    private IEnumerator effectStart()
    {
        while (MenuUtil.GetBool(this.gameObject, null, "switch"))
        {
            if (0 < list_master.Count) {
                int m = UnityEngine.Random.Range(0, list_master.Count);
                GameObject g = list_master[m];
				GameObject gEffect = g.transform.Find("effect").gameObject;
                if (gEffect.activeSelf) {
                    ParticleSystem ps = gEffect.GetComponent<ParticleSystem>();
                    if (!ps.isPlaying)
                        ps.Play();
                }
            }
			yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Shows the user info button and hides the friend button; showFriendButton does the reverse.
    /// </summary>
    private void showUserInfoButton()
    {
        btnFriend.SetActive(false);
        btnUserInfo.SetActive(true);
    }

    public void showFriendButton()
    {
        btnFriend.SetActive(true);
        btnUserInfo.SetActive(false);
    }

    /// <summary>
    /// A null entry returns a default DiverInfo. Otherwise it copies the server fields and asks
    /// ServerClientDB for the stats of the same diver at the same level. The promote values are the
    /// difference, so hp 1200 over a base of 1000 gives a diver_life_promote of 200. Exp is not set
    /// in this overload.
    /// </summary>
    private SaveData.DiverInfo makeDiverInfo(DIVER_PARAM item)
    {
        SaveData.DiverInfo di = new SaveData.DiverInfo();
        if (item == null)
        {
            return di;
        }

        di.DiverID = item.diver_id;
        di.Level = item.diver_level;
        di.SkillLevel = item.diver_skill_level;
        di.hp = item.diver_life;
        di.atk = item.diver_attack;
        di.heal = item.diver_heal;
        di.overlap_count = item.diver_overlap_reinforce_count;
        di.custom_od_skill_release_count = item.custom_od_skill_release_count;
        di.overDiveSkill = item.overdiveSkill;
        di.customOverDiveSkill = item.customOverdiveSkill;

        // Only DiverID and Level are given, so GetDiverInfo fills the base stats without the
        // server-side reinforcement.
        SaveData.DiverInfo noOverlapReinforceOverDiverInfo = new SaveData.DiverInfo();
        noOverlapReinforceOverDiverInfo.DiverID = di.DiverID;
        noOverlapReinforceOverDiverInfo.Level = di.Level;
        SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(noOverlapReinforceOverDiverInfo);
        di.diver_life_promote = di.hp - noOverlapReinforceOverDiverInfo.hp;
        di.diver_attack_promote = di.atk - noOverlapReinforceOverDiverInfo.atk;
        di.diver_heal_promote = di.heal - noOverlapReinforceOverDiverInfo.heal;

        return di;
    }

    void SelectCurParty(int index, int param)
    {
        ShowDiverDetail(index, param, _partyList);
    }

    /// <summary>
    /// ButtonObject passes the slot index as param, and that param, not index, selects the diver.
    /// </summary>
    void SelectParty(int index, int param)
    {
        ShowDiverDetail(index, param, _partyList);
    }

    void SelectElementLeader(int index, int param)
    {
        ShowDiverDetail(index, param, _elementLeaderList);
    }

    /// <summary>
    /// Hide runs first and clears isShow and the popup-active flag. The method then returns if a
    /// diver popup is already open; otherwise it creates one under scroll_side and fills it from
    /// list[param] and the diver master data. Hero IDs show the stored player name instead of the
    /// diver name. Lock and sound controls are hidden, and closing the popup goes to
    /// callBackProfile.
    /// </summary>
    void ShowDiverDetail(int idx, int param, List<SaveData.DiverInfo> list)
    {
        Hide();

        if (MenuSubRoot.MPopup.IsActive())
            return;

        GameObject parent = GameObject.Find("menu_sub_root/scroll_side");
        if (MenuSubRoot.MPopup.CreatePopup(parent, 3, true) == true)
        {
            DiverProfileWindow profile = MenuSubRoot.MPopup.Object.GetComponent<DiverProfileWindow>();
            var _dInfo = list[param];
			DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[_dInfo.DiverID];
            DiverProfile param2 = profile.makeDiverProfileWithDiverInfoData(_dInfo, data);
            profile.initWithDiverProfile(param2);

            if (Constant.Common.HERO_ID.Any(x => x == _dInfo.DiverID))
            {
                profile.setDiverName(SaveData.friendPartySetsUserName);
            }

			profile.hideLock();
			profile.hideSound();
			profile.callBack = callBackProfile;
			List<int> indexList = new List<int>();

			// The scroller gets only the indices of entries with a positive DiverID, so empty
			// slots are skipped when paging between divers.
			for (int i = 0; i < list.Count; i++) {
                if (0 < list[i].DiverID)
                {
                    indexList.Add(i);
                }
            }
			DiverProfileScroller dpscr = parent.GetComponent<DiverProfileScroller>();
            dpscr.CreateList(indexList);
			// スクローラーに情報を渡す
			dpscr.SetCallback(callBackProfile, 0);
			dpscr.SetFriendPartyID(param, MenuSubRoot.MPopup);

			// 直前の部隊情報を保存しておく
			SaveData.friendPartySets = new List<SaveData.DiverInfo>(list);
            // Scales this popup to zero 0.2 s later so the detail window appears alone; Show
            // restores the scale.
            StartCoroutine(SetScaleMin());
		}
	}
    
	/// <summary>
	/// Zero scale hides the popup without running closePopup, so its contents stay filled for Show.
	/// </summary>
	IEnumerator SetScaleMin() {
		yield return new WaitForSeconds(0.2f);
		transform.localScale = Vector3.zero;
		yield return null;
	}

	/// <summary>
	/// Copies the local player's invite code, the same one SetUserID shows, and confirms with a
	/// one-button popup.
	/// </summary>
	public void OnButtonCopyInviteID()
	{
		ClipboardHelper.SetString(SaveData.Data.INVITE_CODE);
		PopupFactory.CommonPopupOneButton(string.Empty, SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_copy_title"), SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_copy_txt"));
	}

    /// <summary>
    /// Prefills the input with the current label, enables and focuses it, and stores the text as
    /// _curMessage for the later compare and restore. The write button stays hidden until
    /// callBackInput or a server handler shows it again.
    /// </summary>
    public void OnButtonChangeProfileMessage()
    {
        if (null != _lblProfileMessage)
        {
            _inputProfileMessage.InputString = _lblProfileMessage.text;
            _inputProfileMessage.InputEnable();
            _inputProfileMessage.onTouch();
            _curMessage = _lblProfileMessage.text;
            _lblSystemMsg.text = string.Empty;
            _objWrite.SetActive(false);
        }
    }

    /// <summary>
    /// Sends only text that is non-empty and differs from _curMessage; for example, resubmitting
    /// the same message sends nothing. In that case it just clears the status and brings back the
    /// write button.
    /// </summary>
    public void callBackInput(string str, int param)
    {
        if (!string.IsNullOrEmpty(str) && str != _curMessage)
            updateProfileMessage(str);
        else
        {
            _lblSystemMsg.text = string.Empty;
            _objWrite.SetActive(true);
        }
    }

    /// <summary>
    /// Waits a frame, restores full scale, then waits until the other popup has closed before
    /// marking this one shown and active again. The isShow check keeps it from doing that twice.
    /// </summary>
    private IEnumerator Show()
    {
        yield return null;
        transform.localScale = Vector3.one;

        while (Menu.MenuSubRoot.IsPopupActive())
        { yield return null; }

        if (!isShow)
        {
            isShow = true;
            Menu.MenuSubRoot.SetPopupActive(true);
        }

        yield return null;
    }

    /// <summary>
    /// Clears isShow and the popup-active flag without any close animation, so Escape and the close
    /// button are ignored until Show runs.
    /// </summary>
    public void Hide()
    {
        if (isShow)
        {
            isShow = false;

            Menu.MenuSubRoot.SetPopupActive(false);
        }
    }
}
