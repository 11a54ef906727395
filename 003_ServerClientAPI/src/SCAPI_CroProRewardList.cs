/*
 * Fetches the reward list for the cross-promotion ID in currentStringParam and stores the parsed
 * reply in the static Data. Its CroProRewardList type is also the response shape used by
 * SCAPI_CroProRewardGet. Done forwards CURRENT_TIME and ACCESS_TOKEN_REGEN to the base class,
 * reports RESULT, and returns true only when RESULT is 1.
 */
using UnityEngine;
using System.Collections.Generic;


/*
クロスプロモーション報酬取得
/cropro/reward/list/get/[セッションID]@[アクセストークン]/[クロスプロ案件ID]
*/

public class SCAPI_CroProRewardList : SCAPI_Base
{
    /// <summary>
    /// クロスプロ報酬一覧情報
    /// </summary>
    public class CroProRewardList
    {
        /// <summary>
        /// クロスプロ報酬一覧取得結果コード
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
        /// クロスプロモーション報酬情報
        /// </summary>
        public CroProRewardInfo CROPRO_REWARD_INFO;

        /// <summary>
        /// クロスプロモーション受け取り済み情報
        /// </summary>
        public CroProRewardInfo CROPRO_ACQUIRE_REWARD_INFO;
    }

    /// <summary>
    /// クロスプロ対象アプリ情報
    /// </summary>
    public class CroProRewardInfo
    {
        /// <summary>
        /// キャンペーン名
        /// </summary>
        public string campaign_id;

        /// <summary>
        /// バナー画像URL
        /// </summary>
        public string banner_url;

        /// <summary>
        /// 報酬獲得トリガーID
        /// </summary>
        public string trigger_id;

        /// <summary>
        /// 報酬情報一覧
        /// </summary>
        public List<MissionInfo> reward_list;
    }

    /// <summary>
    /// Replaced on every Done call, even when RESULT is not 1, so readers should check RESULT
    /// before using the reward fields.
    /// </summary>
    public static CroProRewardList Data;

    public override void Open()
    {
        sc = ServerClient.Instance;
        string apistr = "/cropro/reward/list/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam;

        sc.createConnectGet_SID(apistr);
    }

    public override bool Done(string res)
    {
        // LitJson maps JSON keys onto these member names, so the server keys must match them;
        // CROPRO_REWARD_INFO and CROPRO_ACQUIRE_REWARD_INFO both use the CroProRewardInfo shape.
        Data = LitJson.JsonMapper.ToObject<CroProRewardList>(res);

        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);

        // ResultCode
        ResultCode(Data.RESULT);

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
