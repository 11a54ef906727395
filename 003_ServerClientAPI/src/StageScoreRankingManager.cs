/*
 * Fetches the score-ranking list through a small state machine that the owner steps by calling
 * Update until IsBusy turns false. Step 0 asks for a new list when the last request is more than
 * three minutes old, or skips to done when offline. Step 1 waits for the server and, on result 1,
 * builds stage_lists and adds a marker under each listed stage's position object.
 * IsScoreRankingStage then checks stage ids against that list.
 */
using System.Collections.Generic;
using UnityEngine;

//-----------------------------------------------
// ステージのスコアランキング関係
//-----------------------------------------------
public class StageScoreRankingManager
{
	public class ScoreStageInfo
	{
		public long 				rankingID;
		public int					stageId;
		public GameObject			obj;
	}
	/// <summary>
	/// Maps stage id to the map object that a ranking marker is parented under.
	/// </summary>
	private Dictionary<int, GameObject> posLists;

	public List<ScoreStageInfo>  stage_lists = new List<ScoreStageInfo>();

	private GameObject ranking_stage_mark;
	#region フローチャートの変数.
	private int Seq;
	#endregion

	#region 試合データ通信管理用パラメータ

	/// <summary>
	/// Stays true from construction until the sequence reaches its finished state.
	/// </summary>
	private bool bBusy = true;

	#endregion

	public StageScoreRankingManager(Dictionary<int, GameObject> posList)
	{
		ranking_stage_mark = Resources.Load("map_root/national_rank_marker") as GameObject;
		stage_lists.Clear();
		posLists = posList;
		bBusy = true;
	}

////////////////////////////////////////////////////////////////////////////////
//					操作
////////////////////////////////////////////////////////////////////////////////
	public void Update()
	{
		switch(Seq)
		{
		// ランキングリスト取得
		case 0:
			if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive == false)
			{
				bBusy = false;
				Seq = 2;
			}
			else
			{
				if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false)
				{
					// Milliseconds since the last RANKING_LIST request, compared with 60*3*1000 =
					// 180000. When less has passed, no request is sent, and step 1 reads whatever
					// ranking data is already held.
					long idleSec = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.RANKING_LIST);
					
					// 3分以上経過してチェックしたら再取得
					if(idleSec > (60*3*1000))
					{
						SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.RANKING_LIST);
					}
					Seq++;
				}
			}
			break;

		// ランキングリスト取得完了待機
		case 1:
			{
				if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false)
				{
					// エラー？
					if(SingletonMonoBehaviour<ServerClient>.Instance.IsError())
					{
						// On error Seq advances. If data is also present, the result switch
						// advances it again, to 3, which the default branch handles the same as 2.
						Seq = Seq+1;
					}
					if(SCAPI_RankingList.Data != null)
					{
						int result = SCAPI_RankingList.Data.RESULT;

						switch(result)
						{
						// 成功
						case 1:
							// Only result 1 builds the stage list; any other result finishes with
							// the list left as it was.
							setScoreStageList();

							Seq = Seq+1;
							break;
							
						// それ以外
						default:
							Seq = Seq+1;
							break;
						}
					}
				}
			}
			break;

		case 2:
		default:
			bBusy = false;
			break;
		}
	}

	private void setScoreStageList()
	{
		stage_lists.Clear();

		if(SCAPI_RankingList.Data != null)
		{
			foreach(SCAPI_RankingList._SCORE_RANKING_MASTER_DATA_LIST data in SCAPI_RankingList.Data.SCORE_RANKING_MASTER_DATA_LIST)
			{
				// ランキング開始時間
				if(SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(data.rankinStartAt) == false)
				{
					continue;
				}
				// ランキング終了時間
				if(SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(data.rankinEndAt) == true)
				{
					continue;
				}

				ScoreStageInfo info = new ScoreStageInfo();
				info.rankingID = data.scoreRankingId;
				info.stageId   = data.stageId;

				// Stages with no position object are still listed, with obj left null.
				if(posLists.ContainsKey(info.stageId))
				{
					GameObject root = posLists[info.stageId];
					info.obj = NGUITools.AddChild(root, ranking_stage_mark);
				}
							
				stage_lists.Add(info);
			}
		}
	}

	public bool IsBusy()
	{
		return bBusy;
	}

	public bool IsScoreRankingStage(int stageId)
	{
		foreach(ScoreStageInfo info in stage_lists)
		{
			if(info.stageId == stageId)
				return true;
		}
		return false;
	}
}
