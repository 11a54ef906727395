/*
 * Base class for the special ranking stage APIs. It holds the serializable shapes that derived
 * classes deserialize responses into: one entry per ranking stage, the banner pair for each
 * category, and a campaign flag with its amount. Apart from an empty constructor it declares no
 * behavior of its own.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SCAPI_SpecialRankingStageBase : SCAPI_Base
{
    public SCAPI_SpecialRankingStageBase()
    {
    }

    [Serializable]
    public class SpecialRankingMasterDataList
    {
        public int		ranking_master_id;
        public int		ranking_category;
        public int		ranking_number;
        public int		ranking_type;
        public int		ranking_type_attribution;
        public int		ranking_play_condition_id;
        public int		group_flag;
        public int		set_effect_id;

        public string	stage_name;
        public string	stage_name_ko;
        public string	stage_name_en;
        public string	stage_name_short;
        public string	chapter_title;
        public string	chapter_title_ko;
        public string	chapter_title_en;

        public long		ranking_start_at;
        public long		ranking_end_at;

        public int		ip_flag;

        public string	banner_url;
        public int		banner_info_enable;
        public string	banner_info_url;
        public string	banner_info_link_url;
        public string	banner_url_fix;

        public int		unlock_key_flag;
        public int		unlock_key_id;
        public int		unlock_key_shop_item_flag;
        public int		unlock_key_shop_item_id;
        public int		unlock_key_shop_item_price;
        public int		key_item_amount;
        public bool		isKeyHold;

        public int		use_ap;

        public int		continue_flag;
        public int		continue_cost;

        public int		skill_charge_ticket_enable_flag;
        public int		skill_charge_ticket_limit_count;
        public int		skill_all_charge_ticket_limit_count;

        public int		playCount;
        public int		clearCount;
        public int		 				stage_attribution;
        public int		 				hidden_stage_attribution_flag;

        /// <summary>
        /// Each campaign field has no initializer, so it stays null when the response omits it and
        /// must be checked before event_on is read.
        /// </summary>
        public Campaign	event_ap;
        public Campaign	event_exp;
        public Campaign	event_coin;
        public Campaign event_reward_rate_mid;
        public Campaign event_reward_rate_big;
        public Campaign event_treasurebox_drop_rate;
        public Campaign event_treasurebox_drop_rate_big;
        /// <summary>
        /// Starts as an empty list so that the field is not null when the response leaves it out.
        /// </summary>
        public List<int> sp_auto_skill_diver_ids = new List<int>();
    }
   
    [Serializable]
    public class RankingStageCategoryBanner
    {
        public BannerInfo MASTERS;
        public BannerInfo MINOR;
    }

    [Serializable]
    public class BannerInfo
    {
        public string banner_url;
        public string banner_link_url;
    }

    [Serializable]
    public class Campaign
    {
        public bool event_on;
        public int  effective_amount;
    }
}
