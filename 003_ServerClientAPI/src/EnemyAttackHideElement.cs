/*
 * Stores the attack parameter as a turn count, then activates the HideEnemyElement field buff for
 * that many turns.
 */
using UnityEngine;

// 属性非表示にするよ
public class EnemyAttackHideElement : EnemyAttack
{
	int turn;

	public override void SetEnemyAttackParam (int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		turn = param;
	}

	public override void SetEnemyAttackStart ()
	{
		FieldBuff.GetInstance<HideEnemyElement> ().BuffActivate<HideEnemyElement> (turn, null);
	}
}
