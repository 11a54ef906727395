/*
 * Fetches the user's summary counts with a GET carrying the session ID and access token, and keeps
 * the parsed reply in the static Data. Done passes the server time and result code to base helpers
 * and returns true only when RESULT is 1. The static checks below read whatever Data the last Done
 * stored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// summaryInfomation
public class SCAPI_SummaryInfomation : SCAPI_Base {
	public static SummaryInfomation Data;	
	
	public SCAPI_SummaryInfomation()	{	
	}
	
	public override void Open() {
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/user/profile/summaryInfo/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN);
	}
	
	public override bool Done(string res) {	
		Data = LitJson.JsonMapper.ToObject<SummaryInfomation>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		if( Data.RESULT == 1 )
		{		
			return true;		
		}			

		return false;
	}

	/// <summary>
	/// Returns true as soon as any special-stage ID in the weekly, term or substory lists is
	/// missing from the saved specialStageList. It returns false when the connection is inactive,
	/// no reply is parsed, or RESULT is not 1. Example: WEEK [3] with saved list [1,2] gives true.
	/// </summary>
	public static bool IsUpdateSpecialStage()
	{
		if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
			if(Data != null && Data.RESULT == 1)
			{
				foreach(int id in Data.SPECIAL_STAGE_WEEK) {
					if(!SaveData.Data.specialStageList.Contains(id))
					{
						return true;
					}
				}
				foreach (int id in Data.SPECIAL_STAGE_TERM) {
					if(!SaveData.Data.specialStageList.Contains(id))
					{
						return true;
					}
				}
				foreach (int id in Data.SPECIAL_STAGE_SUBSTORY) {
					if(!SaveData.Data.specialStageList.Contains(id))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Reads Data directly, so Done must have run first; true when the completed normal mission
	/// count is above zero.
	/// </summary>
	public static bool hasUnrecievedReward_Normal{
		get{
			return 0 < Data.COMPLETED_NORMAL_MISSION_COUNT;
		}
	}

	/// <summary>
	/// True if either count is positive, e.g. 0 daily and 2 term gives true.
	/// </summary>
	public static bool hasUnrecievedReward_Term{
		get{
			return (0 < Data.COMPLETED_DAILY_MISSION_COUNT) || (0 < Data.COMPLETED_TERM_MISSION_COUNT);
		}
	}

	[Serializable]
	public class _card_detail {
		public int diver;
		public int material;		
	}
	
	[Serializable]
	public class _PRESENT_BOX_COUNT {
		public int total;
		public int card;
		public int not_card;
		public _card_detail card_detail = new _card_detail();
	}
	
	[Serializable]
	public class GachaHomeBannerData {
		public int gacha_master_id;
		public int status;
		public string url;
		public long closed_at;
	}
	
	[Serializable]
	public class SummaryInfomation {
		public int RESULT;
		public long NOTICE_UPDATE_TIME;
		public int FRIEND_REQUEST_COUNT;
		public int COMPLETED_NORMAL_MISSION_COUNT;
		public int COMPLETED_DAILY_MISSION_COUNT;
		public int COMPLETED_TERM_MISSION_COUNT;
		public _PRESENT_BOX_COUNT PRESENT_BOX_COUNT = new _PRESENT_BOX_COUNT();
		public int EXCHANGE_POINT_SALE_FLAG;
		public List<int> SPECIAL_STAGE_TERM = new List<int>();
		public List<int> SPECIAL_STAGE_WEEK = new List<int>();
		public List<int> SPECIAL_STAGE_SUBSTORY = new List<int>();
		public List<GachaHomeBannerData> GACHA_NOTICE_LIST = new List<GachaHomeBannerData>();
		public List<GachaHomeBannerData> GACHA_OPEN_LIST = new List<GachaHomeBannerData>();
		public long CURRENT_TIME;
	}	
}
