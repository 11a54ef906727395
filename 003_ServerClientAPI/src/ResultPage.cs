using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A page of the result (MpResult), the one ResultRoot has just added as its Tab. It shows what
/// the result reply gives for that page; a tap goes on to the next page that applies, and after
/// the last one the clear event of the stage's kind plays and leads back to the menu.
/// </summary>
public class ResultPage : MonoBehaviour {

	private const int TAB_MAX		= 8;

	private int tab					= 0;

	// Use this for initialization
	void Start() {
		tab = ResultRoot.Instance.Tab;
		SCAPI_GameResult.GameResult data = SCAPI_GameResult.Data;
		switch( tab ) {
		// レポート
		case 0:
			MenuUtil.LabelText( gameObject, "rank", data.USER_RANK_AFTER.ToString() );
			MenuUtil.LabelText( gameObject, "rank_exp", data.GET_RANK_EXP.ToString() );
			MenuUtil.LabelText( gameObject, "coin", data.GET_COIN_TOTAL.ToString() );
			MenuUtil.LabelText( gameObject, "gacha_point", data.GET_GACHA_POINT.ToString() );
			break;
		// 成長レポート
		case 1:
			{
				SCAPI_GameResult._DIVER_LEVELUP[] divers = Divers();
				for( int i = 0; i < divers.Length; i++ ) {
					if( divers[i] != null ) {
						MenuUtil.LabelText( gameObject, "diver" + ( i + 1 ) + "/lv_before", divers[i].diverLevelBefore.ToString() );
						MenuUtil.LabelText( gameObject, "diver" + ( i + 1 ) + "/lv_after", divers[i].diverLevelAfter.ToString() );
					}
				}
			}
			break;
		// 職員への要求
		case 2:
			MenuUtil.LabelText( gameObject, "point", data.GET_GACHA_POINT_COOPERATOR_USE_REWARD.ToString() );
			break;
		// メガミとの親交 (ResultRoot leaves its start to the page)
		case 3:
			MenuUtil.LabelText( gameObject, "message", data.GODDESS_RESULT_MESSAGE );
			MenuUtil.SetTrigger( gameObject, null, "start" );
			break;
		// プレゼント
		case 4:
			Rows( Gifts() );
			break;
		// 新ダイバー
		case 5:
			MenuUtil.LabelText( gameObject, "name", SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[ data.GET_WITCH_DIVER.id ].name );
			break;
		// スコア: the term stage's ranking reward page, or a score page with its breakdown button
		case 7:
			if( SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == (int)StageType.Term ) {
				ResultRankingReward reward = GetComponent<ResultRankingReward>();
				reward.lblScore.text = data.SCORE_DATA.score.ToString();
				reward.lblPoint.text = data.SCORE_DATA.getPoint.ToString();
				if( data.ACCU_POINT_REWARD != null ) {
					reward.lblRewardPoint.text = data.ACCU_POINT_REWARD.target_point.ToString();
				}
			} else {
				MenuUtil.LabelText( gameObject, "score", data.SCORE_DATA.score.ToString() );
				MenuUtil.LabelText( gameObject, "stars", data.SCORE_DATA.stars.ToString() );
				GetComponent<result_score_detail>().callBack = ButtonCallback;
			}
			break;
		// 幸運箱
		case 8:
			Rows( SCAPI_GameResult.DataLuckReward );
			break;
		}

		GetComponent<ButtonObject>().callBack = ButtonCallback;
	}

	// 次のページへ、最後ならクリアイベントからメニューへ
	void ButtonCallback( int idx, int param ) {
		ResultRoot root = ResultRoot.Instance;
		if( root.IsMoveResult() == true ) {
			return;
		}
		for( int next = tab + 1; next <= TAB_MAX; next++ ) {
			if( Applies( next ) == true ) {
				root.ChangeResult( next );
				return;
			}
		}

		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		EventManager em = SingletonMonoBehaviour<EventManager>.Instance;
		int stageId = ( gp.SpecialStageType == (int)StageType.Normal ) ? SaveData.SelectStageId : gp.EventStageID;
		em.Request( em.GetRequestEventTrigger(), stageId );
		SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene( "MpEvent" );
	}

	// ページを出すか (the report and the score always)
	static bool Applies( int tabID ) {
		SCAPI_GameResult.GameResult data = SCAPI_GameResult.Data;
		switch( tabID ) {
		case 1:
			return System.Array.Exists( Divers(), x => x != null );
		case 2:
			return data.COOPERATOR_DATA.isFriendApplicationable;
		case 3:
			return !string.IsNullOrEmpty( data.GODDESS_RESULT_MESSAGE );
		case 4:
			return Gifts().Count > 0;
		case 5:
			return data.GET_WITCH_DIVER.id > 0;
		// a story stage's first clear that clears every stage (as the map's end reads it)
		case 6:
			return SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == (int)StageType.Normal
				&& data.STAGE_FIRST_CLEAR == 1 && data.USER_DATA != null
				&& data.USER_DATA.stage_clear >= SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count;
		case 8:
			return SCAPI_GameResult.DataLuckReward.Count > 0;
		}
		return true;
	}

	static SCAPI_GameResult._DIVER_LEVELUP[] Divers() {
		SCAPI_GameResult._DIVER_LEVELUP_DATAS d = SCAPI_GameResult.Data.DIVER_LEVELUP_DATAS;
		return new SCAPI_GameResult._DIVER_LEVELUP[] { d.diver1, d.diver2, d.diver3, d.diver4 };
	}

	// 初回クリア報酬、宝箱、宝箱コンプリート
	static List<SCAPI_GameResult._REWARD> Gifts() {
		List<SCAPI_GameResult._REWARD> gifts = new List<SCAPI_GameResult._REWARD>( SCAPI_GameResult.DataRewardFirst );
		gifts.AddRange( SCAPI_GameResult.DataReward );
		gifts.AddRange( SCAPI_GameResult.DataRewardComp );
		return gifts;
	}

	void Rows( List<SCAPI_GameResult._REWARD> rewards ) {
		for( int i = 0; i < rewards.Count; i++ ) {
			MenuUtil.LabelText( gameObject, "item" + ( i + 1 ) + "/amount", rewards[i].amount.ToString() );
		}
	}
}
