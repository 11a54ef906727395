/*
 * Places stackable locks on board blocks. Each lock holds a hit count from 1 to 3, shown by
 * enabling one of three children of the lock effect. Clearing a block or any of its four
 * neighbours takes one hit per turn, tracked by hit_turn, which EndField resets. At zero the
 * effect and lock bit are removed. Cancel, skill deletion and breakLock remove a lock outright,
 * whatever its count. SetEnemyAttackParam sets how many hits each new lock adds.
 */
using System.Collections.Generic;
using UnityEngine;

//ブロックに乗る必要のある攻撃
public class EnemyAttackBlockLock : EnemyAttack
{
	/// <summary>
	/// Hits added per application, kept in 1..3 by SetEnemyAttackParam.
	/// </summary>
	private int lockCount = 1;

	//---------------------
	// コンストラクタ
	//---------------------
	public EnemyAttackBlockLock()
	{
	}

	~EnemyAttackBlockLock()
	{
	}

	//---------------------
	// 更新
	//---------------------
	public override void update()
	{

    }
	//---------------------
	// ロック解除
	//---------------------
	public void breakLock(int x, int y)
	{
		// Removes the whole lock regardless of hit count, and clears the lock bit even when no
		// effect is attached.
		BlockObject block = getBlock(x,y);
		GameObject effect = block.GetEffect(this);
		if(effect != null)
		{
			release_complete(block, x, y);
		}

		block.Clear(BlockObject.BLOCK_STATUS.BLOCK_LOCK);
	}

	/// <summary>
	/// Collects all lockable attack blocks first. num 0 releases all of them; otherwise it releases
	/// min(num, count) distinct random ones. For example, with 5 locks and num 2, two different
	/// blocks are freed.
	/// </summary>
	public override void Cancel(int num)
	{
		GameFieldObject field = GameSystem.Instance.field;
		//攻撃ブロックを見つける
		List<BlockObject> blocks = new List<BlockObject>();
		for (int y = 0; y < GameFieldParam.PUZZLE_GRID_MAX_Y; ++y)
		{
			for (int x = 0; x < GameFieldParam.PUZZLE_GRID_MAX_X; ++x)
			{
				if (IsAttackBlock(x, y))
				{
					blocks.Add(field.GemManager.fieldBlocks[x, y]);
				}
			}
		}
		//攻撃ブロックの解除
		if(num == 0)
		{
			foreach(BlockObject block in blocks)
			{
				breakLock(block.GetX(), block.GetY());
			}
		}
		else
		{
			//選択される数は個数以内に収める
			num = Mathf.Min(num, blocks.Count);
			for(; num > 0; num--)
			{
				int rand = Random.Range(0, blocks.Count);
				breakLock(blocks[rand].GetX(),blocks[rand].GetY());
				blocks.Remove(blocks[rand]);
			}
		}
	}

	private void changeDisp(GameObject obj, int count)
	{
		// Expects three children and shows only child count. hit_count 2 passes 1 and shows the
		// second child; a count outside 0..2 hides all three.
		for(int i = 0; i < 3; i++)
		{
			obj.transform.GetChild(i).gameObject.SetActive( i == count ? true : false );
		}
	}

	public override void CheckBlockDelete(int x, int y)
	{
		CheckLockBlockObject(x, y);
	}

	public override void CheckBlockDeleteBySkill(int x, int y)
	{
		// A skill frees the lock fully, ignoring hit_count and hit_turn.
		if(IsAttackBlock(x, y))
		{
			BlockObject block = getBlock(x,y);
			release_complete(block, x, y);
		}

		return;
	}

	public override bool BlockTest(BlockObject block)
	{
		// When this test is true, set_lock_block refuses to lock the block.
		return block.Test(
				BlockObject.BLOCK_STATUS.BLOCK_NONE |
				BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK |
				BlockObject.BLOCK_STATUS.BLOCK_ITEM |
				BlockObject.BLOCK_STATUS.BLOCK_GUARD |
				BlockObject.BLOCK_STATUS.BLOCK_POWER_UP
				);
	}

	private void set_lock_block(BlockObject block)
	{
		if(BlockTest(block))
		{
			return;
		}
		// A block already at the maximum 3 hits is left unchanged, and no second effect is
		// created.
		if (block.hit_count == 3)
		{
			return;
		}
		int x = block.GetX();
		int y = block.GetY();

		GameSystem.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, "bomb");
		GameSystem.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, "big_bomb");
		GameSystem.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, "poison");

		block.RemoveEffect(typeof(EnemyAttackBlockBomb), true);
		block.RemoveEffect(typeof(EnemyAttackBlockBigBomb), true);
		block.RemoveEffect(typeof(EnemyAttackPoison), true);

		GameObject effect = CreateLockEffect(x, y);
		block.SetEffect(this, effect, true);

		block.Set(BlockObject.BLOCK_STATUS.BLOCK_LOCK);
		// Adds lockCount and clamps to 1..3. For example, 2 + 3 = 5 becomes 3. hit_turn -1 lets
		// the block take a hit this turn.
		block.hit_count += lockCount;
		if (block.hit_count < 1)
		{
			block.hit_count = 1;
		}
		if (block.hit_count > 3)
		{
			block.hit_count = 3;
		}
		block.hit_turn = -1;
		changeDisp(effect, block.hit_count - 1);

		SoundManager.Instance.PlaySE("EneLockAppear", 0);
	}

	private GameObject CreateLockEffect(int x, int y)
	{
		// The lock effect sits under PanelGemTop at the cell's local position, and a one-shot
		// GEM_LOCK_ON plays at the cell's world point.
		GameObject effect = GameFieldEffectManager.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.GEM_LOCK);
		effect.transform.transform.parent = GameSystem.Instance.PanelGemTop.transform;
		effect.transform.localPosition = GameFieldParam.Instance.getLocalPosition( x, y );
		effect.transform.localScale = Vector3.one;
		var pos = GameFieldParam.Instance.getGridScreenToWorldPoint(x, y);
		GameObject breakEffect =  GameFieldEffectManager.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.GEM_LOCK_ON, pos);
		return effect;
	}

	// ブロック判定.
	private void CheckLockBlockObject(int x, int y)
	{
		// 自分。
		ReleaseAttackBlock(x, y);

		// 左.
		if (x - 1 >= 0)
		{
			// Cells without a lock are ignored by ReleaseAttackBlock, and hit_turn stops one block
			// losing more than one hit when several nearby clears reach it.
			ReleaseAttackBlock(x - 1, y);
		}
		// 右.
		if (x + 1 < GameFieldParam.PUZZLE_GRID_MAX_X)
		{
			ReleaseAttackBlock(x + 1, y);
		}
		// 上.
		if (y - 1 >= 0)
		{
			ReleaseAttackBlock(x, y - 1);
		}
		// 下.
		if (y + 1 < GameFieldParam.PUZZLE_GRID_MAX_Y)
		{
			ReleaseAttackBlock(x, y + 1);
		}
	}

    private bool IsAttackBlock(int x, int y)
    {
        BlockObject block = getBlock(x, y);
        // Guarded blocks also carry BLOCK_LOCK, so the guard test keeps this attack from handling
        // them; power-up blocks are excluded too.
        return
            (
                block.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK)
            &&
                !block.Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD)
            &&
                block.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK)
            &&
                !block.Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP)
            )
            ? true : false;
    }


    public override void ReleaseAttackBlock(int x, int y)
    {
		if(IsAttackBlock(x, y))
		{
			BlockObject block = getBlock(x,y);
			//まだ処理していないか
			if(0 < block.hit_turn)
			{
				return;
			}
			block.hit_turn = 1;
			--block.hit_count;
			if (block.hit_count > 0)
			{
				GameObject object_effect = block.GetEffect(this);
				if (object_effect != null)
				{
					changeDisp(object_effect, block.hit_count - 1);
				}
				// エフェクト再生.
				playBreakEffect(x, y);
			}
			else
			{
				release_complete(block, x, y);
			}
		}
    }

	/// <summary>
	/// Plays the break effect before RemoveEffect, because playBreakEffect reads the attached
	/// effect's position. It then zeroes hit_count and clears only the lock bit.
	/// </summary>
	private void release_complete(BlockObject block, int x, int y)
	{
		GameObject object_effect = block.GetEffect(this);
		if ( object_effect != null )
		{
			playBreakEffect(x, y);
			block.RemoveEffect(this, true);
		}
		block.hit_count = 0;
		BlockObject.BLOCK_STATUS status = block.getStatus();
		status &= ~BlockObject.BLOCK_STATUS.BLOCK_LOCK;
		block.setStatus(status);
	}

	private void playBreakEffect(int x, int y)
	{
		GameObject effect1 = GameSystem.Instance.field.GemManager.fieldBlocks[x, y].GetEffect(this);
		GameObject effect = GameFieldEffectManager.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.GEM_LOCK_BREAK);
		// This grid-based local position is overwritten two lines below by the lock effect's world
		// position.
		effect.transform.localPosition = GameFieldParam.Instance.getGridScreenToWorldPoint(x, y);
		effect.transform.localScale = Vector3.one;
		effect.transform.position = effect1.transform.position;
		SoundManager.Instance.PlaySE("EneLockBreak", 0);
	}

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		set_lock_block(getBlock(x, y));
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		if (param > 0)
		{
			// For example, 5 becomes 3, and 0 or a negative value gives 1.
			lockCount = Mathf.Clamp(param, 1, 3);
		}
		else
		{
			lockCount = 1;
		}
	}
	//-----------------------
	// 終了
	//-----------------------
	public override void EndField()
	{
		for (int y = 0; y < GameFieldParam.PUZZLE_GRID_MAX_Y; ++y)
		{
			for (int x = 0; x < GameFieldParam.PUZZLE_GRID_MAX_X; ++x)
			{
				// Clears every cell's hit mark, so each lock can take one hit again next turn.
				GameSystem.Instance.field.GemManager.fieldBlocks[x, y].hit_turn = -1;
			}
		}
    }

	public override void Restore(BlockObject block, int x, int y)
	{
		// Rebuilds only the visual from the stored hit_count; status and count are left as they
		// are.
		var effect = CreateLockEffect(x, y);
		block.SetEffect(this, effect);
		changeDisp(effect, block.hit_count - 1);
	}

}
