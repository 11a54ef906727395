/*
 * Fetches the gacha catalogue and keeps it in the static Data, where other classes read and update
 * it. Open resets Data before a GET, Done parses the reply and succeeds only on result 1, and the
 * static helpers derive play counts from it or clear first-play flags on it.
 */
using System;
using System.Collections.Generic;
using LitJson;
using ServerClientAPI.ResponseData;
using UnityEngine;

public class SCAPI_GachaList : SCAPI_Base
{
	[Serializable]
	public class Response : ResponseBase
	{
		public int GACHA_POINT_BALANCE;
		
		public int GACHA_TICKET_AMOUNT;
		
		public List<GachaData> GACHA_LIST = new List<GachaData>();
	}

	public static SCAPI_GachaList.Response Data = new SCAPI_GachaList.Response();

	public override void Open()
	{
		// Resetting Data before the request means readers see an empty list rather than old
		// entries while the call is pending, and GetNormalGachaPlayCount returns 0 then, because
		// RESULT is 0.
		SCAPI_GachaList.Data = new SCAPI_GachaList.Response();
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		this.sc.createConnectGet_SID("/gacha/get/list/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN);
	}
	
	public override bool Done(string res)
	{
		// This reply is parsed with Unity's JsonUtility rather than LitJson, so Response and its
		// nested types must keep serializable public fields.
		SCAPI_GachaList.Data = JsonUtility.FromJson<SCAPI_GachaList.Response>(res);
		this.UpdateTime(SCAPI_GachaList.Data.CURRENT_TIME);
		this.UpdateToken(SCAPI_GachaList.Data.ACCESS_TOKEN_REGEN);
		this.ResultCode(SCAPI_GachaList.Data.RESULT);
		int result = SCAPI_GachaList.Data.RESULT;
		if (result != 1)
		{
			return false;
		}
		if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive && SCAPI_GachaList.Data.GACHA_LIST != null)
		{
		}
		return true;
	}

	/// <summary>
	/// Returns how many single plays of the first type-1 gacha the saved GachaPoint covers, using
	/// integer division; 250 points at a price of 100 gives 2. A price of 0 is treated as 1, and a
	/// missing list, no type-1 entry or a result other than 1 gives 0.
	/// </summary>
	public static int GetNormalGachaPlayCount()
	{
		if (SCAPI_GachaList.Data != null && SCAPI_GachaList.Data.RESULT == 1)
		{
			GachaData gachaData = null;
			if (SCAPI_GachaList.Data.GACHA_LIST != null)
			{
				gachaData = SCAPI_GachaList.Data.GACHA_LIST.Find((GachaData x) => x.gacha_type == 1);
			}
			if (gachaData != null)
			{
				int num = gachaData.gacha_play_price_once;
				if (num == 0)
				{
					num = 1;
				}
				return SaveData.Data.GachaPoint / num;
			}
		}
		return 0;
	}

	/// <summary>
	/// Clears isFirstPlayOnce on every cached gacha of type 2 or 5, and SetFirstPlayMultiple does
	/// the same for isFirstPlayMultiple.
	/// </summary>
	public static void SetFirstPlayOnce()
	{
		if (SCAPI_GachaList.Data.GACHA_LIST != null)
		{
			SCAPI_GachaList.Data.GACHA_LIST.FindAll((GachaData x) => x.gacha_type == 2 || x.gacha_type == 5).ForEach(delegate(GachaData x)
			{
				x.isFirstPlayOnce = false;
			});
		}
	}

	public static void SetFirstPlayMultiple()
	{
		if (SCAPI_GachaList.Data.GACHA_LIST != null)
		{
			SCAPI_GachaList.Data.GACHA_LIST.FindAll((GachaData x) => x.gacha_type == 2 || x.gacha_type == 5).ForEach(delegate(GachaData x)
			{
				x.isFirstPlayMultiple = false;
			});
		}
	}
}
