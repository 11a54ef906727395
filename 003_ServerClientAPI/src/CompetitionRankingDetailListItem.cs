/*
 * Fills one row of a group competition ranking list: the rank plate and number, group name, score,
 * a highlight for the player's own group, and a rank-change label with an up, same or down icon.
 * The rank change comes from saved competition history. Every localized text comes from the
 * MessageData singleton. ShowGroupRankingPopup reads the stage ids and the group category from
 * RankingData and GroupData, so both must be assigned before it is called. It then starts a
 * coroutine that requests that group's high scores, waits until the server client is idle, and
 * opens the group ranking popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MenuSpecialRanking;
using System.Linq;

public class CompetitionRankingDetailListItem : MonoBehaviour {

	/// <value>ランキングフレーム</value>
	[SerializeField] private UISprite rankingFrame;
	/// <value>順位</value>
	[SerializeField] private UILabel ranking;
	/// <value>グループ名</value>
	[SerializeField] private UILabel groupName;
	/// <value>スコア</value>
	[SerializeField] private UILabel point;
	/// <value>自分ハイライト</value>
	[SerializeField] private GameObject highlight;
	/// <value>順位遷移のテキスト</value>
	[SerializeField] private UILabel rankingTransitionText;
	/// <value>順位遷移のアイコン</value>
	[SerializeField] private UILabel rankingTransitionIcon;

	public SCAPI_SpecialRankingStageDetail.RankingList RankingData {get;set;}
	public SCAPI_SpecialRankingStageDetail.GroupRanking GroupData {get;set;}

	/// <summary>
	/// フレームと順位を切り替える
	/// </summary>
	/// <param name="ranking">順位</param>
	public void SetRanking(int ranking)
	{
		// Ranks 1 to 3 get their own plates and hide the number label, because the plate already
		// shows the rank. Any other value, including 0 or a negative one, gets plate 04 plus the
		// localized rank text. For example, 2 gives "ranking_plate_s_02", and 15 gives
		// "ranking_plate_s_04" with "rank_rank" formatted with 15.
		switch (ranking)
		{
		case 1:
		case 2:
		case 3:
			rankingFrame.spriteName = string.Format("ranking_plate_s_{0:D2}", ranking );
			this.ranking.gameObject.SetActive(false);
			break;
		default:
			rankingFrame.spriteName = "ranking_plate_s_04";
			this.ranking.gameObject.SetActive(true);
			var rankString = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank");
			this.ranking.text = string.Format(rankString, ranking);
			break;
		}
	}

	/// <summary>
	/// グループ名を設定する
	/// </summary>
	/// <param name="name">グループ名</param>
	public void SetGroupName(string name)
	{
		groupName.text = name;
	}

	/// <summary>
	/// ポイントを設定する
	/// </summary>
	/// <param name="point">ポイント文字列</param>
	public void SetPoint(string point)
	{
		this.point.text = point;
	}

	/// <summary>
	/// ハイライトのアクティブ状態を設定する
	/// </summary>
	/// <param name="isActive">表示 true,非表示 false</param>
	public void SetHighlight(bool isActive)
	{
		highlight.SetActive(isActive);

		// The yellow tint is applied only when the highlight is turned on.
		if (isActive)
		{
			groupName.color = Color.yellow;
			point.color = Color.yellow;
		}
	}

	/// <summary>
	/// Compares the previous and current saved rank for one group category under the given
	/// competition master id. It returns early, leaving both transition labels as they were, when
	/// there is no history, no entry for the category, or either rank is 0.
	/// </summary>
	public void SetHistory(int masterID,int groupCategory)
	{

		// 遷移前取得
		SaveData.GroupCompetitionHistory history = SaveData.GetCompetitionHistory(masterID);
		if(history == null )
		{
			return ;
		}
		// グループ対象で取得
		SaveData.GroupRankingData rankingData = 
			history.previousRankingData.FirstOrDefault<SaveData.GroupRankingData>(x=>x.groupCategory == groupCategory);

		// 遷移先を取得
		SaveData.GroupRankingData currentRankingData =
			history.currentRankingData.FirstOrDefault<SaveData.GroupRankingData>(x=>x.groupCategory == groupCategory );
		// 値が初期値の場合は遷移処理はなかったものとする
		if(rankingData == null || 
		   currentRankingData == null ||
		   rankingData.rank == 0 ||
		   currentRankingData.rank == 0)
		{
			return ;
		}
		//　遷移テキスト必要なのでセット
		rankingTransitionText.text = SingletonMonoBehaviour<MessageData>.Instance.GetFormat("menu","ranking_transition", rankingData.rank,currentRankingData.rank);
		// A smaller rank number is better. Previous 5 and current 3 shows "up" in green, 3 and 3
		// shows the hyphen in yellow, and 3 and 5 shows "down" in red.
		if(rankingData.rank > currentRankingData.rank)
		{
			rankingTransitionIcon.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu","up");
			rankingTransitionIcon.color = Color.green;
		}
		else if(rankingData.rank == currentRankingData.rank)
		{
			rankingTransitionIcon.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu","hyphen");
			rankingTransitionIcon.color = Color.yellow;
		}else
		{
			rankingTransitionIcon.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu","down");
			rankingTransitionIcon.color = Color.red;
		}
	}

	/// <summary>
	/// ランキング上位者リストを表示
	/// </summary>
	public void ShowGroupRankingPopup()
	{
		StartCoroutine( CreateGroupTopRankingList() );
	}
	
	IEnumerator CreateGroupTopRankingList()
	{
		// Throws if RankingData or GroupData has not been set.
		var stageData = RankingData.RANKING_STAGE_DATA;
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_GROUP_HIGHSCORE, 
		                                                       stageData.ranking_master_id, 
		                                                       stageData.ranking_number, 
		                                                       GroupData.group_category);

		// Polls once per frame until the request started above is no longer in flight, so the
		// popup opens only after the response has arrived.
		yield return new WaitWhile( () => 
		                           {
			return SingletonMonoBehaviour<ServerClient>.Instance.IsBusy();
		});

		// The popup gets an empty title, the top-ranking-list category, and the same master id and
		// ranking number that were requested.
		PopupFactory.GroupRankingPopup(string.Empty,
		                               SCAPI_RankingStageGroupHighScore.Data.GROUP_CATEGORY_TOP_RANKING_LIST,
		                               stageData.ranking_master_id, 
		                               stageData.ranking_number);
	}
}
