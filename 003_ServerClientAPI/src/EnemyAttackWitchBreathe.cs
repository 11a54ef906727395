/*
 * Replaces gems with counting fire bombs. SetEnemyAttack builds an entry with the enemy's present
 * power and element, and setItem hides the gem and retags the block as an item. Once per field
 * pass, UpdateField counts every bomb down. At zero it turns the block into an enemy attack block
 * holding the stored guid, power and element, and queues it in field.enemyAttackBlockselList.
 * Reset and Cancel turn bombs back into gems. ReleaseAttackBlock drops the entry when the block
 * leaves.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 炎の吐息
/// Sets a fire bomb in place of a gem. It counts down once each enemy phase and at zero bursts on
/// the party. A colour change turns it back into a gem; reaching the bottom row puts it out.
/// </summary>
public class EnemyAttackWitchBreathe : EnemyAttack
{
	/// <summary>
	/// コリブリ火
	/// </summary>
	public class WitchBreatheItemObject
	{
		public int uid = -1;
		public int blast_count = 3;
		public int DamagePower;
		public ELEMENT Element = ELEMENT.PURPLE;
		public int enemy_guid;

		public WitchBreatheItemObject()
		{
		}

		public WitchBreatheItemObject(EnemyAttackWitchBreathe.WitchBreatheItemObject info)
		{
			uid = info.uid;
			blast_count = info.blast_count;
			DamagePower = info.DamagePower;
			Element = info.Element;
			enemy_guid = info.enemy_guid;
		}
	}

	public List<WitchBreatheItemObject> wbList = new List<WitchBreatheItemObject>();

	private LazyLoadedGameObject pfEffect;
	private int blastCount = 3;
	/// <summary>
	/// se_set makes the set sound play at most once per attack round. SetEnemyAttackStart clears
	/// it.
	/// </summary>
	private bool se_set = false;
	private int px;
	private int py;

	public EnemyAttackWitchBreathe()
	{
		pfEffect = new LazyLoadedGameObject("INGame/Gem_WitchBreathe");
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// A zero or negative param falls back to 3.
		blastCount = param > 0 ? param : 3;
	}

	public override void SetEnemyAttackStart()
	{
		se_set = false;
	}

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		WitchBreatheItemObject info = new WitchBreatheItemObject();
		info.blast_count = blastCount;
		info.enemy_guid = enemy_guid;
		// The enemy's power and element are copied when the bomb is set. The burst later uses
		// these stored values.
		info.DamagePower = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyPower(enemy_guid);
		info.Element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement(enemy_guid);
		if(setItem(getBlock(x, y), info) && !se_set)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_fire_bomb_set", true);
			se_set = true;
		}
	}

	/// <summary>
	/// Turns the block into a fire bomb holding info; false when the block cannot take one.
	/// </summary>
	public bool setItem(BlockObject block, WitchBreatheItemObject info)
	{
		// Empty, no-block, item and enemy-special blocks are refused. A cell that already holds a
		// bomb is therefore refused too, because of BLOCK_ITEM and ENEMY_SP.
		if(block.Test(BlockObject.BLOCK_STATUS.BLOCK_NONE | BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK | BlockObject.BLOCK_STATUS.BLOCK_ITEM)
			|| block.IsEnemySp())
		{
			return false;
		}
		int x = block.GetX();
		int y = block.GetY();
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y);
		block.ReleaseBindObject();

		// The entry is found again later only by this uid, since the bomb's cell can change.
		info.uid = block.uid;
		wbList.Add(info);
		setEffect(block, info);
		block.Show(false);
		block.setElement(ELEMENT.ENEMY_SP);
		block.setStatus(BlockObject.BLOCK_STATUS.BLOCK_IDLE | BlockObject.BLOCK_STATUS.BLOCK_ITEM);
		return true;
	}

	public override void AddTurn(int turn)
	{
		// The turn count is added to every bomb's countdown, and each label is refreshed.
		foreach(WitchBreatheItemObject info in wbList)
		{
			info.blast_count += turn;
			updateLabel(info);
		}
	}

	public override bool UpdateField()
	{
		if(b_done)
		{
			return false;
		}
		b_done = true;

		bool ret = false;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		// The loop walks backwards because entries are removed. For example, with blast_count 3
		// the label shows 2 after the first phase and 1 after the second. On the third phase the
		// bomb bursts.
		for(int i = wbList.Count - 1; i >= 0; i--)
		{
			WitchBreatheItemObject info = wbList[i];
			if(!field.GemManager.FindBlock(ref px, ref py, info.uid))
			{
				wbList.RemoveAt(i);
				continue;
			}
			if(--info.blast_count > 0)
			{
				updateLabel(info);
				continue;
			}
			// 爆発
			wbList.RemoveAt(i);
			BlockObject block = getBlock(px, py);
			block.RemoveEffect(this, true);
			block.Clear(BlockObject.BLOCK_STATUS.BLOCK_ITEM);
			block.Set(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK);
			block.enemy_guid = info.enemy_guid;
			block.enemy_power = info.DamagePower;
			block.enemy_element = info.Element;
			field.enemyAttackBlockselList.Add(block);
			ret = true;
		}
		// The burst sound plays once, however many bombs burst in this pass. ret reports that any
		// did.
		if(ret)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_fire_bomb", true);
		}
		return ret;
	}

	public override void EndField()
	{
		b_done = false;
	}

	/// <summary>
	/// Puts out the fire bomb at the cell and leaves a gem of elem there.
	/// </summary>
	public void Reset(int x, int y, ELEMENT elem)
	{
		// Nothing happens unless releaseBlock reports a tracked bomb at the cell.
		if(!releaseBlock(wbList, w => w.uid, x, y))
		{
			return;
		}
		getBlock(x, y).Clear(BlockObject.BLOCK_STATUS.BLOCK_ITEM);
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock(x, y, elem, true);
	}

	public override void CheckFieldBottom(int x, int y)
	{
		ReleaseAttackBlock(x, y);
	}

	public override void ReleaseAttackBlock(int x, int y)
	{
		releaseBlock(wbList, w => w.uid, x, y);
	}

	public override void Cancel(int num)
	{
		// A num of 0, or one larger than the count, means every bomb. For example, with 5 bombs
		// and num 7, the loop runs 5 times.
		if(num == 0 || wbList.Count < num)
		{
			num = wbList.Count;
		}
		for(; num > 0; num--)
		{
			// Bombs are drawn at random. Each pass takes the drawn entry out of the list, so the
			// next draw picks from the rest.
			WitchBreatheItemObject info = wbList[Random.Range(0, wbList.Count)];
			if(SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, info.uid))
			{
				Reset(px, py, ELEMENT.PURPLE);
			}
			wbList.Remove(info);
		}
	}

	public override void Restore()
	{
		// Recreates each bomb's effect and hides the gem again. Bombs whose block is not found are
		// skipped.
		foreach(WitchBreatheItemObject info in wbList)
		{
			if(SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, info.uid))
			{
				BlockObject block = getBlock(px, py);
				block.RemoveEffect(this, true);
				setEffect(block, info);
				block.Show(false);
			}
		}
	}

	private void setEffect(BlockObject block, WitchBreatheItemObject info)
	{
		GameObject obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect);
		obj.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(block.GetX(), block.GetY());
		block.SetEffect(this, obj, false);
		updateLabel(info);
	}

	private void updateLabel(WitchBreatheItemObject info)
	{
		// The method returns quietly when the bomb's block or effect is gone, or when the effect
		// has no breath_count child with a UILabel.
		if(!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, info.uid))
		{
			return;
		}
		GameObject obj = getBlock(px, py).GetEffect(this);
		if(obj == null)
		{
			return;
		}
		Transform label = obj.transform.Find("breath_count");
		if(label != null && label.GetComponent<UILabel>() != null)
		{
			label.GetComponent<UILabel>().text = info.blast_count.ToString();
		}
	}
}
