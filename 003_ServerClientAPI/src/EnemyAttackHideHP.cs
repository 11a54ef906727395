/*
 * Stores the attack parameter as a turn count, then activates the HideEnemyHP field buff for that
 * many turns.
 */
using UnityEngine;

// HP非表示にするよ
public class EnemyAttackHideHP : EnemyAttack
{
	int turn;

	public override void SetEnemyAttackParam (int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		turn = param;
	}

	public override void SetEnemyAttackStart ()
	{
		FieldBuff.GetInstance<HideEnemyHP> ().BuffActivate<HideEnemyHP> (turn, null);
	}
}
