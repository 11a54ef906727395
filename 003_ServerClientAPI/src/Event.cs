/*
 * Wraps two serial-code event endpoints: one fetches the event list with a GET request, and the
 * other registers a code through createConnectPost_Enc_SID. Each Open builds its path from the
 * session ID and access token joined by "@". Each Done parses the JSON reply into the static Data
 * and passes its time, regenerated token and result code to the base helpers. It then turns RESULT
 * into the bool it returns.
 */
using System;
using System.Collections.Generic;
using LitJson;
using ServerClientAPI.ResponseData;

//--------

public class SCAPI_EventList : SCAPI_Base {
    [Serializable]
    public class Result : ResponseBase {
        public List<SerialCodeEvents> SERIAL_CODE_EVENTS = new List<SerialCodeEvents>();
    }
    /// <summary>
    /// Static, so it is shared by all instances and every Done call overwrites it.
    /// </summary>
    public static Result Data;
    //--------------------------------
    public override void Open() {
        sc = ServerClient.Instance;
        // The last path segment is a fixed "/JA" rather than a caller-set parameter.
        sc.createConnectGet_SID("/event/serialcode/get/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/JA");
    }
    public override bool Done(string res) {
        Data = JsonMapper.ToObject<Result>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        // Only RESULT 1 calls OnSuccessOneShot and returns true; any other code returns false.
        switch (Data.RESULT) {
            case 1:
                OnSuccessOneShot();
                return true;
            default:
                return false;
        }
    }
}

public class SCAPI_EventRegist : SCAPI_Base {
    [Serializable]
    public class Result : ResponseBase {
    }
    public static Result Data;
    //--------------------------------
    public override void Open() {
        // クラスでセットされている送信データを元に封印して送信
        sc = ServerClient.Instance;
        // The last path segment is sc.currentStringParam, so it must be set before Open runs.
        sc.createConnectPost_Enc_SID("/event/serialcode/regist/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
    }
    public override bool Done(string res) {
        Data = JsonMapper.ToObject<Result>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        switch (Data.RESULT) {
            case 1:
                OnSuccessOneShot();
                return true;
            // These four codes call OnErrorOneShot and still return true, while unlisted codes
            // return false; for example, -7003 gives true and -7002 gives false.
            case -7004:
            case -7003:
            case -7001:
            case -9112:
                OnErrorOneShot();
                return true;
            default:
                return false;
        }
    }
}
