/*
 * Turns a dust block at a grid cell into an enemy attack block. SetEnemyAttack tags the block with
 * the enemy guid and calls setAttackBlock for status and sound, then copies that enemy's power and
 * element and queues the block in the field's enemyAttackBlockselList.
 */
using UnityEngine;

/// <summary>
/// ??????????¨?????????????????????
/// </summary>
public class EnemyAttackDustAttack : EnemyAttack
{
	/// <summary>
	/// ????????¨???
	/// </summary>
	private void setAttackBlock( BlockObject block )
	{

		// Existing effects are dropped before the attack status is applied.
		block.ClearEffect();

		block.Set(
			BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK
		);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "EneSkill_dustheel_move" );

	}

    public override void SetEnemyAttack(int x, int y, int enemy_guid)
    {
		BlockObject block = this.getBlock( x , y );
		// Non-dust cells get no guid, status or list entry.
		if ( !ElementUtil.IsDust(block.getElement()) )
		{
			return;
		}

		block.enemy_guid = enemy_guid;

		setAttackBlock( block );

		if ( block != null && block.Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK) )
		{
			block.enemy_power = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyPower( enemy_guid );
			block.enemy_element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement( enemy_guid );
			SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add( block );
		}
	}
}
