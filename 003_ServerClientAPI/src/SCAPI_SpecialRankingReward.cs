/*
 * Server call that fetches the special-stage ranking reward list. Open builds the POST path from
 * the session id, access token and current string parameter, then resets RESULT. Done parses the
 * JSON response into the static Data, updates time and token, reports the result code and succeeds
 * only when RESULT is 1.
 */
using ServerClientAPI.ResponseData;
using System.Collections.Generic;

public class SCAPI_SpecialRankingReward : SCAPI_Base
{
	[System.Serializable]
	public class SpecialRankingRewardResult
	{
		public int RESULT;

		public List<SpecialRankingRewardData> PRIZE_LIST;

		public string ACCESS_TOKEN_REGEN;

		public long CURRENT_TIME;
	}

	public static SpecialRankingRewardResult Data = new SpecialRankingRewardResult();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/specialstage/reward/ranking/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
		// RESULT is cleared when the request opens, so an earlier success is no longer visible in
		// Data.
		Data.RESULT = 0;
	}

	public override bool Done(string res)
	{
		// Data is replaced with a newly parsed object, so references held to the old object keep
		// the old values.
		Data = LitJson.JsonMapper.ToObject<SpecialRankingRewardResult>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		return Data.RESULT == 1;
	}
}
