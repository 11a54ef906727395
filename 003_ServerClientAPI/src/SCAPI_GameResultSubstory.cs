/*
 * Submits a substory result the same way as the ranking variant. It hashes the whitespace-stripped
 * score JSON with the server time and md5Key into cs2, then posts the minified body.
 */
using LitJson;






using ServerClientAPI;


public class SCAPI_GameResultSubstory : SCAPI_GameResult
{

    public override void Open()
    {
        this.specialStage = true;

        this.sc = ServerClient.Instance;
        var server_time_str = this.sc.ServerTime.ToString();

        var jsonStr = JsonMapper.ToJson(bodyData.STAGE_SCORE);
        jsonStr = jsonStr.Replace(" ", string.Empty);
        jsonStr = jsonStr.Replace("\n", string.Empty);
        jsonStr = jsonStr.Replace("\r", string.Empty);

        bodyData.cs2 = ServerClient.Instance.MD5Hash(jsonStr + server_time_str + md5Key, 5);
        SCAPI_GameResult.EBP = JsonMapper.ToJson(bodyData);
        var postData = PuzzleAggregateData.Minify(SCAPI_GameResult.EBP);

        // Only the endpoint path differs from the ranking submission: "/game/substory/result/"
        // instead of "/rankingstage/result/".
        this.sc.createConnectPost_SID_EBP("/game/substory/result/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, postData, server_time_str, null);
    }
}
