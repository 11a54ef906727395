/// <summary>
/// 盤面の仕掛け(敵の攻撃ブロックなど)の種類。盤面を長押しした時の説明パネルに使う。
/// </summary>
public static class TrapUtil
{
	/// <summary>
	/// NONE comes first, so default(TRAP_TYPE) means no trap.
	/// </summary>
	public enum TRAP_TYPE
	{
		NONE,
		Lock,			// ロック
		Guard,			// ガード
		PowerUp,		// パワーアップ
		Bomb,			// 爆弾
		Poison,			// 毒
		GemAttack,		// 攻撃ブロック
		GemHeal,		// 回復ブロック
		Heavy,			// 重り
		RandomBox,		// ランダムボックス
		WitchBreathe,	// 炎
		Meteo,			// 隕石
		Cannon,			// 砲台
		Void,			// 泡(属性無効)
		Counter,		// 反撃
	}

	// マスの仕掛け
	public static TRAP_TYPE GetTrapType(int x, int y, BlockObject block)
	{
		// The first match wins, so a block with several statuses reports only the earliest; status
		// flags come before element kinds, and the void field comes last.
		if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK))			return TRAP_TYPE.Lock;
		if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD))			return TRAP_TYPE.Guard;
		if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP))		return TRAP_TYPE.PowerUp;
		if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_BOMB))			return TRAP_TYPE.Bomb;
		if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_POISON))			return TRAP_TYPE.Poison;
		if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK))	return TRAP_TYPE.GemAttack;
		if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL))		return TRAP_TYPE.GemHeal;
		if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_CANNON))			return TRAP_TYPE.Cannon;
		if (ElementUtil.IsHeavy(block.element))							return TRAP_TYPE.Heavy;
		if (ElementUtil.IsRandomBox(block.element))						return TRAP_TYPE.RandomBox;
		if (ElementUtil.IsWitchBreathe(block.element))					return TRAP_TYPE.WitchBreathe;
		if (ElementUtil.IsMeteo(block.element))							return TRAP_TYPE.Meteo;
		// Only this check uses x and y, and it needs the GameSystem instance to exist.
		if (SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.IsVoidField(x, y))	return TRAP_TYPE.Void;
		return TRAP_TYPE.NONE;
	}
}
