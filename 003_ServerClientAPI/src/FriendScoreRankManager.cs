/*
 * Builds one stage's friend ranking once. Update takes the scores stored for the stage in the
 * shared rankingList, creating an empty entry when none is stored, and adds the player's own high
 * score. It sorts them by hi_score, highest first, and has the window's scroll view lay out one
 * item per entry. CreateItem fills each item from that sorted list, and a tap sends the entry's
 * user id to the profile popup. The constructor only stores its arguments.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The friends' best scores on the stage window: the scores known for the stage (by user id) are
/// ranked, highest first, and listed as FriendRankingInfo items in the window's friend ranking; a tap
/// on one opens that user's profile. The player's own best score is always among them.
/// </summary>
public class FriendScoreRankManager
{
	// 項目の間隔
	private const float ITEM_WIDTH = 120f;

	private GameObject itemPrefab;
	private GameObject userInfoPopup;
	/// <summary>
	/// Keyed by stage id, then by user id; Update writes into it, so the player's entry and any new
	/// empty stage entry stay in the caller's dictionary.
	/// </summary>
	private Dictionary<int, Dictionary<int, MenuStageSelect.friendRankingInfo>> rankingList;
	private int stageId;
	private RailMap.StageInfoFriendRanking ranking;
	/// <summary>
	/// Null until the first build, and being non-null is what stops Update from building again.
	/// </summary>
	private List<MenuStageSelect.friendRankingInfo> ranked = null;

	public FriendScoreRankManager(GameObject stageWindow, GameObject itemPrefab, GameObject userInfoPopup,
		Dictionary<int, Dictionary<int, MenuStageSelect.friendRankingInfo>> rankingList, int stageId, RailMap.StageInfoFriendRanking ranking)
	{
		this.itemPrefab = itemPrefab;
		this.userInfoPopup = userInfoPopup;
		this.rankingList = rankingList;
		this.stageId = stageId;
		this.ranking = ranking;
	}

	/// <summary>
	/// Builds the list the first time it is called.
	/// </summary>
	public void Update()
	{
		if (ranked != null || ranking == null)
		{
			return;
		}
		Dictionary<int, MenuStageSelect.friendRankingInfo> scores;
		if (!rankingList.TryGetValue(stageId, out scores))
		{
			scores = new Dictionary<int, MenuStageSelect.friendRankingInfo>();
			rankingList.Add(stageId, scores);
		}
		SaveData.StageInfo stage = SaveData.Stage(stageId);
		if (stage != null && stage.HighScore > 0)
		{
			MenuStageSelect.friendRankingInfo mine = new MenuStageSelect.friendRankingInfo();
			mine.user_id = SaveData.Data.USER_ID;
			mine.hi_score = stage.HighScore;
			mine.party.Add(SaveData.GetDiverInfoIndex(SaveData.Data.partySets[SaveData.Data.partyIndex].partys[0]));
			// Keyed by user id, so this replaces any stored entry for the player instead of adding
			// a second row.
			scores[mine.user_id] = mine;
		}
		ranked = scores.Values.OrderByDescending(x => x.hi_score).ToList();

		ranking.LeftArrowEnable(false);
		// Only more than three entries turn the right arrow on: four entries show it, three do
		// not.
		ranking.RightArrowEnable(ranked.Count > 3);
		ScrollViewController scroll = ranking.GetScrollViewController();
		if (scroll == null || ranked.Count == 0)
		{
			return;
		}
		// Item i sits at x = i * 120, so the third item (index 2) is at 240.
		scroll.CreateListStart(scroll.gameObject, ranked.Count, CreateItem, index => new Vector3(index * ITEM_WIDTH, 0f, 0f));
	}

	private GameObject CreateItem(GameObject parent, int index)
	{
		MenuStageSelect.friendRankingInfo info = ranked[index];
		GameObject obj = NGUITools.AddChild(parent, itemPrefab);
		RailMap.FriendRankingInfo item = obj.GetComponent<RailMap.FriendRankingInfo>();
		if (item == null)
		{
			return obj;
		}
		if (info.party.Count > 0 && info.party[0] != null)
		{
			DiversData.DiverData dd;
			if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.TryGetValue(info.party[0].DiverID, out dd))
			{
				item.SetIcon(dd.image_id);
			}
		}
		item.SetUserName(UserName(info.user_id));
		item.SetScore(info.hi_score.ToString());
		item.SetRank((index + 1).ToString());
		// Ranks 1 and 2 get frames 1 and 2, and every rank from third down shares frame 3.
		item.SetFrame(Mathf.Min(index + 1, 3));
		item.CallbackRegister(index, OnTap);
		return obj;
	}

	private static string UserName(int userId)
	{
		if (userId == SaveData.Data.USER_ID)
		{
			return SaveData.Data.UserName;
		}
		// A user who is neither the player nor in the friend list gets an empty name.
		SaveData.FriendInfo friend = SaveData.Data.friendList.FirstOrDefault(f => f.UserID == userId);
		return friend != null ? friend.UserName : string.Empty;
	}

	private void OnTap(int index)
	{
		if (userInfoPopup != null && index < ranked.Count)
		{
			userInfoPopup.SendMessage("initUserProfile", ranked[index].user_id);
		}
	}
}
