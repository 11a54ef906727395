/*
 * Fetches diver game data with JsonUtility into static Data. On RESULT 1 it loads the data into
 * the root controller's diver data while the connection is active, and times the round trip from
 * Open to Done.
 */
using UnityEngine;
using System.Diagnostics;

/// <summary>
/// ゲームデータのダイバーを取得
/// </summary>
public class SCAPI_GameDataDiver : SCAPI_Base 
{
	public static DiversData.JSON_DiverData	Data;
    private Stopwatch sw = new Stopwatch();
    string md2Filename = "1f62ed18de349af0247969393ea2b8ee";
	public override bool Done (string res)
	{
        Data = JsonUtility.FromJson<DiversData.JSON_DiverData>(res);

		if( Data.RESULT == 1 ){
			
			if (ServerClient.Instance.ConnectActive) {
                RootController.Instance.diverData.LoadJson( Data );
            }
            sw.Stop();
			return true;
		}
        sw.Stop();
		return false;
	}

    public override void Open()
	{
        // Reset before Start, so each request is timed from zero.
        sw.Reset();
        sw.Start();
		ServerClient.Instance.createConnectGet ("/config/gamedata/diver", null);
	}
}
