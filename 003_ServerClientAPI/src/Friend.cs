/*
 * Wraps the friend endpoints for accepting, bulk accepting or declining, declining and deleting.
 * Each Open sends a POST to a path built from the session ID, access token and
 * sc.currentStringParam, so that parameter must be set first. Each Done turns the JSON reply into
 * its own result type with LitJson and stores it in a static Data. It then passes CURRENT_TIME,
 * ACCESS_TOKEN_REGEN and RESULT to the base helpers before choosing its return value. Friend
 * entries reuse SCAPI_FriendList._FRIEND_LIST.
 */
using System;
using System.Collections.Generic;
using LitJson;
using ServerClientAPI.ResponseData;

//--------

public class SCAPI_FriendAccept : SCAPI_Base {
    /// <summary>
    /// Declares RESULT, token and time itself instead of deriving from ResponseBase, and LitJson
    /// fills these fields by matching their names.
    /// </summary>
    [Serializable]
    public class BaseResult {
        public int RESULT;
        public string ACCESS_TOKEN_REGEN;
        public long                CURRENT_TIME;
        // 許可
        public List<SCAPI_FriendList._FRIEND_LIST> FRIEND_LIST_ACCEPTED = new List<SCAPI_FriendList._FRIEND_LIST>();
    }
    public static BaseResult Data;
    //--------------------------------
    public override void Open() {
        sc = ServerClient.Instance;
        sc.createConnectPost_SID("/friend/request/accept/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
    }
    public override bool Done(string res) {
        Data = JsonMapper.ToObject<BaseResult>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        // Only -9991 returns false. -3018 shares the default branch, so it returns true like 1 and
        // any unlisted code.
        switch (Data.RESULT) {
            case 1:
                return true;
            case -9991:
                return false;
            // 上限到達もまぁしゃあない
            case -3018:
            default:
                return true;
        }
    }
}

public class SCAPI_FriendBulkAcceptDecline : SCAPI_Base {
    /// <summary>
    /// One entry per friend_list_id handled successfully, placed in accept_ok or decline_ok.
    /// </summary>
    [Serializable]
    public class ResultOK {
        public int user_id;
        public int friend_list_id;
    }
    [Serializable]
    public class ResultNG {
        public int error_code;
        public int friend_list_id;
    }
    [Serializable]
    public class _RESULT_DETAIL {
        public List<ResultOK> accept_ok;
        public List<ResultNG> accept_ng;
        public List<ResultOK> decline_ok;
        public List<ResultNG> decline_ng;
    }
    [Serializable]
    public class FriendList {
        public int RESULT;
        public _RESULT_DETAIL RESULT_DETAIL;
        public int FRIEND_COUNT;
        public int FRIEND_COUNT_RECEIVED;
        public int FRIEND_LIMIT_COUNT;
        public string ACCESS_TOKEN_REGEN;
        public long                CURRENT_TIME;
        /// <summary>
        /// Starting as empty lists keeps these non-null when the reply leaves a key out.
        /// </summary>
        public List<SCAPI_FriendList._FRIEND_LIST> FRIEND_LIST_ACCEPTED = new List<SCAPI_FriendList._FRIEND_LIST>();
        public List<SCAPI_FriendList._FRIEND_LIST> FRIEND_LIST_APPLICATE = new List<SCAPI_FriendList._FRIEND_LIST>();
        public List<SCAPI_FriendList._FRIEND_LIST> FRIEND_LIST_RECEIVED = new List<SCAPI_FriendList._FRIEND_LIST>();
    }
    public static FriendList Data;
    //--------------------------------
    public override void Open() {
        sc = ServerClient.Instance;
        sc.createConnectPost_SID("/friend/request/bulkacceptdecline/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
    }
    public override bool Done(string res) {
        Data = JsonMapper.ToObject<FriendList>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        // Per-item failures appear only in RESULT_DETAIL. A reply with RESULT 1 and entries in
        // accept_ng still returns true.
        return Data.RESULT == 1;
    }
}

//--------

public class SCAPI_FriendDecline : SCAPI_Base {
    [Serializable]
    public class BaseResult {
        public int RESULT;
        public string ACCESS_TOKEN_REGEN;
        public long                CURRENT_TIME;
    }
    public static BaseResult Data;
    //--------------------------------
    public override void Open() {
        sc = ServerClient.Instance;
        sc.createConnectPost_SID("/friend/request/decline/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
    }
    public override bool Done(string res) {
        Data = JsonMapper.ToObject<BaseResult>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        // Stricter than accept: any code other than 1, including limit or unknown codes, returns
        // false.
        switch (Data.RESULT) {
            case 1:
                return true;
            default:
                return false;
        }
    }
}

//--------

public class SCAPI_FriendDelete : SCAPI_Base {
    [Serializable]
    public class BaseResult {
        public int RESULT;
        public string ACCESS_TOKEN_REGEN;
        public long                CURRENT_TIME;
    }
    public static BaseResult Data;
    //--------------------------------
    public override void Open() {
        sc = ServerClient.Instance;
        // The parameter becomes the final path segment unchanged, with no encoding step.
        sc.createConnectPost_SID("/friend/delete/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
    }
    public override bool Done(string res) {
        Data = JsonMapper.ToObject<BaseResult>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        switch (Data.RESULT) {
            case 1:
                return true;
            default:
                return false;
        }
    }
}
