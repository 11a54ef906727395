/*
 * Performs the session login call and keeps the server's reply in the static Data. Open posts the
 * session id, access token, language id and push registration id as path segments. Done parses the
 * reply into the nested record types, updates time and token, and reports the result code. On
 * result 1 it adjusts GvG ranking prize subjects before returning true.
 */
using System;
using System.Collections.Generic;

using LitJson;
public class SCAPI_Login : SCAPI_Base
{
	[Serializable]
	public class _LOGIN_COUNT
	{
		public int accu;
		public int cons;
	}

	[Serializable]
	public class _CONS
	{
		public int item_category;
		public int item_amount;
		public int gacha_point;
	}

	/// <summary>
	/// _PRESENT entries fill both lists of the next-bonus data.
	/// </summary>
	[Serializable]
	public class _PRESENT
	{
		public int login_count;
		public int item_category;
		public int item_id;
		public string presentbox_subject;
		public int days_away;
	}

	/// <summary>
	/// Unlike the next-bonus data, accu here is a list of plain integers, while cons holds _CONS
	/// records.
	/// </summary>
	[Serializable]
	public class _LOGIN_BONUS_DATA
	{
		public List<int>		accu;
		public List<_CONS>		cons;
	}
	
	[Serializable]
	public class _LOGIN_BONUS_DATA_NEXT
	{
		public List<_PRESENT>		accu;
		public List<_PRESENT>		cons;
	}

	[Serializable]
	public class _COOPERATE_INFO
	{
		public int 	cooperate_friend;
		public int 	cooperate_guest;
		public int 	cooperate_reward_point;
	}
	
	// ランキング
	[Serializable]
	public class _RANKING_STAGE_PARTICIPATE_LIST_DATA
	{
		public int		ranking_master_id;
		public int		ranking_number;
		public int		season_id;
		public int		group_id;

		public int		ranking;
		public int		group_ranking;
		/// <summary>
		/// Done treats gvg_flag 1 as a GvG ranking and rewrites the subjects in its prizeData.
		/// </summary>
		public int		gvg_flag;

		public long		high_score;

		public int		grade_point;
		public int		master_title_id;
		public string	master_title_name;

		public int		ranking_category;
		public int		ranking_type;
		public int		ranking_type_attribution;
		public int		ranking_timeattack;
		public string	stage_name;
		public long		ranking_start_at;
		public long		ranking_end_at;

		public string	banner_url;
		public string	banner_url_close;
		/// <summary>
		/// For GvG entries only prizeData is rewritten; prizeDataGroup is left as received.
		/// </summary>
		public List<_prizeData>	prizeData;
		public List<_prizeData>	prizeDataGroup;
	}

	[Serializable]
	public class _prizeData
	{
		public 	int 		reward_category;
		public  int 		reward_item_amount;
		public  int 		reward_item_icon;
		public  int 		reward_item_id;
		public  int 		reward_item_level;
		/// <summary>
		/// For GvG prizes, Done copies a non-empty present_subject into subject so readers of
		/// subject see it. An empty or null present_subject keeps the original subject.
		/// </summary>
		public  string 		subject;
		public  string		present_subject;
		public  _diver_info diver_info;
		public  _item_info 	item_info;
	}

	/// <summary>
	/// _diver_info and _item_info are shared by ranking prizes and grade level-up rewards.
	/// </summary>
	[Serializable]
	public class _diver_info
	{
		public	int attribution;
		public	int base_attack;
		public	int base_heal;
		public	int base_life;
		public	int cost;
		public	int grow_type;
		public	int id;
		public	int rarity;

		public string	name;
	}
	
	[Serializable]
	public class _item_info
	{
		public	int		id;
		public 	string 	item_description;
		public	int 	item_effect;
		public	int 	item_icon;
		public	string 	item_name;
		public	int 	item_type;	
	}
	
	[Serializable]
	public class _CURRENT_SEASON_GRADE_CHANGE_DATA
	{
		/// <summary>
		/// Each Before value pairs with an After value for the same season, so callers can compare
		/// grade point, level and rank across the change.
		/// </summary>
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

	[Serializable]
	public class _gradeLevelUpRewardInfo
	{
		public int			gacha_point;
		public int			game_coin;
		public int			game_gem;
		public int			item_amount;
		public int			item_category;
		public int			item_icon;
		public _diver_info	diver_info;
		public _item_info	item_info;
	}

	[Serializable]
	public class Login
	{
		/// <summary>
		/// None of these nested fields has an initializer, so each stays null until the parsed
		/// reply supplies it.
		/// </summary>
		public int		RESULT;
		public int		USER_ID;
		public _LOGIN_COUNT			LOGIN_COUNT;
		public _LOGIN_BONUS_DATA	LOGIN_BONUS_DATA;
		public _LOGIN_BONUS_DATA_NEXT	LOGIN_BONUS_DATA_NEXT;
		public int 		IS_SEASON_CHANGED;
		public _COOPERATE_INFO 	COOPERATE_INFO;
		public List<_RANKING_STAGE_PARTICIPATE_LIST_DATA>	RANKING_STAGE_PARTICIPATE_LIST_DATA;
		public _CURRENT_SEASON_GRADE_CHANGE_DATA CURRENT_SEASON_GRADE_CHANGE_DATA;
		public	string			ACCESS_TOKEN_REGEN;
		public	long			CURRENT_TIME;
	}

	/// <summary>
	/// Stays null until the first Done and then holds the latest parsed reply.
	/// </summary>
	public static	Login	Data;
	
	
	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectPost_SID("/session/login/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + LanguageID() + "/" + PushRegistrationID(), null);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<Login>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		switch(Data.RESULT)
		{
		case 1:
			// Iterates every ranking entry, but only those with gvg_flag 1 are touched; other
			// rankings keep their subjects.
			foreach(_RANKING_STAGE_PARTICIPATE_LIST_DATA rankData in Data.RANKING_STAGE_PARTICIPATE_LIST_DATA)
			{
				//GvG ランキングだけ特別に受け取るデータが変わっているので個別処理(2016/06/22)
				if(rankData.gvg_flag == 1)
				{
					foreach(_prizeData prizeData in rankData.prizeData)
					{
						if(!string.IsNullOrEmpty(prizeData.present_subject))
						{
							prizeData.subject = prizeData.present_subject;
						}
					}
				}
			}
			if(ServerClient.Instance.ConnectActive) {
			}
			return true;
		default :
			return false;
		}
	}
}
