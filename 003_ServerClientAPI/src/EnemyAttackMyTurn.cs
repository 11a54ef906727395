/*
 * Enemy attack that grants an enemy extra turns by writing the chosen count and the enemy's GUID
 * into the attack manager when the attack ends.
 */
using UnityEngine;

public class EnemyAttackMyTurn : EnemyAttack {

	int enemyGUID ;
	int turnCount = 1 ;

	public EnemyAttackMyTurn () {}

	public override void SetEnemyAttackEnd() {
		// This adds rather than assigns, so several such attacks stack their turns.
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ExtraTurn += turnCount;
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ExtraTurnEnemyGUID = enemyGUID;
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ExtraTurnActive = true;
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid) {
		if(param > 0) {
			turnCount = Mathf.Clamp(param, 1, 100);
			enemyGUID = enmy_guid;
		} else {
			turnCount = 1;
			enemyGUID = enmy_guid;
		}
	}

}
