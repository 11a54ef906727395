/*
 * Open posts a challenge reward request built from the ServerClient session id, access token and
 * current string param. Done replaces the static Data with the parsed JSON, refreshes the cached
 * time and the token, reports the result code and returns true only when RESULT is 1.
 */
using System;
using System.Collections.Generic;
using LitJson;
using ServerClientAPI.ResponseData;


public class SCAPI_ChallengeRankingReward : SCAPI_Base
{
	/** 結果クラスが入ります。 */
	public static ChallengeRankingRewardResult Data = new ChallengeRankingRewardResult();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/specialstage/reward/challenge/" +
			sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
		// With RESULT at zero, Data reads as not successful until Done swaps in the parsed reply.
		Data.RESULT = 0;
	}

	public override bool Done(string res)
	{
		//サーバーから取得したJsonをパース。
		Data = JsonMapper.ToObject<ChallengeRankingRewardResult>(res);
		// cached time
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		
		ResultCode(Data.RESULT);
		
		//処理を続けるか？
		return Data.RESULT == 1;
	}

	/**
	 * ステージ挑戦報酬受取処理の返却データを格納するためのクラス
	 */
	[Serializable]
	public class ChallengeRankingRewardResult
	{
	    public int RESULT;
	    public string ACCESS_TOKEN_REGEN;
	    public long CURRENT_TIME;
		/// <summary>
		/// PRIZE_LIST stays null when the reply has no such key.
		/// </summary>
		public List<ServerClientAPI.ResponseData.SpecialRankingRewardData> PRIZE_LIST = null;//カスタムスキル対応
	}
}
