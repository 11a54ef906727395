/*
 * Fetches the full list of weekly event stage masters and keeps the parsed reply in the static
 * Data. Open needs only the shared ServerClient's session ID and access token, and it resets
 * Data.RESULT to 0. Done replaces Data with the deserialized reply, updates server time and token
 * through the base class, reports RESULT, and returns true only for 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SCAPI_WeekEventStageMaster :  SCAPI_Base  {
	//----------------------------------------------------------------------------------
	// 	Result
	//----------------------------------------------------------------------------------
	//	1 : 成功
	//	11 : アクセストークン認証エラー
	// 受け取るデータ

	[System.Serializable]
	public class _WEEK_EVENT_STAGE_MASTER_DATA
	{
		public int id;										// バトルステージID
		public int enable_weekday;
		public string stage_name;
		public string chapter_title;
		public long event_start_at;
		public long event_end_at;
		public int enable_flag;								// 有効フラグ
		public string banner_url;
		public int	banner_info_enable;						//バナーenable
		public string banner_info_url;						// バナー情報URL
		public string banner_info_link_url;					// バナー情報リンクURL
		public List<int> sp_auto_skill_diver_ids;			// スペシャルスキルを強制発動するドロイドID一覧
		public int overlap_reinforce_lucky_flag;			// 強化成功発動降臨ドロップ演出フラグ
		public long event_close_at;							// ステージ表示終了日時
		public SCAPI_EventStageLevelList_Base._EVENT_DATA	event_ap;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA	event_exp;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA	event_coin;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA	event_drop_rate_mid;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA	event_drop_rate_big;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA	event_treasurebox_drop_rate;
		/// <summary>
		/// Done builds a new Data object on each reply, so this flag is false again after every
		/// refresh unless the reply carries the field.
		/// </summary>
		public bool isAllStageClear;// ※Clientでしか使用しない項目
		public int	playCountTotal;// イベントステージ 挑戦回数の合計値
	}

	[System.Serializable]
	public class WeekEventStageMasterListResult
	{
		public int		RESULT;									// 実行結果
		public List<_WEEK_EVENT_STAGE_MASTER_DATA>		WEEK_EVENT_STAGE_MASTER_LIST;	// ステージマスタ情報
		public string	ACCESS_TOKEN_REGEN;						// 新しいアクセストークン
		public long		CURRENT_TIME;							// サーバーの現在の時間（UnixTimeStamp）
	}

	// 参照用データ
	public static WeekEventStageMasterListResult Data = new WeekEventStageMasterListResult();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		
		// リクエスト
		sc.createConnectPost_SID("/game/weekstage/list/get/master/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN, null);

		Data.RESULT = 0;
	}

	public override bool Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<WeekEventStageMasterListResult>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		// A code of 11 or any value other than 1 returns false, while Data still holds whatever
		// the reply contained.
		return (Data.RESULT == 1);
	}
}
