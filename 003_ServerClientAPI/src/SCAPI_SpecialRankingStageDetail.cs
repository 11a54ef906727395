/*
 * Fetches the detail of one special ranking stage and keeps the parsed reply in the static Data
 * field. Open builds a request path from the session id, access token and the client's current
 * string parameter and posts it with no body. Done parses the JSON reply into RankingList, hands
 * its time, regenerated token and result code to the base class, then fires the success or error
 * one-shot depending on whether RESULT equals 1. The nested serializable classes mirror the
 * reply's JSON, with RankingList as the root and the others as its nested objects and list
 * elements.
 */
using System;
using System.Collections.Generic;
using LitJson;
using ServerClientAPI.ResponseData;
using UnityEngine;

/// <summary>
/// アクティブな特別ランキングバトルのデータを取得
/// </summary>
public class SCAPI_SpecialRankingStageDetail : SCAPI_Base
{
	/// <summary>受取ったJSON結果データから変換後のデータ</summary>
	public static RankingList Data;


	 /*=============================================================================*/
	/* 接続処理 -connect-															   */
	/*=============================================================================*/
	
	// OPEN時に行う処理
	public override void Open()
	{
		sc = ServerClient.Instance;
		// The path has the shape
		// /rankingstage/detail/get/{SESSION_ID}@{ACCESS_TOKEN}/{currentStringParam};
		// currentStringParam is read from the shared ServerClient rather than passed in, so
		// whatever it holds when Open runs becomes the last segment.
		string urlparam = "/rankingstage/detail/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam;
		// The body is null, so every request parameter travels in the path built above.
		sc.createConnectPost_SID(urlparam, null);
	}

	// DONE時に行う処理
	public override bool Done(string res)
	{
		// LitJson importers are registered globally on JsonMapper, so this int-to-long conversion
		// applies to every later mapping as well and is re-registered on each Done call.
		JsonMapper.RegisterImporter<int, long> (input => Convert.ToInt64(input)); //[MEMO]intの値がjson側には空で送られてくるので読み込ませる
		// Data is overwritten before RESULT is checked, so an error reply still replaces the
		// previously stored stage detail.
		Data = JsonMapper.ToObject<RankingList>(res);
		// Time, token and result code are passed on before branching, so they are updated for
		// failed replies too.
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		// Only RESULT 1 counts as success; any other value, including 0, takes the error branch
		// and makes Done return false.
		if(Data.RESULT == 1)
		{
			OnSuccessOneShot();
			return true;
		}
		else
		{
			OnErrorOneShot();
			return false;
		}
	}

	/*=============================================================================*/
	/*  データクラス作成														   */
	/*=============================================================================*/

	[Serializable]
	public class RankingStageData
	{
		public int ranking_master_id;
		public int ranking_category;
		public int ranking_number;
		public int ranking_type;
		public int group_flag;
		public int gvg_flag;
		public int ranking_type_attribution;
		public long ranking_start_at;
		public long ranking_end_at;
		public long entry_end_at;
		public string banner_url;
		public int banner_info_enable;//0=無効 1=有効
		public string banner_info_url;
		public string banner_info_link_url;
		public string stage_name;
		/// <summary>
		/// Cancelled runs are playCount minus clearCount; for example playCount 5 and clearCount 3
		/// means 2 runs were cancelled.
		/// </summary>
		public int playCount;//プレイ回数(=キャンセルした回数+完走した回数)
		public int clearCount;//完走した回数
		public int continue_flag;
		public int ip_flag;
		public int use_ap;
		public int continue_cost;
		public bool ranking_fix_flag;
		public int ranking_turn_limit;
		public string client_ai_file_name;
		public int stage_attribution;
		public int hidden_stage_attribution_flag;
		public int cooperator_enable_flag;
		public int coop_type;

		public Campaign event_ap;//行動力が消費しなくなる
		public Campaign event_exp;//ユーザ経験値が増量される
		public Campaign event_coin;//COINが増量される
		public Campaign event_reward_rate_mid;//中のギフト箱の確率アップ
		public Campaign event_reward_rate_big;//大のギフト箱の確率アップ
		public Campaign event_treasurebox_drop_rate;//宝箱ドロップ率増加
		public Campaign event_treasurebox_drop_rate_big; //大宝箱ドロップ率増加
		/// <summary>
		/// This list starts empty, so a reply that omits the key leaves it empty rather than null;
		/// the other reference fields in this class have no initializer.
		/// </summary>
		public List<int> sp_auto_skill_diver_ids = new List<int>(); //発動した属性限定パッシブスキルにより、補正対象のダイバーIDリスト
		public SetEffect set_effect;
	}

	[Serializable]
	public class OwnRanking
	{
		public int ranking;//ユーザのランキングの順位 0の時は１０００万位より下位
		public long score; //ユーザのランキングのスコア
	}

	[Serializable]
	public class UserData
	{
		public int user_id; //ユーザのID
		public string user_name; //ユーザの名前
		public int user_rank; //ユーザのランク
		public int diver_id; //ユーザのリーダーダイバーのID
		public int diver_inventory_id; //対応するリーダーダイバーのインベントリID
		public int diver_attribution; // ダイバーの属性　アビス、シンクスetc
		public int diver_rarity;//ダイバーのレアリティ
		public int grade_point; //ユーザの実力ポイント
		public int grade_level; //ユーザの実力レベル
		public int grade_rank; //ユーザの実力ポイントランキング
	}

	[Serializable]
	public class StagePlayCondition
	{
		public int condition_id; //条件１であるなら1、条件２であるなら2
		public int cond_user_rank_min; // ユーザのランクの最小値 指定がないときは0
		public int cond_user_rank_max; // ユーザのランクの最大値 指定がないときは0
		public int cond_score_grade_level_min; // 実力レベルの最小値 指定がないときは0
		public int cond_score_grade_level_max; // 実力レベルの最大値 指定がないときは0
		public List<int> cond_diver_ids; //ダイバーIDの指定 指定がないときは要素数0
		public List<int> cond_diver_attributions; //指定された属性のダイバーのみがステージに出走
		public int cond_diver_level_sum_min; // パーティ内のダイバーレベルの合計値の最小値　指定がないときは0
		public int cond_diver_level_sum_max; // パーティ内のダイバーレベルの合計値の最大値　指定がないときは0
		public int cond_diver_level_min; //ダイバーレベルの最小値
		public int cond_diver_level_max; // ダイバーレベルの最大値
		public int cond_diver_rarity_fix; // 1の時はcond_diver_rarity_minの値が条件とする 0の時はレアリティ条件なし
		public int cond_diver_rarity_min; // ダイバーレアリティの最小値 指定がないときは0
		public int cond_diver_rarity_max; // ダイバーレアリティの最大値 指定がないときは0
		public int cond_party_member_min; // パーティメンバーの人数最小値 指定がないときは0
		public int cond_party_member_max; // パーティメンバーの人数最大値 指定がないときは0
		public int cond_master_18_min; // マスター称号１８の人數最小値 指定がないときは0
		public int cond_master_18_max; // マスター称号１８の人數最大値 指定がないときは0
		public int cond_master_attr0_min; // 属性0のマスター称号獲得者の人数最小値 指定がないときは0
		public int cond_master_attr0_max; // 属性0のマスター称号獲得者の人数最大値 指定がないときは0
		public int cond_master_attr1_min; // 属性1のマスター称号獲得者の人数最小値 指定がないときは0
		public int cond_master_attr1_max; // 属性1のマスター称号獲得者の人数最大値 指定がないときは0
		public int cond_master_attr2_min; // 属性2のマスター称号獲得者の人数最小値 指定がないときは0
		public int cond_master_attr2_max; // 属性2のマスター称号獲得者の人数最大値 指定がないときは0
		public int cond_master_attr3_min; // 属性3のマスター称号獲得者の人数最小値 指定がないときは0
		public int cond_master_attr3_max; // 属性3のマスター称号獲得者の人数最大値 指定がないときは0
		public int cond_master_attr4_min; // 属性4のマスター称号獲得者の人数最小値 指定がないときは0
		public int cond_master_attr4_max; // 属性4のマスター称号獲得者の人数最大値 指定がないときは0
	}

	[Serializable]
	public class TopRankingList
	{
		public int user_id; //ユーザーID
		public int ranking;//順位
		public string user_name; //ユーザ名
		public int user_rank; // ユーザーランク
		public int user_grade_point; //実力ポイント
		public int user_grade_level; //実力レベル
		public int user_grade_rank; //実力ポイントランキング
		public long high_score; //ハイスコアの値
		public PartyInfo party_info; //パーティ情報
		public MasterTitleCount master_title_count; //マスター称号を獲得したダイバーの数
		public int goddess_id; //ユーザーが所持している女神のマスタID
	}

	[Serializable]
	public class GroupRanking
	{
		public int group_category; //所属ギルドのユーザの種類　自為1 他人2 廃棄3
		public string group_name; //所属ギルドの名称
		/// <summary>
		/// The total arrives as a string, so it has to be parsed before any numeric comparison or
		/// sum.
		/// </summary>
		public string total; //記録の合計
	}

	[Serializable]
	public class PartyInfo
	{
		public DiverInfo diver1; //リーダーのダイバー情報
		public DiverInfo diver2; //2番目に配置されているダイバー情報
		public DiverInfo diver3; //3番目に配置されているダイバー情報
		public DiverInfo diver4; //4番目に配置されているダイバー情報
		public DiverInfo diver5; //5番目に配置されているダイバー情報
	}

	[Serializable]
	public class MasterTitleCount
	{
		public int Eighteen; //（ダイバーのマスター称号を持つか）18の称号を所持するダイバーの数
		public int AttributionRed; // 赤属性のダイバーの称号を所持するダイバーの数
		public int AttributionBlue;// 青属性のダイバーの称号を所持するダイバーの数
		public int AttributionGreen;// 緑属性のダイバーの称号を所持するダイバーの数
		public int AttributionLight;//光属性のダイバーの称号を所持するダイバーの数
		public int AttributionPurple;	//闇属性のダイバーの称号を所持するダイバーの数
		
		/// <summary>
		/// Adds all six counters with no weighting; for example Eighteen 2, Red 1, Blue 0, Green 3,
		/// Light 0 and Purple 1 give 7.
		/// </summary>
		public int getMaxCnt() {
			return 	Eighteen
				+	AttributionRed
				+	AttributionBlue
				+	AttributionGreen
				+	AttributionLight
				+	AttributionPurple;
		}
	}

	[Serializable]
	public class DiverInfo
	{
		public int diverId;
		public string diverName; //名前
		public int diverLevel; // レベル
		public int diverLife; //HP(体力)
		public int diverAttack; //ATK(攻撃力)
		public int diverOverdiveCount; //ODゲージ
	}

	[Serializable]
	public class StagePrizeList
	{
		/// <summary>
		/// For guild prizes, SCAPI_SpecialRankingStageReward copies this value into ranking_start
		/// and ranking_end.
		/// </summary>
		public int ranking; //順位(ギルドランキングの場合は順位は0)
		public string present_subject; //メッセージに記載する文章 例「Sランク報酬」。別途報酬IDに対応する文章を挿入する想定[forサーバ]
		/// <summary>
		/// Entries with gvg_flag 1 have ranking_start, ranking_end and subject rewritten by
		/// SCAPI_SpecialRankingStageReward after parsing.
		/// </summary>
		public int gvg_flag; //報酬がギルドランキングの報酬である時は1
		public int ranking_start;//ランキング報酬の順位が指定されているとき：最小値 ギルドランキング報酬の時必ず0
		public int ranking_end;//ランキング報酬の順位が指定されているとき：最大値 ギルドランキング報酬の時必ず0
		public int reward_category;//1：所持アイテムのデータから取得 2：カードのデータベースから取得
		public int reward_item_icon;//アイコンのIDの番号 報酬カテゴリが１の時はアイテムＩＤ,報酬カテゴリが2の時はダイバーID
		public int reward_item_id;
		public int reward_item_level;//ダイバーレベル
		public int reward_item_amount;//報酬数
		/// <summary>
		/// For guild prizes SCAPI_SpecialRankingStageReward overwrites this with present_subject,
		/// so both fields end up holding the same text.
		/// </summary>
		public string subject; //報酬の表示名 ↑のpresent_subject[forクライアント]
		public int enable_flag;//1:現ユーザーが獲得できる報酬 2:ギルドランキングまたはメンバーランキングの報酬
		public ItemInfo item_info;
		public RewardDiverInfo diver_info;
		
	}

	[Serializable]
	public class ItemInfo
	{
		public int id;//アイテムに設定されているアイコンID
		public string item_name;//アイテム名
		public int item_type; // 1低4中10大 //アイテムの種類(アイテムカテゴリのmid)
		public int item_effect; //アイテムの効果
		public int item_icon; //アイコンID
		public string item_description;//説明文
	}
	
	[Serializable]
	public class RewardDiverInfo
	{
		public int id;//ダイバーのマスタID
		public string name;//ダイバーの名称
	}

	[Serializable]
	public class Campaign
	{
		public bool event_on;
		public int effective_amount;
	}

	[Serializable]
	public class SetEffect {
		public List<int> set_diver_ids;
		public List<int> set_effect_values;
	}
	
	[Serializable]
	public class _GROUP_INFO
	{
		public int groupId;
		public string groupName;
		public int entryCount;
	}


	[Serializable]
	public class RankingList 
	{
		public int	RESULT;
		public string ERROR_MESSAGE;
		public long	CURRENT_TIME;
		public string ACCESS_TOKEN_REGEN;
		
		public bool IS_OPEN; // ステージが開催中の場合は true それ以外は falseが返却される。
		public int STATUS_CODE; // ステージが開催中でない場合理由コードが返却される
		public RankingStageData RANKING_STAGE_DATA; // ランキングバトルステージ設定情報
		public OwnRanking OWN_RANKING; // ユーザのランキングに関する情報
		public UserData USER_DATA;// ユーザーのマスタ情報
		public StagePlayCondition STAGE_PLAY_CONDITION; //   ユーザーが出撃可能なダイバー条件
		public List<TopRankingList> TOP_RANKING_LIST; // アクティブなランキングバトルの設定情報
		public List<StagePrizeList> STAGE_PRIZE_LIST; // アクティブなランキングバトルの報酬情報
		public List<GroupRanking> GROUP_RANKING_LIST; // 自分と敵対する2組織のギルドランキング情報
		public bool IS_GROUP_RANK_UNLOCKED; // IS_GROUP_RANK_UNLOCKED Trueならランキング情報が公開される
		public bool IS_GROUP_ENTRY; // IS_GROUP_ENTRY Trueならユーザはギルドに所属している
		public _GROUP_INFO GROUP_INFO; // 所属ギルド情報
		
		/// <summary>
		/// MemberwiseClone makes a shallow copy: the lists and nested objects such as
		/// RANKING_STAGE_DATA are shared with the source, so changing an element of
		/// TOP_RANKING_LIST through the clone also changes it in the original.
		/// </summary>
		public RankingList Clone()
		{
			return (RankingList)MemberwiseClone();		
		}
	}
}
