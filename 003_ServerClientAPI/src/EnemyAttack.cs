using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 敵の攻撃の基底
/// EnemyAttackManager holds one instance per attack id and calls these in the order of an enemy
/// turn: SetEnemyAttackParam, SetEnemyAttackStart, SetEnemyAttack for each target cell, then
/// SetEnemyAttackEnd. Every member does nothing here; each attack overrides what it uses.
/// </summary>
public class EnemyAttack
{
	/// <summary>
	/// Set by an attack once it has acted in the current field phase; EndField clears it.
	/// </summary>
	protected bool b_done = false;

	public EnemyAttack()
	{
	}

	/// <summary>
	/// Guard skills compare this with the attack id they block.
	/// </summary>
	protected virtual EnemyAttackManager.ATTACK_TYPE attackType
	{
		get { return EnemyAttackManager.ATTACK_TYPE.NONE; }
	}

	/// <summary>
	/// Called once when the manager creates the attack.
	/// </summary>
	public virtual void Init()
	{
	}

	//---------------------
	// 盤面のブロック
	//---------------------
	protected BlockObject getBlock(int x, int y)
	{
		return SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y];
	}

	/// <summary>
	/// The block with the uid wherever it has moved, or null when it is gone.
	/// </summary>
	protected BlockObject getBlock(int uid)
	{
		int x = 0;
		int y = 0;
		if(!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref x, ref y, uid))
		{
			return null;
		}
		return getBlock(x, y);
	}

	/// <summary>
	/// Takes the entry for the gem at (x, y) off the attack's list and the attack's effect off the
	/// gem; false when the gem carries none of this attack.
	/// </summary>
	protected bool releaseBlock<T>(List<T> list, Func<T, int> uid, int x, int y)
	{
		BlockObject block = getBlock(x, y);
		int index = list.FindIndex(e => uid(e) == block.uid);
		if(index < 0)
		{
			return false;
		}
		list.RemoveAt(index);
		block.RemoveEffect(this, true);
		return true;
	}

	/// <summary>
	/// The older form without the parameter string and enemy; the full form passes on to it.
	/// </summary>
	public virtual void SetEnemyAttackParam(int param, ELEMENT elem)
	{
	}

	public virtual void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		SetEnemyAttackParam(param, elem);
	}

	public virtual void SetEnemyAttackStart()
	{
	}

	public virtual void SetEnemyAttack(int x, int y, int enemy_guid)
	{
	}

	public virtual void SetEnemyAttackEnd()
	{
	}

	/// <summary>
	/// True means the attack skips this block.
	/// </summary>
	public virtual bool BlockTest(BlockObject block)
	{
		return false;
	}

	//---------------------
	// 更新
	//---------------------
	public virtual void update()
	{
	}

	/// <summary>
	/// Enemy phase, before the enemies act. True while the attack has queued something to show.
	/// </summary>
	public virtual bool UpdateField()
	{
		return false;
	}

	/// <summary>
	/// Enemy phase, after the enemies acted. True while the attack has queued something to show.
	/// </summary>
	public virtual bool UpdateFieldAfter()
	{
		return false;
	}

	public virtual void EndField()
	{
	}

	//---------------------
	// ブロック消去
	//---------------------
	public virtual void CheckBlockDelete(int x, int y)
	{
	}

	public virtual void CheckBlockDeleteBySkill(int x, int y)
	{
	}

	public virtual void CheckFieldBottom(int x, int y)
	{
	}

	public virtual void ReleaseAttackBlock(int x, int y)
	{
	}

	/// <summary>
	/// Attach or detach the effects that ride on blocks, around board moves that rebuild blocks.
	/// </summary>
	public virtual void BindObject()
	{
	}

	public virtual void UnbindObject()
	{
	}

	/// <summary>
	/// Adds turns to the attack's countdowns.
	/// </summary>
	public virtual void AddTurn(int turn)
	{
	}

	/// <summary>
	/// Cancels num of the attack's blocks, or all of them with 0.
	/// </summary>
	public virtual void Cancel(int num)
	{
	}

	public virtual void Reset()
	{
	}

	//---------------------
	// 復帰
	//---------------------
	public virtual void Restore()
	{
	}

	public virtual void Restore(BlockObject block, int x, int y)
	{
	}
}
