/*
 * Activates the GemLock field buff with param as its turn value, passing the element and the
 * tgt_count, tgt_count_max and turn values from param_str, the last as the lock level.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class EnemyAttackGemLock : EnemyAttack
{
	public EnemyAttackGemLock()
	{
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		this.turn = param;
		this.element = elem;
		this.count = StringParser.String2Int(StringParser.Parse(param_str, "tgt_count"));
		this.countMax = StringParser.String2Int(StringParser.Parse(param_str, "tgt_count_max"));
		this.lockLevel = StringParser.String2Int(StringParser.Parse(param_str, "turn"));
	}

	public override void SetEnemyAttackStart()
	{
		FieldBuff.GetInstance<GemLock>().BuffActivate(this.turn, (GemLock i) => {
			// buff
			i.TargetCount = this.count;
			i.TargetElement = this.element;
			i.LockLevel = this.lockLevel;
			i.TargetCountMax = this.countMax;
		});
	}

	private int turn;
	private ELEMENT element;
	private int count;
	private int countMax;
	/// <summary>
	/// SetEnemyAttackParam always overwrites this, so the initial 1 applies only if the start runs
	/// without it.
	/// </summary>
	private int lockLevel = 1;
}
