/*
 * Requests the per-grade stage details for one weekly event stage and keeps the parsed reply in
 * the static Data. Open reads the stage master ID from the shared ServerClient's
 * currentStringParam, appends it unescaped to the session and token path, and resets Data.RESULT
 * to 0 so the old result no longer reads as success. Done then replaces Data with the deserialized
 * reply, passes server time and the regenerated token to the base class, reports RESULT, and
 * succeeds only when RESULT is 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SCAPI_WeekEventStageGrade :  SCAPI_Base  {
	//----------------------------------------------------------------------------------
	// 	Result
	//----------------------------------------------------------------------------------
	//	1 : 成功
	//	11 : アクセストークン認証エラー


	// 受け取るデータ
	[System.Serializable]
	public class _WEEK_EVENT_STAGE_GRADE_DATA
	{
		public int				stage_id;
		public int				stage_master_id;
		public int				grade_type;
		public int				use_ap;
		public int				stage_attribution;								// ステージ属性
		public int				hidden_stage_attribution_flag;					// 報酬非表示ステージ属性フラグ
		public int				get_coin;
		public int				get_rank_exp;
		public int				get_diver_exp;
		public int				reward_rate_id;
		public int				reward_rate_id_event_mid;
		public int				reward_rate_id_event_big;
		public int				treasure_box_drop_rate_id;						// 宝箱ドロップ率 確率テーブルID
		public int				treasure_box_drop_rate_id_event;				// 宝箱ドロップ率 イベント確率テーブルID
		public string			client_ai_file_name;
		public string			banner_url;
		public int				continue_flag;
		public int				continue_cost;
		public int				playCount;
		public int				clearCount;
		public string			stage_name;
		public string			stage_name_ko;
		public string			stage_name_en;
		public string			chapter_title;
		public string			chapter_title_ko;
		public string			chapter_title_en;
		public string			scenario_title;
		public string			scenario_desc;
		public List<int>		reward_diver_id_list;
		/// <summary>
		/// These seven event blocks share the _EVENT_DATA shape from
		/// SCAPI_EventStageLevelList_Base, so they parse the same way as the other event stage
		/// replies.
		/// </summary>
		public SCAPI_EventStageLevelList_Base._EVENT_DATA					event_ap;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA					event_coin;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA					event_exp;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA					event_reward_rate_mid;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA					event_reward_rate_big;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA					event_treasurebox_drop_rate_mid;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA					event_treasurebox_drop_rate_big;
		public int				use_ap_default;									// 消費AP(事前取得)
	}

	[System.Serializable]
	public class WeekEventStageMasterListResult
	{
		public int		RESULT;							// 実行結果
		public List<_WEEK_EVENT_STAGE_GRADE_DATA>		WEEK_EVENT_STAGE_GRADE_DATA;	// デイリーイベントステージ用データ詳細のリスト
		public string	ACCESS_TOKEN_REGEN;				// 新しいアクセストークン
		public long		CURRENT_TIME;					// サーバーの現在の時間（UnixTimeStamp）
	}

	// 参照用データ
	public static WeekEventStageMasterListResult Data = new WeekEventStageMasterListResult();
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		
		// リクエスト
		// ステージマスタIDのみ必須パラメータ
		sc.createConnectPost_SID("/game/weekstage/list/get/grade/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.currentStringParam, null);
		
		// Zero is not one of the listed result codes, so any check made before Done finishes sees
		// a request that has not succeeded.
		Data.RESULT = 0;
	}
	
	public override bool Done(string res)
	{
		// Data is swapped for a new object rather than updated in place, so references to the old
		// Data or its list keep the previous reply.
		Data = LitJson.JsonMapper.ToObject<WeekEventStageMasterListResult>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		
		// Only 1 counts as success; 11 and any other code make Done return false.
		return (Data.RESULT == 1);
	}
}
