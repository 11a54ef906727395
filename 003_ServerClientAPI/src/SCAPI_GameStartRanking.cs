/*
 * Starts a ranking-stage play. Open marks the stage special and posts the start request.
 * DoneWrapping turns the JSON reply into the shared static Data and a DoneWrapper for the base
 * class. Data keeps the whole reply, ranking score coefficients included. The wrapper carries only
 * time, token, result and the four treasure-box flags.
 */
using System;
using LitJson;

public class SCAPI_GameStartRanking : SCAPI_GameStart
{
	// Json
	[Serializable]
	public class GameStartRanking
	{
		public int RESULT;
		public string ERROR_MESSAGE;
		public string ACCESS_TOKEN_REGEN;
		public Int64 CURRENT_TIME;
		public long PLAY_LOG_ID;
		public int CLIENT_MONITOR;
		public int USER_AP;
		public Int64 AP_RECOVERY_AT;
		public int DIVER_INVENTORY_REMAIN_COUNT;
		public bool TREASURE_BOX1_DROP;
		public bool TREASURE_BOX2_DROP;
		public bool TREASURE_BOX3_DROP;
		public bool TREASURE_BOX4_DROP;
		public _STAGE_SCORE STAGE_SCORE;
		public _SKILL_CHARGE_TICKET_STOCK SKILL_CHARGE_TICKET_STOCK;
		public _REWARD_ITEM_DATAS REWARD_ITEM_DATAS;
		public _RANKING_STAGE_PLAY_COEFFICIENT RANKING_STAGE_PLAY_COEFFICIENT;
		public _CLIENT_COEFFICIENT CLIENT_COEFFICIENT;
	}

	// ランキング計算用
	[Serializable]
	public class _RANKING_STAGE_PLAY_COEFFICIENT
	{
		public int ranking_type;
		public int ranking_type_attribution;
		public double score_rarity_base;
		public double score_rarity_pow;
		public double score_over_kill_pow;
		public double score_over_kill_max;
		public double score_1turn_kill_bonus_rate;
		public double score_18_bonus_rate;
		public double attribution_bonus;
		public double overdive1_1;
		public double overdive1_2;
		public double overdive1_3;
		public double overdive1_4;
		public double overdive2_1;
		public double overdive2_2;
		public double overdive2_3;
		public double overdive2_4;
		/// <summary>
		/// Stays at 1.0 when the reply has no value for it, because deserialization only sets
		/// fields present in the JSON.
		/// </summary>
		public double diverRarityOverDivePointScoreMagnify = 1.0f;
	}

	public static GameStartRanking Data = new GameStartRanking();

	public override void Open()
	{
		specialStage = true;

		sc = ServerClient.Instance;
		// The path joins the session id and access token with '@' and then appends the current
		// string parameter.
		sc.createConnectPost_SID_EBP(
			"/rankingstage/start/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, EBP, null, null);
	}

	protected override DoneWrapper DoneWrapping(string res)
	{
		// Lets JSON numbers that LitJson reads as double fill float members of the reply types.
		JsonMapper.RegisterImporter<double, float>((input) => { return Convert.ToSingle(input); });
		Data = JsonMapper.ToObject<GameStartRanking>(res);

		// The goddess piece drop type is always 0 for ranking stages.
		return new DoneWrapper()
		{
			CURRENT_TIME = Data.CURRENT_TIME, ACCESS_TOKEN_REGEN = Data.ACCESS_TOKEN_REGEN, RESULT = Data.RESULT,
			TREASURE_BOX1_DROP = Data.TREASURE_BOX1_DROP, TREASURE_BOX2_DROP = Data.TREASURE_BOX2_DROP,
			TREASURE_BOX3_DROP = Data.TREASURE_BOX3_DROP, TREASURE_BOX4_DROP = Data.TREASURE_BOX4_DROP
			, DROP_GODDESS_PIECE_TYPE = 0
		};
	}
}
