/*
 * Rolls a percentage chance and, on success, queues a fixed-damage attack made on behalf of one
 * diver, as timed entries registered with the over-dive skill manager. Invoke queues up to three
 * entries: an optional lead-in wait, the attack coroutine and a trailing wait. Their sort keys are
 * offset by the diver's slot, so each diver's entries stay grouped together. The coroutine flashes
 * the diver's face icon, pauses, and then damages either one random living enemy or every living
 * enemy, depending on type. targetDiverIndex is set in Clone, so each cloned copy attacks for the
 * diver it was cloned for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DirectAttack_FixedValue_Base : OverDiveSkillData, IOverDiveSkillForDiver
{
	public int targetDiverIndex
	{
		get;
		set;
	}

	public virtual DirectAttack_FixedValue_Base.STATUS_TYPE type
	{
		get
		{
			return DirectAttack_FixedValue_Base.STATUS_TYPE.ONE;
		}
	}

	public override int hashCode
	{
		get
		{
			// Includes type and targetDiverIndex, so copies of the same skill for different
			// divers, or of ONE and ALL variants, hash differently.
			return (this.prog_id.GetHashCode() + this.skill_rate.GetHashCode() + this.type.GetHashCode() + this.targetDiverIndex.GetHashCode()).GetHashCode();
		}
	}

	public override OverDiveSkillData Clone(int diverIndex)
	{
		DirectAttack_FixedValue_Base clone = base.Clone(diverIndex) as DirectAttack_FixedValue_Base;
		clone.targetDiverIndex = diverIndex;
		return clone;
	}

	public override void Overlap(OverDiveSkillData overlap)
	{
		// The overlapping skill's parameter replaces this one outright, so stacking does not add
		// damage.
		this.skill_parameter = overlap.skill_parameter;
	}

	public override int Invoke(int param)
	{
		// The integer Range excludes its upper bound, so the roll is 0 to 99. A skill_rate of 30
		// fires on rolls 0 to 29, which is 30 percent. A rate of 100 always fires and 0 never
		// does.
		int activeRate = UnityEngine.Random.Range(0, 100);
		if (activeRate < this.skill_rate)
		{
			// Gives each diver its own band of five sort keys; diver 2 uses 11, 12 and 13.
			int sortBase = this.targetDiverIndex * 5;
			// Only a param of 0 adds the one-second lead-in wait; any other value skips it.
			if (param == 0)
			{
				OverDiveSkillEffectData waitBefore = OverDiveSkillEffectData.Wait(this.skill_action, 1f, 1 + sortBase);
				SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(waitBefore);
			}
			DiverObject diver = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(this.targetDiverIndex);
			OverDiveSkillEffectData effect = new OverDiveSkillEffectData(this.skill_action, this.InvokeEffect(diver), -1);
			effect.sort = 2 + sortBase;
			SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(effect);
			OverDiveSkillEffectData waitAfter = OverDiveSkillEffectData.Wait(this.skill_action, 0.6f, 3 + sortBase);
			SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(waitAfter);
		}
		// Returns 1 whether or not the roll succeeded.
		return 1;
	}

	private IEnumerator InvokeEffect(DiverObject diver)
	{
		FaceIconObject component = diver.GetFaceIconObject().GetComponent<FaceIconObject>();
		component.OnODSkill();
		// The pause lets the face icon reaction play before any damage lands.
		yield return new WaitForSeconds(0.2f);
		switch (this.type)
		{
		case DirectAttack_FixedValue_Base.STATUS_TYPE.ONE:
		{
			// TakeRandom returns null when no enemy is alive, and the check below then skips the
			// attack.
			EnemyObject target_enemy_ = this.TakeRandom<EnemyObject>(this.GetAlivedEnemys());
			if (null != target_enemy_)
			{
				int index = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyIndex(target_enemy_.GUID);
				SingletonMonoBehaviour<EnemyManager>.Instance.SetHitDamageStart(index, this.skill_parameter, EnemyManager.DamageInfo.EFFECT_KIND.NORMAL, ELEMENT.MULTI, ATTACK_TYPE.NORMAL);
				Vector3 enemyTargetPos = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyTargetPos(index);
				SingletonMonoBehaviour<GameFieldObject>.Instance.attackEnemyDelegate(index, enemyTargetPos, this.skill_parameter, index, this.targetDiverIndex);
			}
			break;
		}
		case DirectAttack_FixedValue_Base.STATUS_TYPE.ALL:
		{
			// Every living index is hit with EFFECT_KIND.ALL; an empty list deals no damage.
			List<int> alive_list = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyAliveList();
			foreach (int index2 in alive_list)
			{
				SingletonMonoBehaviour<EnemyManager>.Instance.SetHitDamageStart(index2, this.skill_parameter, EnemyManager.DamageInfo.EFFECT_KIND.ALL, ELEMENT.MULTI, ATTACK_TYPE.NORMAL);
				Vector3 enemyTargetPos2 = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyTargetPos(index2);
				SingletonMonoBehaviour<GameFieldObject>.Instance.attackEnemyDelegate(index2, enemyTargetPos2, this.skill_parameter, index2, this.targetDiverIndex);
			}
			break;
		}
		}
		yield return null;
	}

	private T TakeRandom<T>(IEnumerable<T> list)
	{
		// Ordering by a fresh Guid shuffles the sequence; FirstOrDefault yields default, which is
		// null for reference types, when it is empty.
		return (from i in list
		orderby Guid.NewGuid()
		select i).FirstOrDefault<T>();
	}

	private List<EnemyObject> GetAlivedEnemys()
	{
		return (from i in SingletonMonoBehaviour<EnemyManager>.Instance.enemy_list
		where !i.isDeath()
		select i).ToList<EnemyObject>();
	}

	/// <summary>
	/// ONE hits a single random living enemy, and ALL hits every living enemy.
	/// </summary>
	public enum STATUS_TYPE
	{
		ONE,
		ALL
	}
}
