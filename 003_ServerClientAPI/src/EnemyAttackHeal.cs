/*
 * Marks a board block of the attack's element to heal the enemy: the block gets the heal flag, the
 * enemy's heal power and element, joins the field's enemy attack list and queues a field event.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class EnemyAttackHeal : EnemyAttack
{
    public EnemyAttackHeal()
    {
    }

    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
    {
        base.SetEnemyAttackParam(param, param_str, elem, enmy_guid);
		this.elm = elem;
    }

    public override void SetEnemyAttack(int x, int y, int enemy_guid)
    {
		BlockObject block = getBlock(x, y);

		if(block == null || block.element != this.elm) {
			return;
		}

		// Written even when the block already has the heal flag, so the last enemy to target it is
		// recorded.
		block.enemy_guid = enemy_guid;

        // The flag check keeps a block from being added to the list twice.
        if (block != null && !block.Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL))
        {

            block.Set(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL);
            block.enemy_power = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyHeal(enemy_guid);
            
            block.enemy_element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement(enemy_guid);
            SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(block);
            SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(null, 0, 15, true, GameFieldObject.GAME_STATUS.NONE);
        }

    }

	ELEMENT	elm = ELEMENT.NONE;
}
