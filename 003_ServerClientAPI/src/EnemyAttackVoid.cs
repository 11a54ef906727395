/*
 * Voids cells by their coordinates, not by gem uid, so the void stays put while gems move through
 * it. Each voided cell has a turn count and an effect object, tracked in a dictionary keyed by the
 * record itself. The count drops in UpdateFieldAfter, once per enemy phase, and a cell is freed
 * when its count reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 虚無
/// Turns cells void for a number of turns. Gems in a void cell still chain but add nothing to the
/// attack (EnemyAttackManager.IsVoidField).
/// </summary>
public class EnemyAttackVoid : EnemyAttack
{
	public class voidInfo
	{
		public int x;
		public int y;
		public int turn = 1;
		public int enemy_guid;

		public voidInfo()
		{
		}

		public voidInfo(EnemyAttackVoid.voidInfo info)
		{
			x = info.x;
			y = info.y;
			turn = info.turn;
			enemy_guid = info.enemy_guid;
		}
	}

	public List<voidInfo> voidList = new List<voidInfo>();

	private LazyLoadedGameObject pfEffect;
	/// <summary>
	/// Keyed by the voidInfo instance, so an effect is found only through the same record that made
	/// it.
	/// </summary>
	private Dictionary<voidInfo, GameObject> effects = new Dictionary<voidInfo, GameObject>();
	private int voidTurn = 1;

	public EnemyAttackVoid()
	{
		pfEffect = new LazyLoadedGameObject("INGame/FX_Void");
	}

	public bool IsVoid(int x, int y)
	{
		return voidList.Exists(v => v.x == x && v.y == y);
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		voidTurn = param > 0 ? param : 1;
	}

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		// Hitting a cell that is already void only restarts its count; no second effect is made.
		voidInfo info = voidList.Find(v => v.x == x && v.y == y);
		if(info != null)
		{
			// A cell hit again starts its count over.
			info.turn = voidTurn;
			return;
		}
		info = new voidInfo();
		info.x = x;
		info.y = y;
		info.turn = voidTurn;
		info.enemy_guid = enemy_guid;
		voidList.Add(info);
		createEffect(info);
		// The sound plays once for each newly voided cell.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_void", true);
	}

	/// <summary>
	/// Counts the cells down once a phase, after the enemies acted.
	/// </summary>
	public override bool UpdateFieldAfter()
	{
		if(b_done)
		{
			return false;
		}
		b_done = true;
		for(int i = voidList.Count - 1; i >= 0; i--)
		{
			// With a count of 2 the cell stays void through one phase and is freed in the second.
			if(--voidList[i].turn <= 0)
			{
				removeEffect(voidList[i]);
				voidList.RemoveAt(i);
			}
		}
		return false;
	}

	public override void EndField()
	{
		b_done = false;
	}

	public override void Cancel(int num)
	{
		if(num == 0 || voidList.Count < num)
		{
			num = voidList.Count;
		}
		for(; num > 0; num--)
		{
			voidInfo info = voidList[Random.Range(0, voidList.Count)];
			removeEffect(info);
			voidList.Remove(info);
		}
	}

	public override void Restore()
	{
		foreach(voidInfo info in voidList)
		{
			// Old effects are removed before new ones are made, so a cell never shows two.
			removeEffect(info);
			createEffect(info);
		}
	}

	private void createEffect(voidInfo info)
	{
		GameObject obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect);
		obj.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(info.x, info.y);
		effects[info] = obj;
	}

	private void removeEffect(voidInfo info)
	{
		GameObject obj;
		if(effects.TryGetValue(info, out obj))
		{
			// The effect object may already be destroyed; the dictionary entry is removed either
			// way.
			if(obj != null)
			{
				Object.Destroy(obj);
			}
			effects.Remove(info);
		}
	}
}
