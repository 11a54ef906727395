/*
 * Builds the reward list screen for one special-ranking stage, shown either as the overall ranking
 * or as the player's group ranking. Start reads the navigation parameters first, because every
 * later step reads detailData, myGroupData and group_flag. It then fills the period, stage and
 * own-rank labels, wires the back button, requests prize data from the server when none is cached,
 * and builds the list. CreateList groups prizes into rows and creates one prefab per row through
 * the ScrollViewController. The overall/group toggle callbacks switch m_isOverall and rebuild the
 * list from the other prize list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace MenuSpecialRanking {
public class RankingReward : MenuSpecialRankingBase {

    #region NGUIパーツ用SerializeField

	//リストの表示位置の初期位置
    private const float LIST_START_POS_Y = 0f;
    [SerializeField]
    UILabel rankingTerm;
    [SerializeField]
    UILabel rankingStage;
    [SerializeField]
    UILabel ranking;

	//スクロールビュー
	[SerializeField]
	UIScrollView scrollview;

	//リストの親となるオブジェクト
	[SerializeField]
	UIWidget listItemContainer;

	//リストに表示する報酬UIのPREFAB
	[SerializeField]
	GameObject[] prefabListItem;
	
    [SerializeField]
	UICompositeToggle m_toggle;
	[SerializeField]
	Transform m_overallButton;

	[SerializeField]
	UISprite m_overallButtonImage;

	[SerializeField]
	UISprite m_overallButtonLabel;

	[SerializeField]
	GameObject m_groupButton;

	#endregion

	#region プライベートメンバー変数
	/// <summary>
	/// Largest number of rewards one row may show; it matches the six prefab offsets below.
	/// </summary>
	const int MAX_REWARD_COUNT = 6;
	//リストに格納するPREFABのオフセット値
	readonly float[] rewardPrefabOffsets = new float[]{-124, -164, -234, -304, -374, -444};
	SCAPI_Base RankingDetailAPI;
	Constant.SUB_MENU backSubMenuID;
	int rankingMasterID;
	int rankingNumber;
	SCAPI_SpecialRankingStageDetail.RankingList detailData;
    SCAPI_SpecialRankingStageDetail.RankingList myGroupData;
    ScrollViewController m_scrollView;
    bool m_isOverall;
    /// <summary>
    /// Taken from the RANKING_TYPE parameter; 0 means only the overall ranking exists, so the group
    /// button is hidden.
    /// </summary>
    int group_flag;
    #endregion

	private void Start() {
		GetParameters();

		SCAPI_SpecialRankingStageDetail.RankingStageData stageData = detailData.RANKING_STAGE_DATA;
		// Formats the ranking start and end times as year/month/day strings for the period label.
		string start = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeString(stageData.ranking_start_at, "yyyy/M/d");
		string end = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeString(stageData.ranking_end_at, "yyyy/M/d");

		MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
		string rankingTermFormat = message.Get("menu", "masters_time");
		// The start–end range string is formatted first and then inserted into the period format.
		rankingTerm.text = string.Format(rankingTermFormat, string.Format(message.Get("menu", "rank_to_rank_w"), start, end));
		rankingStage.text = string.Format(message.Get("menu", "rank_stage_no"), stageData.stage_name);
        // The view starts as overall when group_flag is 0 and as group otherwise; this must be set
        // before SetNowRanking and CreateList, which both branch on it.
        m_isOverall = group_flag == 0;
        SetNowRanking();
		//リストのイベントを設定
		SetEvents();
		//ランキング報酬データの取得
		CallRankingRewardAPI();

		//リストの作成
		CreateList();

        // With no group ranking, the overall button is moved into the freed space and the toggle
        // is forced to overall.
        if (group_flag == 0)
        {
            m_groupButton.SetActive(false);
            m_overallButton.localPosition = new Vector2(-125, 0);
            m_toggle.booleanValue = true;
        }
        // For a grouped stage that is also group-versus-group, the overall button uses different
        // image and label sprites.
        if(stageData.group_flag == 1
           && stageData.gvg_flag == 1)
        {
            m_overallButtonImage.spriteName = "ranking_vs_group_btn";
            m_overallButtonLabel.spriteName = "ranking_vs_group_ch";
        }
        SetBackgroundAspect ();
	}

    void SetNowRanking()
    {
        MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
        if (m_isOverall)
        {
            // A rank of 0 or below is treated as not having participated.
            if (detailData.OWN_RANKING.ranking <= 0)
            {
                ranking.text = message.Get("menu", "not_joined");
            }
            else
            {
                ranking.text = string.Format(message.Get("menu", "rank_now_my_rank2"), detailData.OWN_RANKING.ranking);
            }
        }
        else
        {
            // A numeric group rank is shown only when group ranking is unlocked and the rank is
            // positive; an entered group without a shown rank gets a rank-hidden message instead
            // of a number.
            if (myGroupData.IS_GROUP_RANK_UNLOCKED
               && 0 < myGroupData.OWN_RANKING.ranking)
            {
                ranking.text = string.Format(message.Get("menu", "rank_now_my_rank2"), myGroupData.OWN_RANKING.ranking);
            }
            //ランキング途中経過非表示
            else if (myGroupData.IS_GROUP_ENTRY)
            {
                ranking.text = message.Get("menu", "rank_now_my_group_rank");
            }
            else
            {
                ranking.text = message.Get("menu", "not_joined");
            }
        }
    }

    void CallbackRewardChange(bool isOverall)
    {
        // Ignores taps during a menu transition and taps on the view already shown, so the list
        // isn't rebuilt for nothing.
        if (Menu.MenuSubRoot.IsMoveMenu() || m_isOverall == isOverall)
        {
            return;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		m_isOverall = isOverall;
        m_toggle.booleanValue = m_isOverall;
        SetNowRanking();
        // The scroll position and controller are reset before CreateList adds the rows for the
        // newly selected view.
        scrollview.ResetPosition();
        if (m_scrollView != null)
        {
            m_scrollView.Initialize();
        }
        CreateList();
    }

    public void CallbackOverall()
    {
        CallbackRewardChange(true);
    }
    
    public void CallbackGroup()
    {
        CallbackRewardChange(false);
    }

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// リストの作成
	/// </summary>
	private void CreateList(){
		if (scrollview == null) return;
		List<List<SCAPI_SpecialRankingStageDetail.StagePrizeList>> editedRewardList = new List<List<SCAPI_SpecialRankingStageDetail.StagePrizeList>>();
		// The chosen prize list is copied so the RemoveAll calls below empty only the copy, not
		// detailData or myGroupData.
		List<SCAPI_SpecialRankingStageDetail.StagePrizeList> rewardList = new List<SCAPI_SpecialRankingStageDetail.StagePrizeList>(m_isOverall ? detailData.STAGE_PRIZE_LIST : myGroupData.STAGE_PRIZE_LIST);
		//0件
		if(rewardList.Count <= 0) return;
		//0ランク表示報酬を先にセット
		List<SCAPI_SpecialRankingStageDetail.StagePrizeList> minRankPrizeList = rewardList
										.Where(item => item.ranking_end <= 0 && item.ranking_start <= 0)
										.ToList();

		// Entries whose start and end are both 0 or below (entry rewards) are taken out and shown
		// together as the first row.
		rewardList.RemoveAll(minRankPrizeList.Contains);
		if(0 < minRankPrizeList.Count)
		{
			editedRewardList.Add(minRankPrizeList);
		}
		// Groups the rest by ranking_start in order of first appearance; each pass takes all
		// entries sharing the first entry's start. Starts [1,1,2,3,3] become rows [1,1], [2],
		// [3,3]. The first entry is always removed, so the loop ends.
		while(0 < rewardList.Count)
		{
			var sameRanking = rewardList.First();
			List<SCAPI_SpecialRankingStageDetail.StagePrizeList> lineups =rewardList
										.Where(item => sameRanking.ranking_start == item.ranking_start)
										.ToList();
			rewardList.RemoveAll(lineups.Contains);
			editedRewardList.Add(lineups);
		}

		if (m_scrollView == null)
		{
			m_scrollView = scrollview.GetComponent<ScrollViewController>();
		}

		// Captured by the row factory and accumulated as each row is created, so rows stack
		// downward in creation order.
		float offsetY = 0f;

		//リストへデータを設定・返却
		MessageData message = SingletonMonoBehaviour<MessageData>.Instance;

		// The factory callback receives an index into editedRewardList and returns that row's
		// object, or null when the row can't be shown.
		m_scrollView.CreateListStart
			(
			listItemContainer.gameObject,
			editedRewardList.Count,
			(present, index) => {
				// リストにアイテムを追加
				List<SCAPI_SpecialRankingStageDetail.StagePrizeList> data = editedRewardList[index];
				// The prefab is chosen by reward count: 1 reward uses prefab 0 and 6 rewards use
				// prefab 5; an empty row or 7 or more rewards logs an error and returns no row.
				int prefabIndex = data.Count - 1;
				if (prefabIndex < 0) {
					Debug.LogError(message.Get("error", "ranking_reward_01"));
					return null;
				}
				if (MAX_REWARD_COUNT <= prefabIndex) {
					var first1 = data.First();
					Debug.LogError(string.Format(message.Get("error", "ranking_reward_02"), first1.ranking_start, first1.ranking_end, prefabIndex));
					return null;
				}

				var prefab = NGUITools.AddChild(listItemContainer.gameObject, prefabListItem[prefabIndex]);
				prefab.transform.localPosition = new Vector3(0f, offsetY, 0f);
				var prefabOffset = rewardPrefabOffsets[prefabIndex];
				offsetY += prefabOffset;

				//ランキング内容部分の設定
				var first2 = data.First();
				// Ranks 1–3 with a positive end use their own start as the frame number; anything
				// else uses 4. Start 2, end 2 gives plate "ranking_plate_l_02" with a silver
				// crown; start 11, end 20 gives plate 04 and no crown name.
				var ranking_frame = 0 < first2.ranking_end && first2.ranking_start < 4 ? first2.ranking_start : 4;
				MenuUtil.Active(prefab, "base/crown", true);
				MenuUtil.SpriteName(prefab, "base", string.Format("ranking_plate_l_{0:D2}", ranking_frame));
				MenuUtil.SpriteName(prefab, "base/crown", this.GetCrownSpriteName(ranking_frame));
				string rankingFormat = string.Empty;
				// An end of 0 or below labels the row as entry rewards; an equal start and end
				// gives a single rank; otherwise the row shows a rank range.
				if (first2.ranking_end <= 0) {
					rankingFormat = message.Get("menu", "ranking_entry_reward_name");
				}
				else if (first2.ranking_start == first2.ranking_end) {
					rankingFormat = string.Format(message.Get("menu", "rank_rank"), first2.ranking_start);
				}
				else {
					rankingFormat = string.Format(message.Get("menu", "rank_to_rank_h_unit"), first2.ranking_start, first2.ranking_end);
				}
				MenuUtil.LabelText(prefab, "base/ranking_value", rankingFormat, false);

				//報酬表示部分の設定
				for (int i = 0; i < data.Count; ++i) {
					var item = data[i];

					int reward_item_icon = item.reward_item_icon;

					// Category 4 shows the diver icon looked up by reward_item_id, category 6
					// shows a custom skill item icon, and other categories show a plain item icon
					// with the face slot hidden. Slot paths count from get_01 by i + 1.
					if (item.reward_category == 4) {
						var path = string.Format("item_list/get_{0:D2}/faceicon_pos", i + 1);
						MenuUtil.Active(prefab, path, true);
						DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[item.reward_item_id];
						var faceicon_pos = prefab.transform.Find(path).gameObject;
						var obj = NGUITools.AddChild(faceicon_pos, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
						if(obj != null) {
							var faceIcon = obj.GetComponent<FaceIconSimpleObject>();

							faceIcon.SetFaceIcon(diverData.image_id);
							faceIcon.SetAttribute((ELEMENT)diverData.attribution);
							faceIcon.SetSubAttribute((ELEMENT)diverData.attribution_sub);
							faceIcon.SetRarity(diverData.rarity);
						}
					}
					else if (item.reward_category == 6)
					{
						var path = string.Format("item_list/get_{0:D2}/faceicon_pos", i + 1);
						MenuUtil.Active(prefab, path, true);
						var faceicon_pos = prefab.transform.Find(path).gameObject;
						var obj = NGUITools.AddChild(faceicon_pos, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
						if(obj != null) {
							var faceIcon = obj.GetComponent<FaceIconSimpleObject>();
							faceIcon.MakeCustomSkillItem(item.reward_item_id);
						}
					}
					else {
						var path = string.Format("item_list/get_{0:D2}", i + 1);
						MenuUtil.SetItemIcon(prefab, path,
						                     SaveData.GetIconSpriteName(item.reward_item_icon),
						                     SaveData.GetIconFrameSpriteName(reward_item_icon),
						                     SaveData.GetIconBGSpriteName(reward_item_icon),
						                     SaveData.GetIconSpriteColor(reward_item_icon));
						MenuUtil.Active(prefab, path + "/faceicon_pos", false);
					}

					MenuUtil.LabelText(prefab,   string.Format("item_list/get_{0:D2}/txt", i + 1), item.subject, false);
				}

				// The container is resized after each row to the total height placed so far; rows
				// of 1 and 3 rewards give 124 + 234 = 358.
				listItemContainer.SetDimensions(600, (int)Mathf.Abs(offsetY));
				scrollview.UpdateScrollbars(true);
				return prefab;
			}, null);
		scrollview.ResetPosition();
	}

    /// <summary>
    /// ランキング順位から王冠用画像の名前を取得する
    /// </summary>
    string GetCrownSpriteName(int ranking)
    {
        // Only ranks 1 to 3 map to a crown sprite; every other value returns null.
        switch (ranking)
        {
            case 1:
                return "ranking_crown_gold";
            case 2:
                return "ranking_crown_silver";
            case 3:
                return "ranking_crown_copper";
            default:
                return null;
        }
    }

	/// <summary>
	/// イベントの設定
	/// </summary>
	private void SetEvents(){
		// 戻るボタン
		SetBackButtonEvent ();
	}

	/// <summary>
	/// 戻るボタンのイベントの設定
	/// </summary>
	protected virtual void SetBackButtonEvent(){
		// Returns to the ranking detail screen, passing back the cached stack, the IsPast flag,
		// the group data and the ranking type that this screen received.
		buttonBack.callBack = (int i, int j) => {
			if (Menu.MenuSubRoot.IsMoveMenu()) return;

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			var data = new Dictionary<string, object>() {
				{"CahcedDataStack",cachedData},
				{"IsPast",this.GetParameter<bool>("IsPast")},
				{GROUP_RANKING_DETAIL, myGroupData},
				{RANKING_TYPE, group_flag},
			};
			ChangeScreen(Constant.SUB_MENU.MENU_SPECIAL_RANKING_DETAIL, data);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
		};
		buttonBack.enableBack ();
	}

	/// <summary>
	/// シーン戻りのパラメタの取得
	/// </summary>
	void GetParameters(){
		cachedData = this.GetParameter<Stack<object>>("CahcedDataStack");
		// The detail data is read with Peek, so the stack keeps its top entry and can be passed
		// back unchanged.
		if (cachedData != null && 0 < cachedData.Count) {
			detailData = (SCAPI_SpecialRankingStageDetail.RankingList)cachedData.Peek();
		}
        myGroupData = this.GetParameter<SCAPI_SpecialRankingStageDetail.RankingList>(GROUP_RANKING_DETAIL);
        group_flag = this.GetParameter<int>(RANKING_TYPE);

		if (detailData != null) {
			rankingMasterID = detailData.RANKING_STAGE_DATA.ranking_master_id;
			rankingNumber = detailData.RANKING_STAGE_DATA.ranking_number;
		}
	}

	/// <summary>
	/// 報酬情報取得
	/// </summary>
	void CallRankingRewardAPI(){
		// The request is skipped when the overall prize list already has entries. Otherwise,
		// Start's CreateList call finds an empty list and returns, and the list is built once the
		// response arrives.
		if (0 < detailData.STAGE_PRIZE_LIST.Count) return;

		RankingDetailAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs [ServerClient.SEQ.SPECIAL_RANKING_REWARD];
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_REWARD, rankingMasterID, rankingNumber);
		RankingDetailAPI.OnSuccess = () => {


			// On success, the response's overall list fills detailData and its group list fills
			// myGroupData.
			var dataSet = SCAPI_SpecialRankingStageReward.Data.Clone();
			//UI用データにセット
			detailData.STAGE_PRIZE_LIST = dataSet.PRIZE_LIST_ALL;
            // The group prize list is stored only when group data was passed to this screen.
            if (myGroupData != null)
            {
                myGroupData.STAGE_PRIZE_LIST = dataSet.PRIZE_LIST_GROUP;
            }
			//リストを作成
			CreateList();
		};
	}
}
}
