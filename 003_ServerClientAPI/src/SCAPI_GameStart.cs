/*
 * Builds the stage-start request and applies its reply. MakeScoreString serializes the starting
 * score values into the static EBP, and Open posts whatever EBP holds, so it must run first. Done
 * parses the reply through the virtual DoneWrapping and updates the server time, token and result
 * code. On success with an active connection, it then rewrites GlobalParamObject's drop list and
 * extra drop from the reply.
 */
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Starts a stage: posts the start body (EBP) and keeps the reply, with the score key (sid), the
/// treasure box drops and the score coefficients, in Data.
/// </summary>
public class SCAPI_GameStart : SCAPI_Base
{
	//	リクエストボディデータ
	public static string EBP = null;
	public bool specialStage = false;

	[Serializable]
	public class _STAGE_SCORE
	{
		public int sid;
	}

	[Serializable]
	public class _SKILL_CHARGE_TICKET_STOCK
	{
		public int item_id;
		public int item_amount;
	}

	[Serializable]
	public class _REWARD_ITEM_DATAS
	{
		public SCAPI_GameResult._REWARD treasurebox1Reward;
		public SCAPI_GameResult._REWARD treasurebox2Reward;
		public SCAPI_GameResult._REWARD treasurebox3Reward;
		public SCAPI_GameResult._REWARD treasurebox4Reward;
	}

	/// <summary>
	/// Score coefficients; the defaults are the ones PuzzleScore.Calculator starts with.
	/// </summary>
	[Serializable]
	public class _CLIENT_COEFFICIENT
	{
		public bool isStageNewCoefficient = true;
		public bool isScoreOn;
		public float score_over_kill_pow = 0.2f;
		public float score_over_kill_max = 2.0f;
		public float score_1turn_kill_bonus_rate = 2.5f;
		/// <summary>
		/// Eighteen entries, each 2.7 by default.
		/// </summary>
		public List<float> score_18_bonus_rate_list = new List<float>(){ 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f };
		public float score_element_bonus_rate = 4f;
		public float score_rarity_rate = 1f;
		public float score_over_dive_rate = 1f;
		public int score_bonus_clear_turn = 18;
		public float score_bonus_clear_turn_rate = 1f;
		public float score_bonus_hp_max_rate = 2f;
		public float score_bonus_hp_rate = 1f;
		public float score_bonus_chain_average_rate = 0.1f;
		public float score_bonus_chain_average_pow = 1.2f;
		public float score_bonus_18_pow = 1.2f;
		public float score_bonus_18_rate = 0.1f;
		public float score_bonus_set_effect_rate = 1;
	}

	[Serializable]
	public class GameStart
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
		public int DROP_GODDESS_PIECE_TYPE;
		public _STAGE_SCORE STAGE_SCORE;
		public _SKILL_CHARGE_TICKET_STOCK SKILL_CHARGE_TICKET_STOCK;
		public _REWARD_ITEM_DATAS REWARD_ITEM_DATAS;
		public _CLIENT_COEFFICIENT CLIENT_COEFFICIENT;
	}

	/// <summary>
	/// What Done needs from a start reply, whichever start it was.
	/// </summary>
	protected class DoneWrapper
	{
		public long CURRENT_TIME;
		public string ACCESS_TOKEN_REGEN;
		public int RESULT;
		public bool TREASURE_BOX1_DROP;
		public bool TREASURE_BOX2_DROP;
		public bool TREASURE_BOX3_DROP;
		public bool TREASURE_BOX4_DROP;
		public int DROP_GODDESS_PIECE_TYPE;
	}

	/// <summary>
	/// Starts as an empty GameStart so readers before the first reply get a non-null Data, though
	/// its nested objects (STAGE_SCORE, CLIENT_COEFFICIENT and the rest) stay null until a reply
	/// fills them.
	/// </summary>
	public static GameStart Data = new GameStart();

	/// <summary>
	/// The start body: the score values the stage starts from.
	/// </summary>
	public static void MakeScoreString(long a, long b, long c, List<ServerClientAPI.ResponseData.GameResult.RES_STAGE_SCORE_PHASE> d)
	{
		// The four values and the phase list become one JSON object in EBP.
		ServerClientAPI.ResponseData.GameResult.RES_STAGE_SCORE score = new ServerClientAPI.ResponseData.GameResult.RES_STAGE_SCORE();
		score.a = a;
		score.b = b;
		score.c = c;
		score.d = d;
		// EBP keeps this JSON until the next call, and nothing here clears it, so a later Open
		// without a fresh MakeScoreString sends the old body again.
		EBP = JsonMapper.ToJson(score);
	}

	public override void Open()
	{
		sc = ServerClient.Instance;
		// The path carries the session id, the access token and currentStringParam; EBP goes as
		// the body.
		sc.createConnectPost_SID_EBP("/game/start/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, EBP, null, null);
	}

	protected virtual DoneWrapper DoneWrapping(string res)
	{
		// Data is replaced before RESULT is checked, so even a failed start overwrites the
		// previous reply.
		Data = JsonMapper.ToObject<GameStart>(res);
		return new DoneWrapper()
		{
			CURRENT_TIME = Data.CURRENT_TIME, ACCESS_TOKEN_REGEN = Data.ACCESS_TOKEN_REGEN, RESULT = Data.RESULT,
			TREASURE_BOX1_DROP = Data.TREASURE_BOX1_DROP, TREASURE_BOX2_DROP = Data.TREASURE_BOX2_DROP,
			TREASURE_BOX3_DROP = Data.TREASURE_BOX3_DROP, TREASURE_BOX4_DROP = Data.TREASURE_BOX4_DROP,
			DROP_GODDESS_PIECE_TYPE = Data.DROP_GODDESS_PIECE_TYPE
		};
	}

	public override bool Done(string res)
	{
		// Done works through the virtual DoneWrapping, so a subclass can parse a different reply
		// type into DoneWrapper while the steps below stay shared.
		DoneWrapper data = DoneWrapping(res);
		UpdateTime(data.CURRENT_TIME);
		UpdateToken(data.ACCESS_TOKEN_REGEN);
		ResultCode(data.RESULT);
		// A failed start returns here before gp.dropBoxs is touched, so drops from an earlier
		// start stay in place.
		if (data.RESULT != RESULT_OK) {
			return false;
		}
		// Without an active connection the drop list and ExtraDropInfo are left as they are.
		if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
			// The server decides the drops: indices 0-3 stand for boxes 1-4, as in the roll the
			// stage makes when offline.
			GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
			// The list is cleared first so earlier drops don't carry over; a reply with boxes 1
			// and 3 dropping leaves [0, 2].
			gp.dropBoxs.Clear();
			if (data.TREASURE_BOX1_DROP) {
				gp.dropBoxs.Add(0);
			}
			if (data.TREASURE_BOX2_DROP) {
				gp.dropBoxs.Add(1);
			}
			if (data.TREASURE_BOX3_DROP) {
				gp.dropBoxs.Add(2);
			}
			if (data.TREASURE_BOX4_DROP) {
				gp.dropBoxs.Add(3);
			}
			// The goddess piece type goes into ExtraDropInfo unchanged, zero included.
			gp.ExtraDropInfo = data.DROP_GODDESS_PIECE_TYPE;
		}
		return true;
	}
}
