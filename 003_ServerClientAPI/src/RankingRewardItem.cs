/*
 * Renders one ranking tier of a reward list: the rank label, a crown and numbered frame for tiers
 * 1 to 3, and one sub item per prize in the tier. RankingReward passes a group of entries that
 * share ranking_start, and only the first entry decides the label and crown.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class RankingRewardItem : MonoBehaviour
{
	const string _frameSprite = "ranking_plate_l_{0:D2}";
	
	[SerializeField]	GameObject _prefabSubItem;

	[SerializeField]	GameObject _objCrown;
	[SerializeField]	UISprite	_sprCrown;
	[SerializeField]	UISprite	_sprFrame;
	[SerializeField]	UILabel _lblRank;
	[SerializeField]	UIWidget _widget;
	[SerializeField]	GameObject _objList;
	
	enum CrownSprite {
		[Alias("ranking_crown_gold")]GOLD = 1,
		[Alias("ranking_crown_silver")]SILVER,
		[Alias("ranking_crown_copper")]BRONZE,
	}

	public void initItemWithList(List<ServerClientAPI.ResponseData.SpecialRankingRewardData> list)
	{
		var firstItem = list.First();
		
		// A bounded tier starting below 4 uses ranking_start as the crown index, so start 2, end 2
		// picks SILVER and frame ranking_plate_l_02; start 4 or an unbounded tier gives 4 and no
		// crown.
		int rankingType = firstItem.ranking_end > 0 && firstItem.ranking_start < 4 ? firstItem.ranking_start : 4;

		if (0 < rankingType && rankingType < 4) {
			_objCrown.SetActive(true);
			_sprCrown.spriteName = ((CrownSprite)rankingType).GetAlias();
			_sprFrame.spriteName = string.Format( _frameSprite, rankingType);
		}

		string str = string.Empty;
		// A ranking_end of zero or less marks the entry reward; equal bounds show a single rank,
		// and anything else shows a range.
		if (firstItem.ranking_end <= 0) 
		{
			str = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_entry_reward_name");
		} else if (firstItem.ranking_start == firstItem.ranking_end) {
			str = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank"), firstItem.ranking_start);
		} else {
			str = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_to_rank_h_unit"), firstItem.ranking_start, firstItem.ranking_end);
		}
		_lblRank.text = str;

		initSubItems(list);
		_widget.pivot = UIWidget.Pivot.Center;
	}
	
	void initSubItems(List<ServerClientAPI.ResponseData.SpecialRankingRewardData> list)	{
		for (int i = 0; i < list.Count; ++i) {
			GameObject obj = NGUITools.AddChild(_objList, _prefabSubItem);
			obj.transform.localPosition = new Vector3(-110, 0-(70*i), 0);
			RankingRewardSubItem item = obj.GetComponent<RankingRewardSubItem>();
			item.makeSubItem(obj, list[i]);
		}
		// The frame grows 70 pixels per extra prize, matching the sub item spacing and the row
		// height RankingReward reserves.
		_sprFrame.height = 120 + (list.Count-1) * 70;
	}
}
