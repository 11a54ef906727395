/*
 * Abstract base for requests whose JSON reply describes event stage grades, accumulated point
 * rewards and the player's own rankings. It declares the response classes and Done but no Open, so
 * a concrete subclass builds the request. Done parses the reply into a static Data held on this
 * base type, so all subclasses share one result. It then updates time, token and result code, and
 * returns true only for RESULT 1. SCAPI_EventStageEntrance reuses _EVENT_DATA for its own event
 * fields.
 */
using System.Collections.Generic;
using LitJson;

public abstract class SCAPI_EventStageLevelList_Base : SCAPI_Base
{
	[System.Serializable]
	public class _EVENT_DATA
	{
		public bool event_on;
		public int enable_data;
		public int disable_data;
		public int enable_time;
		public int disable_time;
		public int effective_amount;
	}

	[System.Serializable]
	public class _set_effect
	{
		public List<int> set_diver_ids = new List<int>();
		public List<int> set_effect_values = new List<int>();
	}

	[System.Serializable]
	public class _EVENT_STAGE_GRADE_DATA
	{
		public int stage_id;
		public int stage_master_id;
		public int grade_type;
		public int use_ap;
		public int stage_attribution;
		public int hidden_stage_attribution_flag;
		public int get_coin;
		public int get_rank_exp;
		public int get_diver_exp;
		public List<int> reward_diver_id_list;
		public string client_ai_file_name;				// AI Name
		public string banner_url;
		public int continue_flag;
		public int continue_cost;
		public int reward_rate_id;						// 보상횟수(상시)
		public int reward_rate_id_event_mid;			// 보상횟수(이벤트 중)
		public int reward_rate_id_event_big; 			// 보상횟수(이벤트 대)
		public int treasure_box_drop_rate_id;			// 트레져박스 드롭률(상시)
		public int treasure_box_drop_rate_id_event;		// 트레져박스 드롭률(이벤트)
		public string stage_name;
		public string stage_name_ko;
		public string stage_name_en;
		public string chapter_title;
		public string chapter_title_ko;
		public string chapter_title_en;
		public string scenario_title;
		public string scenario_desc;		
		public int playCount; //플레이 횟수	
		public int clearCount; //클리어 횟수
		public _EVENT_DATA event_ap;
		public _EVENT_DATA event_coin;
		public _EVENT_DATA event_exp;
		public _EVENT_DATA event_reward_rate_mid;
		public _EVENT_DATA event_reward_rate_big;
		public _EVENT_DATA event_treasurebox_drop_rate_mid;
		public _EVENT_DATA event_treasurebox_drop_rate_big;
		/// <summary>
		/// Initialized here so a grade object built without this key still has an empty effect
		/// holder rather than null.
		/// </summary>
		public _set_effect set_effect = new _set_effect();
		public int use_ap_default;
		public bool is_challenge_target;
		public int challenge_max_num;
		public int challenge_cleared_count;
		public bool isStageUnlock;
		/// <summary>
		/// The unlock condition types belong to other APIs, so this class depends on their layouts.
		/// </summary>
		public ServerClientAPI.ResponseData.ConditionData playConditionData;
		public List<SCAPI_StageInfo._stageUnlockConditionStatus> stageUnlockConditionStatus;
		public int banner_template_code;
		/// <summary>
		/// Starts empty so callers can iterate it without a null check.
		/// </summary>
		public List<_BANNER_TEMPLATE> banner_template_json_1 = new List<_BANNER_TEMPLATE>();// 미션 대상 cg 캐릭터와 스킨
	}

	[System.Serializable]
	public class _BANNER_TEMPLATE
	{
		public int item_category;
		public int item_id;
	}

	[System.Serializable]
	public class _diver_info
	{
		public int attribution;
		public int	base_attack;
		public int	base_heal;
		public int	base_life;
		public int	cost;
		public int	grow_type;
		public int	id;
		public int	rarity;
		public string name;
	}

	[System.Serializable]
	public class _item_info
	{
		public int id;
		public string item_description;
		public int item_effect;
		public int item_icon;
		public string item_name;
		public int item_type;
	}

	[System.Serializable]
	public class _ACCU_POINT_NEXT_REWARD
	{
		public int reward_category;
		public int reward_item_icon;
		public int reward_item_id;
		public _item_info item_info;
		public _diver_info diver_info;
	}

	[System.Serializable]
	public class _ACCU_POINT_REWARD_DATA
	{
		public int accu_point;
		public bool accu_point_reward_complete;
		public int accu_point_next_reward_remain_point;
		public _ACCU_POINT_NEXT_REWARD accu_point_next_reward;
	}

	[System.Serializable]
	public class _ACCU_OWN_RANKING
	{
	    public int ranking;
	    public long score;
	    public int accu_point;
	}

	[System.Serializable]
	public class EventStageLevelListResult
	{
		public int RESULT;
		/// <summary>
		/// Both grade lists start empty so code reading Data before the first reply can loop over
		/// them safely.
		/// </summary>
		public List<_EVENT_STAGE_GRADE_DATA> WEEK_EVENT_STAGE_GRADE_DATA = new List<SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA>();
		public List<_EVENT_STAGE_GRADE_DATA> TERM_EVENT_STAGE_GRADE_DATA = new List<SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA>();
		/// <summary>
		/// This field has no initializer and stays null until a reply includes it.
		/// </summary>
		public _ACCU_POINT_REWARD_DATA ACCU_POINT_REWARD_DATA;
		public _ACCU_OWN_RANKING SCORE_OWN_RANKING;
		/// <summary>
		/// Score ranking and point ranking share one shape. Only the field they arrive in tells
		/// them apart.
		/// </summary>
		public _ACCU_OWN_RANKING POINT_OWN_RANKING;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
		public bool TERM_EVENT_SCENARIO_OPENING;	// 시나리오가 열려있는지 ?
		public bool TERM_EVENT_SCENARIO_VIEW;		// 시나리오를 보았는지 ?
	}

	/// <summary>
	/// Because the field is static on the abstract base, every subclass reads and writes the same
	/// Data. The reply from whichever subclass's Done ran last is the one seen.
	/// </summary>
	public static EventStageLevelListResult Data = new EventStageLevelListResult();

	protected SCAPI_EventStageLevelList_Base()
	{
	}
	
	public override bool Done(string res)
	{
		// Replaces the shared Data entirely, dropping the previous grade lists.
		Data = JsonMapper.ToObject<EventStageLevelListResult>(res);

		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
	
		// Time, token and result code are updated before this test, so they change even when the
		// request fails.
		if(Data.RESULT == 1)
		{
			return true;
		}
		
		return false;
	}
}
