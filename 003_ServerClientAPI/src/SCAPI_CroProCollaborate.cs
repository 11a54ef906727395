/*
 * Sends the cross-promotion collaborate request and keeps its parsed reply. Open builds a GET path
 * from the ServerClient singleton's session ID, access token and currentStringParam, so that
 * parameter must hold the target ID before Open runs. Done parses the response into the static
 * Data, passes its time and regenerated token to the base helpers, and reports RESULT.
 */
using UnityEngine;

/*
クロスプロ連携ステータス更新
/cropro/collaborate/[セッションID]@[アクセストークン]/[クロスプロ案件ID]
*/

public class SCAPI_CroProCollaborate : SCAPI_Base
{
    /// <summary>
    /// クロスプロ対象アプリ情報
    /// </summary>
    public class CroProCollaboData
    {
        /// <summary>
        /// プレイヤーID
        /// </summary>
        public string player_id;

        /// <summary>
        /// 遊覧者プレイヤーID
        /// </summary>
        public string pair_player_id;
	}

    /// <summary>
    /// クロスプロモーション連携ステータス更新情報
    /// </summary>
    public class CollaborateResult
    {
        /// <summary>
        /// クロスプロ案件一覧取得結果コード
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
        /// クロスプロ対象アプリ情報
        /// </summary>
        public CroProCollaboData CROPRO_COLLABO_STATUS;
    }
    
    public static CollaborateResult Data;

    public override void Open()
    {
        sc = ServerClient.Instance;
        string temp = "/cropro/collaborate/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam;

        sc.createConnectGet_SID(temp);
    }

    public override bool Done(string res)
    {
        Data = LitJson.JsonMapper.ToObject<CollaborateResult>(res);

        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);

        // ResultCode
        ResultCode(Data.RESULT);

        // Only RESULT 1 counts as success; any other code fires the error one-shot and returns
        // false, while Data still holds the reply parsed above.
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
