/*
 * Requests the term event stage master list and keeps the parsed reply in the static Data field;
 * the reply carries three lists named for their ranking state. Open posts to the special-stage
 * path with the session id, access token and currentStringParam, and clears RESULT on the old
 * Data. Done replaces Data with the JSON-mapped reply, passes its time and regenerated token to
 * the base class, reports RESULT, and returns true only when RESULT is 1. All three lists share
 * one entry type holding schedule times, Korean and English names, key requirements and event
 * modifiers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SCAPI_TermEventStageMaster : SCAPI_Base
{
	[Serializable]
	public class _TERM_EVENT_STAGE_MASTER_DATA
	{
		public int					id							= new int();				// ID
		public int					schedule_master_id			= new int();				// スケジュールID
		public string				stage_name;			// 名前

		/// <summary>
		/// The Korean and English variants sit beside the base name; nothing in this class chooses
		/// between them.
		/// </summary>
		public string				stage_name_ko;			// 名前
		public string				stage_name_en;			// 名前

		public string				chapter_title;			// 章タイトル

		public string				chapter_title_ko;			// 章タイトル
		public string				chapter_title_en;			// 章タイトル

		public long					event_start_at				= new long();				// スケジュール開始日時
		public long					event_end_at				= new long();				// スケジュール終了日時
		public int					enable_flag					= new int();				// 有効フラグ
		public string				banner_url;			// バナー画像
		public int					banner_info_enable			= new int();				// バナー小窓用画像有効化フラグ
		public string				banner_info_url;			// バナー小窓用画像
		public string				banner_info_link_url;			// バナー小窓用画像URL
		public int					order_no					= new int();				// 解放順

		public bool					isAllStageClear				= new bool();				// 配下ステージを全てクリア済みかどうか
		public int					playCountTotal				= new int();				// 合計プレイ回数
		
		public List<int> story_standing_diver_ids = new List<int>();

        public List<int>            sp_auto_skill_diver_ids;          // ステージデータに紐づくダイバーIDをここに格納しておく。

		// 鍵の種類
		public int					unlock_key_id						= new int();										// 事前に使用する鍵のID
		/// <summary>
		/// The key requirements are plain ints taken from the reply. This class never sets the
		/// held-key fields below, and they return to their defaults whenever Done replaces Data.
		/// </summary>
		public int					unlock_key_flag						= new int();										// 鍵が必要であるか
		public int					unlock_key_shop_item_flag			= new int();										// 鍵がショップで買えるか
		public int					unlock_key_shop_item_id				= new int();										// ショップで買うのに必要なアイテムID
		public int					unlock_key_shop_item_price			= new int();										// ショップで買うのに必要なアイテムの値段
		// 鍵を持っているか
		public bool					isKeyHold							= new bool();										// 鍵を所持しているか
		public int					key_item_inventory_id				= new int();										// 鍵を所持しているのであれば所持アイテムID
		public int					key_item_amount						= new int();										// 鍵を所持しているのであれば所持アイテム数

		public  int					ranking_fix_status						= new int();										// 確定状態 -1:スコアランキング、ｘｘアタック共になし 0:確定待ち 1:確定済み

		/// <summary>
		/// Only a subset of the event modifiers on substory grades appears here: there is no
		/// all-stage drop rate and no big-stage reward rate.
		/// </summary>
		public SCAPI_EventStageLevelList_Base._EVENT_DATA
		             				event_ap;			// 消費ap
		public SCAPI_EventStageLevelList_Base._EVENT_DATA
		             				event_exp;			// 獲得exp
		public SCAPI_EventStageLevelList_Base._EVENT_DATA
		             				event_coin;			// 獲得coin
		public SCAPI_EventStageLevelList_Base._EVENT_DATA
		             				event_drop_rate_mid;			// ドロップ率分子（中ステージが対象）
		public SCAPI_EventStageLevelList_Base._EVENT_DATA
		             				event_drop_rate_big;			// ドロップ率分子（大ステージが対象）
		public SCAPI_EventStageLevelList_Base._EVENT_DATA
		             				event_reward_rate_mid;			// ランダム報酬率分子（中ステージが対象）
		public SCAPI_EventStageLevelList_Base._EVENT_DATA
		             				event_treasurebox_drop_rate;			// 宝箱ドロップ率分子（全ステージが対象）
		public int						score_ranking_flag				= new int();				// スコアランキングフラグ
		public int						point_ranking_flag				= new int();				// ポイントランキングフラグ
		public int						point_reward_flag				= new int();				// ポイント報酬フラグ
		public long					schedule_start_date_time				= new long();				// スケジュール開始日時
		public long					schedule_end_date_time				= new long();				// スケジュール終了日時
		public long					schedule_entry_end_at				= new long();				// エントリー終了日時
	}
	[Serializable]
	public class TermEventStageMasterListResult
	{
		public int									RESULT			= new int();
		/// <summary>
		/// Each of the three lists holds the same entry type, and any of them stays null if the
		/// reply omits its key.
		/// </summary>
		public List<_TERM_EVENT_STAGE_MASTER_DATA>	TERM_EVENT_STAGE_MASTER_NO_RANKING_DATA;
		public List<_TERM_EVENT_STAGE_MASTER_DATA>	TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_ENABLED_DATA;
		public List<_TERM_EVENT_STAGE_MASTER_DATA>	TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_CLOSED_DATA;
		public string								ACCESS_TOKEN_REGEN;
		public long									CURRENT_TIME;
	}
	//==============================================================================
	public static TermEventStageMasterListResult	Data			= new TermEventStageMasterListResult();

	public SCAPI_TermEventStageMaster(){}
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// The path uses the same session@token form as the substory requests, with
		// currentStringParam appended; for example, "/game/specialstage/list/get/master/s1@t9/7".
		sc.createConnectPost_SID("/game/specialstage/list/get/master/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);

		Data.RESULT					= new int();
	}

	public override bool Done(string res)
	{
		Data				= LitJson.JsonMapper.ToObject<TermEventStageMasterListResult>(res);

		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		// As with the other list requests, Data holds the new reply even when RESULT is not 1, and
		// the time and token have already been applied by this point.
		return Data.RESULT == 1;
	}
}
