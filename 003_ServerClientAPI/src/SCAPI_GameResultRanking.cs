/*
 * Submits a ranking-stage result to the server. MakeScoreString runs each score field through
 * encryptVaule, keyed by the stage sid from SCAPI_GameStartRanking, and stores the outcome in the
 * shared bodyData. Open then signs that stored score, serializes the whole body and posts it, so
 * it sends whatever MakeScoreString last stored.
 */
using LitJson;




using ServerClientAPI;


public class SCAPI_GameResultRanking : SCAPI_GameResult
{

	public override void Open()
	{
		this.specialStage = true;

		this.sc = ServerClient.Instance;
		var server_time_str = this.sc.ServerTime.ToString();

		var jsonStr = JsonMapper.ToJson(bodyData.STAGE_SCORE);
		// The Replace calls remove every space and line break, including any inside string values,
		// so the hash input is the compact JSON text.
		jsonStr = jsonStr.Replace(" ", string.Empty);
		jsonStr = jsonStr.Replace("\n", string.Empty);
		jsonStr = jsonStr.Replace("\r", string.Empty);
		
		// The signature covers the score JSON plus the same server time string passed to the post
		// below, so both must come from this one read.
		bodyData.cs2 = ServerClient.Instance.MD5Hash(jsonStr + server_time_str + this.md5Key, 5);
		// EBP is static, so the last serialized body stays readable after this call.
		SCAPI_GameResult.EBP = JsonMapper.ToJson(bodyData);
		var postData =PuzzleAggregateData.Minify(SCAPI_GameResult.EBP);

		// The URL joins session id and access token with "@", then appends currentStringParam.
		this.sc.createConnectPost_SID_EBP("/rankingstage/result/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, postData, server_time_str, null);
	}

	public static void MakeScoreString(ServerClientAPI.ResponseData.GameResult.RES_STAGE_SCORE score)
	{
		// If the score is null or no ranking start data exists, an empty score is stored instead.
		if(score != null && SCAPI_GameStartRanking.Data.STAGE_SCORE != null)
		{
			// The sid and each field name both go into every encryptVaule call, so values are tied
			// to this stage start.
			int sid = SCAPI_GameStartRanking.Data.STAGE_SCORE.sid;

			score.a = SCAPI_GameResult.encryptVaule(sid, "a", score.a);
			score.b = SCAPI_GameResult.encryptVaule(sid, "b", score.b);
			score.c = SCAPI_GameResult.encryptVaule(sid, "c", score.c);
			// The d entries are optional; each one has d1 and d2 encoded.
			if(score.d != null)
			{
				for(int i = 0; i < score.d.Count; i ++ )
				{
					score.d[i].d1 = SCAPI_GameResult.encryptVaule(sid, "d1", score.d[i].d1); 
					score.d[i].d2 = SCAPI_GameResult.encryptVaule(sid, "d2", score.d[i].d2); 
				}
			}
			score.e = SCAPI_GameResult.encryptVaule(sid, "e", score.e);
            if(score.z != null)
            {
                score.z.za.za0 = SCAPI_GameResult.encryptVaule(sid, "za0", score.z.za.za0);
                score.z.za.za1 = SCAPI_GameResult.encryptVaule(sid, "za1", score.z.za.za1);
                score.z.za.za2 = SCAPI_GameResult.encryptVaule(sid, "za2", score.z.za.za2);
                score.z.za.za3 = SCAPI_GameResult.encryptVaule(sid, "za3", score.z.za.za3);
                score.z.za.za4 = SCAPI_GameResult.encryptVaule(sid, "za4", score.z.za.za4);
                score.z.za.za5 = SCAPI_GameResult.encryptVaule(sid, "za5", score.z.za.za5);
                score.z.za.za6 = SCAPI_GameResult.encryptVaule(sid, "za6", score.z.za.za6);
                score.z.zb.zb0 = SCAPI_GameResult.encryptVaule(sid, "zb0", score.z.zb.zb0);
                score.z.zb.zb1 = SCAPI_GameResult.encryptVaule(sid, "zb1", score.z.zb.zb1);
                score.z.zb.zb2 = SCAPI_GameResult.encryptVaule(sid, "zb2", score.z.zb.zb2);
                score.z.zb.zb3 = SCAPI_GameResult.encryptVaule(sid, "zb3", score.z.zb.zb3);
                score.z.zb.zb4 = SCAPI_GameResult.encryptVaule(sid, "zb4", score.z.zb.zb4);
                score.z.zb.zb5 = SCAPI_GameResult.encryptVaule(sid, "zb5", score.z.zb.zb5);
                score.z.zb.zb6 = SCAPI_GameResult.encryptVaule(sid, "zb6", score.z.zb.zb6);
            }
			// The encoded fields replace the originals in place, so the caller's score object is
			// changed too.
			bodyData.STAGE_SCORE = score;
		}
		else
		{
			bodyData.STAGE_SCORE = new ServerClientAPI.ResponseData.GameResult.RES_STAGE_SCORE();
		}
	}

}
