/*
 * Charges one diver's skill gauge by skill_parameter on a successful percentage roll. It shows the
 * charge-up effect on that diver's face icon and plays the sound at once, rather than through the
 * effect queue. Clone records the diver index the copy acts for, and hashCode includes it.
 */
using System;
using UnityEngine;

public class DiverSkillCharge_Single : DiverSkillCharge_Base, IOverDiveSkillForDiver
{
	public int targetDiverIndex
	{
		get;
		set;
	}

	public override int hashCode
	{
		get
		{
			return (this.prog_id.GetHashCode() + this.skill_rate.GetHashCode() + this.targetDiverIndex.GetHashCode()).GetHashCode();
		}
	}

	public override OverDiveSkillData Clone(int diverIndex)
	{
		DiverSkillCharge_Single clone = base.Clone(diverIndex) as DiverSkillCharge_Single;
		clone.targetDiverIndex = diverIndex;
		return clone;
	}

	public override void Invoke()
	{
		int activeRate = UnityEngine.Random.Range(0, 100);
		// Also requires EnemyWaveCountDisp above zero, so nothing happens while that count is 0.
		if (activeRate < this.skill_rate && SingletonMonoBehaviour<EnemyManager>.Instance.EnemyWaveCountDisp > 0)
		{
			DiverObject diverObject = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(this.targetDiverIndex);
			diverObject.AddSkillGauge(this.skill_parameter);
			GameObject faceIconObject = diverObject.GetFaceIconObject();
			NGUITools.AddChild(faceIconObject, this.effectChargeUp);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("goddess_charge", true);
		}
	}
}
