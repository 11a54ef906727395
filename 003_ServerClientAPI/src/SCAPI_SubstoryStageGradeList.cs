/*
 * Requests the per-grade stage list for one substory and keeps the parsed reply in the static Data
 * field. Open posts to a path built from the session id, access token and currentStringParam, and
 * clears RESULT on the existing Data. Done then replaces Data with the JSON-mapped reply, passes
 * its server time and regenerated token to the base class, reports RESULT, and returns true only
 * when RESULT is 1. Each grade entry mixes settings read from the reply with fields this class
 * never sets, such as the play and clear counts and the unlock state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SCAPI_SubstoryStageGradeList : SCAPI_Base
{
	/// <summary>
	/// Field names must match the JSON keys, because LitJson maps the reply onto fields by name, so
	/// renaming a field stops it being filled. Number fields start at zero through new int() or new
	/// long(), while strings and lists stay null when the reply leaves them out.
	/// </summary>
	[Serializable]
	public class _SUBSTORY_STAGE_GRADE_DATA
	{
		public int								stage_master_id					= new int();
		public int								stage_id						= new int();
		public int								grade_type						= new int();
		public int								play_condition_id				= new int();
		public long								start_at						= new long();
		public long								end_at							= new long();
		public int								stage_attribution				= new int();
		public int								hidden_stage_attribution_flag	= new int();
		public string							stage_name_sub;
		public string							comment;
		public int								use_ap							= new int();						// 消費AP
		public int								get_coin						= new int();
		public int								get_rank_exp					= new int();
		public int								get_diver_exp					= new int();
		public string							client_ai_file_name;
		public string							client_bg_file_name;
		public int								continue_flag					= new int();
		public int								continue_cost					= new int();
		public int								clear_max						= new int();
		public int								clear_max_disp_flag				= new int();
		public string							banner_url;
		public int								banner_info_enable				= new int();
		public string							banner_info_url;
		public string							banner_info_link_url;
		public int								skill_charge_ticket_enable_flag			= new int();
		public int								skill_charge_ticket_limit_count			= new int();
		public int								skill_all_charge_ticket_limit_count		= new int();
		public List<int>						sp_auto_skill_diver_ids;			// スペシャルオートスキル対象ダイバーid一覧
		public int								overlap_reinforce_lucky_flag			= new int();				// 重複強化おまけチャンスフラグ

		public string							scenario_title;			// メインストーリーか、ステージかの判別

		public string							scenario_desc;			// ストーリーグループ説明（メインか、ステージストーリーか）

		public SCAPI_EventStageLevelList_Base._EVENT_DATA   	event_ap;			// 消費ap
		public SCAPI_EventStageLevelList_Base._EVENT_DATA   	event_exp;			// 獲得exp
		public SCAPI_EventStageLevelList_Base._EVENT_DATA   	event_coin;			// 獲得coin
		public SCAPI_EventStageLevelList_Base._EVENT_DATA   	event_drop_rate;			// ドロップ率分子（全ステージが対象）
		public SCAPI_EventStageLevelList_Base._EVENT_DATA   	event_drop_rate_mid;			// ドロップ率分子（中ステージが対象）
		public SCAPI_EventStageLevelList_Base._EVENT_DATA   	event_drop_rate_big;			// ドロップ率分子（大ステージが対象）
		public SCAPI_EventStageLevelList_Base._EVENT_DATA   	event_reward_rate;			// ランダム報酬率分子（全ステージが対象）
		public SCAPI_EventStageLevelList_Base._EVENT_DATA   	event_reward_rate_mid;			// ランダム報酬率分子（中ステージが対象）
		public SCAPI_EventStageLevelList_Base._EVENT_DATA   	event_reward_rate_big;			// ランダム報酬率分子（大ステージが対象）
		public SCAPI_EventStageLevelList_Base._EVENT_DATA   	event_treasurebox_drop_rate;			// 宝箱ドロップ率分子（全ステージが対象）
		public SCAPI_EventStageLevelList_Base._EVENT_DATA   	event_treasurebox_drop_rate_mid;			// 宝箱ドロップ率分子（中ステージが対象）
		public SCAPI_EventStageLevelList_Base._EVENT_DATA   	event_treasurebox_drop_rate_big;			// 宝箱ドロップ率分子（大ステージが対象）

		// 消化済みデータ
        public ServerClientAPI.ResponseData.ConditionData		playConditionData;			// ステージ解放条件

        /// <summary>
        /// Nothing in this class reads or writes these counters or the unlock fields below. A new
        /// reply replaces Data, and with it every entry, so any values set on the previous entries
        /// are lost.
        /// </summary>
        public int                              		playCount                     			= new int();                // プレイ回数
        public int                              		clearCount                    			= new int();                // クリア回数
		public List<SCAPI_StageInfo.
			_stageUnlockConditionStatus>				stageUnlockConditionStatus;			// ステージ解放条件達成に必要な指標と、その状況
		public bool										isStageUnlock							= new bool();				// ステージがアンロック状態であるか
		public string									chapter_title;			// 章タイトル

		public int										use_ap_default					= new int();				// 表示用AP
        public List<int>                                reward_diver_id_list;          // クリア報酬としてエントリーされる可能性のあるダイバーのId一覧.
    }
	[Serializable]
	public class SubstoryStageGradeListResult
	{
		public int						RESULT						= new int();
		public List<_SUBSTORY_STAGE_GRADE_DATA>	SUBSTORY_STAGE_GRADE_LIST_DATA;
		public bool						SUBSTORY_STAGE_SCENARIO_OPENING	= new bool();				// ストーリーシーン(オープニング)を観たか
		public bool						SUBSTORY_STAGE_SCENARIO_VIEW	= new bool();				// ストーリーシーンを観たか
		public string					ACCESS_TOKEN_REGEN;
		public long						CURRENT_TIME;
	}
	//==============================================================================
	public static SubstoryStageGradeListResult Data	= new SubstoryStageGradeListResult();

	public SCAPI_SubstoryStageGradeList(){}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// The path joins the session id and access token with "@" and then appends
		// currentStringParam, so that value must be set before Open. For example, session "s1",
		// token "t9" and param "40" give "/game/substory/list/grade/s1@t9/40". The post body is
		// null.
		sc.createConnectPost_SID("/game/substory/list/grade/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.currentStringParam, null);

		// This clears the previous reply's code on the current Data until Done replaces the whole
		// object.
		Data.RESULT					= new int();
	}

	public override bool Done(string res)
	{
		Data				= LitJson.JsonMapper.ToObject<SubstoryStageGradeListResult>(res);

		// The time and token are handed to the base class before the result check, so they are
		// applied even when RESULT is not 1.
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		return Data.RESULT == 1;
	}
}
