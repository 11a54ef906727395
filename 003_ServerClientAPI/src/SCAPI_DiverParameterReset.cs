/*
 * Sends the diver promotion-reset request and applies the reply to local save data. Open posts to
 * the reset endpoint, with the session id and access token joined by "@" and the caller's
 * currentStringParam as the last path segment. Done parses the JSON into the static Data field. It
 * then refreshes the server time and token, and reports the result code. Only when RESULT is 1 and
 * the client is connected does it overwrite the saved diver entry with the returned stats and
 * update the gift and buy currency balances. Open must run before Done, and Data keeps the last
 * reply for other code to read.
 */
using System;
using System.Collections.Generic;


// ダイバー昇格リセットAPI
public class SCAPI_DiverParameterReset : SCAPI_Base
{
	public static DiverParameterReset	Data;

	// 実行
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// currentStringParam must already hold the request argument before Open runs, because it
		// is appended unchanged as the final path segment.
		sc.createConnectPost_SID("/diver/reinforce/parameter/reset/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.currentStringParam);
	}

	// 受信完了
	public override bool Done( string res )
	{
		Data = LitJson.JsonMapper.ToObject<DiverParameterReset>(res);
		// Time and token are updated before RESULT is checked, so a failed reply still refreshes
		// them.
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);

		ResultCode(Data.RESULT);

		if(Data.RESULT == 1){

			// 通信時のみ反映
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive ){

				SaveData.GameData	saveData = SaveData.Data;

				// The saved entry is located by the server inventory id, not by the diver master
				// id, which is itself overwritten a few lines below.
				int index = SaveData.DiverInventoryIDToIndex( Data.BASE_DIVER_DATA.id );
				SaveData.DiverInfo info = SaveData.GetDiverInfoIndex( index );
				info.DiverID = Data.BASE_DIVER_DATA.diver_id;
				info.Level = Data.BASE_DIVER_DATA.diver_level;
				info.Exp = Data.BASE_DIVER_DATA.diver_exp;
				info.SkillLevel = Data.BASE_DIVER_DATA.diver_skill_level;
				// Flag is cleared to 0 on every successful reset.
				info.Flag = 0;
				info.hp = Data.BASE_DIVER_DATA.diver_life;
				info.atk = Data.BASE_DIVER_DATA.diver_attack;
				info.heal = Data.BASE_DIVER_DATA.diver_heal;
				info.overlap_count = Data.BASE_DIVER_DATA.diver_overlap_reinforce_count;
				info.diver_life_promote = Data.BASE_DIVER_DATA.diver_life_promote;
				info.diver_attack_promote = Data.BASE_DIVER_DATA.diver_attack_promote;
				info.diver_heal_promote = Data.BASE_DIVER_DATA.diver_heal_promote;
				info.diver_param_promote_count = Data.BASE_DIVER_DATA.diver_param_promote_count;
				info.diver_max_level = Data.BASE_DIVER_DATA.diver_max_level;
				info.diver_max_level_over = Data.BASE_DIVER_DATA.diver_max_level_over;
				info.diver_max_level_over_limit = Data.BASE_DIVER_DATA.diver_max_level_over_limit;

				// 通貨残量を反映
				foreach( _GEM_BALANCE_LISTS gem in Data.GEM_BALANCE_LISTS ){
					// Only currency ids 1 and 3 change save data, to GiftPoint and BuyPoint. Id 2
					// and any unknown id are skipped, so a list holding only id 2 leaves both
					// balances as they were.
					switch( gem.currency_id ){
					case 1:
						saveData.GiftPoint = gem.currency_balance;
						break;
					case 2:
						break;
					case 3:
						saveData.BuyPoint = gem.currency_balance;
						break;
					}
				}
			}

			// Fires on every RESULT of 1, whether or not the save data was updated above.
			OnSuccessOneShot();

			return true;
		}

		// Any RESULT other than 1 returns false and leaves save data untouched.
		return false;
	}

	[Serializable]
	public class DiverParameterReset {
		public int						RESULT;										// 処理状態
		public _BASE_DIVER_DATA			BASE_DIVER_DATA;							// リセット後ダイバー情報
		public int						GEM_BALANCE;								// 通貨残量
		public string					ACCESS_TOKEN_REGEN;							// アクセストークン
		public long						CURRENT_TIME;								// クライアントから受け取ったタイムスタンプ
		/// <summary>
		/// Starts as an empty list, so if the mapper leaves it unset, the balance loop in Done runs
		/// zero times.
		/// </summary>
		public List<_GEM_BALANCE_LISTS>	GEM_BALANCE_LISTS = new List<_GEM_BALANCE_LISTS>();	// 通貨種別ごとの残量
	}

	// 通貨残量
	[Serializable]
	public class _GEM_BALANCE_LISTS {
		public int		currency_id;				// 通貨種別
		public int		currency_balance;			// 残量
	}

	[Serializable]
	public class _BASE_DIVER_DATA {
		public int		id;							// ダイバーインベントリid
		public int		user_id;
		public int		diver_id;					// ダイバーマスタid
		public string	diver_name;					// 名前
		public int		diver_rarity;				// レア度
		public int		diver_cost;					// コスト
		public int		diver_base_life;			// 基礎HP
		public int		diver_base_attack;			// 基礎CW
		public int		diver_base_heal;			// 基礎回復
		public int		diver_level;				// 現在レベル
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
		public int		diver_overlap_reinforce_count;	// 重複強化回数
		public int		diver_param_promote_count;	// 昇格回数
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
		public long		created_at;					// 生成日時(unix time)
	}
}
