/*
 * Sends the last locally recorded error (code, stack trace, date) and the serialized save data to
 * the support-detail endpoint, and keeps the detail id the server returns. Open posts only when
 * the config flag enable_cs_detail is 1, and it deletes the stored error keys right after queuing
 * the post. Done never fails: if parsing throws, Data becomes a fresh object, and the success
 * callback fires either way.
 */
using System.Text;
using System.Security.Cryptography;

using System;
using System.Collections.Generic;

using UnityEngine;

#pragma warning disable 1591
#pragma warning disable 0108

public class SCAPI_CustomerSupport : SCAPI_Base
{
	public static ResponseData Data = new ResponseData();	

	public class ResponseData : ServerClientAPI.ResponseData.ResponseBase
	{
		public long CS_DETAIL_ID = -1;
	}

	public override bool Done (string res)
	{
		try{
			Data = JsonUtility.FromJson <SCAPI_CustomerSupport.ResponseData>(res);
		}
		catch(Exception) {
			Data = new ResponseData();
		} finally {
			OnSuccessOneShot ();
		}
		return true;
	}

	public override void Open()
	{
        if(SCAPI_Config.Data.GAME_CONFIG.enable_cs_detail == 1){
            sc = SingletonMonoBehaviour<ServerClient>.Instance;
            string lastErrorCode = PlayerPrefs.GetString("lastErrorCode");
            string lastErrorStackTrace = PlayerPrefs.GetString("lastErrorStackTrace");
            string lastErrorDate = PlayerPrefs.GetString("lastErrorDate");
            Dictionary<string, string>  postdata = new Dictionary<string, string>()
            {
                {"error_code", lastErrorCode != null ? lastErrorCode : string.Empty },
                {"stack_trace", lastErrorStackTrace != null ? lastErrorStackTrace : string.Empty},
                {"error_date", lastErrorDate != null ? lastErrorDate : string.Empty},
                {"savedata", JsonUtility.ToJson(SaveData.Data) },
            };
            SingletonMonoBehaviour<ServerClient>.Instance.createConnectPost("/cs/detail/set/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null, null, null, postdata);
            PlayerPrefs.DeleteKey("lastErrorCode");
            PlayerPrefs.DeleteKey("lastErrorStackTrace");
            PlayerPrefs.DeleteKey("lastErrorDate");
        }
	}

	/// <summary>
	/// Gives "-1" both before any reply and when parsing failed, because a fresh ResponseData
	/// starts with CS_DETAIL_ID at -1.
	/// </summary>
	public static string GetDetailID(){
		if (Data == null)return "-1";
		return Data.CS_DETAIL_ID.ToString();
	}
}
