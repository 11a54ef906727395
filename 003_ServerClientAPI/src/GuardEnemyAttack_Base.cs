/*
 * A guard check: Invoke(int) returns 1 when param equals guardAttackType as an int, and 0
 * otherwise. Subclasses choose the type (the base uses NONE), and Overlap sums the rates.
 */
using UnityEngine;

public class GuardEnemyAttack_Base : OverDiveSkillData
{
	public GuardEnemyAttack_Base()
	{
	}

	protected virtual EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get { return EnemyAttackManager.ATTACK_TYPE.NONE; }
	}

	public override int Invoke(int param)
	{
		return param == (int)this.guardAttackType ? 1 : 0;
	}

	public override void Overlap(OverDiveSkillData overlap)
	{
		this.skill_rate += overlap.skill_rate;
	}
}
