/*
 * Requests the special stage ranking detail from the detail endpoint; parsing and the shared Data
 * come from SCAPI_SpecialRankingDetail_Base.
 */
using UnityEngine;
using LitJson;

public class SCAPI_SpecialRankingDetail : SCAPI_SpecialRankingDetail_Base {
	public override void Open () {
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		string apiPath = "/game/specialstage/detail/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam;
		sc.createConnectPost_SID(apiPath);
		Data.RESULT = 0;
	}
}
