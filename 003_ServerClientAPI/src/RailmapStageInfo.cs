/*
 * Fills the railmap's stage info window: labels and attribute icon from a stage record, a gem bit
 * mask and a crown count for the toggles, drop and bonus reward icons, a friend high-score list,
 * and grade-mode styling. A caller wires each button through its Set...Button method, which stores
 * a callback and an int parameter, and then calls the setters it needs. Friend-ranking row taps
 * are forwarded to OnClickFriendRankingCallback. The gem and reward setters read RootController's
 * mapData, and the int overload of SetGems also replaces GlobalParamObject's stageInfo and reloads
 * mapData for that stage.
 */
using UnityEngine;
using System.Linq;

public class RailmapStageInfo : MonoBehaviour
{
	/// <summary>
	/// 閉じるボタン
	/// </summary>
	[SerializeField] private ButtonObject m_closeButton = null;

	/// <summary>
	/// OKボタン
	/// </summary>
	[SerializeField] private ButtonObject m_okButton = null;

	/// <summary>
	/// 王冠ボタン
	/// </summary>
	[SerializeField] private ButtonObject m_crownButton = null;

	/// <summary>
	/// 全国ボタン
	/// </summary>
	[SerializeField] private ButtonObject m_nationalButton = null;

	/// <summary>
	/// 思い出ボタン
	/// </summary>
	[SerializeField] private ButtonObject m_recollectionButton;

	/// <summary>
	/// フレンドランキング
	/// </summary>
	[SerializeField] private GameObject m_friendRanking = null;

	/// <summary>
	/// 獲得できるボーナス表記
	/// </summary>
	[SerializeField] private GameObject m_bonusText;

	/// <summary>
	/// エリアタイトルラベル
	/// </summary>
	[SerializeField] private UILabel m_areaTitle = null;

	/// <summary>
	/// ステージタイトルラベル
	/// </summary>
	[SerializeField] private UILabel m_stageTitle = null;

	/// <summary>
	/// ステージ番号ラベル
	/// </summary>
	[SerializeField] private UILabel m_stageValue = null;

	/// <summary>
	/// AP値ラベル
	/// </summary>
	[SerializeField] private UILabel m_apValue = null;

	/// <summary>
	/// 属性アイコン
	/// </summary>
	[SerializeField] private UISprite m_attributeIcon = null;

	/// <summary>
	/// パネル
	/// </summary>
	[SerializeField] private UIPanel m_panel = null;

	/// <summary>
	/// ジェムトグルボタン
	/// </summary>
	[SerializeField] private UICompositeToggle m_gemToggle = null;

	/// <summary>
	/// 王冠トグルボタン
	/// </summary>
	[SerializeField] private UICompositeToggle m_crownToggle = null;

	/// <summary>
	/// ステージドロップ内容
	/// </summary>
	[SerializeField] private PrefabInstantiateHelper[] m_itemHelpers = new PrefabInstantiateHelper[5];

	/// <summary>
	/// ステージドロップ内容表示先
	/// </summary>
	[SerializeField] private GameObject[] m_getItems = new GameObject[5];

	/// <summary>
	/// フェイスアイコン
	/// </summary>
	[SerializeField] private GameObject m_faceIcon;

	/// <summary>
	/// ボーナス宝箱
	/// </summary>
	[SerializeField] private UISprite m_bonusItem;

	/// <summary>
	/// サブストーリー
	/// </summary>
	[SerializeField] private RailMap.StageInfoSubstory m_substory;

	/// <summary>
	/// フレンドランキング
	/// </summary>
	[SerializeField] private RailMap.StageInfoFriendRanking m_ranking;

	/// <summary>
	/// ウィンドウのロゴ
	/// </summary>
	[SerializeField]
	UILabel m_windowLogoLabel;

	/// <summary>
	/// ウィンドウのテクスチャ
	/// </summary>
	[SerializeField]
	UITexture m_windowTexture;

	/// <summary>
	/// ランキングのテクスチャ
	/// </summary>
	[SerializeField]
	UITexture m_rankMatTexture;

	/// <summary>
	/// フレンドランキングアイコンプレハブ
	/// </summary>
	[SerializeField] GameObject m_friendRankingIconPrefab;

	/// <summary>
	/// フレンドランキングスクロールビュー
	/// </summary>
	[SerializeField] UIScrollView m_friendRankingScrollView;
	/// <summary>
	/// フレンドランキングスクロールグリッド
	/// </summary>
	[SerializeField] UIGrid m_friendRankingScrollGrid;

	/// <summary>
	/// フレンドランクタップのコールバック
	/// </summary>
	public System.Action<int> OnClickFriendRankingCallback { get; set; }

	/// <summary>
	/// 閉じるボタンの登録
	/// </summary>
	/// <param name="callback"></param>
	/// <param name="param"></param>
	public void SetCloseButton(ButtonObject.callbackButton callback, int param)
	{
		// Unlike the other button setters, the close button also calls enableBack after taking its
		// callback and parameter.
		m_closeButton.callBackParam = param;
		m_closeButton.callBack = callback;
		m_closeButton.enableBack();
	}

	/// <summary>
	/// OKボタンの登録
	/// </summary>
	/// <param name="callback"></param>
	/// <param name="param"></param>
	public void SetOkButton(ButtonObject.callbackButton callback, int param)
	{
		m_okButton.callBackParam = param;
		m_okButton.callBack = callback;
	}

	/// <summary>
	/// 王冠ボタンの登録
	/// </summary>
	/// <param name="callback"></param>
	/// <param name="param"></param>
	public void SetCrownButton(ButtonObject.callbackButton callback, int param)
	{
		m_crownButton.callBackParam = param;
		m_crownButton.callBack = callback;
	}

	/// <summary>
	/// 全国ボタンの登録
	/// </summary>
	/// <param name="callback"></param>
	/// <param name="param"></param>
	public void SetNationalButton(ButtonObject.callbackButton callback, int param)
	{
		// The national button is also made active here, so it appears once a handler is
		// registered.
		m_nationalButton.gameObject.SetActive(true);
		m_nationalButton.callBackParam = param;
		m_nationalButton.callBack = callback;
	}

	/// <summary>
	/// 思い出ボタンの登録
	/// </summary>
	/// <param name="callback"></param>
	/// <param name="param"></param>
	public void SetRecollectionButton(ButtonObject.callbackButton callback, int param)
	{
		m_recollectionButton.callBackParam = param;
		m_recollectionButton.callBack = callback;
	}

	/// <summary>
	/// 思い出ボタンを非表示
	/// </summary>
	public void RecollectionButtonOff()
	{
		m_recollectionButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// 思い出ボタンを表示
	/// </summary>
	public void RecollectionButtonOn()
	{
		m_recollectionButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// フレンドランキングを非表示
	/// </summary>
	public void FriendRankingOff()
	{
		m_friendRanking.SetActive(false);
	}

	/// <summary>
	/// ステージ情報セット
	/// </summary>
	/// <param name="info"></param>
	public void SetStageData(MapData.StageInfo info)
	{
		m_areaTitle.text = info.chapter_title;
		m_stageTitle.text = info.stage_name;
		m_stageValue.text = info.stage_map_id.ToString();
		m_apValue.text = info.use_ap.ToString();
		var attribute = info.stage_attribution;
		// Attributes ordered before ELEMENT.LIFE take their suffix from ElementUtil.Suffix; LIFE
		// and any later value fall back to "a", giving "atb_icon_128_a".
		m_attributeIcon.spriteName = "atb_icon_128_" + (attribute < ELEMENT.LIFE ? ElementUtil.Suffix(attribute) : "a");
	}

	/// <summary>
	/// ジェムセット
	/// </summary>
	public void SetGems(int stageNo)
	{
		var rootController = SingletonMonoBehaviour<RootController>.Instance;
		var globalParam = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		// This overload first stores the selected stage's entry in GlobalParamObject.stageInfo,
		// then loads the map named by its set, so mapData.Gems describes that stage when it is
		// read below.
		globalParam.stageInfo = rootController.mapData.AreaStageInfoSets[stageNo];
		rootController.mapData.LoadFromName(globalParam.stageInfo.set);
		var bitMaskValue = 0;
		// Each gem value e sets bit (int)e, so gems with values 0 and 2 give 1 | 4 = 5; repeated
		// gems leave the mask unchanged, and a map with no gems gives 0.
		rootController.mapData.Gems.ForEach(e => bitMaskValue |= 1 << (int)e);
		m_gemToggle.bitMaskValue = bitMaskValue;
	}

	/// <summary>
	/// ジェムセット（マスターズ用）
	/// </summary>
	public void SetGems(AreaData.StageData stageData)
	{
		var rootController = SingletonMonoBehaviour<RootController>.Instance;
		var globalParam = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		// The masters overload loads the map from stageDataXML and leaves
		// GlobalParamObject.stageInfo as it was.
		rootController.mapData.LoadFromName(stageData.stageDataXML);
		var bitMaskValue = 0;
		rootController.mapData.Gems.ForEach(e => bitMaskValue |= 1 << (int)e);
		m_gemToggle.bitMaskValue = bitMaskValue;
	}

	/// <summary>
	/// 王冠セット
	/// </summary>
	public void SetCrown(int count)
	{
		m_crownToggle.countValue = count;
	}

	/// <summary>
	/// ドロップアイテムセット
	/// </summary>
	public void SetDropItems(int stageNo)
	{
		var stageReward = SingletonMonoBehaviour<RootController>.Instance.mapData.StageRewardSet[stageNo];
		// Only the four regular drop slots, indexes 0 to 3, are filled here; index 4 is the bonus
		// slot, which SetBonusItem fills.
		for (var i = 0; i < 4; i++)
		{
			// When SaveData.TestDropBox is false for a slot, that slot shows the TREASURE_EMPTY
			// icon instead of its reward.
			if (!SaveData.TestDropBox(stageNo, i))
			{
				SetItemIcon(m_itemHelpers[i], (int)StageRewardCategory.TREASURE_EMPTY);
				continue;
			}
			SetItem(i, stageReward.treasureCategory(i), stageReward.treasureItemID(i));
		}
	}

	/// <summary>
	/// ボーナスアイテムセット
	/// </summary>
	public void SetBonusItem(int stageNo)
	{
		var info = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[stageNo];
		var index = 4; // ボーナスアイテムは５個目・配列で４
		// If the bonus box tests true, its reward goes into slot 4 and the bonus text is hidden;
		// otherwise only the bonus chest sprite is chosen.
		if (SaveData.TestDropBox(stageNo, index))
		{
			SetItem(index, info.treasure_box_comp_item_category, info.treasure_box_comp_item_id);
			m_bonusText.SetActive(false);
		}
		else
		{
			// The icon number is clamped to 0..4 and shifted to 1..5 with two digits, so 0 gives
			// "map_box_icon_01" and 7 gives "map_box_icon_05".
			var itemNo = Mathf.Clamp(info.treasure_box_comp_box_icon, 0, 4);
			m_bonusItem.spriteName = string.Format("map_box_icon_{0:D2}", itemNo + 1);
		}
	}

	public void SetItemIcon(PrefabInstantiateHelper itemHelper, int iconNo)
	{
		// The helper's prefab is instantiated first, because the ItemIcon is taken from that
		// instance; icon, frame, background and color all come from the same iconNo.
		itemHelper.Instantiate();
		var itemIcon = itemHelper.PrefabInstance.GetComponent<ItemIcon>();
		itemIcon.SetIcon(
			SaveData.GetIconSpriteName(iconNo),
			SaveData.GetIconFrameSpriteName(iconNo),
			SaveData.GetIconBGSpriteName(iconNo),
			SaveData.GetIconSpriteColor(iconNo));
		// The depths count down from the panel's depth, so the four layers passed to SetDepth sit
		// at or below the panel depth.
		itemIcon.SetDepth(m_panel.depth, m_panel.depth - 1, m_panel.depth - 2, m_panel.depth - 3);
		itemIcon.SetDimensions(64, 64);
	}

	/// <summary>
	/// Stamina, battle point and treasure item categories get an item icon, and the diver category
	/// gets a face icon. Any other category leaves the slot unchanged. diverId is used only for the
	/// diver case.
	/// </summary>
	private void SetItem(int index, int category, int diverId)
	{
		switch (category)
		{
			case (int)StageRewardCategory.ITEM_STAMINA:
			case (int)StageRewardCategory.ITEM_BATTLEPOINT:
			case (int)StageRewardCategory.TREASURE_ITEM:
				SetItemIcon(m_itemHelpers[index], category);
				break;
			case (int)StageRewardCategory.DIBER:
				// For a diver, the prefab slot is hidden and a face icon is added under the
				// matching m_getItems entry instead.
				m_itemHelpers[index].gameObject.SetActive(false);
				SetItemDiver(index, SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverId]);
				break;
		}
	}

	private void SetItemDiver(int index, DiversData.DiverData diver)
	{
		// Each call adds a new child, so calling it twice for the same index leaves two face icons
		// there.
		var icon = NGUITools.AddChild(m_getItems[index], m_faceIcon);
		var iconFace = icon.GetComponent<RailMap.StageInfoFaceIcon>();
		iconFace.SetDiverImage(diver.image_id);
		iconFace.SetAttribute((ELEMENT)diver.attribution);
		iconFace.SetRarity(diver.rarity);
		iconFace.SetAttributeSub((ELEMENT)diver.attribution_sub);
	}

	///----------------------------
	/// サブストーリー
	///----------------------------

	/// <summary>
	/// サブストーリーを非表示
	/// </summary>
	public void SubstoryOff()
	{
		m_substory.SubstoryOff();
	}

	/// <summary>
	/// サブストーリーを表示
	/// </summary>
	/// <param name="stageNo"></param>
	public void SetSubstory(int stageNo)
	{
		m_substory.SetStory(stageNo);
		// The substory is given the window's close button after its story is set.
		m_substory.SetCloseButton(m_closeButton);
	}

	///----------------------------
	/// フレンドランキング
	///----------------------------

	/// <summary>
	/// フレンドランキングを取得
	/// </summary>
	/// <returns></returns>
	public RailMap.StageInfoFriendRanking GetFriendRanking()
	{
		return m_ranking;
	}

	/// <summary>
	/// グレードモードの適用
	/// </summary>
	/// <param name="gradeMode"></param>
	public void SetGradeMode(GradeMode gradeMode, Color windowColor, Color rankingMatColor)
	{
		m_windowTexture.color = windowColor;
		m_rankMatTexture.color = rankingMatColor;

		// Both colors are applied for every mode. Only NORMAL and HARD change the logo and the
		// crown toggle, and HARD also moves the OK button to (0, -120, 0).
		switch (gradeMode)
		{
			case GradeMode.NORMAL:
				m_windowLogoLabel.text = MessageData.Instance.Get("menu", "rail_map_normal_mode_title");
				// グレードモード
				m_crownToggle.gameObject.SetActive(true);
				break;
			case GradeMode.HARD:
				m_windowLogoLabel.text = MessageData.Instance.Get("menu", "rail_map_hard_mode_title");
				m_crownToggle.gameObject.SetActive(false);
				m_okButton.transform.localPosition = new Vector3(0, -120, 0);
				break;
		}
	}


	/// <summary>
	/// フレンドランキングデータを設定
	/// </summary>
	/// <param name="stageInfoRankingData"></param>
	public void SetFriendRankingData(SCAPI_StageInfoRanking.StageInfoRanking stageInfoRankingData)
	{
		// Without a list or its ranking entries, nothing is drawn and the scroll view's enabled
		// state is left as it was.
		if (stageInfoRankingData.FRIEND_SCORE_RANKING_LIST == null
			|| stageInfoRankingData.FRIEND_SCORE_RANKING_LIST.ranking == null)
		{
			return;
		}

		// フレンドランキング描画
		int count = 1;
		// count is the row position and countDisplay the shown rank. Tied scores keep the rank of
		// their first row, so scores 900, 900, 800 show ranks 1, 1, 3.
		int countDisplay = 1;
		var countTemp = 0L;
		// Rows are sorted by high_score descending and added as children of the scroll view. Rows
		// from an earlier call stay unless ClearFriendRanking runs first.
		foreach (var rankingData in stageInfoRankingData.FRIEND_SCORE_RANKING_LIST.ranking.OrderByDescending((x) => { return x.high_score; }))
		{
			// フレンドであるか
			var friendInfo = SaveData.GetFriendUserID(rankingData.user_id);
			RailMap.FriendRankingInfo friendRankingCell = NGUITools.AddChild(m_friendRankingScrollView.gameObject, m_friendRankingIconPrefab).GetComponent<RailMap.FriendRankingInfo>();
			
			// スコア値が同じだったら
			if (countTemp != rankingData.high_score)
			{
				countDisplay = count;
				countTemp = rankingData.high_score;
			}
			friendRankingCell.SetRank(countDisplay.ToString());
			// Ranks 1 to 3 use their own frame number and every rank from 4 up uses frame 4; only
			// the player's row switches to frame 5 past rank 4.
			friendRankingCell.SetFrame(Mathf.Min(countDisplay, 4));
			if (friendInfo == null)
			{
				friendRankingCell.SetUserName(SaveData.Data.UserName);
				friendRankingCell.SetScore(rankingData.high_score.ToString("#,0"));
				friendRankingCell.SetIcon(SaveData.GetDiverInfoIndex(SaveData.GetPartySetsIndex(SaveData.Data.partyIndex)).DiverID);
				if (countDisplay > 4)
				{
					friendRankingCell.SetFrame(5);
				}
				friendRankingCell.CallbackRegister(SaveData.Data.USER_ID, OnCliclFriendRanking);
			}
			else
			{
				friendRankingCell.SetUserName(friendInfo.UserName);
				friendRankingCell.SetScore(rankingData.high_score.ToString("#,0"));
				friendRankingCell.SetIcon(friendInfo.DiverID);
				friendRankingCell.CallbackRegister(friendInfo.UserID, OnCliclFriendRanking);
			}
			count++;
		}
		// The grid is repositioned before the scroll view is reset, so the reset sees the final
		// row layout.
		m_friendRankingScrollGrid.Reposition();
		m_friendRankingScrollView.ResetPosition();
		
		// Scrolling is enabled only for more than four entries, counted as raw rows rather than
		// distinct ranks.
		if (stageInfoRankingData.FRIEND_SCORE_RANKING_LIST.ranking.Count > 4)
		{
			m_friendRankingScrollView.enabled = true;
		}
		else
		{
			m_friendRankingScrollView.enabled = false;
		}
	}

	/// <summary>
	/// フレンドランキングをクリアする
	/// </summary>
	public void ClearFriendRanking()
	{
		// Every child of the scroll view's transform is destroyed, which removes the rows
		// SetFriendRankingData adds there; Unity carries out Destroy at the end of the frame.
		foreach (Transform item in m_friendRankingScrollView.transform)
		{
			Destroy(item.gameObject);
		}
	}

	/// <summary>
	/// A row tap forwards the user ID to OnClickFriendRankingCallback when one is set; with none
	/// set, the tap is ignored.
	/// </summary>
	private void OnCliclFriendRanking(int friendUserId)
	{
		if (OnClickFriendRankingCallback != null)
		{
			OnClickFriendRankingCallback(friendUserId);
		}
	}

}
