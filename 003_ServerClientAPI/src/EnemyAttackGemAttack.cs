/*
 * Like the dust attack, but with no element check, so any block at the cell becomes an enemy
 * attack block. Its power and element come from the enemy, and its break state is reset before it
 * is queued on the field.
 */
using UnityEngine;

/// <summary>
/// ??????????¨??¶????????????¨???
/// </summary>
public class EnemyAttackGemAttack : EnemyAttack
{
	/// <summary>
	/// ????????¨???
	/// </summary>
	private void setAttackBlock( BlockObject block )
	{
		block.ClearEffect();

		block.Set(
			BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK
		);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "EneSkill_dustheel_move" );

	}

    public override void SetEnemyAttack(int x, int y, int enemy_guid)
    {
		BlockObject block = this.getBlock( x , y );

		block.enemy_guid = enemy_guid;

		setAttackBlock( block );

		if ( block != null && block.Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK) )
		{
			block.enemy_power = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyPower( enemy_guid );
			block.enemy_element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement( enemy_guid );
			// The break state is reset after the enemy values are stored and before the block
			// joins the field's attack list.
			block.ResetBreakBlock();
			SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add( block );
		}
	}
}
