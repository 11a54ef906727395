/*
 * Fetches the opening scenarios shown on the home screen. Open clears Data and sends only when
 * HomeOpening's elapsed-time check passes. Done parses the reply, refreshes time and token, and
 * saves the filtered list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class SCAPI_HomeOpening : SCAPI_Base
{
	[Serializable]
	public class _SCENARIO_LIST_
	{
		public int stage_master_id;
		public int op_scenario_home_view_flag;
		public int scenario_view_priority;
	}

	// Json
	[Serializable]
	public class homeOpening
	{
		public int RESULT = 1;
		public string ACCESS_TOKEN_REGEN;

		public Int64 CURRENT_TIME;

		public List<_SCENARIO_LIST_> SCENARIO_LIST = new List<_SCENARIO_LIST_>();
	}

	public static homeOpening Data = new homeOpening();

	public override void Open()
	{
		Data = new homeOpening();

		sc = ServerClient.Instance;

		if (HomeOpening.CheckElapsedTimeSinceRequested())
		{
			sc.createConnectPost_SID("/game/specialstage/list/get/scenario/op/"
				+ sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
		}
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<homeOpening>(res);

		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);

		ResultCode(Data.RESULT);

		if (Data.RESULT == 1)
		{
			// Keeps entries flagged 1, sorted by ascending priority; flagged priorities 3 and 1
			// come out as 1, 3.
			Data.SCENARIO_LIST = Data.SCENARIO_LIST.Where(x => x.op_scenario_home_view_flag == 1).OrderBy(x => x.scenario_view_priority).ToList();

			// An empty list leaves the saved list and one-shot callback untouched but still
			// returns true.
			if (0 < Data.SCENARIO_LIST.Count)
			{
				SaveData.Data.homeOpeningList = Data.SCENARIO_LIST;
				OnSuccessOneShot();
			}

			return true;
		}

		return false;
	}
}
