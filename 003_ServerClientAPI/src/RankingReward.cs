/*
 * Shows the rewards for a special or challenge event's ranking and the rewards for its accumulated
 * points, as two tabs that each hold one scrolling window under windowBase. Awake fills the
 * challenge header. Start then sets the title and term, reads the starting tab from
 * GlobalParamObject.RewardTab, opens that tab and finally decides which tab headers are visible.
 * Opening a tab destroys the other tab's window. It then either requests data from ServerClient in
 * a coroutine that waits until the client is idle, or rebuilds from the static response data when
 * the last request succeeded and the list was built before. Lists are built through scroll-view
 * callbacks that place each row and grow the content widget to fit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RankingReward : MonoBehaviour {
	/// <summary>
	/// Row pitch in pixels for point reward rows, so posPointReward puts row 2 at y = -280.
	/// </summary>
	const int _rewarditemsize = 140;
	
	[SerializeField]	ButtonObject _backButtonObj;
	
	[SerializeField]	GameObject _enableRanking;
	[SerializeField]	GameObject _enableReward;
	[SerializeField]	GameObject _prefabRankingRewardWindow;
	[SerializeField]	GameObject _prefabRankingRewardItem;
	[SerializeField]	GameObject _prefabPointRewardWindow;
	[SerializeField]	GameObject _prefabPointRewardItem;
	
	[SerializeField]	UILabel _lblSingleTabs;

	[SerializeField]	GameObject _tabsObject;
	[SerializeField]	GameObject _infoObject;
	
	[SerializeField]	SpecialListChallenge _challengeListItem;
	[SerializeField]	GameObject _challengeBgImageObj;

	[SerializeField]	UILabel _lblTitle;
	[SerializeField]	UILabel _lblDesc;
	[SerializeField]	UILabel _lblRankingTerm;
	[SerializeField]	UILabel _lblrankingTab;
	
	
	/// <summary>
	/// Prize entries grouped by ranking_start, with the group whose ranking_start and ranking_end
	/// are both at most zero appended last; built once by parseRankingRewardList and reused
	/// afterwards.
	/// </summary>
	List<List<ServerClientAPI.ResponseData.SpecialRankingRewardData>>	_rankingRewardList;
	
	RankingRewardWindow _rankingRewardWindow;
	PointRewardWindow _pointRewardWindow;
	
	/// <summary>
	/// Values start at 1 so GlobalParamObject.RewardTab casts straight to a tab; initTab opens the
	/// reward tab for any value other than 1.
	/// </summary>
	public enum TABS
	{
		RANKING = 1,
		REWARD,
	}
	TABS curTab = TABS.RANKING;
	
	public GameObject windowBase;
	
	/// <summary>
	/// Set once a tab's list has been built; together with the last RESULT of the matching request
	/// it decides whether revisiting the tab sends a new request.
	/// </summary>
	bool bInTabRanking;
	bool bInTabPoint;
	
	/// <summary>
	/// Running height in pixels of the ranking rows created so far, reset for each build and used
	/// as the negative y of the next row.
	/// </summary>
	int bListSize;

	void Awake()
	{
		// Runs before Start, so the challenge background and list item are in place before the
		// tabs are built.
		checkChallenge();
	}

	// Use this for initialization
	void Start () {
		// The tab has to be read from GlobalParamObject before initTab opens it, and checkTab runs
		// last to set which tab headers show.
		initBackButton();
		initTitle();
		initTermMsg();
		
		curTab = (TABS)SingletonMonoBehaviour<GlobalParamObject>.Instance.RewardTab;
		
		initTab();
		
		checkTab();
	}
	
	
	void initBackButton()
	{
		if (_backButtonObj) {
			// Chosen when pressed: a challenge event goes to the challenge top, a screen started
			// on the reward tab goes to the ranking reward scene, and anything else goes to the
			// special stage top; curTab is assigned only in Start, so switching tabs on screen
			// does not change this.
			_backButtonObj.callBack = (rtype, cost) => {
				//特殊イベント
				if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge) {
						Menu.MenuSubRoot.ChangeMenu(MenuScene.CHALLENGE_TOP_SW);
				} else if (this.curTab == TABS.REWARD) {
					Menu.MenuSubRoot.ChangeMenu(MenuScene.RANKING_REWARD );
				} else {
					Menu.MenuSubRoot.ChangeMenu(MenuScene.SPECIAL_STAGE_TOP );
				}

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			};
			_backButtonObj.enableBack();
		}
	}
	
	void initTitle()
	{
		_lblTitle.text = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventTitle;
		_lblDesc.text = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventSubTitle;
	}
	
	void initTermMsg()
	{
		System.DateTime startLocal = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(SingletonMonoBehaviour<GlobalParamObject>.Instance.RankingStartAt);
		System.DateTime endLocal = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(SingletonMonoBehaviour<GlobalParamObject>.Instance.RankingEndAt);
		// Only the end carries a time, zero padded by {4:00} and {5:00}, so hour 9 and minute 5
		// print as 09:05; month and day are not padded.
		string strTerm = string.Format("{0}/{1}～{2}/{3} {4:00}:{5:00}", startLocal.Month, startLocal.Day, endLocal.Month, endLocal.Day, endLocal.Hour, endLocal.Minute );
		_lblRankingTerm.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_reward_term"),  strTerm);
	}
	
	void initTab()
	{
		// This label follows ScoreRankingFlag only, while the single-tab label in checkTab tests
		// PointRankingFlag first.
		_lblrankingTab.text = (SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreRankingFlag)
					? SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_tab_score_ranking")
					: SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_tab_point_ranking");
					
		if (curTab == TABS.RANKING) {
			onTabRanking();
		} else {
			onTabReward();
		}
	}

	/// <summary>
	/// Hides all headers, then picks one layout: a ranking flag plus PointRewardFlag shows both
	/// tabs and the info; a ranking flag alone shows one label naming the ranking; PointRewardFlag
	/// alone shows one reward label without info; no flags leaves everything hidden.
	/// </summary>
	void checkTab()
	{
		_lblSingleTabs.gameObject.SetActive(false);
		_tabsObject.SetActive(false);
		_infoObject.SetActive(false);

		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.PointRankingFlag || SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreRankingFlag) {
			if (SingletonMonoBehaviour<GlobalParamObject>.Instance.PointRewardFlag) {
				_tabsObject.SetActive(true);
				_infoObject.SetActive(true);
				return;
			}
		}

		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.PointRankingFlag || SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreRankingFlag) {
			
			_infoObject.SetActive(true);
			
			_lblSingleTabs.gameObject.SetActive(true);
			_lblSingleTabs.text = (SingletonMonoBehaviour<GlobalParamObject>.Instance.PointRankingFlag)
								? SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_tab_point_ranking")
								: SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_tab_score_ranking");
		}else if(SingletonMonoBehaviour<GlobalParamObject>.Instance.PointRewardFlag) {
			_infoObject.SetActive(false);

			_lblSingleTabs.gameObject.SetActive(true);
			_lblSingleTabs.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_tab_reward");
		}
	}

	void checkChallenge()
	{
		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge) {
			_challengeBgImageObj.SetActive(true);
			if (RootViewController.aspect5x8) {
				MenuUtil.WidgetSize(_challengeBgImageObj, "bg_img", RootViewController.fw, RootViewController.fh);
			}
			_challengeListItem.gameObject.SetActive(true);
			
			// First throws InvalidOperationException when no grade entry has a stage_id equal to
			// EventStageID.
			var temp = SCAPI_EventStageLevelList_Base.Data.TERM_EVENT_STAGE_GRADE_DATA.First(x => x.stage_id == SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID);
			
			_challengeListItem.SetData(temp);
			
		}
	}

	
	/// <summary>
	/// Returns early when the ranking panel is already active, so repeated taps create no second
	/// window.
	/// </summary>
	void onTabRanking()
	{
		// すでにランキングが表示されてたらお呼び無し
		if (_enableRanking.activeSelf == true)
		{
			return;
		}

		_enableRanking.SetActive(true);
		_enableReward.SetActive(false);
		
		// 報酬のウィンドウを消して
		if(null != _pointRewardWindow)	{
			// Only one reward window lives under windowBase at a time, so the point window is
			// destroyed before the ranking one is built.
			GameObject.Destroy(_pointRewardWindow.gameObject);
		}
		
		//特殊イベント
		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge ) {
			// Requests again when the last response was not SC_OK or no list was built yet;
			// otherwise rebuilds the window from the cached grouping without a request.
			if (SCAPI_ChallengeRankingReward.Data.RESULT != (int)ServerClient.SC_RESULT.SC_OK || bInTabRanking == false) {
				StartCoroutine("GetRankingRewardData");
			} else {
				makeRankingRewardList();
			}
		} else {
			if (SCAPI_SpecialRankingReward.Data.RESULT != (int)ServerClient.SC_RESULT.SC_OK || bInTabRanking == false) {
				StartCoroutine("GetRankingRewardData");
			} else {
				makeRankingRewardList();
			}
		}
	}
	
	IEnumerator GetRankingRewardData()
	{
		//特殊イベント
		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge ) {
			// Challenge events pass the schedule, event and stage IDs; other events pass the
			// schedule ID and the ranking type chosen by ScoreRankingFlag.
			SingletonMonoBehaviour<ServerClient>.Instance.Request(
				ServerClient.SEQ.CHALLENGE_RANKING_REWARD, 
				SingletonMonoBehaviour<GlobalParamObject>.Instance.ScheduleMasterID,
				SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID, 
				SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID);
		} else {
			SingletonMonoBehaviour<ServerClient>.Instance.Request(
				ServerClient.SEQ.SPECIALSTAGE_RANKING_REWARD, 
				SingletonMonoBehaviour<GlobalParamObject>.Instance.ScheduleMasterID, 
				SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreRankingFlag ? (int)RankingType.SCORE : (int)RankingType.POINT);
		}
		
		// Waits one frame at a time while ServerClient is busy, then builds the list from whatever
		// the response data holds.
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			yield return null;
		}
		
		// Parsing happens only after the first completed request, because it empties PRIZE_LIST;
		// later requests reuse the grouping.
		if (_rankingRewardList == null) {
			parseRankingRewardList();
		}
		makeRankingRewardList();
		yield return null;
	}
	
	void parseRankingRewardList()
	{
		List<ServerClientAPI.ResponseData.SpecialRankingRewardData> prizeList;
		
		//特殊イベント
		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge ) {
			prizeList = SCAPI_ChallengeRankingReward.Data.PRIZE_LIST;
		}else {
			prizeList = SCAPI_SpecialRankingReward.Data.PRIZE_LIST;
		}
		
		
		
		_rankingRewardList = new List<List<ServerClientAPI.ResponseData.SpecialRankingRewardData>> ();
		// With no prizes the grouping stays empty and makeRankingRewardList hides the scrollbar.
		if ( prizeList.Count <= 0 ) {
			return;
		}
		
		// Entries with ranking_end and ranking_start both at most zero are held back so they end
		// up as the final group.
		var lastList = prizeList.Where( item => item.ranking_end <= 0 && !(item.ranking_start > 0) ).ToList();
		// RemoveAll works on the response's own list, so by the end of this method PRIZE_LIST is
		// empty and _rankingRewardList holds every entry.
		prizeList.RemoveAll ( lastList.Contains );
		
		// Groups by ranking_start in order of first appearance: starts 1, 1, 2, 3 plus one entry
		// with start and end 0 give groups [1,1], [2], [3], then the entry group.
		while ( prizeList.Count > 0 ) {
			var first = prizeList.First();
			
			var next = prizeList.Where ( item => first.ranking_start == item.ranking_start ).ToList();
			prizeList.RemoveAll ( next.Contains );
			
			_rankingRewardList.Add( next );
		}
		
		if( 0 < lastList.Count )
			_rankingRewardList.Add( lastList );
	}
	
	void makeRankingRewardList()
	{
		// 次にお呼びが来るときのために
		bInTabRanking = true;
		
		bListSize = 0;
		
		// A new window is instantiated on every call; the previous one is destroyed by
		// onTabReward, not here.
		_rankingRewardWindow = (NGUITools.AddChild(windowBase, _prefabRankingRewardWindow)).GetComponent<RankingRewardWindow>();
		var scroll = _rankingRewardWindow.m_scrollviewcontroller;
		if (0 < _rankingRewardList.Count) {
			scroll.CreateListStart(_rankingRewardWindow.m_Container, _rankingRewardList.Count, callbackCreateRankingRewardItem);
			_rankingRewardWindow.m_scrollbarObj.SetActive(true);
		}
		else {
			_rankingRewardWindow.m_scrollbarObj.SetActive(false);
		}
	}
	
	GameObject callbackCreateRankingRewardItem(GameObject parent, int index)
	{
		GameObject obj = NGUITools.AddChild(parent, _prefabRankingRewardItem);
		obj.transform.localPosition = new Vector3(0, -bListSize, 0);
		// Each group takes 120 pixels plus 70 per extra entry: a one-entry group at y 0 leaves
		// 120, and a following three-entry group goes to y -120 and leaves 380.
		bListSize += 120 + 70 * (_rankingRewardList[index].Count - 1 );

		RankingRewardItem items = obj.GetComponent<RankingRewardItem>();
		items.initItemWithList(_rankingRewardList[index]);
		// Width stays 600 while height grows with the rows made so far, so the scroll bounds
		// follow creation; the view resets to the top only at row 0.
		_rankingRewardWindow.m_widget.SetDimensions(600, bListSize);
		_rankingRewardWindow.m_scrollview.UpdateScrollbars(true);
		if (index == 0) _rankingRewardWindow.m_scrollview.ResetPosition();
		
		return obj;
	}

	Vector3 posRankingReward(int num)
	{
		return new Vector3(-10, -(num*_rewarditemsize), 0);
	}
	/// <summary>
	/// Mirrors onTabRanking for the point rewards, deciding on SCAPI_SpecialPointReward's last
	/// RESULT and bInTabPoint.
	/// </summary>
	void onTabReward()
	{
		// すでに報酬表示されていたら、お呼びでいない
		if (_enableReward.activeSelf == true)
		{
			return;
		}

		_enableRanking.SetActive(false);
		_enableReward.SetActive(true);
		
		// ランキングのウィンドウを消して
		if(_rankingRewardWindow)	{
			GameObject.Destroy(_rankingRewardWindow.gameObject);
		}
		
		// ポイント報酬リストを取得して表示する
		if (SCAPI_SpecialPointReward.Data.RESULT != (int)ServerClient.SC_RESULT.SC_OK || bInTabPoint == false)
		{
			StartCoroutine("GetPointRewardData");
		}
		// 2回目の時は、通信しないで前回のリストを使用
		else
		{
			makePointRewardList();
		}
	}
	
	IEnumerator GetPointRewardData()
	{
		//  スペシャル処理すすめるよ
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIALSTAGE_POINT_REWARD, 
				SingletonMonoBehaviour<GlobalParamObject>.Instance.ScheduleMasterID, 
				SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID);
		
		// As with the ranking fetch, the list is built once the client is idle, without looking at
		// RESULT.
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			yield return null;
		}
		
		makePointRewardList();
		yield return null;
	}
	
	void makePointRewardList()
	{
		bInTabPoint = true;
		
		_pointRewardWindow = (NGUITools.AddChild(windowBase, _prefabPointRewardWindow)).GetComponent<PointRewardWindow>();
		// The n0 format adds group separators from the current culture and drops decimals, so
		// 1234567 prints as 1,234,567 pt under an English culture.
		_pointRewardWindow.m_point.text = string.Format("{0:n0} pt", SCAPI_SpecialPointReward.Data.CURRENT_POINT);
		var scroll = _pointRewardWindow.m_scrollviewcontroller;
		if (0 < SCAPI_SpecialPointReward.Data.POINT_REWARD_LIST.Count) {
			// Unlike the ranking list, a position function is passed to the controller here as
			// well.
			scroll.CreateListStart(_pointRewardWindow.m_gridObject, SCAPI_SpecialPointReward.Data.POINT_REWARD_LIST.Count, callbackCreatePointRewardItem, posPointReward);
			_pointRewardWindow.m_scrollbarObj.SetActive(true);
		}
		else {
			_pointRewardWindow.m_scrollbarObj.SetActive(false);
		}
	}
	GameObject callbackCreatePointRewardItem(GameObject parent, int index) 
	{
		GameObject obj = NGUITools.AddChild(parent, _prefabPointRewardItem);
		obj.transform.localPosition = posPointReward(index);
		obj.SendMessage("initItemWithIndex", index);
		// Height comes from the row's own y: row 3 sits at -420, so with the 80 pixel margin the
		// widget becomes 600 by 500.
		int height = Mathf.Abs((int)obj.transform.localPosition.y);
		int spsize = 80;
		_pointRewardWindow.m_widget.SetDimensions( 600, height + spsize);
		_pointRewardWindow.m_scrollview.UpdateScrollbars(true);
		if (index == 0) _pointRewardWindow.m_scrollview.ResetPosition();
		return obj;
	}
	Vector3 posPointReward(int num)
	{
		return new Vector3(-10, -(num*_rewarditemsize), 0);
	}	
}
