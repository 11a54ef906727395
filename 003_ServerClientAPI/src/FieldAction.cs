/*
 * Static actions that apply one field effect through the game's singleton managers, mostly to a
 * single block: breaking it, turning it into an enemy attack or heal, locking it, recolouring it,
 * or clearing the whole board. Bomb and GemLock drive the enemy attack manager in the order
 * SetEnemyAttackStart, SetEnemyAttack on the block's cell, SetEnemyAttackEnd, using one status
 * throughout.
 */
using UnityEngine;
using System.Collections.Generic;

public static class FieldAction
{
	/// <summary>
	/// The gem is broken and then its block object released, in that order, at the block's own
	/// coordinates.
	/// </summary>
	public static void GemBreak( BlockObject block )
	{
		GameFieldGemManager manager = SingletonMonoBehaviour<GameFieldGemManager>.Instance;
		manager.BreakGem(block.GetX(),block.GetY(),true);
		manager.ReleaseBlockObject(block.GetX(),block.GetY());
	}

	public static void Bomb( int turn , int enemyGUID , BlockObject block )
	{
		ELEMENT battleElement = ELEMENT.NONE;

		// The block is reset to idle before the bomb attack sequence runs on its cell.
		block.setStatus(BlockObject.BLOCK_STATUS.BLOCK_IDLE);

		EnemyAttackManager enemyManager = SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_atk_manager;
		
		enemyManager.SetEnemyAttackStart(BlockObject.BLOCK_STATUS.BLOCK_BOMB
			, turn
			, string.Empty
			, battleElement
			, enemyGUID );

		enemyManager.SetEnemyAttack(block.GetX(),block.GetY()
			, BlockObject.BLOCK_STATUS.BLOCK_BOMB
			, enemyGUID );

		enemyManager.SetEnemyAttackEnd(BlockObject.BLOCK_STATUS.BLOCK_BOMB);
	}

	public static void ConvertToColorGem( ELEMENT dest , BlockObject block , int multiRate = 0 )
	{
		block.setStatus(BlockObject.BLOCK_STATUS.BLOCK_IDLE);

		// && binds tighter than ||, so MULTI2 always takes this branch and MULTI does only when
		// multiRate is above 1. e.g. MULTI with multiRate 3 becomes a new MULTI2 block with
		// specialPow 3, while MULTI with multiRate 1 is changed in place.
		if( dest == ELEMENT.MULTI2 || dest == ELEMENT.MULTI && multiRate > 1 )
		{
			GemBreak(block);
			BlockObject newObject = SingletonMonoBehaviour<GameFieldGemManager>.Instance.CreateBlockObject(block.GetX(),block.GetY(),(int)ELEMENT.MULTI2,Vector2.zero,true);
			newObject.InitStat();
			newObject.specialPow = multiRate;
		}
		else
		{
			SingletonMonoBehaviour<GameFieldGemManager>.Instance.ChangeBlock(block.GetX(),block.GetY(),dest,false);
		}

		SingletonMonoBehaviour<GameFieldEffectManager>.Instance.BlockParticle(block.GetX(),block.GetY(),GameFieldEffectManager.EFFECT_ID.CHANGE);
	}

	public static void GemAttackToDiver( int damage , int enemyGUID , BlockObject block )
	{
		EnemyAttackManager enemyManager = SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_atk_manager;

		GemBreak(block);

		// ダミー要素ブロック
		block.element = ELEMENT.PURPLE;

		// The purple element is set only around this call and reset to NONE right after it; the
		// damage is stored on the block afterwards.
		enemyManager.SetEnemyAttack(block.GetX(),block.GetY(),BlockObject.BLOCK_STATUS.BLOCK_MULTI2,enemyGUID);

		block.element = ELEMENT.NONE;

		block.enemy_power = damage;
	}

	public static void GemAttackToEnemy( int enemyGUID , ELEMENT attackElement , int damage , BlockObject block )
	{
		GemBreak(block);

		int index = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyIndex(enemyGUID);
		// Elements for which IsLessThanPurpleSub is false are dealt and shown as WHITE, in both
		// the hit and the effect.
		attackElement = attackElement.IsLessThanPurpleSub() ? attackElement : ELEMENT.WHITE;
		SingletonMonoBehaviour<EnemyManager>.Instance.SetHitDamageStart(index,damage,EnemyManager.DamageInfo.EFFECT_KIND.NORMAL,attackElement,ATTACK_TYPE.NORMAL);

		SingletonMonoBehaviour<GameFieldObject>.Instance.CreateEffectToEnemy(block.GetX(),block.GetY(),index,damage,GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY,attackElement);
	}

	public static void GemHealToDiver( int healPoint , BlockObject block )
	{
		GemBreak(block);

		Vector3 start = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(block.GetX(),block.GetY());
		List<DiverObject> divers = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers();
		// The effect flies to the middle diver, index Count / 2 (e.g. 2 for both 5 and 4 divers),
		// so at least one diver is needed. The heal itself is passed as the effect's callback.
		Vector3 end = divers[divers.Count / 2].GetFacePosition();
		SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffectToTarget(GameFieldEffectManager.EFFECT_ID.BLOCK_TO_DIVER, start, end, ELEMENT.LIFE, () => {
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint(healPoint,false);
		});
	}

	public static void GemHealToEnemy( int enemyGUID , int healPoint , BlockObject block )
	{
		EnemyObject enemy = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemy(enemyGUID);
		if( enemy == null )
		{
			// 努力値システムからの追加でここにきた時、既に倒されてるケース
			GemBreak(block);
			return ;
		}

		// A live enemy's block is not broken here. It is marked as an enemy heal carrying the
		// enemy's GUID, heal amount and element, and queued on enemyAttackBlockselList.
		block.Set(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL);
		block.enemy_guid = enemy.GUID;
		block.enemy_power = healPoint;
		block.enemy_element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement(enemy.GUID);

		SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(block);
	}

	public static void RatioAttackCurrentHP( int enemyGUID , int power )
	{
		EnemyAttackManager enemyManager = SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_atk_manager;

		// Only the attack start is called, with power as its value and no target cell.
		enemyManager.SetEnemyAttackStart(BlockObject.BLOCK_STATUS.BLOCK_RATIO_ATTACK_CURRENT_HP, power, string.Empty, ELEMENT.NONE, enemyGUID);
	}

	public static void RatioAttackMaxHP( int enemyGUID , int power )
	{
		EnemyAttackManager enemyManager = SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_atk_manager;

		enemyManager.SetEnemyAttackStart(BlockObject.BLOCK_STATUS.BLOCK_RATIO_ATTACK_MAXHP, power, string.Empty, ELEMENT.NONE, enemyGUID);
	}

	public static void AllBreak()
	{
		GameFieldObject field = SingletonMonoBehaviour<GameFieldObject>.Instance;

		// The board is scanned as 7 columns by 9 rows, with i as x and j as y; the sound plays
		// once after the whole sweep.
		for( int j = 0 ; j < 9 ; j++ )
		{
			for( int i = 0 ; i < 7 ; i++ )
			{
				// ブロックが無い所はスキップ
				if( field.GemManager.fieldBlocks[i, j].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK) )	continue;
					
				field.GemManager.BreakGem(i, j, true);
				field.GemManager.ReleaseBlockObject(i, j);
			}
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_break_all", true);
	}

	public static void GemLock( BlockObject block , int lockLevel )
	{
		var enemyManager = SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_atk_manager;
		// Same start, attack, end sequence as Bomb, with lockLevel as the start value and GUID 0.
		enemyManager.SetEnemyAttackStart(BlockObject.BLOCK_STATUS.BLOCK_LOCK, lockLevel, string.Empty, ELEMENT.NONE, 0);
		enemyManager.SetEnemyAttack(block.GetX(), block.GetY(), BlockObject.BLOCK_STATUS.BLOCK_LOCK, 0);
		enemyManager.SetEnemyAttackEnd(BlockObject.BLOCK_STATUS.BLOCK_LOCK);
	}
}
