/*
 * Requests the reward acquire endpoint for the ID in currentStringParam and parses the reply with
 * SCAPI_CroProRewardList's response type, so both classes share one JSON shape but each keeps its
 * own static Data. Done returns true only for RESULT 1.
 */
using UnityEngine;


/*
クロスプロモーション報酬受取済み案件取得
/cropro/reward/acquire/[セッションID]@[アクセストークン]/[クロスプロ案件ID]
*/

public class SCAPI_CroProRewardGet : SCAPI_Base
{
    public static SCAPI_CroProRewardList.CroProRewardList Data;

    public override void Open()
    {
        sc = ServerClient.Instance;
        string apistr = "/cropro/reward/acquire/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam;

        sc.createConnectGet_SID(apistr);
    }

    public override bool Done(string res)
    {
        Data = LitJson.JsonMapper.ToObject<SCAPI_CroProRewardList.CroProRewardList>(res);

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
