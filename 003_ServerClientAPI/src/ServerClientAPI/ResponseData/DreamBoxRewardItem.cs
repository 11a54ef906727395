/*
 * One reward entry: subject and message text, type and item category codes, icon, id, level and
 * amount, point, coin and gem values, and diver overdive, skill level and attack, life and heal
 * promote values.
 */
using System;

namespace ServerClientAPI.ResponseData
{
	[System.Serializable]
	public class DreamBoxRewardItem
	{
		public int userId;
		
		//プレゼントタイトル
		public string presentSubject;
		public string presentMessage;
		
		//プレゼント区分
		public int presentType ;
		
		//プレゼント内容区分
		// 1:ダイヤ     2:コイン    3:ガチャP   4:ダイバー  5:スキルレベルアップ   6:アイテム
		public int presentItemCategory;
		
		//アイコンID
		public int presentItemIcon;
		
		//アイテムID
		public int presentItemId;
		
		//ダイバーのレベル
		public int presentItemLevel;
		
		//上記プレゼント数
		public int presentItemAmount;
		
		public int presentPoint;
		public int presentCoin;
		public int presentGem;
		
		public int presentDiverOverdive;
		public int presentDiverSkillLevel;
		public int presentDiverParamPromoteAttack;
		public int presentDiverParamPromoteLife;
		public int presentDiverParamPromoteHeal;
	}
}
