/*
 * Marks poisoned gems with BLOCK_POISON and keeps one record per gem uid with the damage it deals.
 * In each enemy phase UpdateField runs once (b_done, cleared by EndField) and, for every poisoned
 * gem still found, calls CreateEffectToLife with the damage negated. It always returns false, so
 * the manager goes straight on to the next attack. Releasing a cell removes the record through
 * releaseBlock and then clears the flag.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 毒
/// Poisons gems. Every enemy phase each poisoned gem still on the board takes the enemy's power
/// from the party; deleting the gem clears its poison.
/// </summary>
public class EnemyAttackPoison : EnemyAttack
{
	public class poisonInfo
	{
		public int uid = -1;
		public int power;
		public ELEMENT element = ELEMENT.NONE;
		public int enemy_guid;

		public poisonInfo()
		{
		}

		public poisonInfo(EnemyAttackPoison.poisonInfo info)
		{
			uid = info.uid;
			power = info.power;
			element = info.element;
			enemy_guid = info.enemy_guid;
		}
	}

	public List<poisonInfo> poisonList = new List<poisonInfo>();

	private LazyLoadedGameObject pfEffect;
	/// <summary>
	/// Zero or less means each poisoned gem uses its enemy's power instead.
	/// </summary>
	private int poisonPower;
	private bool se_set = false;
	private int px;
	private int py;

	public EnemyAttackPoison()
	{
		pfEffect = new LazyLoadedGameObject("INGame/Gem_Poison");
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// A positive param fixes the damage of each poisoned gem; otherwise the enemy's power.
		poisonPower = param;
	}

	public override void SetEnemyAttackStart()
	{
		se_set = false;
	}

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		BlockObject block = getBlock(x, y);
		// The BLOCK_POISON test keeps a gem from being poisoned twice.
		if(block.Test(BlockObject.BLOCK_STATUS.BLOCK_NONE | BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK | BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_POISON))
		{
			return;
		}

		poisonInfo info = new poisonInfo();
		info.uid = block.uid;
		info.enemy_guid = enemy_guid;
		// With param 0 and enemy power 120 each gem deals 120; with param 50 it deals 50 whatever
		// the enemy's power.
		info.power = (poisonPower > 0) ? poisonPower : SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyPower(enemy_guid);
		info.element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement(enemy_guid);
		poisonList.Add(info);

		block.Set(BlockObject.BLOCK_STATUS.BLOCK_POISON);
		setEffect(block);
		if(!se_set)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_poison_set", true);
			se_set = true;
		}
	}

	/// <summary>
	/// Once a phase, every poisoned gem hurts the party.
	/// </summary>
	public override bool UpdateField()
	{
		if(b_done)
		{
			return false;
		}
		b_done = true;

		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		for(int i = poisonList.Count - 1; i >= 0; i--)
		{
			if(!field.GemManager.FindBlock(ref px, ref py, poisonList[i].uid))
			{
				poisonList.RemoveAt(i);
				continue;
			}
			// The amount is negated for the party's life; the element is the enemy's.
			field.CreateEffectToLife(px, py, -poisonList[i].power, poisonList[i].element);
		}
		// Returns false even after dealing damage.
		return false;
	}

	public override void EndField()
	{
		b_done = false;
	}

	public override void CheckBlockDelete(int x, int y)
	{
		ReleaseAttackBlock(x, y);
	}

	public override void ReleaseAttackBlock(int x, int y)
	{
		if(!releaseBlock(poisonList, p => p.uid, x, y))
		{
			return;
		}
		// The flag is cleared only when releaseBlock reported a poison on the cell.
		getBlock(x, y).Clear(BlockObject.BLOCK_STATUS.BLOCK_POISON);
	}

	public override void Cancel(int num)
	{
		// The count is capped as in the bomb: zero or too many means every poison.
		if(num == 0 || poisonList.Count < num)
		{
			num = poisonList.Count;
		}
		for(; num > 0; num--)
		{
			poisonInfo info = poisonList[Random.Range(0, poisonList.Count)];
			if(SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, info.uid))
			{
				// A poison whose gem is still on the board goes through ReleaseAttackBlock, which
				// also clears the flag; one whose gem is gone is removed from the list directly.
				ReleaseAttackBlock(px, py);
			}
			else
			{
				poisonList.Remove(info);
			}
		}
	}

	public override void Restore()
	{
		foreach(poisonInfo info in poisonList)
		{
			if(SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, info.uid))
			{
				BlockObject block = getBlock(px, py);
				block.RemoveEffect(this, true);
				setEffect(block);
			}
		}
	}

	private void setEffect(BlockObject block)
	{
		GameObject obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect);
		obj.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(block.GetX(), block.GetY());
		block.SetEffect(this, obj, false);
	}
}
