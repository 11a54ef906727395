/*
 * Holds two GET handlers for the user's divers. The history handler replaces the saved list of
 * acquired diver master ids. The list handler rebuilds the whole saved diver inventory from the
 * server. Each one parses into its own static Data, refreshes time and token, and reports RESULT,
 * and changes save data only when RESULT is 1 and the client is connected. The list rebuild keeps
 * two client-side flags across the refresh. Lock state is kept per inventory id and the new mark
 * per master id, and both are gathered from the old list before it is reset. New entries then read
 * them back.
 */
using System;
using System.Collections.Generic;


// ユーザダイバー履歴取得API
public class SCAPI_DiverHistory : SCAPI_Base
{
	public static DiverHistory	Data;		// 詳細情報

	// 実行
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// A GET with no currentStringParam, so nothing needs to be set before Open.
		sc.createConnectGet_SID("/user/diver/history/list/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN);
	}
	
	// 受信完了
	public override bool Done( string res )
	{
		Data = LitJson.JsonMapper.ToObject<DiverHistory>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);

		ResultCode(Data.RESULT);		// 処理結果

		if(Data.RESULT == 1){

			// 通信時のみ反映
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive ){
				SaveData.GameData	saveData = SaveData.Data;
				// The saved list is cleared and refilled in server order, so the reply fully
				// replaces it and any duplicate ids are kept as sent.
				saveData.get_diver_list.Clear();
				foreach( int diverId in Data.ACQUIRE_DIVER_IDS ){
					saveData.get_diver_list.Add( diverId );
				}
			}
			
			return true;
		}
		
		return false;
	}
	
	[Serializable]
	public class DiverHistory {
		public int				RESULT;									// 処理状態
		public List<int>		ACQUIRE_DIVER_IDS = new List<int>();	// ダイバーIDを配列で返却
		public string			ACCESS_TOKEN_REGEN;						// アクセストークン
		public long				CURRENT_TIME;							// クライアントから受け取ったタイムスタンプ
	}
}

// ユーザダイバー一覧取得API
public class SCAPI_DiverList : SCAPI_Base
{
	public static UserDiverList	Data;		// 詳細情報

	// 実行
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/user/diver/list/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN);
	}
	
	// 受信完了
	public override bool Done( string res )
	{
		Data = LitJson.JsonMapper.ToObject<UserDiverList>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);

		ResultCode(Data.RESULT);		// 処理結果

		if(Data.RESULT == 1){

			// 通信時のみ反映
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive ){

				// 前回保持情報を記憶
				Dictionary<int,bool>	bLockList = new Dictionary<int, bool>();
				// Keyed by master id, not inventory id, so the new mark survives even when
				// inventory ids change.
				Dictionary<int,bool>	bNewList = new Dictionary<int, bool>();
				int cnt = 0;
				for( int i = 0 ; i < SaveData.Data.diverList.Count ; i++ ){
					SaveData.DiverInfo data = SaveData.Data.diverList[i];
					// Entries with an inventory id of 0 or less carry no lock state forward.
					// Dictionary.Add throws on a repeated key, so positive inventory ids must be
					// unique in the saved list.
					if( data.InventoryDID > 0 ){
						bLockList.Add( data.InventoryDID, data.bLock );
						cnt++;
					}
					if( data.bNew ){
						// Several new-marked entries with the same master id collapse into one
						// key.
						if( bNewList.ContainsKey( data.DiverID ) == false ){
							bNewList.Add( data.DiverID, data.bNew );
						}
					}
				}

				// Both flag maps are filled before this call. The loop below then rebuilds the
				// list one AddDiver call at a time.
				SaveData.InitDiverList();

				// 通信データを反映
				for( int i = 0 ; i < Data.USER_DIVER_LIST.Count ; i++ ){
					_USER_DIVER data = Data.USER_DIVER_LIST[i];

					SaveData.DiverInfo diver = new SaveData.DiverInfo();
					diver.DiverID = data.diver_id;
					diver.Level = data.diver_level;
					diver.Exp = data.diver_exp;
					diver.SkillLevel = data.diver_skill_level;
					diver.Flag = 0;
					diver.InventoryDID = data.id;						// 個体識別値
					diver.hp = data.diver_life;
					diver.atk = data.diver_attack;
					diver.heal = data.diver_heal;
					diver.CreatedAt = data.created_at;
					// The new mark is per master id. If two old entries had DiverID 7 and only one
					// was new, every rebuilt entry with DiverID 7 comes back new.
					diver.bNew = bNewList.ContainsKey(diver.DiverID);
					// Lock is restored by inventory id. Divers absent from the old list start
					// unlocked.
					diver.bLock = bLockList.ContainsKey(diver.InventoryDID) ? bLockList[diver.InventoryDID] : false;
					diver.overlap_count = data.diver_overlap_reinforce_count;
					diver.diver_life_promote = data.diver_life_promote;
					diver.diver_attack_promote = data.diver_attack_promote;
					diver.diver_heal_promote = data.diver_heal_promote;
					diver.diver_param_promote_count = data.diver_param_promote_count;
					diver.diver_param_promote_reset_count = data.diver_param_promote_reset_count;
					diver.param_promote_limit_count = data.param_promote_limit_count;
					diver.diver_param_promote_reset_count = data.param_promote_reset_cost;
					diver.diver_max_level = data.diver_max_level;
					diver.diver_max_level_over = data.diver_max_level_over;
					diver.diver_max_level_over_limit = data.diver_max_level_over_limit;
					diver.custom_od_skill_release_count = data.custom_od_skill_release_count;
					
					// overDiveSkill is set only for a non-empty list, so an empty or missing array
					// leaves the DiverInfo default. customOverdiveSkill is set whenever it is
					// non-null, even if empty.
					if (data.overdiveSkill != null && 0 < data.overdiveSkill.Count) {
						diver.overDiveSkill = data.overdiveSkill;
					}
					if (data.customOverdiveSkill != null) {
						diver.customOverDiveSkill = data.customOverdiveSkill;
					}

					SaveData.AddDiver(diver);
				}

				bLockList.Clear();

				// Unlike the history handler, the success callback fires here only inside the
				// connected branch, after the rebuild.
				OnSuccessOneShot();
			}
			
			// Returns true for RESULT 1 even when not connected, in which case save data and the
			// callback are skipped.
			return true;
		}
		
		return false;
	}

	[Serializable]
	public class UserDiverList {
		public int				RESULT;									// 処理状態
		/// <summary>
		/// Starts empty, so if the mapper leaves the key unset, the rebuild loop adds nothing after
		/// InitDiverList.
		/// </summary>
		public List<_USER_DIVER> USER_DIVER_LIST = new List<_USER_DIVER>();	// ダイバーリスト
		public string			ACCESS_TOKEN_REGEN;						// アクセストークン
		public long				CURRENT_TIME;							// クライアントから受け取ったタイムスタンプ
	}

	[Serializable]
	public class _USER_DIVER {
		public int		id;							// 個体識別値(インベントリID)
		public int		user_id;
		public int		diver_id;					// ダイバーマスタID
		public int		diver_level;				// 現在レベル
		public int		diver_exp;					// 現在経験値
		public int		diver_life;					// HP
		public int		diver_attack;				// CW
		public int		diver_heal;					// 回復
		public int		diver_skill_auto;			// 固定スキル
		public int		diver_skill_auto_level;
		public int		diver_skill;				// カスタムスキルid
		public int		diver_skill_level;			// スキルレベル
		public long		created_at;					// 生成日時(unixtime)
		public long		update_at;					// 更新日時(unixtime)
		public string	name;
		public int		category_id;
		public int		rarity;
		public int		cost;
		public int		attribution;				// 3属性
		public int		skill_id;					// カスタムスキルのマスターID
		public int		skill_id_auto;				// ダイバー固有スキルのマスターID
		public int		evolve;						// 進化グループ判別フラグ
		public int		diver_max_level;			// 最大レベル
		public int		diver_max_level_over;		// 凸上限+1までの最大レベル
		public int		diver_max_level_over_limit;	// 凸MAXの最大レベル
		public bool		diver_overlap_reinforce_enable_flag;	// 重複強化有効フラグ
		public bool		diver_overlap_reinforce_rate_up_flag;	// 重複強化成功確率アップフラグ
		public int		diver_overlap_reinforce_count;			// 重複強化回数
		public int		diver_life_promote;	// HP昇格値
		public int		diver_attack_promote;	// CW昇格値
		public int		diver_heal_promote;	// 回復昇格値
		public int		diver_param_promote_count;	// 昇格回数
		public int		diver_param_promote_reset_count;	// リセット回数
		public int		param_promote_limit_count;	// ステータス昇格上限回数
		public int		param_promote_reset_cost;	// リセットにかかるMoney
		public int		custom_od_skill_release_count;					// ODスキル解放枠カウント(リリチェ時の消費数)
		/// <summary>
		/// These lists are handed to the saved entry as is, without building a new list.
		/// </summary>
		public List<DiversData.JSON_OverDiveSkill>					overdiveSkill;			// ODスキル解放配列
		public List<DiversData.JSON_CustomOverDiveSkill>			customOverdiveSkill;	// カスタムスキル解放配列
	}

	[Serializable]
	public class _USER_CUSTOM_SKILL {
		public int		id;						// カスタムスキルインベントリid
		public int		skill_id;				// カスタムスキルマスターid
		public int		diver_inventory_id;		// ダイバー個体識別値
		public int		slot_id;				// スロット番号
		public int		skill_atk;				// skillattackpowerマスターの値から算出した個体値
		public int		skill_grade;			// skillgradeマスターの値
		public int		custom_skill_flag;		// カスタムスキルフラグ。(0:未装備、1:装備済み)
		public string	skill_icon;				// skilliconマスターの値
		public string	skill_name;				// 名前
		public int		sell_get_coin;			// 売却時獲得ゲーム内ゲーム通貨
		public int		sell_exchange_point;	// 売却時獲得(交換所交換コイン)
	}
}
