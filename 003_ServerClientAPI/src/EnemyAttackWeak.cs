/*
 * Gives normal gems a countdown after the enemy phase and breaks each one whose count runs out.
 * SetEnemyAttack records each gem by block uid in weakList and puts an effect on it.
 * UpdateFieldAfter runs once per field pass, guarded by b_done until EndField clears it. Each
 * time, it finds the gem's cell by uid into the shared px and py, counts it down, and breaks and
 * releases it at zero. Deleting the block drops its entry, and Restore rebuilds the effects.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 脆さ
/// Makes gems brittle: after the given number of enemy phases a brittle gem crumbles away
/// without adding to the party's attack. Deleting it first saves it.
/// </summary>
public class EnemyAttackWeak : EnemyAttack
{
	public class weakInfo
	{
		public int uid = -1;
		public int turn = 1;
		public int enemy_guid;

		public weakInfo()
		{
		}

		public weakInfo(EnemyAttackWeak.weakInfo info)
		{
			uid = info.uid;
			turn = info.turn;
			enemy_guid = info.enemy_guid;
		}
	}

	public List<weakInfo> weakList = new List<weakInfo>();

	private LazyLoadedGameObject pfEffect;
	private int weakTurn = 1;
	private int px;
	private int py;

	public EnemyAttackWeak()
	{
		pfEffect = new LazyLoadedGameObject("INGame/Gem_Weak");
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// A zero or negative param falls back to 1, so a marked gem always lasts at least one
		// phase.
		weakTurn = param > 0 ? param : 1;
	}

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		BlockObject block = getBlock(x, y);
		// Only normal blocks are taken, and a gem that is already marked keeps its running
		// countdown instead of being reset.
		if(!block.IsNormal() || weakList.Exists(w => w.uid == block.uid))
		{
			return;
		}
		weakInfo info = new weakInfo();
		info.uid = block.uid;
		info.turn = weakTurn;
		info.enemy_guid = enemy_guid;
		weakList.Add(info);
		setEffect(block);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_weak", true);
	}

	public override bool UpdateFieldAfter()
	{
		// b_done is set here and cleared only by EndField, so later calls in the same pass do
		// nothing.
		if(b_done)
		{
			return false;
		}
		b_done = true;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		// The loop walks backwards so that RemoveAt does not skip the next entry. For example, a
		// gem set with turn 2 drops to 1 on the first pass and stays. On the second pass it
		// reaches 0 and is broken.
		for(int i = weakList.Count - 1; i >= 0; i--)
		{
			weakInfo info = weakList[i];
			if(!field.GemManager.FindBlock(ref px, ref py, info.uid))
			{
				weakList.RemoveAt(i);
				continue;
			}
			if(--info.turn > 0)
			{
				continue;
			}
			weakList.RemoveAt(i);
			getBlock(px, py).RemoveEffect(this, true);
			field.GemManager.BreakGem(px, py, true);
			field.GemManager.ReleaseBlockObject(px, py);
		}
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
		releaseBlock(weakList, w => w.uid, x, y);
	}

	public override void Restore()
	{
		// Entries whose block is no longer found keep no effect here. The next UpdateFieldAfter
		// removes them.
		foreach(weakInfo info in weakList)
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
