/*
 * Open posts a challenge-stage detail request whose path carries the session id, access token and
 * current string param, then zeroes Data.RESULT.
 */
using LitJson;


public class SCAPI_ChallengeRankingDetail : SCAPI_SpecialRankingDetail_Base
{
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/challengestage/detail/get/" +
			sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
		Data.RESULT = 0;
	}
}
