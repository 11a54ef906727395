/*
 * Builds and sends the end-of-stage result request and applies the server's reply to local save
 * data. MakeScoreString XOR-encodes the score using the stage's sid and stores it in the shared
 * static bodyData, and MakeAggregateData adds aggregate data; both must run before Open. Open
 * signs the score JSON with an MD5 over the score, the server time and a key, serializes the whole
 * body and posts it. Done parses the reply into the static Data, copies user, diver and reward
 * data into SaveData and the four reward lists, and returns true only when RESULT is 1. The Term
 * and Week subclasses differ only in endpoint and in setting specialStage.
 */
using UnityEngine;
using System.Collections.Generic;

public class SCAPI_GameResult : SCAPI_Base
{
	//	リクエストボディデータ
	public static string EBP = null;
	public static string CS2 = null;
	/// <summary>
	/// Set to true by the Term and Week subclasses in Open, so Done on the same instance then
	/// copies the item_* reward fields into the camelCase fields.
	/// </summary>
	public bool specialStage = false;
	protected readonly string md5Key = "YOUR_MD5_KEY"; 

	/// <summary>
	/// XORs value with (sum of key's char codes) XOR rnd. Example: key "a" sums to 97, and rnd 5
	/// gives 97^5 = 100, so 1000 becomes 1000^100 = 908. Because XOR undoes itself, encoding 908
	/// again returns 1000. A value of 0 encodes to the easy key itself.
	/// </summary>
	static protected long encryptVaule(int rnd, string key, long value)
	{
		int keyInt = 0;
		foreach(char c in key)
		{
			keyInt += c;
		}
		
		int easyKey = keyInt ^ rnd;
		return value ^ easyKey;
	}

	/// <summary>
	/// Static, so every SCAPI_GameResult instance and subclass shares one request body; the Make*
	/// methods fill it and Open reads it.
	/// </summary>
	static protected ServerClientAPI.ResponseData.GameResult.BodyData bodyData = new ServerClientAPI.ResponseData.GameResult.BodyData();
	
	/// <summary>
	/// Encodes the given score in place, field by field, each with its own key name so equal values
	/// encode differently, then stores it as the body's STAGE_SCORE. Encoding twice would restore
	/// the plain values, so each score object should pass through here once.
	/// </summary>
	static public void MakeScoreString(ServerClientAPI.ResponseData.GameResult.RES_STAGE_SCORE score)
	{
		// Without a score or a started stage there is no sid to encode with, so an empty score is
		// stored instead.
		if (score != null && SCAPI_GameStart.Data.STAGE_SCORE != null)
		{
			// The sid from the game-start reply is the per-play value mixed into every field's
			// key.
			int rnd = SCAPI_GameStart.Data.STAGE_SCORE.sid;
			
			score.a = encryptVaule(rnd, "a", score.a);
			score.b = encryptVaule(rnd, "b", score.b);
			score.c = encryptVaule(rnd, "c", score.c);
			// Phase entries are optional, and a null list is simply left out of the encoding.
			if (score.d != null)
			{
				
				foreach(ServerClientAPI.ResponseData.GameResult.RES_STAGE_SCORE_PHASE di in score.d)
				{
					di.d1 = encryptVaule(rnd, "d1", di.d1);
					di.d2 = encryptVaule(rnd, "d2", di.d2);
				}
			}
			score.e = encryptVaule(rnd, "e", score.e);
			
			if (score.z != null)
			{
				// Missing detail blocks are created so their zero fields still get encoded, which
				// means the sent JSON always carries za and zb whenever z exists.
				if (score.z.za == null)
				{
					score.z.za = new ServerClientAPI.ResponseData.GameResult.RES_STAGE_PUZZLE_SCORE_DETAIL_SCORE_DATA();
				}
				score.z.za.za0 = encryptVaule(rnd, "za0", score.z.za.za0);
				score.z.za.za1 = encryptVaule(rnd, "za1", score.z.za.za1);
				score.z.za.za2 = encryptVaule(rnd, "za2", score.z.za.za2);
				score.z.za.za3 = encryptVaule(rnd, "za3", score.z.za.za3);
				score.z.za.za4 = encryptVaule(rnd, "za4", score.z.za.za4);
				score.z.za.za5 = encryptVaule(rnd, "za5", score.z.za.za5);
				score.z.za.za6 = encryptVaule(rnd, "za6", score.z.za.za6);
				if (score.z.zb == null)
				{
					score.z.zb = new ServerClientAPI.ResponseData.GameResult.RES_STAGE_PUZZLE_SCORE_DETAIL_SCORE_BONUS_DATA();
				}
				score.z.zb.zb0 = encryptVaule(rnd, "zb0", score.z.zb.zb0);
				score.z.zb.zb1 = encryptVaule(rnd, "zb1", score.z.zb.zb1);
				score.z.zb.zb2 = encryptVaule(rnd, "zb2", score.z.zb.zb2);
				score.z.zb.zb3 = encryptVaule(rnd, "zb3", score.z.zb.zb3);
				score.z.zb.zb4 = encryptVaule(rnd, "zb4", score.z.zb.zb4);
				score.z.zb.zb5 = encryptVaule(rnd, "zb5", score.z.zb.zb5);
				score.z.zb.zb6 = encryptVaule(rnd, "zb6", score.z.zb.zb6);
			}
			
			SCAPI_GameResult.bodyData.STAGE_SCORE = score;
		}
		else
		{
			SCAPI_GameResult.bodyData.STAGE_SCORE = new ServerClientAPI.ResponseData.GameResult.RES_STAGE_SCORE();
		}
	}
	
	static public void MakeAggregateData(PuzzleAggregateData data)
	{
		SCAPI_GameResult.bodyData.AGGREGATE_DATA = data;
	}
	
	public override void Open ()
	{
		sc = ServerClient.Instance;
		
		string unixTime = sc.ServerTime.ToString ();
		
		// The signature covers only STAGE_SCORE. Spaces, CR and LF are stripped so the hashed text
		// is compact. This also removes spaces inside any string values.
		string compactString = LitJson.JsonMapper.ToJson(bodyData.STAGE_SCORE);
		compactString = compactString.Replace(" ", string.Empty);
		compactString = compactString.Replace("\n", string.Empty);
		compactString = compactString.Replace("\r", string.Empty);
		
		// cs2 must be set before bodyData is serialized on the next line, or the posted body would
		// carry the previous signature. The unixTime in the hash is the same string passed to the
		// post below.
		bodyData.cs2 = ServerClient.Instance.MD5Hash (compactString + unixTime + md5Key, 5);
		EBP = LitJson.JsonMapper.ToJson (bodyData);
		
		string EBP2 = PuzzleAggregateData.Minify (EBP);
		
		// The path carries session id and access token joined by "@", then currentStringParam. The
		// minified body and the same unixTime used in the signature go with it.
		sc.createConnectPost_SID_EBP (
			("/game/result/" +
			sc.SESSION_ID +
			"@" +
			sc.ACCESS_TOKEN +
			"/" +
			sc.currentStringParam),
			EBP2,
			unixTime,
			null);
		
	}

	#region plugin_parameter
	//	★　プラグイン連動用
	//	Lv.ダイバーレベル　経験量（Base値）
	//	HP,Attack,Heal・・・・ダイバーのステータス　これは集計値で一つに算出してよい

	// CHARA1
	static public int GetExpBefore(int index)
	{
		// Index 0 to 3 maps to diver1 to diver4. Any other index falls back to diver1. These read
		// the last parsed Data, so they are meaningful only after Done.
		switch (index) {
		case 0:
			return Data.DIVER_LEVELUP_DATAS.diver1.diverExpBefore;
		case 1:
			return Data.DIVER_LEVELUP_DATAS.diver2.diverExpBefore;
		case 2:
			return Data.DIVER_LEVELUP_DATAS.diver3.diverExpBefore;
		case 3:
			return Data.DIVER_LEVELUP_DATAS.diver4.diverExpBefore;
		}
		return Data.DIVER_LEVELUP_DATAS.diver1.diverExpBefore;
	}

	/// <summary>
	/// Same index mapping and fallback as GetExpBefore, returning the level before the stage.
	/// </summary>
	static public int GetLevelBefore(int index)
	{
		switch(index)
		{
		case 0:
			return Data.DIVER_LEVELUP_DATAS.diver1.diverLevelBefore;
		case 1:
			return Data.DIVER_LEVELUP_DATAS.diver2.diverLevelBefore;
		case 2:
			return Data.DIVER_LEVELUP_DATAS.diver3.diverLevelBefore;
		case 3:
			return Data.DIVER_LEVELUP_DATAS.diver4.diverLevelBefore;
		}
		
		return Data.DIVER_LEVELUP_DATAS.diver1.diverLevelBefore;
	}

	/// <summary>
	/// Same index mapping and fallback, returning the overlap reinforce count after the stage as
	/// sent by the server.
	/// </summary>
	static public int GetOverlapCount(int index)
	{
		switch(index)
		{
		case 0:
			return Data.DIVER_LEVELUP_DATAS.diver1.diver_overlap_reinforce_count;
		case 1:
			return Data.DIVER_LEVELUP_DATAS.diver2.diver_overlap_reinforce_count;
		case 2:
			return Data.DIVER_LEVELUP_DATAS.diver3.diver_overlap_reinforce_count;
		case 3:
			return Data.DIVER_LEVELUP_DATAS.diver4.diver_overlap_reinforce_count;
		}
		
		return Data.DIVER_LEVELUP_DATAS.diver1.diver_overlap_reinforce_count;
	}

	#endregion

	#region response_data
	#region response_data_category
	[System.Serializable]
	public class _rankup_data {
		public double current_rank_exp_min;
		public int remain_exp;
		public int rankup_target_exp;
	}
	[System.Serializable]
	public class _REWARD
	{
		//	報酬種別
		//	 1 = DIVER
		//	 2 = MATERIAL
		//	 3 = GOD
		//	 4 = PRESENT
		//	 5 = COIN
		//	 ※0 = 無し
		public int category = -1;
		
		public int boxIcon;
		public int itemIcon;
		
		public int itemId;
		
		public int itemLevel;
		
		public int amount;
		
		/// <summary>
		/// The snake_case fields are how special-stage replies describe the reward. getReward
		/// copies them into the camelCase fields above when specialStage is set.
		/// </summary>
		public int treasurebox_icon;
		
		public int item_category;
		
		public int item_icon;
		
		public int item_id;
		
		public int item_level;
		
		public int item_amount;

		public int totalCount;

		public bool isNewDiver;
	}
	/// <summary>
	/// Each box is null when the server sends no reward for it, and Done skips the null ones.
	/// </summary>
	public class _REWARD_DATAS
	{
		public _REWARD stageFirstClear;
		public _REWARD treasureboxFirstCompleted;
		public _REWARD treasurebox1Reward;
		public _REWARD treasurebox2Reward;
		public _REWARD treasurebox3Reward;
		public _REWARD treasurebox4Reward;
		public _REWARD stageFirstClearReward;
	}
	public class _DIVER_LEVELUP
	{
		public int diverInventoryId;
		public int diverLevelBefore;
		public int diverExpBefore;
		public int diverLifeBefore;
		public int diverHealBefore;
		public int diverLevelAfter;
		public int diverExpAfter;
		public int diverLifeAfter;
		public int diverAttackAfter;
		public int diverHealAfter;
		public int diver_overlap_reinforce_count;
	}
	/// <summary>
	/// One entry per party slot. A slot can be null, and Done then leaves that diver's save data
	/// untouched.
	/// </summary>
	public class _DIVER_LEVELUP_DATAS
	{
		public _DIVER_LEVELUP diver1;
		public _DIVER_LEVELUP diver2;
		public _DIVER_LEVELUP diver3;
		public _DIVER_LEVELUP diver4;
	}
	public class _USER_DATA
	{
		
		public int user_id;
		
		public string fb_id;
		
		public string language_code;
		
		public string user_name;
		
		public string invite_code;
		
		public int rank;
		
		public int exp;
		
		public int stage_clear;
		
		public int stage_unlocked;
		
		public int gacha_point;
		
		public int game_coin;
		
		public int ap;
		
		public int ap_max;
		
		public long ap_recovery_at;
		
		public double ap_recovery_interval;
		
		public int cost;
		
		public int diver_inventory_max;
		
		public int friend_num_max;
		
		public int friend_request_flag;
		
		public int tutorial_flag;
		
		public long last_login_at;
		
		public long last_play_at;
		
		public int login_count_day_cons;
		
		public int login_count_day_accu;
		
		public long created_at;
		
		public long updated_at;

		public _rankup_data rankup_data;
	}
	public class _OVERLAP_REINFORCE_LUCKY_REWARD
	{
		public _REWARD luckyRewardRare1;
		public _REWARD luckyRewardRare2;
		public _REWARD luckyRewardSilver1;
		public _REWARD luckyRewardSilver2;
		public _REWARD luckyRewardGold1;
		public _REWARD luckyRewardGold2;
	}
	#region add_witch_funcion
	public class _GODDESS_UNLOCKED
	{
		
		public int goddessId;
		
		public int goddessInventoryId;
	}
	
	public class _GET_WITCH_DIVER
	{
		
		public int id;
	}
	
	public class _COOPERATOR_DATA
	{
		
		public int cooperatorUserId;
		
		public double cooperatorRewardPoint;
		
		public int cooperatorFriendType;
		
		public int friendFlag;

		public bool isFriendApplicationable;
	}
	#endregion
	#region add_score_function
	public class _SCORE_DATA
	{
		public long score;
		public long scoreBase;
		public long scoreSetEffectBonus;
		public int stars;
		public int beforeStars;
		public int isHighScore;
		public int isGetNewStars;
		public int beforeTotalStars;
		public int getPoint;
		public int accuPoint;
	}
	public class _SCORE_REWARD_DATA
	{
		public int stars;
		public int category;
		public int itemIcon;
		public int itemId;
		public int itemLevel;
		public int amount;
	}
	#endregion
	[System.Serializable]
	public class _CURRENT_SEASON_GRADE_CHANGE_DATA
	{
		public int seasonId;
		public int gradePointBefore;
		public int gradeLevelBefore;
		public int gradeRankBefore;
		public int gradePointAfter;
		public int gradeLevelAfter;
		public int gradeRankAfter;
		public int gradePointLevelUpRemain;
		public List<_gradeLevelUpRewardInfo> gradeLevelUpRewardInfo;
	}
	[System.Serializable]
	public class _gradeLevelUpRewardInfo
	{
		public int gacha_point;
		public int game_coin;
		public int game_gem;
		public int item_amount;
		public int item_category;
		public int item_icon;
		public _diver_info diver_info;
		public _item_info item_info;
	}
	[System.Serializable]
	public class _diver_info
	{
		public int attribution;
		public int base_attack;
		public int base_heal;
		public int base_life;
		public int cost;
		public int grow_type;
		public int id;
		public int rarity;
		public string name;
	}
	[System.Serializable]
	public class _item_info
	{
		public int id;
		public string item_description;
		public int item_effect;
		public int item_icon;
		public string item_name;
		public int item_type;
	}
	[System.Serializable]
	public class _ACCU_POINT_REWARD
	{
		public int target_point;
		public int reward_category;
		public int reward_item_icon;
		public int reward_item_id;
		public int reward_item_level;
		public int reward_item_amount;
		public int diver_overdive;
		public int diver_skill_level;
		public int diver_param_promote_atk;
		public int diver_param_promote_life;
		public int diver_param_promote_heal;
		public string reward_description1;
		public string reward_description2;
		public bool complete_flag;
		public _item_info item_info;
		public _diver_info diver_info;
		public int totalRewardCount;
	}
	#endregion
	[System.Serializable]
	public class GameResult
	{
		public int RESULT;
		
		public int GET_RANK_EXP;
		
		public int GET_COIN_TOTAL;
		
		public int GET_STAGE_COIN;
		
		public int GET_GEM;

		public int GET_GRADE_POINT;
		public int GET_GRADE_POINT_EP2;

		public int GET_GACHA_POINT;
		
		public int GET_GACHA_POINT_COOPERATOR_USE_REWARD;
		
		public int GET_DIVER_EXP;
		
		public int DIVER_INVENTORY_EXPAND_AMOUNT;
		
		public int USER_RANK_BEFORE;
		
		public int USER_EXP_BEFORE;
		
		public int USER_AP_MAX_BEFORE;
		
		public int USER_PARTY_COST_BEFORE;
		
		public int USER_FRIEND_NUM_MAX_BEFORE;
		
		public int USER_RANK_AFTER;
		
		public int USER_EXP_AFTER;
		
		public int USER_AP_MAX_AFTER;
		
		public int USER_PARTY_COST_AFTER;
		
		public int USER_FRIEND_NUM_MAX_AFTER;
		
		public int STAGE_FIRST_CLEAR;
		
		public int TREASURE_BOX_FIRST_COMPLETE;
		
		/// <summary>
		/// Pre-created so Done can read its members without a null check on the container when the
		/// reply omits it. Parsing replaces it when the field is present.
		/// </summary>
		public _REWARD_DATAS REWARD_DATAS = new _REWARD_DATAS();

		public _DIVER_LEVELUP_DATAS DIVER_LEVELUP_DATAS = new _DIVER_LEVELUP_DATAS();

		public _USER_DATA USER_DATA;
		
		public int GET_GODDESS_PIECE_TYPE;

		public string ACCESS_TOKEN_REGEN;

		public long CURRENT_TIME;

		public int GET_COIN_OVERLAP_REINFORCE_LUCKY;

		public int GET_GACHA_POINT_OVERLAP_REINFORCE_LUCKY;

		public _OVERLAP_REINFORCE_LUCKY_REWARD OVERLAP_REINFORCE_LUCKY_REWARD = new _OVERLAP_REINFORCE_LUCKY_REWARD();

		#region add_score_function
		public _SCORE_DATA SCORE_DATA = new _SCORE_DATA();

		public _SCORE_REWARD_DATA SCORE_REWARD_DATAS = new _SCORE_REWARD_DATA();
		#endregion
		
		#region add_witch_funcion
		public _GODDESS_UNLOCKED GODDESS_UNLOCKED = new _GODDESS_UNLOCKED();
		
		public _GET_WITCH_DIVER GET_WITCH_DIVER = new _GET_WITCH_DIVER();
		
		public string GODDESS_RESULT_MESSAGE;
		
		public _COOPERATOR_DATA COOPERATOR_DATA = new _COOPERATOR_DATA();

		public _ACCU_POINT_REWARD ACCU_POINT_REWARD;
		#endregion


		public _CURRENT_SEASON_GRADE_CHANGE_DATA CURRENT_SEASON_GRADE_CHANGE_DATA;

		public ServerClientAPI.ResponseData.USER_GRADE_POINT_EP2 USER_GRADE_POINT_EP2 = new ServerClientAPI.ResponseData.USER_GRADE_POINT_EP2();
	}
	#endregion
	/// <summary>
	/// Replaced wholesale on each Done. Other code reading it sees the latest reply.
	/// </summary>
	static public GameResult Data = new GameResult();
	static public List<_REWARD> DataReward = new List<_REWARD>();
	static public List<_REWARD> DataRewardFirst = new List<_REWARD>();
	static public List<_REWARD> DataRewardComp = new List<_REWARD>();
	static public List<_REWARD> DataLuckReward = new List<_REWARD>();

	/// <summary>
	/// Overwrites the saved diver at index with the server's after-stage level, exp, stats and
	/// overlap count. Before values are not stored here.
	/// </summary>
	private void setParam(int index, _DIVER_LEVELUP lvup)
	{
		//			LEVEL_UP_DATAS 反映
		SaveData.GameData gd = SaveData.Data;
		gd.diverList[index].Level = lvup.diverLevelAfter;
		gd.diverList[index].Exp = lvup.diverExpAfter;
		//ダイバーのHP
		gd.diverList [index].hp = lvup.diverLifeAfter;
		//ダイバーの攻撃力
		gd.diverList [index].atk = lvup.diverAttackAfter;
		//ダイバーの回復力
		gd.diverList [index].heal = lvup.diverHealAfter;
		gd.diverList[index].overlap_count = lvup.diver_overlap_reinforce_count;


	}

	/// <summary>
	/// In special stages the reward arrives in item_* fields, so they are copied over the camelCase
	/// ones the rest of the game reads. The same object is then appended, not a copy.
	/// </summary>
	private void getReward(List<_REWARD> rew, _REWARD dat)
	{

		//	特殊ステージ処理
		if (specialStage) {
			dat.boxIcon = dat.treasurebox_icon;
			dat.category = dat.item_category;
			dat.itemIcon = dat.item_icon;
			dat.itemId = dat.item_id;
			dat.itemLevel = dat.item_level;
			dat.amount = dat.item_amount;
		}


		rew.Add(dat);
		switch (dat.category) {
		case 1:
			//	ダイバー
			break;
		case 2:
			//	素材
			break;
		case 3:
			//	女神
			break;
		case 4:
			//	プレゼント
			break;
		case 5:
			//	コイン（パズルゴールドは使わない）
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Same remapping as getReward, but used for the overlap reinforce lucky rewards list.
	/// </summary>
	private void getLuckReward(List<_REWARD> rew, _REWARD dat)
	{
		
		//	特殊ステージ処理
		if (specialStage) {
			dat.boxIcon = dat.treasurebox_icon;
			dat.category = dat.item_category;
			dat.itemIcon = dat.item_icon;
			dat.itemId = dat.item_id;
			dat.itemLevel = dat.item_level;
			dat.amount = dat.item_amount;
		}

		dat.totalCount = dat.totalCount;
		dat.isNewDiver = dat.isNewDiver;
		rew.Add(dat);
		switch (dat.category) {
		case 1:
			//	ダイバー
			break;
		case 2:
			//	素材
			break;
		case 3:
			//	女神
			break;
		case 4:
			//	プレゼント
			break;
		case 5:
			//	コイン（パズルゴールドは使わない）
			break;
		default:
			break;
		}
	}
	
	#region implemented abstract members of SCAPI_Base
	
	public override bool Done(string res)
	{
		
		// Fresh lists on each reply, so rewards from an earlier result never pile up with the new
		// ones.
		DataReward = new List<_REWARD>();
		DataRewardFirst = new List<_REWARD>();
		DataRewardComp = new List<_REWARD>();
		DataLuckReward = new List<_REWARD>();
		
		Data = LitJson.JsonMapper.ToObject<GameResult>(res);
		
		// Time, token and result code are handled before the success check, so they are updated
		// even when RESULT is not 1.
		UpdateTime (Data.CURRENT_TIME);
		
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		
		ResultCode (Data.RESULT);
		
		if (Data.RESULT == 1) {

			// Save data changes only while the connection is active. Otherwise a successful result
			// still returns true with nothing applied.
			if (ServerClient.Instance.ConnectActive) {
				//	リザルト報酬内容
				
				SaveData.GameData gd = SaveData.Data;
				
				// Without USER_DATA, everything below is skipped, diver updates and reward lists
				// included, and the call still counts as success.
				if (Data.USER_DATA == null) {
					return true;
				}
				gd.ap = Data.USER_DATA.ap;
				gd.ap_recovery_at = Data.USER_DATA.ap_recovery_at;
				// The double is truncated toward zero, so 1234.9 becomes 1234. This line also
				// assumes rankup_data is present.
				gd.rankupNowExp = (int)Data.USER_DATA.rankup_data.current_rank_exp_min;
				gd.rankupRemainExp = Data.USER_DATA.rankup_data.remain_exp;
				gd.rankupNextExp = Data.USER_DATA.rankup_data.rankup_target_exp;
				gd.Exp = Data.USER_DATA.exp;
				// A gem gain triggers a separate bank info request rather than updating gems
				// locally.
				if (Data.GET_GEM > 0)
					ServerClient.Instance.Request (ServerClient.SEQ.GALLEREX_BANK_INFO);
				
				// AP max, party cost, friend max and rank are absolute after-values. Coins, gacha
				// points and card max below are deltas added to the saved totals.
				gd.apMax = Data.USER_AP_MAX_AFTER;
				gd.partyCost = Data.USER_PARTY_COST_AFTER;
				gd.friendMax = Data.USER_FRIEND_NUM_MAX_AFTER;
				
				gd.playerRank = Data.USER_RANK_AFTER;
				
				//	★　プラグインプログラム連動
				gd.Money += Data.GET_COIN_TOTAL;
				
				gd.GachaPoint += Data.GET_GACHA_POINT;

								
				//	カードの範囲を拡張
				gd.CardMax += Data.DIVER_INVENTORY_EXPAND_AMOUNT;
				
				
				// diver1報酬
				int index;
				if (Data.DIVER_LEVELUP_DATAS.diver1 != null) {
					// The inventory id is mapped to a diverList index. Only an index above zero is
					// applied, so a result of 0 or less leaves the save unchanged.
					index = SaveData.DiverInventoryIDToIndex (Data.DIVER_LEVELUP_DATAS.diver1.diverInventoryId);
					//	プレイデータとカードIDを比較
					if (index > 0) {
						setParam (index, Data.DIVER_LEVELUP_DATAS.diver1);
					}
				}
				
				if (Data.DIVER_LEVELUP_DATAS.diver2 != null) {
					index = SaveData.DiverInventoryIDToIndex (Data.DIVER_LEVELUP_DATAS.diver2.diverInventoryId);
					//	プレイデータとカードIDを比較
					if (index > 0) {
						setParam (index, Data.DIVER_LEVELUP_DATAS.diver2);
					}
				}
				
				if (Data.DIVER_LEVELUP_DATAS.diver3 != null) {
					index = SaveData.DiverInventoryIDToIndex (Data.DIVER_LEVELUP_DATAS.diver3.diverInventoryId);
					//	プレイデータとカードIDを比較
					if (index > 0) {
						setParam (index, Data.DIVER_LEVELUP_DATAS.diver3);
					}
				}
				
				if (Data.DIVER_LEVELUP_DATAS.diver4 != null) {
					index = SaveData.DiverInventoryIDToIndex (Data.DIVER_LEVELUP_DATAS.diver4.diverInventoryId);
					//	プレイデータとカードIDを比較
					if (index > 0) {
						setParam (index, Data.DIVER_LEVELUP_DATAS.diver4);
					}

				}
				// Boxes are appended in order 1 to 4, so DataReward's order matches the box
				// numbers that were present.
				if (Data.REWARD_DATAS.treasurebox1Reward != null) {
					getReward (DataReward, Data.REWARD_DATAS.treasurebox1Reward);
				}
				if (Data.REWARD_DATAS.treasurebox2Reward != null) {
					getReward (DataReward, Data.REWARD_DATAS.treasurebox2Reward);
				}
				if (Data.REWARD_DATAS.treasurebox3Reward != null) {
					getReward (DataReward, Data.REWARD_DATAS.treasurebox3Reward);
				}
				if (Data.REWARD_DATAS.treasurebox4Reward != null) {
					getReward (DataReward, Data.REWARD_DATAS.treasurebox4Reward);
				}
				
				
				if (Data.REWARD_DATAS.stageFirstClear != null) {
					getReward (DataRewardFirst, Data.REWARD_DATAS.stageFirstClear);
				}
				
				if (Data.REWARD_DATAS.treasureboxFirstCompleted != null) {
					getReward (DataRewardComp, Data.REWARD_DATAS.treasureboxFirstCompleted);
				}

				// The special-stage first-clear reward goes into the same list as the normal
				// first-clear one, after it.
				if (specialStage) {
					if (Data.REWARD_DATAS.stageFirstClearReward != null) {
						getReward (DataRewardFirst, Data.REWARD_DATAS.stageFirstClearReward);
					}
				}
				
				// Lucky rewards are collected in fixed order: rare, silver, gold, each 1 then 2.
				if (Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardRare1 != null) {
					getLuckReward(DataLuckReward, Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardRare1);
				}
				if (Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardRare2 != null) {
					getLuckReward(DataLuckReward, Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardRare2);
				}
				if (Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardSilver1 != null) {
					getLuckReward(DataLuckReward, Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardSilver1);
				}
				if (Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardSilver2 != null) {
					getLuckReward(DataLuckReward, Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardSilver2);
				}
				if (Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardGold1 != null) {
					getLuckReward(DataLuckReward, Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardGold1);
				}
				if (Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardGold2 != null) {
					getLuckReward(DataLuckReward, Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardGold2);
				}
			}
			
			
			
			return true;
		}
		
		// Any RESULT other than 1 leaves SaveData alone, but the reply is still parsed into Data
		// and the lists stay emptied.
		return false;
	}
	#endregion
}

/// <summary>
/// Special-stage result request, identical to the base Open except for the endpoint path. It also
/// sets specialStage so Done on this instance remaps reward fields.
/// </summary>
public class SCAPI_GameResultTerm : SCAPI_GameResult
{
	public override void Open ()
	{
		specialStage = true;
		sc = ServerClient.Instance;

		string unixTime = sc.ServerTime.ToString();
		string compactString = LitJson.JsonMapper.ToJson(bodyData.STAGE_SCORE);
		compactString = compactString.Replace (" ", string.Empty);
		compactString = compactString.Replace ("\n", string.Empty);
		compactString = compactString.Replace ("\r", string.Empty);
		
		bodyData.cs2 = ServerClient.Instance.MD5Hash (compactString + unixTime + md5Key, 5);
		EBP = LitJson.JsonMapper.ToJson(bodyData);

		string EBP2 = PuzzleAggregateData.Minify (EBP);

		sc.createConnectPost_SID_EBP (
			("/game/specialstage/result/" +
			 sc.SESSION_ID +
			 "@"+
			 sc.ACCESS_TOKEN+
			 "/" +
			 sc.currentStringParam),
			EBP2,
			unixTime,
			null);
		
	}
}
/// <summary>
/// Week-stage result request. It works like SCAPI_GameResultTerm but posts to the week stage
/// endpoint.
/// </summary>
public class SCAPI_GameResultWeek : SCAPI_GameResult
{
	public override void Open ()
	{
		specialStage = true;
		sc = ServerClient.Instance;

		string unixTime = sc.ServerTime.ToString();
		string compactString = LitJson.JsonMapper.ToJson(bodyData.STAGE_SCORE);
		compactString = compactString.Replace (" ", string.Empty);
		compactString = compactString.Replace ("\n", string.Empty);
		compactString = compactString.Replace ("\r", string.Empty);
		
		bodyData.cs2 = ServerClient.Instance.MD5Hash (compactString + unixTime + md5Key, 5);
		EBP = LitJson.JsonMapper.ToJson(bodyData);

		string EBP2 = PuzzleAggregateData.Minify (EBP);

		sc.createConnectPost_SID_EBP (
			("/game/weekstage/result/" +
			 sc.SESSION_ID +
			 "@"+
			 sc.ACCESS_TOKEN+
			 "/" +
			 sc.currentStringParam),
			EBP2,
			unixTime,
			null);

	}
}
