/*
 * One present-box entry whose fields default to zero or empty strings. GetPresentCategory casts
 * item_category to the PresentCategory enum, and GetPresentNum uses that category to pick the
 * amount to show.
 */
using System;
using UnityEngine;

namespace ServerClientAPI.ResponseData {
[System.Serializable]
public class PresentBoxList
{
    public long id = 0;
    public int user_id = 0;
    public string present_subject = string.Empty;
    public string present_message = string.Empty;
    public int present_type = 0;
    public int item_category = 0;
    public int item_icon = 0;
    public int item_id = 0;
    public int gacha_point = 0;
    public int game_coin = 0;
    public int game_gem = 0;
    public int present_status = 0;
    public long created_at = 0;
    public long expired_at = 0;

	/**
	 * プレゼントのカテゴリーを返します。
	 * @return プレゼントのカテゴリー
	 */
	public Constant.PresentBox.PresentCategory GetPresentCategory( )
	{
		// The cast never throws. A number with no named member yields an unnamed enum value.
		return ( ( Constant.PresentBox.PresentCategory )item_category );
	}

	/**
	 * プレゼントの個数を返します。
	 * @return プレゼントの個数
	 */
	public int GetPresentNum( )
	{
		Constant.PresentBox.PresentCategory presentCategory = GetPresentCategory( );
		// GEM, COIN and GACHA_POINT return their amount field, and DIVER, ITEM and CUSTOM_SKILL
		// count as one each. For example, a COIN present with game_coin 500 returns 500.
		switch ( presentCategory )
		{
			case Constant.PresentBox.PresentCategory.GEM:
				return ( game_gem );
			case Constant.PresentBox.PresentCategory.COIN:
				return ( game_coin );
			case Constant.PresentBox.PresentCategory.GACHA_POINT:
				return ( gacha_point );
			case Constant.PresentBox.PresentCategory.DIVER:
				return ( 1 );
			case Constant.PresentBox.PresentCategory.ITEM:
				return ( 1 );
				
				//カスタムスキル
			case Constant.PresentBox.PresentCategory.CUSTOM_SKILL:
				return ( 1 );
		}

		// Any other category, including an unnamed cast value, gives 0.
		return ( 0 );
	}

}
}
