/*
 * Condition values as integers. cond_leader_diver_ids is the list form beside the single
 * cond_leader_diver_id.
 */
using System;
using System.Collections.Generic;

namespace ServerClientAPI.ResponseData
{
	[System.Serializable]
	public class ConditionData
	{
		public int cond_clear_before_grade_stage;
		public int cond_get_diver_id;
		public int cond_leader_diver_id;
		public List<int> cond_leader_diver_ids;
		public int cond_lv_max_diver_id;
		public int cond_overdive_diver_id;
		public int cond_overdive_count;
	}
}
