/*
 * Requests stage detail in group form using sc.currentStringParam and parses the reply into the
 * inherited RankingList type. The result is kept in its own static GroupData. Done follows the
 * same order as the other ranking APIs: it updates time and token, sets the result code, then
 * fires the one-shot success or error callback.
 */
using System;
using UnityEngine;

public class SCAPI_SpecialRankingGroupStageDetail : SCAPI_SpecialRankingStageDetail
{
	static public SCAPI_SpecialRankingStageDetail.RankingList GroupData;

	public SCAPI_SpecialRankingGroupStageDetail()
	{
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;

		sc.createConnectPost_SID( "/rankingstage/detail/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null );
	}

	public override bool Done( string res )
	{
		LitJson.JsonMapper.RegisterImporter <int,long> ( (int input) => { return System.Convert.ToInt64(input); } );
		
		GroupData = LitJson.JsonMapper.ToObject<RankingList>(res);
		this.UpdateTime(GroupData.CURRENT_TIME);
		this.UpdateToken(GroupData.ACCESS_TOKEN_REGEN);
		this.ResultCode(GroupData.RESULT);

		switch ((ResultCode)GroupData.RESULT) {
		case ResultCode.SUCCESS:
			OnSuccessOneShot();
			return true;
		default:
			OnErrorOneShot();
			break;
		}

		return false;
	}
}
