/*
 * Sends a diver reinforce request and applies the reinforced diver's new state locally. Open posts
 * with the session id, the token and currentStringParam. Done parses the reply into Data,
 * refreshes time and token, and reports the result. On RESULT 1 while connected, it copies the
 * post-reinforce level, exp, stats and skill level, the overlap count and the remaining coin
 * balance into save data. Data also keeps the before values, rates and unlocked skill ids for
 * other code to read.
 */
using System;
using System.Collections.Generic;


// ダイバー強化API
public class SCAPI_DiverReinforce : SCAPI_Base
{
	public static DiverReinforce	Data;

	// 実行
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/diver/reinforce/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.currentStringParam);
	}

	// 受信完了
	public override bool Done( string res )
	{
		Data = LitJson.JsonMapper.ToObject<DiverReinforce>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);

		ResultCode(Data.RESULT);

		if(Data.RESULT == 1){

			// 通信時のみ反映
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive ){

				SaveData.GameData	saveData = SaveData.Data;

				// A success reply must carry both BASE_DIVER and OVERLAP_REINFORCE_DATA, because
				// both are read here without null checks.
				int index = SaveData.DiverInventoryIDToIndex( Data.BASE_DIVER.diverInventoryId );
				SaveData.DiverInfo info = SaveData.GetDiverInfoIndex( index );
				// Only the After fields are applied. The Before fields stay in Data for
				// comparison.
				info.Level = Data.BASE_DIVER.diverLevelAfter;
				info.Exp = Data.BASE_DIVER.diverExpAfter;
				info.hp = Data.BASE_DIVER.diverLifeAfter;
				info.atk = Data.BASE_DIVER.diverAttackAfter;
				info.heal = Data.BASE_DIVER.diverHealAfter;
				info.SkillLevel = Data.BASE_DIVER.skillLevel;
				info.overlap_count = Data.OVERLAP_REINFORCE_DATA.baseDiverOverlapReinforceCountAfter;
				
				// Money is replaced by the server's post-spend balance rather than lowered by
				// USE_GAME_COIN. For example, with GAME_COIN 4500, Money becomes 4500 whatever it
				// held before.
				saveData.Money = Data.GAME_COIN;
			}

			// Runs after the save update on every successful reply, connected or not.
			OnSuccessOneShot();

			return true;
		}

		// Any RESULT other than 1 returns false with save data unchanged.
		return false;
	}
	
	[Serializable]
	public class DiverReinforce {
		public int						RESULT;												// 処理状態
		public string					RESULT_TYPE;										// 処理結果のタイプ(let_have,skill_level)
		public double					REINFORCE_RATE;										// 実際に使ったレート
		public int						GET_EXP;											// 付与ダイバー経験値
		public int						GAME_COIN;											// 消費後ゲーム内通貨ゲーム内通貨残量
		public int						USE_GAME_COIN;										// 消費ゲーム内通貨ゲーム内通貨
		public int						SKILL_LEVEL_UP_RATE;								// 実際の確率(1-100)
		public List<int>				RELEASE_OD_SKILL_ID;								// 解放ODスキルID
		public bool						IS_CUSTOM_SKILL_RELEASE;							// カスタムスキルの解放フラグ
		public _BASE_DIVER				BASE_DIVER;											// 強化を行ったダイバー情報
		public _OVERLAP_REINFORCE_DATA	OVERLAP_REINFORCE_DATA;
		public string					ACCESS_TOKEN_REGEN;									// アクセストークン
		public long						CURRENT_TIME;										// クライアントから受け取ったタイムスタンプ
	}

	// 強化を行ったダイバー情報
	[Serializable]
	public class _BASE_DIVER {
		public int		diverAttackAfter;				// 強化後ダイバーCW
		public int		diverExpAfter;					// 強化後ダイバー経験値
		public int		diverExpBefore;					// 強化前ダイバー経験値
		public int		diverHealAfter;					// 強化後ダイバー回復
		public int		diverHealBefore;				// 強化前ダイバー回復
		public int		diverInventoryId;				// 個体識別値
		public int		diverLevelAfter;				// 強化後ダイバーレベル
		public int		diverLevelBefore;				// 強化前ダイバーレベル
		public int		diverLifeAfter;					// 強化後ダイバーHP
		public int		diverLifeBefore;				// 強化前ダイバーHP
		public int		skillLevel;						// 強化後スキルレベル
	}

	// 重複強化データ
	[Serializable]
	public class _OVERLAP_REINFORCE_DATA {
		public int equalCardIdCount;						// 対象カードと同じマスターIDの数
		public int baseDiverOverlapReinforceCountBefore;	// 強化前ダイバーの重複強化回数
		public int baseDiverOverlapReinforceCountAfter;		// 強化後ダイバーの重複強化回数
		public int diverOverlapReinforceCountChangeAmount;	// 重複強化回数の変動
	}
}
