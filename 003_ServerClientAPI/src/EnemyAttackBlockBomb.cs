/*
 * Keeps one bomb record per gem, keyed by the gem's uid, so a bomb follows its gem as the board
 * shifts. SetEnemyAttackParam sets the turn count and element, SetEnemyAttackStart re-arms the
 * placing sound, and each SetEnemyAttack call adds one bomb with the enemy's power. UpdateField
 * runs once per enemy phase (b_done, cleared by EndField), counts every bomb down and hands bombs
 * at zero to explode. explode is virtual, so a subclass can widen the blast. px and py are shared
 * scratch cells written by each FindBlock lookup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ブロック爆弾
/// A bomb rides on a gem with a turn count. Each enemy phase counts it down; at zero it blows up
/// and hits the party with the power of the enemy that set it. Deleting the gem first defuses it.
/// </summary>
public class EnemyAttackBlockBomb : EnemyAttack
{
	/// <summary>
	/// One bomb: the uid of the gem it sits on, the phases left, and the hit it deals.
	/// </summary>
	public class bombInfo
	{
		public int uid = -1;
		public int turn = 3;
		public int power;
		public ELEMENT element = ELEMENT.NONE;
		public int enemy_guid;

		public bombInfo()
		{
		}

		public bombInfo(EnemyAttackBlockBomb.bombInfo info)
		{
			uid = info.uid;
			turn = info.turn;
			power = info.power;
			element = info.element;
			enemy_guid = info.enemy_guid;
		}
	}

	public List<bombInfo> bombList = new List<bombInfo>();

	protected LazyLoadedGameObject pfEffect;
	protected string seExplosion = "ene_bomb";
	/// <summary>
	/// Set by SetEnemyAttackParam and read by every SetEnemyAttack until the next parameter call.
	/// </summary>
	private int bombTurn = 3;
	private ELEMENT bombElement = ELEMENT.NONE;
	/// <summary>
	/// Keeps the placing sound to one play per attack, however many cells it covers.
	/// </summary>
	private bool se_set = false;
	private int px;
	private int py;

	public EnemyAttackBlockBomb()
	{
		pfEffect = new LazyLoadedGameObject("INGame/Gem_Bomb");
	}

	public bool IsBomb(BlockObject block)
	{
		return bombList.Exists(b => b.uid == block.uid);
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// The power slot carries the turns before the blast; at least one.
		bombTurn = param > 0 ? param : 1;
		// ELEMENT.NONE here makes each bomb take its own enemy's element instead.
		bombElement = elem;
	}

	public override void SetEnemyAttackStart()
	{
		se_set = false;
	}

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		BlockObject block = getBlock(x, y);
		// Empty, blockless, item and locked cells take no bomb, and neither does a gem that
		// already has one.
		if(block.Test(BlockObject.BLOCK_STATUS.BLOCK_NONE | BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK | BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK)
			|| IsBomb(block))
		{
			return;
		}

		bombInfo info = new bombInfo();
		info.uid = block.uid;
		info.turn = bombTurn;
		info.enemy_guid = enemy_guid;
		// Power is fixed when the bomb is set; later changes to the enemy do not reach it.
		info.power = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyPower(enemy_guid);
		info.element = (bombElement != ELEMENT.NONE) ? bombElement : SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement(enemy_guid);
		bombList.Add(info);

		setEffect(block, info);
		if(!se_set)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_bomb_set", true);
			se_set = true;
		}
	}

	/// <summary>
	/// A negative turn shortens every fuse: turn 1 plus -2 gives -1, and the next UpdateField takes
	/// it to -2, which is not above zero, so it explodes.
	/// </summary>
	public override void AddTurn(int turn)
	{
		foreach(bombInfo info in bombList)
		{
			info.turn += turn;
			updateLabel(info);
		}
	}

	/// <summary>
	/// Counts every bomb down once a phase; bombs reaching zero blow up.
	/// </summary>
	public override bool UpdateField()
	{
		if(b_done)
		{
			return false;
		}
		b_done = true;

		bool ret = false;
		// Walks backwards so RemoveAt does not skip the next entry.
		for(int i = bombList.Count - 1; i >= 0; i--)
		{
			bombInfo info = bombList[i];
			// A bomb whose gem is no longer found is dropped without exploding.
			if(!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, info.uid))
			{
				bombList.RemoveAt(i);
				continue;
			}
			// With turn 3 the label reads 2, then 1, and the bomb explodes in the third phase.
			--info.turn;
			if(0 < info.turn)
			{
				updateLabel(info);
				continue;
			}
			bombList.RemoveAt(i);
			getBlock(px, py).RemoveEffect(this, true);
			explode(px, py, info);
			// Every bomb that explodes in the phase shares a single explosion sound.
			ret = true;
		}
		if(ret)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(seExplosion, true);
		}
		return ret;
	}

	/// <summary>
	/// The bomb's gem becomes an attack block on the party.
	/// </summary>
	protected virtual void explode(int x, int y, bombInfo info)
	{
		setAttackBlock(getBlock(x, y), info);
	}

	protected void setAttackBlock(BlockObject block, bombInfo info)
	{
		// Skips cells already flagged as attack blocks, so overlapping blasts add a cell to
		// enemyAttackBlockselList only once.
		if(block.Test(BlockObject.BLOCK_STATUS.BLOCK_NONE | BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK)
			|| block.Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK))
		{
			return;
		}
		block.Set(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK);
		block.enemy_guid = info.enemy_guid;
		block.enemy_power = info.power;
		block.enemy_element = info.element;
		SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(block);
	}

	public override void EndField()
	{
		b_done = false;
	}

	/// <summary>
	/// A deleted gem takes its bomb with it.
	/// </summary>
	public override void CheckBlockDelete(int x, int y)
	{
		ReleaseAttackBlock(x, y);
	}

	public override void ReleaseAttackBlock(int x, int y)
	{
		releaseBlock(bombList, b => b.uid, x, y);
	}

	public override void Cancel(int num)
	{
		// Zero or more than are left means all of them: with 5 bombs, Cancel(7) removes 5.
		if(num == 0 || bombList.Count < num)
		{
			num = bombList.Count;
		}
		for(; num > 0; num--)
		{
			// A bomb whose gem is gone is still removed, just without an effect to take off.
			bombInfo info = bombList[Random.Range(0, bombList.Count)];
			if(SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, info.uid))
			{
				getBlock(px, py).RemoveEffect(this, true);
			}
			bombList.Remove(info);
		}
	}

	public override void Restore()
	{
		foreach(bombInfo info in bombList)
		{
			// Old effects are removed before new ones are made, so a cell never carries two.
			if(SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, info.uid))
			{
				BlockObject block = getBlock(px, py);
				block.RemoveEffect(this, true);
				setEffect(block, info);
			}
		}
	}

	private void setEffect(BlockObject block, bombInfo info)
	{
		GameObject obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect);
		obj.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(block.GetX(), block.GetY());
		block.SetEffect(this, obj, false);
		updateLabel(info);
	}

	private void updateLabel(bombInfo info)
	{
		if(!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, info.uid))
		{
			return;
		}
		GameObject obj = getBlock(px, py).GetEffect(this);
		if(obj == null)
		{
			return;
		}
		// The prefab's child named "Label" shows the turns; without it or its UILabel the text is
		// left alone.
		Transform label = obj.transform.Find("Label");
		if(label != null && label.GetComponent<UILabel>() != null)
		{
			label.GetComponent<UILabel>().text = info.turn.ToString();
		}
	}
}
