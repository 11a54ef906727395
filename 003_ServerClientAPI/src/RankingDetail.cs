/*
 * Shows a ranking detail screen for either a challenge stage or a special stage, choosing by
 * GlobalParamObject.TermStageType at each step. Awake sets the challenge background, then Start
 * adds a user info popup, wires the back button, fills the titles, loads the list and fills the
 * term or challenge area. The list is requested in a coroutine that waits for ServerClient to go
 * idle, stores TOP_RANKING_LIST, then adds a RankingDetailWindow under windowBase. Its scroll
 * controller creates each row through callbackCreateRankingDetailItem. The player's own diver icon
 * and rank come from the same response.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MenuSpecialRanking;

public class RankingDetail : MonoBehaviour
{
    /// <summary>
    /// Vertical step between rows in local units, e.g. row 3 sits at y = -222.
    /// </summary>
    private const int _detailitemsize = 74;
    [SerializeField] private ButtonObject _backButtonObj;
    [SerializeField] private GameObject _prefabRankingDetailWindow;
    [SerializeField] private GameObject _prefabRankingDetailItem;
    [SerializeField] private GameObject _prefabPopUserInfo;
    /// <summary>
    /// Set by initUserInfo in Start, and every row's click handler uses it, so rows must be built
    /// after that call.
    /// </summary>
    private PopUserInfo _popUserInfo = null;
    [SerializeField] private UILabel _lblTitle;
    [SerializeField] private UILabel _lblDesc;
    [SerializeField] private GameObject _rewardButtonObj;
    [SerializeField] private UILabel _lblRankingTerm;
    [SerializeField] private GameObject _rankingDescMsg;
    [SerializeField] private SpecialListChallenge _challengeListItem;
    [SerializeField] private GameObject _challengeBgImageObj;
    [SerializeField] private GameObject windowBase;

    #region Member Variables
    /// <summary>
    /// Filled from the server response in GetRankingDetailData, and makeRankingDetailList indexes
    /// it, so it must be set before a list is built.
    /// </summary>
    List<SCAPI_SpecialRankingDetail_Base._TOP_RANKING_LIST> _rankingDetailList;
    RankingDetailWindow _rankingDetailWindow;
    /// <summary>
    /// Set true once a list window has been built. initList then reuses the stored result instead
    /// of sending a new request, but only if the last result succeeded.
    /// </summary>
    bool bInTabDetail = false;
    #endregion

    void Awake()
    {
        initBg();
    }

    void Start()
    {
        // The popup is created before the list so that row click handlers find _popUserInfo set.
        initUserInfo();
        initBackButton();
        initTitle();
        initList();
        initInfoArea();
    }

    private void initUserInfo()
    {
        GameObject go = NGUITools.AddChild(gameObject, _prefabPopUserInfo);
        _popUserInfo = go.GetComponent<PopUserInfo>();
    }


    private void initBackButton()
    {
        if (_backButtonObj != null)
        {
            //callbackと使うオブジェクトを追加するコード
            _backButtonObj.callBack = (hashcode, group) =>
            {
                if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
                {
                    Menu.MenuSubRoot.ChangeMenu((int) MenuScene.ChallengeAreaSelect,false,20,null);
                } 
                else
                {
                    Menu.MenuSubRoot.ChangeMenu((int) MenuScene.MenuSpecial,false,20,null);
                }

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            };
            //Backキー有効化
            _backButtonObj.enableBack();
        }
    }

    private void initTitle()
    {
        _lblTitle.text = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventTitle;
        _lblDesc.text = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventSubTitle;

        // The reward button is shown for special stages and hidden for challenge stages.
        _rewardButtonObj.SetActive(SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType != TermStageType.Challenge);
    }

    private void initInfoArea()
    {
        if(SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
        {
            _lblRankingTerm.gameObject.SetActive(false);
            _rankingDescMsg.SetActive(false);

            _challengeListItem.gameObject.SetActive(true);
            
            // First throws if no grade entry has the current EventStageID.
            SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA currentLevelData =
                SCAPI_EventStageLevelList_Base.Data.TERM_EVENT_STAGE_GRADE_DATA.First(x => x.stage_id == SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID);
            _challengeListItem.SetData(currentLevelData);
        }
        else
        {
            DateTime startAtLocalTime = ServerClient.Instance.GetTimeLocalTime(SingletonMonoBehaviour<GlobalParamObject>.Instance.RankingStartAt);
            DateTime endAtLocalTime = ServerClient.Instance.GetTimeLocalTime(SingletonMonoBehaviour<GlobalParamObject>.Instance.RankingEndAt);
            // Month and day are not padded but the end time is, e.g. a start on March 1 and an end
            // on March 15 at 09:05 give "3/1～3/15 09:05".
            string termText = String.Format("{0}/{1}～{2}/{3} {4:00}:{5:00}", startAtLocalTime.Month, startAtLocalTime.Day, endAtLocalTime.Month, endAtLocalTime.Day, endAtLocalTime.Hour, endAtLocalTime.Minute);
            // The term text is inserted into the localized "special_reward_term" template.
            _lblRankingTerm.text = String.Format(MessageData.Instance.Get("menu", "special_reward_term"), termText);
            _rankingDescMsg.SetActive(SingletonMonoBehaviour<GlobalParamObject>.Instance.isResult);
            _challengeListItem.gameObject.SetActive(false);
        }
    }

    private void initBg()
    {
        if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
        {
            _challengeBgImageObj.SetActive(true);

            // On a 5:8 screen the background widget "bg_img" is resized to RootViewController's fw
            // by fh.
            if (RootViewController.aspect5x8)
            {
                MenuUtil.WidgetSize(_challengeBgImageObj, "bg_img",
                RootViewController.fw, RootViewController.fh);
			}
        }
    }

    private void initList()
    {

        // On a fresh instance bInTabDetail is false, so the first call always sends a request.
        if (getApiResult().RESULT != 1 || bInTabDetail != true)
        {
            // Started by name, so the string must match the coroutine method's name.
            StartCoroutine("GetRankingDetailData");
        }
        else
        {
            makeRankingDetailList();
        }
    }
    IEnumerator GetRankingDetailData()
    {
        if( SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
        {
            ServerClient.Instance.Request(
                ServerClient.SEQ.CHALLENGE_RANKING_DETAIL, 
                SingletonMonoBehaviour<GlobalParamObject>.Instance.ScheduleMasterID, 
                SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID, 
                SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID);
        }
        else
        {
            ServerClient.Instance.Request(
                ServerClient.SEQ.SPECIALSTAGE_RANKING_DETAIL, 
                SingletonMonoBehaviour<GlobalParamObject>.Instance.ScheduleMasterID, 
                SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID, 
                (SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreRankingFlag) ? 1 : 2);
        }
        // Waits one frame per loop until ServerClient is no longer busy, then reads whatever
        // result it stored.
        while (ServerClient.Instance.IsBusy())
        {
            yield return null;
        }

        _rankingDetailList = getApiResult().TOP_RANKING_LIST;
        makeRankingDetailList();
        yield return null;
    }

    private void makeRankingDetailList()
    {
        bInTabDetail = true;

        // Each call adds a new window under windowBase.
        GameObject rankingDetailWindow = NGUITools.AddChild(windowBase, _prefabRankingDetailWindow);
        _rankingDetailWindow = rankingDetailWindow.GetComponent<RankingDetailWindow>();
        ScrollViewController scrollviewcontroller = _rankingDetailWindow.m_scrollviewcontroller;

        // With no entries the scroll bar is hidden and no rows are made, but the own rank is still
        // filled.
        if (0 < _rankingDetailList.Count)
        {
            // The controller is given the row count and creates each row by calling back with its
            // index.
            scrollviewcontroller.CreateListStart(_rankingDetailWindow.m_Container, _rankingDetailList.Count, callbackCreateRankingDetailItem, null);
            _rankingDetailWindow.m_scrollBarObj.SetActive(true);
        }
        else
        {
            _rankingDetailWindow.m_scrollBarObj.SetActive(false);
        }

        initMyRank();
    }

    private void initMyRank()
    {
        SCAPI_SpecialRankingDetail_Base.RankingDetail response = getApiResult();

        // The diver icon is added only on RESULT 1, but the rank text below is set in every case.
        if (response.RESULT == 1)
        {
            // Converts the inventory id to a list index, then reads that diver's info.
            var index = SaveData.DiverInventoryIDToIndex(response.USER_DATA.diver_inventory_id);
            var diverInfo = SaveData.GetDiverInfoIndex(index);

            GameObject o = NGUITools.AddChild(_rankingDetailWindow.m_faceicon, _rankingDetailWindow.prefabDiverInfo); // ダイバー表示
            // SendMessage calls these methods by name on the new object's components, setting up
            // the icon and then switching it to mini mode.
            o.SendMessage("initWithDiverInfo", diverInfo);
            o.SendMessage("setMiniMode");
        }


        // A positive rank fills the "rank_rank" template, and zero or below shows "not_joined".
        var myRank = response.OWN_RANKING.ranking;
        if(myRank > 0)
        {
            _rankingDetailWindow.m_rankvalue.text = String.Format(MessageData.Instance.Get("menu", "rank_rank"), myRank);
        }
        else
        {
            _rankingDetailWindow.m_rankvalue.text = MessageData.Instance.Get("menu", "not_joined");
        }
    }

    GameObject callbackCreateRankingDetailItem(GameObject parent, int index)
    {
        GameObject creItem = NGUITools.AddChild(parent, _prefabRankingDetailItem);
        creItem.transform.localPosition = posRankingDetail(index);

        setItem(creItem, index);

        // The widget height follows the row just made: row 10 at y = -740 plus the 47 margin gives
        // a 600 by 787 widget, so its size tracks the latest row's index.
        int itemHeight = Mathf.Abs((int)creItem.transform.localPosition.y);
		int margin = 47; //下部スペースのバランサを頑張って調整しました。
        _rankingDetailWindow.m_widget.SetDimensions(600, itemHeight + margin);
        _rankingDetailWindow.m_scrollview.UpdateScrollbars(true);

        if (index == 0)     //先頭のアイテムが作られたら、先頭に戻す（バーが途中ストップすることがあったため追加）
        {
            _rankingDetailWindow.m_scrollview.ResetPosition();
        }

        return creItem;
    }

    private void setItem(GameObject go, int index)
    {
        RankingDetailListItem item = go.GetComponent<RankingDetailListItem>();
        // Captured by the click handler below, so each row opens its own user's profile.
        SCAPI_SpecialRankingDetail_Base._TOP_RANKING_LIST listItem = _rankingDetailList[index];
        item.SetUserName(listItem.user_name);

        if(SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
        {
            item.SetClearDateTime(listItem.clear_date);
        }
        else
        {
            // Special stages show the high score when ScoreRankingFlag is set, or else the
            // accumulated points.
            item.SetScore(SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreRankingFlag ? listItem.high_score : listItem.accu_point);
        }

        item.SetUserRank(listItem.user_rank);
        item.SetRanking(listItem.ranking);
        item.SetGrade(listItem.user_grade_level);
        // The face icon is the first diver of that user's party.
        item.SetFaceIcon(listItem.party_info.diver1.diverId);
        item.SetMasterIcon(listItem.master_title_count.getMaxCnt());

        item.OnClick = () => {
            _popUserInfo.initUserProfileForSpecialStage(listItem.user_id);
        };
    }

    private Vector3 posRankingDetail(int num)
    {
        // x is fixed at -10, and y goes down by _detailitemsize per index.
        return new Vector3(-10.0f, ((float)-(num * _detailitemsize)), 0.0f);
    }

    public void callBackPointReward()
    {
		// Uses the same ChangeMenu arguments as the back button, but goes to the point reward
		// menu.
		Menu.MenuSubRoot.ChangeMenu((int) MenuScene.MenuPointReward,false,20,null);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    SCAPI_SpecialRankingDetail_Base.RankingDetail getApiResult()
    {
        // Both stage types read the same static SCAPI_SpecialRankingDetail_Base.Data.
        if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
        {
            return SCAPI_SpecialRankingDetail_Base.Data;
        }
        else
        {
            return SCAPI_SpecialRankingDetail_Base.Data;
        }
    }
}
