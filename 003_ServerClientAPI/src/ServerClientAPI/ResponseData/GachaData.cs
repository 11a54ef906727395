/*
 * GachaData carries one gacha's settings as received: type, payment method, play limits, once and
 * multiple prices with first-sale variants, ticket settings, schedule, banner data and the user's
 * per-gacha play state. GachaDataBannerParts places one banner image by position, scale, rotation
 * and priority. Nothing here computes a value, so any price choice or display logic lives with the
 * callers.
 */
using UnityEngine;
using System.Collections.Generic;
using TapjoyUnity;

namespace ServerClientAPI.ResponseData {
	[System.Serializable]
	public class GachaData {
		public int		id;
		public int		gacha_type;
		public int		gacha_payment_method;
		public string	gacha_name;
		
		public int		gacha_play_limit_count;
		public int		gacha_play_count_multiple;
		public int		gacha_multiple_only_flag;
		
		public int		gacha_first_play_once_sale_flag;
		public int		gacha_first_play_multiple_sale_flag;
	
		/// <summary>
		/// Four prices: once and multiple, each with a first-sale variant that pairs with the
		/// first-play sale flags above.
		/// </summary>
		public int		gacha_play_price_once;				// ガチャ一回引く値段
		public int		gacha_play_price_multiple;			// ガチャ複数回引く値段
		public int		gacha_play_price_once_first_sale;	// ガチャ一回引く値段（初回セール）
		public int		gacha_play_price_multiple_first_sale;// ガチャ複数回引く値段（初回セール）
		
		public int		gacha_play_special_count;
		public int		gacha_play_special_count_cond;
		
		public int		gacha_bonus_item_flag;				// 引ければ武器が貰える
		public int		gacha_bonus_item_limit_count;		// 引ければ武器が貰える回数
		
		//新規追加（ガチャ引き換えチケット）
		public int		gacha_ticket_usable = 0;		// ガチャチケットの使用フラグ
		/// <summary>
		/// Ticket fields start at 0, so a reply without them reads as no ticket use.
		/// </summary>
		public int		gacha_ticket_only_flag = 0;		// ガチャチケットのみの引き換えフラグ
			
		public long		gacha_start_at;
		public long		gacha_end_at;
		public string	gacha_banner_url;
		public string	gacha_banner_link_url;
		
		//ガチャのバナー用です。
		public List<GachaDataBannerParts>	gacha_banner_parts;
		
		/// <summary>
		/// These camelCase fields are filled only if the JSON uses these exact names. They hold the
		/// user's first-play state and play counts per draw size.
		/// </summary>
		public bool	isFirstPlayOnce;
		public int	gachaPlayCountOnce;
		
		public bool	isFirstPlayMultiple;
		public int	gachaPlayCountMultiple;
		
		public int  gacha_display_order;
		
		// スライダーUI用
		public int user_ticket_amount = 0;// 所有数（ガチャチケットの場合はチケット所有数、ガチャ券ならばガチャ券の所有数、無ければ所持ダイヤ）
		/// <summary>
		/// 0 shows nothing, 1 a ticket, 2 free and 3 a gacha voucher, per this comment.
		/// user_ticket_amount above holds whichever count applies.
		/// </summary>
		public int gacha_ticket_view_type = 0;// 表示タイプ 0:無し/ 1:ガチャチケット表示 / 2:無料表示 / 3:ガチャ券表示
	    // ガチャチケット
		public int gacha_ticket_id = 0;// チケットのマスタID
		public int gacha_ticket_amount = 0;	// 所有数
		public string gacha_ticket_name;// チケットの名称
		public int gacha_ticket_icon = 0;// チケットのアイコン
		public int is_step_show = 0;
		public int step_max = 0;
		public int step_current = 0;
		public int non_free_gem_flag = 0; // フリーダイヤ非使用時の制限ガチャフラグ(0:非制限ガチャ、1:制限ガチャ)
		/// <summary>
		/// seq is also marked as display order, separately from gacha_display_order above.
		/// </summary>
		public int seq;	// 表示順
		//ボタンカラー指定
		public string gacha_button_color;
	}
	
	[System.Serializable]
	public class GachaDataBannerParts {
		public int x;
		public int y;
		/// <summary>
		/// A part whose JSON omits scale keeps 1f and draws unscaled.
		/// </summary>
		public float scale = 1f;
		public int rotate;
		
		public string url;
		
		public int priority;
		
		public bool isDiver;
		public bool isShowLimitDate;
	}
}
