/*
 * On a successful percentage roll, queues one game-start effect per diver. Each effect adds
 * skill_parameter to that diver's skill gauge, attaches the charge-up effect to its face icon and
 * plays the charge sound. A two-second wait is then queued after all the charges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DiverSkillCharge_All : DiverSkillCharge_Base
{
	public override void Invoke()
	{
		// The roll is 0 to 99, so a skill_rate of 40 fires 40 percent of the time.
		int activeRate = UnityEngine.Random.Range(0, 100);
		if (activeRate < this.skill_rate)
		{
			List<DiverObject> divers = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers();
			foreach (DiverObject diver in divers)
			{
				OverDiveSkillEffectData effect = new OverDiveSkillEffectData(OverDiveSkillTiming.GameStart, this.InvokeEffect(diver), -1);
				// Every charge entry shares sort 5 and the wait uses 6, so the wait runs after all
				// charges.
				effect.sort = 5;
				SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(effect);
			}
			OverDiveSkillEffectData wait = OverDiveSkillEffectData.Wait(OverDiveSkillTiming.GameStart, 2f, 6);
			SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(wait);
		}
	}

	private IEnumerator InvokeEffect(DiverObject diver)
	{
		diver.AddSkillGauge(this.skill_parameter);
		NGUITools.AddChild(diver.GetFaceIconObject(), this.effectChargeUp);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("goddess_charge", true);
		yield return null;
	}
}
