/*
 * Builds the result screens under the "result_sub_root" child and swaps between them with timed
 * transitions. Start adds the background and title prefabs, fires their "start" triggers and shows
 * panel 0. ChangeResult fires the current panel's end trigger and arms a frame counter that Update
 * steps through: after 30 frames it destroys the old panel and builds the requested one, then
 * waits 30 more frames before clearing the busy flag. ResultList holds the current panel, Tab
 * records its id, and IsMoveResult lets callers see whether a swap is still running.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultRoot : MonoBehaviour {

	/// <summary>
	/// Assigned in Start rather than Awake, so it stays null until this component's first frame.
	/// </summary>
	public static ResultRoot Instance		= null;

	/// <summary>
	/// inResult adds one panel per build; outResult and deleteResult only act on element 0, and
	/// deleteResult then empties the list.
	/// </summary>
	public List<GameObject> ResultList		= new List<GameObject>();

	/// <summary>
	/// Tab is the id of the panel last built; ChangeTab is the pending target and is reset to -1 on
	/// every idle frame.
	/// </summary>
	public int Tab							= 0;
	public int ChangeTab					= 0;

	public GameObject ResultBG				= null;
	public GameObject ResultTitle			= null;

	public GameObject rootSub				= null;

	/// <summary>
	/// moveTab is the transition phase (0 idle, 1 waiting to swap, 2 settling) and moveWait counts
	/// the frames left in that phase.
	/// </summary>
	private int moveWait			= 0;
	private int moveTab				= 0;
	private bool bMove				= false;

	private void Awake() {
	}

	// Use this for initialization
	void Start() {
		Instance = gameObject.GetComponent<ResultRoot>();
		GameObject sub = ( gameObject.transform.Find("result_sub_root")).gameObject;

		// 背景
		GameObject bg = NGUITools.AddChild( sub, Resources.Load("result/result_bg") as GameObject );
		if( bg != null ) {
			ResultBG = bg;
			// 5:8対応
			if ( RootViewController.aspect5x8 == true ) {
				// On 5:8 screens the blurred layer is widened only horizontally, e.g. fr 1.0 gives
				// x scale 1.12 and y scale 1.0.
				MenuUtil.Scale( bg, "bg_black_blar", ( 1.12f * RootViewController.fr ), 1.0f );
				MenuUtil.WidgetSize( bg, "bg_black", RootViewController.fw, RootViewController.fh );
				MenuUtil.WidgetSize( bg, "bg_Texture", RootViewController.fw, RootViewController.fh );
			}
		}
		GameObject title = NGUITools.AddChild( sub, Resources.Load("result/result_title") as GameObject );
		if( title != null ) {
			ResultTitle = title;
			// 5:8対応
			if ( RootViewController.aspect5x8 == true ) {
				MenuUtil.Position( title, null, 0.0f, RootViewController.lx );
				MenuUtil.Scale( title, null, ( 1.12f * RootViewController.fr ), ( 1.12f * RootViewController.fr ) );
			}
		}

		// Both start visible so the first panel appears over them.
		DispBG( true );
		DispTitle( true );

		inResult( 0 );

	}

	// Update is called once per frame
	void Update() {
		switch( moveTab ) {
		// 待機状態
		case 0:
			ChangeTab = -1;
			bMove = false;
			break;
		// 出力待機
		case 1:
			// Pre-decrement with moveWait at 30 means the swap runs on the 30th Update after
			// ChangeResult.
			if( --moveWait <= 0 ) {
				// 画面遷移
				deleteResult();

				// Builds from ChangeTab, which phase 0 would overwrite with -1, so the swap must
				// happen before returning to idle.
				inResult(ChangeTab);

				moveWait	= 30;
				moveTab++;
			}
			break;
			// moveWait待機
		case 2:
			// Second 30-frame wait, so bMove stays true for about 60 frames in all.
			if( --moveWait <= 0 ) {
				// リセット
				moveWait	= 0;
				moveTab		= 0;
				bMove		= false;
			}
			break;
		}
	}

	// リザルト画面をかえる
	public void ChangeResult( int tabID ) {
		// Uses the current Tab before it changes, so the end trigger matches the panel being
		// removed. Calling again mid-transition overwrites ChangeTab and restarts the wait.
		outResult( Tab );

		ChangeTab	= tabID;
		moveWait	= 30;
		moveTab		= 1;
		bMove		= true;
	}

	// 背景をだす
	public void DispBG( bool sw ) {
		// true plays "start", false plays "end".
		MenuUtil.SetTrigger( ResultBG, null, ( ( sw == true ) ? "start" : "end" ) );
	}

	// とタイトルをだす
	public void DispTitle( bool sw ) {
		MenuUtil.SetTrigger( ResultTitle, null, ( ( sw == true ) ? "start" : "end" ) );
	}

	// 画面がうごいているか
	public bool IsMoveResult() {
		return ( ( bMove == true ) ? true : false );		
	}


	// 画面を作成
	private void inResult( int tabID ) {
		// Each case adds its prefab under result_sub_root, starts it, stores it in ResultList and,
		// on 5:8 screens, stretches a named background by its own factor. An id outside 0–8 builds
		// nothing.
		switch( tabID ) {
		// レポート
		case 0:
			{
				GameObject sub = ( gameObject.transform.Find("result_sub_root")).gameObject;
				GameObject result = NGUITools.AddChild( sub, Resources.Load("result/result_report") as GameObject );
				MenuUtil.SetTrigger( result, null, "start" );
				ResultList.Add( result );
				// 5:8対応
				if ( RootViewController.aspect5x8 == true ) {
					MenuUtil.Scale( result, "report_bg", ( 1.12f * RootViewController.fr ), 1.0f );
				}
			}
			break;
		// 成長レポート
		case 1:
			{
				GameObject sub = ( gameObject.transform.Find("result_sub_root")).gameObject;
				GameObject result = NGUITools.AddChild( sub, Resources.Load("result/result_diver_lv") as GameObject );
				MenuUtil.SetTrigger( result, null, "start" );
				ResultList.Add( result );
				// 5:8対応
				if ( RootViewController.aspect5x8 == true ) {
					MenuUtil.Scale( result, "bg", ( 1.12f * RootViewController.fr ), 1.0f );
				}
			}
			break;
		// 職員への要求
		case 2:
			{
				GameObject sub = ( gameObject.transform.Find("result_sub_root")).gameObject;
				GameObject result = NGUITools.AddChild( sub, Resources.Load("result/result_friend_demand") as GameObject );
				MenuUtil.SetTrigger( result, null, "start" );
				ResultList.Add( result );
				// 5:8対応
				if ( RootViewController.aspect5x8 == true ) {
					MenuUtil.Scale( result, "deco_bg", ( 1.02f * RootViewController.fr ), 1.0f );
				}
			}
			break;
		// メガミとの親交
		case 3:
			{
				GameObject sub = ( gameObject.transform.Find("result_sub_root")).gameObject;
				GameObject parent = Resources.Load("result/result_megami") as GameObject;
				GameObject result = NGUITools.AddChild( sub, parent );
				// This panel gets its layer from the prefab instead of a "start" trigger.
				MenuUtil.SetLayer( result, parent );
				ResultList.Add( result );
				// 5:8対応
				if ( RootViewController.aspect5x8 == true ) {
					MenuUtil.Scale( result, "bg", ( 1.05f * RootViewController.fr ), 1.0f );
				}
			}
			break;
		// プレゼント
		case 4:
			{
				GameObject sub = ( gameObject.transform.Find("result_sub_root")).gameObject;
				GameObject result = NGUITools.AddChild( sub, Resources.Load("result/result_gift") as GameObject );
				MenuUtil.SetTrigger( result, null, "start" );
				ResultList.Add( result );
				// 5:8対応
				if ( RootViewController.aspect5x8 == true ) {
					MenuUtil.Scale( result, "bg", ( 1.1f * RootViewController.fr ), 1.0f );
				}
			}
			break;
		// 新ダイバー
		case 5:
			{
				GameObject sub = ( gameObject.transform.Find("result_sub_root")).gameObject;
				GameObject result = NGUITools.AddChild( sub, Resources.Load("result/result_get_diver_root") as GameObject );
				MenuUtil.SetTrigger( result, null, "start" );
				// No 5:8 scaling is applied to this panel.
				ResultList.Add( result );
			}
			break;

			//エピソード完了ステージ
			case 6:
			{
				GameObject sub = ( gameObject.transform.Find("result_sub_root")).gameObject;
				GameObject result = NGUITools.AddChild( sub, Resources.Load("result/result_complete") as GameObject );
				MenuUtil.SetTrigger( result, null, "start" );
				ResultList.Add( result );
				// 5:8対応
				if ( RootViewController.aspect5x8 == true ) {
					MenuUtil.Scale( result, "bg", ( 1.1f * RootViewController.fr ), 1.0f );
				}
			}
			break;

		// スコア
		case 7:
			{
				GameObject sub = ( gameObject.transform.Find("result_sub_root")).gameObject;
				GameObject result;
				// SpecialStageType 3 and 2 choose dedicated prefabs; any other value picks the
				// prefab by episode and the trigger by grade mode.
				if (SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == 3) {	//前回までの記録
					result = NGUITools.AddChild(sub, Resources.Load("result/result_score_ranking") as GameObject);
					// Unity names an instantiated copy after its prefab plus "(Clone)", so
					// renaming gives every score variant the same name as the plain score panel.
					result.name = "result_score(Clone)";
					MenuUtil.SetTrigger(result, null, "start");
				} else if (SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == 2) {	//今回のランキング報酬
					result = NGUITools.AddChild(sub, Resources.Load("result_ranking_reward") as GameObject);
					result.name = "result_score(Clone)";
					MenuUtil.SetTrigger(result, null, "start");
				} else {
					if (SaveData.Data.showEpisodeId == 1) {
						result = NGUITools.AddChild(sub, Resources.Load("result/result_score") as GameObject);
					} else {
						result = NGUITools.AddChild(sub, Resources.Load("result/result_score_ep2") as GameObject);
						result.name = "result_score(Clone)";
					}

					// Grade mode 0 plays "start_normal", any other value "start_no_crown";
					// outResult picks the matching end trigger.
					if (SaveData.Data.showGradeMode == 0) {
						MenuUtil.SetTrigger(result, null, "start_normal");
					} else {
						MenuUtil.SetTrigger(result, null, "start_no_crown");
					}
				}

				ResultList.Add( result );
				// 5:8対応
				if ( RootViewController.aspect5x8 == true ) {
					MenuUtil.Scale( result, "bg", ( 1.1f * RootViewController.fr ), 1.0f );
				}
			}
			break;
		// 幸運箱
		case 8:
			{
				GameObject sub = ( gameObject.transform.Find("result_sub_root")).gameObject;
				GameObject result = NGUITools.AddChild( sub, Resources.Load("result/result_luck_gift") as GameObject );
				MenuUtil.SetTrigger( result, null, "start" );
				ResultList.Add( result );
				// 5:8対応
				if ( RootViewController.aspect5x8 == true ) {
					MenuUtil.Scale( result, "bg", ( 1.1f * RootViewController.fr ), 1.0f );
				}
			}
			break;
		}
		// Set even when no case matched, so Tab can name a panel that was never built.
		Tab = tabID;
	}

	// 画面を撤去する
	private void outResult( int tabID ) {
		switch( tabID ) {
			// スコア
			case 7:
				{
					// Repeats inResult's SpecialStageType test so the end trigger pairs with the
					// start trigger that was used.
					if (SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType != 3 && SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType != 2) {
						if (ResultList.Count > 0) {
							MenuUtil.SetTrigger(ResultList[0], null, (SaveData.Data.showGradeMode == 0) ? "end_normal" : "end_no_crown");
						}
					}else{
						if (ResultList.Count > 0) {
							MenuUtil.SetTrigger(ResultList[0], null, "end");
						}
					}
					break;
				}
			default:
			{
				if( ResultList.Count > 0 ) {
					MenuUtil.SetTrigger( ResultList[0], null, "end" );
				}
				break;
			}
		}
	}

	// 配列を撤去する
	private void deleteResult() {
		// Only the first entry is destroyed before the whole list is cleared.
		if( ResultList.Count > 0 ) {
			Destroy( ResultList[0] );
		}
		ResultList.Clear();
	}

}
