// ステージの戦闘規模(StageInfo.battle_category)
public enum StageBattleCategory
{
	/// <summary>
	/// Numbered 0, 1, 2 by order, so reordering changes battle_category meanings.
	/// </summary>
	SMALL,
	NORMAL,
	BOSS,
}
