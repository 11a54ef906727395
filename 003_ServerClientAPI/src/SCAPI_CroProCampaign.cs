using UnityEngine;

/*
クロスプロモーション詳細取得
/cropro/detail/get/[セッションID]@[アクセストークン]/[クロスプロ案件ID]
*/

public class SCAPI_CroProCampaign : SCAPI_Base
{
    /// <summary>
    /// クロスプロモーション詳細取得情報
    /// </summary>
    public class CroProCampaignDetail
    {
        /// <summary>
        /// クロスプロモーション対象アプリ情報取得結果コード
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
        /// クロスプロモーション詳細情報
        /// </summary>
        public CroProCampaignInfo CROPRO_CAMPAIGN_INFO;
    }

    /// <summary>
    /// クロスプロモーション詳細情報
    /// </summary>
    public class CroProCampaignInfo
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
        /// 0：未連携（ポップアップ未表示）
        /// 1：未連携（ポップアップ表示済み）
        /// 2：連携済み
        /// </remarks>
        public int collabo_status;

        /// <summary>
        /// キャンペーン詳細
        /// </summary>
        public string campaign_detail;

        /// <summary>
        /// イベントトークン(android以外で表示する)
        /// </summary>
        public string event_token;

        /// <summary>
        /// キャンペーンごとのユーザー毎一意な文字列
        /// </summary>
        public string campaign_code;

        /// <summary>
        /// プレイヤーID
        /// </summary>
        public string player_id;

        /// <summary>
        /// キャンペーン開催開始日時
        /// </summary>
        public long open_at;

        /// <summary>
        /// キャンペーン終了日時
        /// </summary>
        public long close_at;

        /// <summary>
        /// 連携先アプリダウンロード用URL
        /// </summary>
        public string adjust_url;

        /// <summary>
        /// 連携ミッションID
        /// </summary>
        public int collaborate_mission_id;

        /// <summary>
        /// 連携ミッション種別
        /// </summary>
        /// <remarks>
        /// 1：ユーザー連携
        /// 2：他社サービス利用
        /// </remarks>
        public int collaborate_mission_kind;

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

    public static CroProCampaignDetail Data;

    public override void Open()
    {
        sc = ServerClient.Instance;
        // The campaign id comes from sc.currentStringParam, which must be set before Open or the
        // request goes out with a stale or empty id.
        string temp = "/cropro/detail/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam;

        sc.createConnectGet_SID(temp);
    }

    public  override bool Done(string res)
    {
        // A failed request still overwrites Data, so callers should check the return value before
        // reading CROPRO_CAMPAIGN_INFO.
        Data = LitJson.JsonMapper.ToObject<CroProCampaignDetail>(res);

        // Refreshing time and token first keeps the session usable even when the campaign lookup
        // itself fails.
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);

        // ResultCode
        ResultCode(Data.RESULT);

        // Success is result 1 alone; the one-shot success or error callback fires exactly once per
        // reply.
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
