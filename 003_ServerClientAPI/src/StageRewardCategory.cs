// ステージ報酬の種類(アイコン番号)
public enum StageRewardCategory
{
	TREASURE_EMPTY,		// 未入手の宝箱
	DIBER,				// ダイバー
	TREASURE_ITEM,		// 宝箱のアイテム
	ITEM_STAMINA,		// スタミナ回復
	ITEM_BATTLEPOINT,	// バトルポイント
}
