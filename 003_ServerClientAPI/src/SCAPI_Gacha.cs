/*
 * Plays a gacha through the server and orders the drawn divers for display. Open resets the static
 * Data and posts the play call. Done parses the reply and reorders multi-draw results with
 * shuffle. It then writes the new step counters into the entry of SCAPI_GachaList.Data whose id
 * equals playGachaId, so that id must be set before the reply arrives.
 */
using System;
using System.Collections.Generic;
using LitJson;
using ServerClientAPI.ResponseData;
using UnityEngine;

public class SCAPI_Gacha : SCAPI_Base
{
	[Serializable]
	public class GachaResult : ResponseBase
	{
		public int GACHA_TICKET_AMOUNT;
		
		public int GEM_AMOUNT;
		
		public List<GetDiverInfos> GET_DIVER_INFOS = new List<GetDiverInfos>();
		
		public int MESSAGE_SPEAKER;
		
		public string MESSAGE;
		
		public int step_max;
		
		public int step_current;
	}

	public static SCAPI_Gacha.GachaResult Data;

	public static int playGachaId;

	public override void Open()
	{
		SCAPI_Gacha.Data = new SCAPI_Gacha.GachaResult();
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		this.sc.createConnectPost_SID("/gacha/play/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null);
	}

	/// <summary>
	/// Reorders the drawn divers at random so that, where possible, no two neighbours share a
	/// diver_id. Each pass starts at a random index and takes the first remaining entry whose id
	/// differs from the last one placed, or takes the head of the list if every remaining entry has
	/// that id. For ids 5, 5, 7 one run picks 5, skips the other 5 for 7, then takes the last 5,
	/// giving 5, 7, 5.
	/// </summary>
	private void shuffle()
	{
		List<GetDiverInfos> list = new List<GetDiverInfos>();
		int total = SCAPI_Gacha.Data.GET_DIVER_INFOS.Count;
		int currentID = -1;
		for (int i = 0; i < total; i++)
		{
			int count = SCAPI_Gacha.Data.GET_DIVER_INFOS.Count;
			// Random.Range with ints excludes the upper bound, so start lies in 0 to count-2, and
			// is 0 when one entry is left.
			int start = UnityEngine.Random.Range(0, count - 1);
			bool placed = false;
			for (int j = 0; j < SCAPI_Gacha.Data.GET_DIVER_INFOS.Count; j++)
			{
				int index = (start + j) % count;
				GetDiverInfos getDiverInfos = SCAPI_Gacha.Data.GET_DIVER_INFOS[index];
				if (getDiverInfos.diver_id != currentID)
				{
					currentID = getDiverInfos.diver_id;
					list.Add(getDiverInfos);
					SCAPI_Gacha.Data.GET_DIVER_INFOS.Remove(getDiverInfos);
					placed = true;
					break;
				}
			}
			if (!placed)
			{
				GetDiverInfos first = SCAPI_Gacha.Data.GET_DIVER_INFOS[0];
				currentID = first.diver_id;
				list.Add(first);
				SCAPI_Gacha.Data.GET_DIVER_INFOS.Remove(first);
			}
		}
		// Each entry is removed from Data as it is placed, so the list is empty here and is
		// refilled in the new order.
		SCAPI_Gacha.Data.GET_DIVER_INFOS.Clear();
		foreach (GetDiverInfos current in list)
		{
			SCAPI_Gacha.Data.GET_DIVER_INFOS.Add(current);
		}
	}
	
	public override bool Done(string res)
	{
		SCAPI_Gacha.Data = JsonMapper.ToObject<SCAPI_Gacha.GachaResult>(res);
		this.UpdateTime(SCAPI_Gacha.Data.CURRENT_TIME);
		this.UpdateToken(SCAPI_Gacha.Data.ACCESS_TOKEN_REGEN);
		this.ResultCode(SCAPI_Gacha.Data.RESULT);
		switch (SCAPI_Gacha.Data.RESULT)
		{
		case 1:
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive && (SCAPI_Gacha.Data.GET_DIVER_INFOS == null || SCAPI_Gacha.Data.GET_DIVER_INFOS.Count <= 0))
			{
				return false;
			}
			if (SCAPI_Gacha.Data.GET_DIVER_INFOS.Count > 1)
			{
				this.shuffle();
			}
			if (SCAPI_GachaList.Data != null && SCAPI_GachaList.Data.GACHA_LIST != null)
			{
				// The step counters are written only if the list reply is cached and has an entry
				// with this id; otherwise they stay only in Data.
				GachaData gachaData = SCAPI_GachaList.Data.GACHA_LIST.Find((GachaData x) => x.id == SCAPI_Gacha.playGachaId);
				if (gachaData != null)
				{
					gachaData.step_current = SCAPI_Gacha.Data.step_current;
					gachaData.step_max = SCAPI_Gacha.Data.step_max;
				}
			}
			return true;
		// Result -4103 counts as handled without touching any data, and any other code other than
		// 1 fails.
		case -4103:
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
			}
			return true;
		}
		return false;
	}
}
