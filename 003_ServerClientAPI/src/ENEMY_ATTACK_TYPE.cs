// 敵攻撃の種類(EnemyAttackManager.eatkLists の添え字)
public enum ENEMY_ATTACK_TYPE
{
	/// <summary>
	/// Holds the same number as the manager's poison attack id, so casting between the two keeps
	/// the attack.
	/// </summary>
	POISON = EnemyAttackManager.EAID.EA_POISON,
}
