/*
 * Turns a dust block into an enemy heal block. It stores the enemy's heal amount and element,
 * queues the block in the same enemyAttackBlockselList as the attack variants, and raises a field
 * event.
 */
using UnityEngine;

/// <summary>
/// ??????????¨???????????¨??\????????????
/// </summary>
public class EnemyAttackDustHeal : EnemyAttack
{
	/// <summary>
	/// ????????¨???
	/// </summary>
	private void setAttackBlock( BlockObject block )
	{
		// °¼°???????
		if ( block.getElement() != ELEMENT.PURPLE )
		{
			return;
		}

		block.ClearEffect();

		block.Set(
			BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL
		);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "EneSkill_dustheel_move" );

	}

    public override void SetEnemyAttack(int x, int y, int enemy_guid)
    {
		BlockObject block = this.getBlock( x , y );
		if ( !ElementUtil.IsDust(block.getElement()) )
		{
			return;
		}

		block.enemy_guid = enemy_guid;

		// A block that already has the heal status is skipped, so repeated calls on one cell
		// neither queue it twice nor raise the event again; only its guid is overwritten.
		if ( block != null && !block.Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL) )
		{
			block.Set( BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL );
			// For heal blocks, enemy_power holds the amount returned by GetEnemyHeal rather than
			// attack power.
			block.enemy_power = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyHeal( enemy_guid );
			block.enemy_element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement( enemy_guid );
			SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add( block );

			// ?????????
			SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(
				null,
				0,
				15,
				true
			);
		}
	}

}
