/*
 * Loads the diver type master list, with an id, name and sort_order per entry, from its own
 * endpoint. It mirrors the race loader: Done parses into the static Data field and stops the
 * stopwatch started in Open. GetSortOrder and GetTypeName search gameDataDiverType by id, so a
 * successful Done must run before they are called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using LitJson;
using UnityEngine;
using ServerClientAPI.ResponseData;

/// <summary>
/// 惑星・系統データ取得API
/// </summary>
public class SCAPI_GameDataDiverType : SCAPI_Base
{
    [Serializable]
    public class _GAME_DATA
    {
        public List<DiverSortData> gameDataDiverType = new List<DiverSortData>();
    }

    /* ResponseData
    {
    	"RESULT": 1,
    	"GAME_DATA":
	        {
    	        "gameDataDiverType":
	            [
			        {
			            "id": 1,
			            "name": "惑星の名前が入ります",
			            "sort_order": 10
			        },
			    ]
    	}
    }
    */

    [Serializable]
    public class ResponseData : ResponseBase
    {
        public _GAME_DATA GAME_DATA;
    }

    // データ
    public static ResponseData Data = null;

    // 通信時間計測
    Stopwatch sw = new Stopwatch();

    public SCAPI_GameDataDiverType() : base() 
    {
    }

	#region Implementation
    public override bool Done(string res)
    {
        Data = JsonUtility.FromJson<ResponseData>(res);

        if (Data.RESULT == (int)ServerClientAPI.ResultCode.SUCCESS)
        {
            sw.Stop();
            return true;
        }
        sw.Stop();
        return false;
    }

    public override void Open()
    {
        sw.Reset();
        sw.Start();
        ServerClient.Instance.createConnectGet("/config/gamedata/diver_type_master", null);
    }
    #endregion

    /// <summary>
    /// Returns the first entry's sort_order for the type id. If nothing matches, it returns -1.
    /// </summary>
    public static int GetSortOrder(int type)
    {
        DiverSortData data = Data.GAME_DATA.gameDataDiverType.FirstOrDefault(x => x.id == type);

        if (data == null)
        {
            return -1;
        }
        return data.sort_order;
    }

    /// <summary>
    /// An id with no entry gives string.Empty, never null.
    /// </summary>
    public static string GetTypeName(int type)
    {
        DiverSortData data = Data.GAME_DATA.gameDataDiverType.FirstOrDefault(x => x.id == type);

        if (data == null)
        {
            return string.Empty;
        }
        return data.name;
    }
}
