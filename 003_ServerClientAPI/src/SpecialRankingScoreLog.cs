/*
 * Posts the current play's score log, built in sc.currentDictionaryParam, and parses the reply;
 * Done returns true only on SUCCESS. When an HTTP error containing 413 comes back, it cuts the
 * turn log down and rebuilds the stage_score_history entry in the same dictionary.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class SCAPI_SpecialRankingScoreLog : SCAPI_Base
{
	[System.Serializable]
	public class _SCORE_LOG_INFO
	{
		public int session_id;
		public int stage_type;
		public int start_log_id;
		public int stage_score;
		public string stage_score_history;
	}

	[System.Serializable]
	public class SpecialRankingScoreLog
	{
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	static public SpecialRankingScoreLog Data;

	public SCAPI_SpecialRankingScoreLog() {}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		
		sc.createConnectPost_SID("/log/client/score/", sc.currentDictionaryParam);

	}
	
	public override bool Done( string res )
	{
		Data = LitJson.JsonMapper.ToObject<SpecialRankingScoreLog>(res);
		this.UpdateTime(Data.CURRENT_TIME);
		this.UpdateToken(Data.ACCESS_TOKEN_REGEN);
		this.ResultCode(Data.RESULT);
		
		switch ((ResultCode)Data.RESULT) {
		case ResultCode.SUCCESS:
			return true;
		default:
			break;
		}
		
		return false;

	}

	public override void OnHttpError(WWW www)
	{
		if(www.error.Contains("413"))
		{
			// The old entry must be removed first, because Dictionary.Add throws if the key
			// already exists.
			sc.currentDictionaryParam.Remove("stage_score_history");
			// Keeps only the first 99 turns, which shrinks the compressed payload.
			GameFieldObject.Instance.PlayLog.turnLog = GameFieldObject.Instance.PlayLog.turnLog.Take(99).ToList();
			var score_history = new LogData();
			score_history.logTextData = Compressor.Compress(JsonMapper.ToJson(GameFieldObject.Instance.PlayLog));
			sc.currentDictionaryParam.Add("stage_score_history", JsonMapper.ToJson(score_history));
		}
	}
}
