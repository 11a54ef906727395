/*
 * Requests the point reward list for a special stage and keeps the parsed reply in the static
 * Data, which RankingReward reads for the current point total, the reward rows and the last
 * RESULT. Open builds the endpoint path from the session ID, access token and current string
 * parameter, posts it and clears RESULT. Done replaces Data with the parsed JSON and reorders the
 * rewards. It then hands the server time, regenerated token and result code to the base class.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ポイント終了後の報酬ボーナス取得処理
/// </summary>
public class SCAPI_SpecialPointReward : SCAPI_Base {
	
	[System.Serializable]
	public class SpecialPointRewardResult {
		public int RESULT;							// 結果
		public long CURRENT_POINT;					// 現在のポイント
		public List<_POINT_REWARD_LIST> POINT_REWARD_LIST;	// ポイント報酬
		public string ACCESS_TOKEN_REGEN;				// 再発行アクセストークン
		public long CURRENT_TIME;						// サーバの現在時刻
	}
	
	[System.Serializable]
	public class _POINT_REWARD_LIST {
		public int id;		// 特殊ステージポイント報酬トランザクションID
		public long stage_master_id;		// 特殊ステージスケジュールID（期間ID）
		public long target_point;		// 達成ポイント
		public int reward_category;		// 報酬カテゴリ
		public int reward_item_icon;		// 報酬アイテム表示用
		public int reward_item_id;		// 報酬アイテムID
		public int reward_item_level;		// 報酬アイテムレベル
		public int reward_item_amount;		// 報酬アイテム数
		public int diver_overdive;		// 報酬ダイバーオーバードライブ数(オーバードライブMAX)
		public int diver_skill_level;		// 報酬ダイバースキルレベル(スキルMAX)
		public int diver_param_promote_atk;		// 報酬ダイバー攻撃力プロモーション数(MAX1％)
		public int diver_param_promote_life;		// 報酬ダイバー防御力プロモーション数(MAX1％)
		public int diver_param_promote_heal;		// 報酬ダイバー回復力プロモーション数(MAX1％)
		public int present_expired_day;		// プレゼント受取期限日数
		public string reward_description1;		// 報酬説明
		public string reward_description2;		// 受領方法
		public bool complete_flag;		// 報酬取得済みフラグ
		public int design_flag;		// 報酬アイテムに応じたデザインフラグ
		public _ITEM_INFO item_info;		// アイテム情報
		public RewardDiverInfo diver_info;		// ダイバー報酬情報
	}
	[System.Serializable]
	public class _ITEM_INFO {
		public int id;		// アイテムID
		public string item_name;		// アイテム名
		public int item_type;		// アイテムタイプ
		public int item_effect;		// アイテム効果
		public int item_icon;		// アイテムアイコン
		public string item_description;		// 詳細
	}

	/// <summary>
	/// Replaced wholesale by each Done, so anything still holding the old object or its list keeps
	/// the previous reply.
	/// </summary>
	public static SpecialPointRewardResult Data = new SpecialPointRewardResult();

	//----------------------------------

	public override void Open() 
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		string apiPath = "/game/specialstage/reward/point/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam;
		sc.createConnectPost_SID(apiPath);
		// RESULT stays 0 until Done stores the server's code.
		Data.RESULT = 0;
	}
	
	public override bool Done ( string res )
	{
		Data = JsonMapper.ToObject<SpecialPointRewardResult> ( res );
		// OrderBy on the bool puts false before true and is stable, so uncollected rewards come
		// first and each half keeps the server's order.
		if (Data.POINT_REWARD_LIST != null) {
			// サーバ返却順がバラバラなのでソートしておく(未取得の報酬が先)
			Data.POINT_REWARD_LIST = Data.POINT_REWARD_LIST.OrderBy(x => x.complete_flag).ToList();
		}
		
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		
		ResultCode( Data.RESULT );
		// Returns true only for SC_OK; Data has already been replaced even when the reply is a
		// failure.
		return Data.RESULT == (int)ServerClient.SC_RESULT.SC_OK;
	}
}
