/*
 * Defines the JSON shape of a special stage ranking detail reply and parses it into one static
 * Data shared by every subclass. Subclasses supply Open with their endpoint, as
 * SCAPI_SpecialRankingDetail does. Done maps the reply, then passes the server time, regenerated
 * token and result code to the base class.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// スペシャルステージ関連
/// ランキング詳細情報取得処理
/// </summary>

// 特殊ステージ用計算系の処理を使用する場合は、このファイルからSCAPI_SpecialRankingDetail_Baseを
// 継承するクラスを作成して処理を作ってください
public abstract class SCAPI_SpecialRankingDetail_Base : SCAPI_Base {
	/// <summary>
	/// Top-level reply object; its field names match the JSON keys LitJson maps by name.
	/// </summary>
	[System.Serializable]
	public class RankingDetail {
		public int RESULT;							// 結果
		public _OWN_RANKING OWN_RANKING;				// 自分のランキング情報
		public _USER_DATA USER_DATA;					// ユーザー情報
		public string ACCESS_TOKEN_REGEN;				// 再発行アクセストークン
		public long CURRENT_TIME;						// サーバの現在時刻
		public _RANKING_STAGE_DATA	RANKING_STAGE_DATA;		// ステージ情報
		/// <summary>
		/// Starts as an empty list, so the default Data can be iterated before any reply arrives.
		/// </summary>
		public List<_TOP_RANKING_LIST> TOP_RANKING_LIST = new List<_TOP_RANKING_LIST>();		// トップランキング
		public bool IS_OPEN;							// ランキングが見られるかどうか
	}
	
	[System.Serializable]
	public class _RANKING_STAGE_DATA {
		public long id;		// 特殊ステージスケジュールID（期間ID）
		public int schedule_master_id;		// 特殊ステージスケジュールID（期間ID）
		public string stage_name;		// 特殊ステージ名
		public string stage_name_short;		// 特殊ステージ名(短縮型)
		public long event_start_at;		// 特殊ステージ開催開始日時UNIXタイム
		public long event_end_at;		// 特殊ステージ開催終了日時UNIXタイム
	}
	
	[System.Serializable]
	public class _OWN_RANKING {
		public int ranking;		// プレイヤーランキング目安(後々ボーナスあるかも)
		public long accu_score;
		public long accu_point;		// ランキングポイント
		
		public long clear_date;		// 総スコアを更新した時のUNIXタイム(4日7:00更新)
		
	}
	
	//	ユーザー情報
	[System.Serializable]
	public class _USER_DATA {
		public int user_id;
		public string user_name;
		public int user_rank;
		public int diver_id;
		public int diver_inventory_id;
		public int diver_attribution;
		public int diver_rarity;
		public int grade_point;
		public int grade_level;
		public int grade_rank;
	}

	[System.Serializable]
	public class _PARTY_INFO {
		public _DIVER_INFO diver1;		// ダイバー情報
		public _DIVER_INFO diver2;		// ダイバー情報
		public _DIVER_INFO diver3;		// ダイバー情報
		public _DIVER_INFO diver4;		// ダイバー情報
		public _DIVER_INFO diver5;		// ダイバー情報
	}
	[System.Serializable]
	public class _DIVER_INFO {
		public int diverId;
	}

	/// <summary>
	/// One row per top ranked user; party_info names up to five divers by ID only.
	/// </summary>
	[System.Serializable]
	public class _TOP_RANKING_LIST {
		public int user_id;		// ユーザID
		public int ranking;		// ランキング順位
		public string user_name;		// ユーザ名
		public int user_rank;		// ユーザランク
		public int user_grade_point;		// ユーザグレードポイント
		public int user_grade_level;		// ユーザグレードランク
		public int user_grade_rank;		// ユーザグレード順位情報
		public _PARTY_INFO party_info;		// パーティ情報
		public int goddess_id;		// サポート女神ID
		public int accu_point;		// 累計ポイント
		public long high_score;		// 累計スコア
		public long clear_date;		// 総スコア更新した時のUNIX時間(4日7:00突破のみ)
		/// <summary>
		/// Initialized so a row built without title data still gives getMaxCnt 0.
		/// </summary>
		public MasterTitleCount master_title_count = new MasterTitleCount();		// 称号情報
	}
	
	[System.Serializable]
	public class MasterTitleCount
	{
		public int Eighteen;
		public int AttributionRed;
		public int AttributionBlue;
		public int AttributionGreen;
		public int AttributionLight;
		public int AttributionPurple;
		
		/// <summary>
		/// Sums the six title counters, so 1 Eighteen, 2 AttributionRed and 3 AttributionLight give
		/// 6.
		/// </summary>
		public int getMaxCnt()
		{
			return Eighteen + AttributionRed + AttributionBlue + AttributionGreen + AttributionLight + AttributionPurple;
		}
	}

	/// <summary>
	/// Static on the abstract base, so all subclasses read and write the same Data, and the last
	/// reply from any of them wins.
	/// </summary>
	public static RankingDetail Data = new RankingDetail();

	public override bool Done ( string res )
	{
		// Data is replaced before the result is checked, so a failed reply still overwrites the
		// previous detail.
		Data = JsonMapper.ToObject<RankingDetail> ( res );
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode( Data.RESULT );
		return Data.RESULT == (int)ServerClient.SC_RESULT.SC_OK;
	}
}
