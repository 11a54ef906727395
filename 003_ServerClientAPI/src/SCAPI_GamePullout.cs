/*
 * Posts the aggregated puzzle results to one of five pullout endpoints. All five classes share one
 * static bodyData, so MakeAggregateData must run before Open. Open serializes that body with
 * LitJson and minifies it. Post then builds the session URL and sends it with the current server
 * time. Done marks success only when RESULT equals SUCCESS, and in that case also calls
 * OnSuccessOneShot.
 */
using UnityEngine;
using LitJson;

public class SCAPI_GamePullout : SCAPI_Base
{
    public static ServerClientAPI.ResponseData.ResponseBase Data = new ServerClientAPI.ResponseData.ResponseBase();
    /// <summary>
    /// Static and protected, so every subclass serializes this same instance.
    /// </summary>
    protected static ServerClientAPI.ResponseData.GamePullout.BodyData bodyData = new ServerClientAPI.ResponseData.GamePullout.BodyData();

    public SCAPI_GamePullout() : base()
    {
    }

    /// <summary>
    /// The URL is baseUrl + SESSION_ID + "@" + ACCESS_TOKEN + "/" + currentStringParam. For
    /// example, "/game/pullout/" with session S1, token T1 and param p gives
    /// "/game/pullout/S1@T1/p".
    /// </summary>
    public void Post(string baseUrl, string ebp)
    {
        // 通信状態
        sc = ServerClient.Instance;

        // 通信時間
        string serverTime = sc.ServerTime.ToString();

        // 開始
        sc.createConnectPost_SID_EBP(baseUrl + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + 
            sc.currentStringParam, ebp, serverTime, null);
    }

    #region Base Method
    public override void Open()
    {
        string originalJson = JsonMapper.ToJson(bodyData);
        string aggregateData = PuzzleAggregateData.Minify(originalJson);
        Post("/game/pullout/", aggregateData);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<ServerClientAPI.ResponseData.ResponseBase>(res);

        if (Data.RESULT == (int)ServerClientAPI.ResultCode.SUCCESS)
        {
            OnSuccessOneShot();
            return true;
        }
        return false;
    }
    #endregion Base Method

    /// <summary>
    /// Replaces the body that the next Open of any pullout class sends.
    /// </summary>
    public static void MakeAggregateData(PuzzleAggregateData data)
    {
        bodyData.AGGREGATE_DATA = data;
    }
}

/// <summary>
/// Only the endpoint differs from the base class; the serialization steps are identical.
/// </summary>
public class SCAPI_GamePulloutSubstory : SCAPI_GamePullout
{
    public SCAPI_GamePulloutSubstory() : base()
    {
    }

    public override void Open()
    {
        string originalJson = JsonMapper.ToJson(bodyData);
        string aggregateData = PuzzleAggregateData.Minify(originalJson);
        Post("/game/substory/pullout/", aggregateData);
    }
}


public class SCAPI_GamePulloutWeek : SCAPI_GamePullout
{
    public SCAPI_GamePulloutWeek() : base()
    {
    }

    public override void Open()
    {
        string originalJson = JsonMapper.ToJson(bodyData);
        string aggregateData = PuzzleAggregateData.Minify(originalJson);
        Post("/game/weekstage/pullout/", aggregateData);
    }
}

public class SCAPI_GamePulloutTerm : SCAPI_GamePullout
{
    public SCAPI_GamePulloutTerm() : base()
    {
    }

    public override void Open()
    {
        string originalJson = JsonMapper.ToJson(bodyData);
        string aggregateData = PuzzleAggregateData.Minify(originalJson);
        Post("/game/specialstage/pullout/", aggregateData);
    }
}

public class SCAPI_GamePulloutRanking : SCAPI_GamePullout
{
    public SCAPI_GamePulloutRanking()
        : base()
    {
    }

    public override void Open()
    {
        string originalJson = JsonMapper.ToJson(bodyData);
        string aggregateData = PuzzleAggregateData.Minify(originalJson);
        Post("/rankingstage/pullout/", aggregateData);
    }
}
