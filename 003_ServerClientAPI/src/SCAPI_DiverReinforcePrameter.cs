/*
 * Sends a diver parameter-promotion request and writes the promoted diver back into save data.
 * Open posts to the parameter endpoint with the session id, the token and currentStringParam. Done
 * parses the reply into Data, refreshes time and token, and reports RESULT. When RESULT is 1 and
 * the client is connected, it copies level, exp, stats, skill level, promote values, promote and
 * reset counts and level caps onto the saved entry found by inventory id. It also replaces Money
 * with GAME_COIN. Unlike the reset and reinforce handlers, Done here returns true without calling
 * OnSuccessOneShot.
 */
using System;


// ダイバー強化API
public class SCAPI_DiverReinforcePrameter : SCAPI_Base
{
	public static DiverReinforceParameter	Data;

	// 実行
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// The path matches the reset endpoint minus its final "reset/" segment, and uses the same
		// session@token plus currentStringParam layout.
		sc.createConnectPost_SID("/diver/reinforce/parameter/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.currentStringParam);
	}

	// 受信完了
	public override bool Done( string res )
	{
		Data = LitJson.JsonMapper.ToObject<DiverReinforceParameter>(res);
		UpdateTime(Data.CURRENT_TIME);
		// Refreshed before RESULT is inspected, so a rejected request still rotates the token.
		UpdateToken(Data.ACCESS_TOKEN_REGEN);

		ResultCode(Data.RESULT);

		if(Data.RESULT == 1){

			// 通信時のみ反映
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive ){

				SaveData.GameData	saveData = SaveData.Data;

				// REINFORCED_BASE_DIVER_DATA must be present in a success reply, since its id is
				// read with no null check.
				int index = SaveData.DiverInventoryIDToIndex( Data.REINFORCED_BASE_DIVER_DATA.id );
				SaveData.DiverInfo info = SaveData.GetDiverInfoIndex( index );
				// DiverID, Flag and overlap_count are not written here, so those saved values stay
				// as they were.
				info.Level = Data.REINFORCED_BASE_DIVER_DATA.diver_level;
				info.Exp = Data.REINFORCED_BASE_DIVER_DATA.diver_exp;
				info.hp = Data.REINFORCED_BASE_DIVER_DATA.diver_life;
				info.atk = Data.REINFORCED_BASE_DIVER_DATA.diver_attack;
				info.heal = Data.REINFORCED_BASE_DIVER_DATA.diver_heal;
				info.SkillLevel = Data.REINFORCED_BASE_DIVER_DATA.diver_skill_level;
				info.diver_life_promote = Data.REINFORCED_BASE_DIVER_DATA.diver_life_promote;	
				info.diver_attack_promote = Data.REINFORCED_BASE_DIVER_DATA.diver_attack_promote;
				info.diver_heal_promote = Data.REINFORCED_BASE_DIVER_DATA.diver_heal_promote;
				info.diver_param_promote_count = Data.REINFORCED_BASE_DIVER_DATA.diver_param_promote_count;
				// This handler also stores the reset count, which the reset handler does not
				// write.
				info.diver_param_promote_reset_count = Data.REINFORCED_BASE_DIVER_DATA.diver_param_promote_reset_count;
				info.diver_max_level = Data.REINFORCED_BASE_DIVER_DATA.diver_max_level;
				info.diver_max_level_over = Data.REINFORCED_BASE_DIVER_DATA.diver_max_level_over;
				info.diver_max_level_over_limit = Data.REINFORCED_BASE_DIVER_DATA.diver_max_level_over_limit;
				
				// Money takes the server's remaining balance directly. USE_GAME_COIN stays in Data
				// only.
				saveData.Money = Data.GAME_COIN;
			}

			// Success returns true straight after the save update, with no one-shot success
			// callback.
			return true;
		}

		// Any other RESULT returns false and leaves save data untouched.
		return false;
	}
	
	[Serializable]
	public class DiverReinforceParameter {
		public int				RESULT;										// 処理状態
		public string			ACCESS_TOKEN_REGEN;							// アクセストークン
		public long				CURRENT_TIME;								// クライアントから受け取ったタイムスタンプ
		
		public int				GAME_COIN;									// 消費後ゲーム内通貨ゲーム内通貨残量
		public int				USE_GAME_COIN;								// 消費ゲーム内通貨ゲーム内通貨		
		/// <summary>
		/// Full diver record after promotion. Done copies only part of it, and the rest stays in
		/// Data.
		/// </summary>
		public _REINFORCED_BASE_DIVER_DATA	REINFORCED_BASE_DIVER_DATA;
	}

	[Serializable] 
	public class _REINFORCED_BASE_DIVER_DATA 	{
		public int		id;							// ダイバーインベントリid
		public int		diver_id;					// ダイバーマスタid
		public string	diver_name;					// 名前
		public int		diver_rarity;					// レア度
		public int		diver_cost;					// コスト
		public int		diver_base_life;					// 基礎HP
		public int		diver_base_attack;					// 基礎CW
		public int		diver_base_heal;					// 基礎回復	
		public int		diver_level;					// 現在レベル
		public int		diver_exp;					// 現在経験値
		public int		diver_life;					// HP
		public int		diver_life_promote;			// HP昇格値
		public int		diver_attack;				// CW
		public int		diver_attack_promote;		// CW昇格値
		public int		diver_heal;					// 回復
		public int		diver_heal_promote;			// 回復昇格値
		public int		diver_skill_auto;			// 固定スキルのマスターid
		public int		diver_skill_auto_level;		// 固定スキルのレベル
		public int		diver_skill;				// カスタムスキルのマスターid
		public int		diver_skill_level;			// スキルレベル
		public int		diver_overlap_reinforce_count;			// 重複強化回数
		public int		diver_param_promote_count;	// 昇格回数
		public int		diver_param_promote_reset_count;	// 昇格リセット回数
		public int		diver_category_id;			// ダイバーカテゴリid
		public int		diver_attribution;			// 属性
		public int		diver_attribution_sub;		// サブ属性
		public int		diver_grow_type;			// 成長タイプ
		public int		diver_max_level;			// 最大レベル
		public int		diver_max_level_over;		// 凸上限+1までの最大レベル
		public int		diver_max_level_over_limit;	// 凸MAXの最大レベル
		public int		diver_evolve;				// 進化レアリティ
		public int		diver_evolve_id;			// 進化後ダイバーid
		public int		diver_evolve_cost;			// 進化コスト
		public int		diver_evolve_card1;			// 進化素材ダイバーid
		public int		diver_evolve_card2;			// 進化素材ダイバーid
		public int		diver_evolve_card3;			// 進化素材ダイバーid
		public int		diver_evolve_card4;			// 進化素材ダイバーid
		public int		diver_evolve_card5;			// 進化素材ダイバーid
		public int		sell_flag;					// 売却許可フラグ(0:不可、1:可)
		public int		evolve_num;					// 進化回数
		public int		evolve_num_status;			// 進化可能回数
		/// <summary>
		/// Of the grade, evolve and limit fields below, Done reads none. They are available through
		/// Data.
		/// </summary>
		public int		param_promote_grade;		// 昇格グレード(1-5)
		public int		param_promote_evolve_flag;	// 進化判定フラグ
		public int		param_promote_evolve_id;	// 昇格進化先のダイバーid
		public int		param_promote_limit_count;	//	ステータス昇格限界値
		public int		param_promote_reset_cost;	// リセットにかかるMoney
		public long		created_at;					// 生成日時(unix time)
	}
}
