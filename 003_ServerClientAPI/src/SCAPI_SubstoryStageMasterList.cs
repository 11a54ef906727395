/*
 * Requests the substory stage master list and keeps the parsed reply in the static Data field,
 * using the same Open-then-Done sequence as the grade list but with no trailing path parameter.
 * Done replaces Data with the JSON-mapped reply, hands its time and regenerated token to the base
 * class, reports RESULT, and returns true only for RESULT 1.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SCAPI_SubstoryStageMasterList : SCAPI_Base
{
	[Serializable]
	public class _SUBSTORY_STAGE_MASTER_DATA
	{
		public int								stage_master_id					= new int();
		public string							stage_name;
		public int								cond_main_stage_id				= new int();
		public int								cond_get_diver_id				= new int();
		public int								cond_lv_max_diver_id			= new int();
		public int								cond_overdive_diver_id			= new int();
		public int								cond_overdive_count				= new int();
		public string							banner_url;
		public int								banner_info_enable				= new int();
		public string							banner_info_url;
		public string							banner_info_link_url;
		public long								start_at						= new long();
		public long								end_at							= new long();

		public int								ip_flag							= new int();
		public int								order_no						= new int();

		/// <summary>
		/// This list starts empty instead of null, so it can be iterated without a null check when
		/// the reply omits the key.
		/// </summary>
		public List<int> story_standing_diver_ids = new List<int>();
		// クライアント計算データ
		public List<SCAPI_StageInfo.
			_stageUnlockConditionStatus>		stageUnlockConditionStatus;			// ステージ解放条件達成に必要な指標と、その状況
		public bool								isStageUnlock					= new bool();				// ステージがアンロック状態であるか
		public bool								isAllStageClear					= new bool();				// 配下ステージを全てクリア済みかどうか
		
		public int								playCountTotal					= new int();				// 合計プレイ回数
		public string							chapter_title;			// 章タイトル

		public List<int>                        sp_auto_skill_diver_ids;          // ステージデータに紐づくダイバーIDをここに格納しておく。
	}
	[Serializable]
	public class SubstoryStageMasterListResult
	{
		public int							RESULT							= new int();
		public List<_SUBSTORY_STAGE_MASTER_DATA>	SUBSTORY_STAGE_MASTER_LIST_DATA;
		public string						ACCESS_TOKEN_REGEN;
		public long							CURRENT_TIME;
	}
	//==============================================================================
	public static SubstoryStageMasterListResult Data	= new SubstoryStageMasterListResult();

	public SCAPI_SubstoryStageMasterList(){}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// Unlike the grade request, the path ends at the access token and does not use
		// currentStringParam.
		sc.createConnectPost_SID("/game/substory/list/master/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN, null);

		Data.RESULT					= new int();
	}

	public override bool Done(string res)
	{
		Data				= LitJson.JsonMapper.ToObject<SubstoryStageMasterListResult>(res);

		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		// Data keeps the parsed reply even on failure, so callers must check this return value
		// before trusting the list.
		return Data.RESULT == 1;
	}
}
