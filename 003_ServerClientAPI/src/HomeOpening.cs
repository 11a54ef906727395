/*
 * Requests the home-screen opening scenario list from the server and plays the first entry not yet
 * played. Requests are throttled by a saved server time, which only RequestOpeningLog sets, and a
 * successful request runs CheckNShowHomeOpening.
 */
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class HomeOpening : MonoBehaviour
{
	public static bool CheckElapsedTimeSinceRequested()
	{
		long diff = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - SaveData.Data.elTimeHomeOpening;
		// A saved time of 0 always passes; otherwise the interval is multiplied by 60000, so an
		// interval of 5 requires a difference above 300000.
		if(SaveData.Data.elTimeHomeOpening == 0L || diff > 60000 * SCAPI_GameDataCoefficient.Data.GAME_DATA.gameDataCoefficient[0].op_scenario_home_view_interval)
		{
			return true;
		}
		return false;
	}

	public static bool CheckNShowHomeOpening()
	{
		if(0 < SaveData.Data.homeOpeningList.Count)
		{
			for(int i = 0; i < SaveData.Data.homeOpeningList.Count; i++)
			{
				SCAPI_HomeOpening._SCENARIO_LIST_ data = SaveData.Data.homeOpeningList[i];
				// Only the first unplayed entry starts. It is marked played beforehand, so the
				// next call moves on to a later entry.
				if(!SaveData.Data.playedOpeningList.Contains(data.stage_master_id))
				{
					SaveData.AddPlayedOpeningList(data.stage_master_id, OPENING_LOG_TIMING.Login);
					SingletonMonoBehaviour<GlobalParamObject>.Instance.isEventRecollectionFlag = true;

					SingletonMonoBehaviour<EventManager>.Instance.m_HomeOpening = true;
					SingletonMonoBehaviour<EventManager>.Instance.Start("dive_special", data.stage_master_id, 0, 0, true, null);

					return true;
				}
			}
		}
		return false;
	}

	public static void RequestNShowHomeOpening()
	{
		if(CheckElapsedTimeSinceRequested())
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.HOME_OPENING);
			SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.HOME_OPENING].OnSuccess = () => {
				CheckNShowHomeOpening();
			};
		}
	}

	public static void RequestOpeningLog(int mid, OPENING_LOG_TIMING timing)
	{
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.OPENING_LOG, mid, (int)timing);
		SaveData.Data.elTimeHomeOpening = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
	}
}
