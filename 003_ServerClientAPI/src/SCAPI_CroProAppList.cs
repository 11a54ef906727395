using UnityEngine;
using System.Collections.Generic;

/*
クロスプロモーション一覧取得
/cropro/list/get/open/[セッションID]@[アクセストークン]/[デバイス種別]
*/

public class SCAPI_CroProAppList : SCAPI_Base
{
    /// <summary>
    /// クロスプロモーション一覧取得情報
    /// </summary>
    public class CroProAppList
    {
        /// <summary>
        /// クロスプロモーション一覧取得結果コード
        /// </summary>
        public int RESULT;

        /// <summary>
        /// 更新アクセストークン.更新された場合.
        /// </summary>
        public string ACCESS_TOKEN_REGEN;

        /// <summary>
        /// UNIX タイムスタンプ.
        /// </summary>
        public long CURRENT_TIME;

        /// <summary>
        /// クロスプロモーション情報
        /// </summary>
        public List<CroProAppInfo> CROPRO_APP_INFO;
    }

    /// <summary>
    /// クロスプロモーション情報
    /// </summary>
    public class CroProAppInfo
    {
        /// <summary>
        /// クロスプロモーション対象アプリのパッケージ名
        /// </summary>
        public string pair_app_id;

        /// <summary>
        /// キャンペーン名
        /// </summary>
        public string campaign_id;

        /// <summary>
        /// バナー画像URL
        /// </summary>
        public string banner_url;

        /// <summary>
        /// キャンペーンタイトル
        /// </summary>
        public string title;

        /// <summary>
        /// 連携ステータス
        /// </summary>
        /// <remarks>
        /// 0：未連携
        /// 1：アトラクション報酬受け取り可
        /// 2：アトラクション報酬受け取り済み
        /// </remarks>
        public int collabo_status;

        /// <summary>
        /// 他社サービス利用達成フラグ
        /// </summary>
        /// <remarks>
        /// 0：未達成
        /// 1：達成
        /// </remarks>
        public int passenger_achievement_flag;

        /// <summary>
        /// 報酬受取フラグ
        /// </summary>
        /// <remarks>
        /// 0：未送付
        /// 1：送付済み
        /// </remarks>
        public int reward_receivable_flag;
    }

    /// <summary>
    /// Holds the last parsed response and is replaced on every Done call, including failed ones, so
    /// readers see whatever the newest reply carried.
    /// </summary>
    public static CroProAppList Data;

    public override void Open()
    {
        sc = ServerClient.Instance;
        // The device type is sent as a number, so the list can differ per platform; session and
        // token are joined with "@" as one path segment.
        string temp = "/cropro/list/get/open/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + DeviceID().ToString();

        sc.createConnectGet_SID(temp);
    }

    public override bool Done(string res)
    {
        // Parsing happens before any result check, so a body that is not valid JSON throws here
        // and none of the steps below run.
        Data = LitJson.JsonMapper.ToObject<CroProAppList>(res);

        // Time and token are applied before the result code is examined, so even an error reply
        // can refresh the clock and rotate the token.
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);

        // ResultCode
        ResultCode(Data.RESULT);

        // Only result 1 counts as success; every other code takes the error path after ResultCode
        // has handled it.
        if (Data.RESULT == 1)
        {
            OnSuccessOneShot();
            return true;
        }
        else
        {
            OnErrorOneShot();
            return false;
        }
    }
}
