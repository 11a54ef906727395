/*
 * Searches the user's attribute leaders with a GET whose path ends in sc.currentStringParam, so
 * callers set that value before Open. Done parses the reply into the static Data, which stays null
 * until the first response, and refreshes the access token. On RESULT 1, and only while the client
 * reports ConnectActive, it rebuilds diverInfoDictionary from the five diver entries in a fixed,
 * non-sequential order. Done returns true for RESULT 1 and false otherwise.
 */
using System;
using System.Collections.Generic;
using LitJson;
/// <summary>
/// 属性リーダー検索
/// </summary>
public class SCAPI_ElementLeaderSearch : SCAPI_Base
{
	/// <summary>
	/// One diver's stats and master values as sent for each slot; LitJson fills the fields by
	/// matching JSON key names.
	/// </summary>
	public class DiverInfo
	{
		public int id;
		public int diver_id;
		public int diver_level;
		public int diver_exp;
		public int diver_life;
		public int diver_life_promote;
		public int diver_attack;
		public int diver_attack_promote;
		public int diver_heal;
		public int diver_heal_promote;
		public int diver_skill_auto;
		public int diver_skill_auto_level;
		public int diver_skill;
		public int diver_skill_level;
		public int diver_overlap_reinforce_count;
		public int diver_param_promote_count;
		public int diver_param_promote_reset_count;
		public long created_at;
		public string diver_name;
		public int diver_rarity;
		public int diver_cost;
		public int diver_base_life;
		public int diver_base_attack;
		public int diver_base_heal;
		public int diver_category_id;
		public int diver_attribution;
		public int diver_attribution_sub;
		public int diver_grow_type;
		public int diver_max_level;
		public int diver_max_level_over_limit;
		public int diver_evolve;
		public int diver_evolve_id;
		public int diver_evolve_cost;
		public int diver_evolve_card1;
		public int diver_evolve_card2;
		public int diver_evolve_card3;
		public int diver_evolve_card4;
		public int diver_evolve_card5;
		public int sell_flag;
		public int evolve_num;
		public int evolve_num_status;
		public int param_promote_grade;
		public int param_promote_evolve_flag;
		public int param_promote_evolve_id;
		public int param_promote_limit_count;
		public int param_promote_reset_cost;
		public List<int> diver_overlap_reinforce_card_ids;
		public int diver_overlap_reinforce_limit_count;
		public int diver_max_level_over;
	}
	public class _USER_ATTRIBUTE_LEADER {
		public DiverInfo diver0;
		public DiverInfo diver1;
		public DiverInfo diver2;
		public DiverInfo diver3;
		public DiverInfo diver4;
		
		// 属性リーダーの設定人数を持つためのメンバ変数
		public int diverIverdiveTotalCount;
	}
	[Serializable]
	public class Response
	{
		public int RESULT;
		public _USER_ATTRIBUTE_LEADER USER_ATTRIBUTE_LEADER;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;

		// ディーバー情報を持つディクショナリ
		public Dictionary<int , DiverInfo> diverInfoDictionary = new Dictionary<int, DiverInfo>();
	}
	
	public static SCAPI_ElementLeaderSearch.Response Data;

	public SCAPI_ElementLeaderSearch() : base()
	{		
	}

	//---------------------------------------------
	/// <summary>
	/// 設定参照API接続
	/// </summary>
	//---------------------------------------------
	public override bool Done( string res )
	{
		// JsonMapperで取り出し
		Data = LitJson.JsonMapper.ToObject<SCAPI_ElementLeaderSearch.Response>( res );
		// Only the token is applied here; CURRENT_TIME is parsed but not passed to UpdateTime, and
		// no result code is reported.
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
				    	
		if( Data.RESULT == 1 )
		{
			// If the client is not connection-active, the map is not rebuilt and keeps what
			// deserialization gave it.
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				// Dictionary.Add throws on a key already present, so emptying first keeps the five
				// adds below from failing.
				Data.diverInfoDictionary.Clear(); // まずはクリア！処理は前のシーン戻りの時の上書に影響しない、って事のはず
				
				// Keys are display slots, not field suffixes: key 0 gets diver1, 1 gets diver2, 2
				// gets diver3, 3 gets diver0 and 4 gets diver4. A diver absent from the JSON is
				// stored as a null value.
				Data.diverInfoDictionary.Add(0,Data.USER_ATTRIBUTE_LEADER.diver1);
				Data.diverInfoDictionary.Add(1,Data.USER_ATTRIBUTE_LEADER.diver2);
				Data.diverInfoDictionary.Add(2,Data.USER_ATTRIBUTE_LEADER.diver3);				
				Data.diverInfoDictionary.Add(3,Data.USER_ATTRIBUTE_LEADER.diver0);
				Data.diverInfoDictionary.Add(4,Data.USER_ATTRIBUTE_LEADER.diver4);
			}
						
			return true;
		}
		return false;
	}

	//---------------------------------------------
	/// <summary>
	/// 設定参照API接続
	/// </summary>
	//---------------------------------------------
	public override void Open( )
	{	
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet("/user/attributeleader/search/" +sc.SESSION_ID+"@"+ sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
	}

}
