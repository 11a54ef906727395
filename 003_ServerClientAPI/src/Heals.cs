/*
 * Two overdive heal skills for the diver team: one heals a fixed amount, the other a percentage of
 * max HP. Invoke rolls against skill_rate and, on success, queues a one-second wait (sort 9)
 * followed by the heal action (sort 10) with the overdive skill manager, which performs the heal
 * later. Overlap adds another instance's parameter to this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Heal_FixedValue : OverDiveSkillData
{
    public override void Overlap(OverDiveSkillData overlap)
    {
        // Stacking sums amounts: fixed heals of 100 and 50 become one heal of 150.
        skill_parameter += overlap.skill_parameter;
    }

    public override int hashCode
    {
        get
        {
            // skill_parameter is left out, so instances differing only in amount hash alike.
            return (prog_id.GetHashCode() + skill_action.GetHashCode() + skill_rate.GetHashCode()).GetHashCode();
        }
    }

    public override void Invoke()
    {
        // No heal is queued once the team's HP is at or below zero.
        if (SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint <= CheckedLong.Zero) { return; }

        // Range(0, 100) on ints gives 0 to 99, so skill_rate 30 succeeds 30% of the time and 100
        // or more always succeeds.
        var rnd = UnityEngine.Random.Range(0, 100);
        if (rnd < skill_rate)
        {
            var waitInfo = OverDiveSkillEffectData.Wait(skill_action, 1f, 9);
            SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(waitInfo);

            var info = new OverDiveSkillEffectData(skill_action, InvokeEffect(), -1);
            info.sort = 10;
            SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(info);
        }
    }

    private IEnumerator InvokeEffect()
    {
        SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint(skill_parameter, false);
        yield return null;
    }
}
//============================================
public class Heal_PercentageValue : OverDiveSkillData
{
    public override void Overlap(OverDiveSkillData overlap)
    {
        skill_parameter += overlap.skill_parameter;
    }

    public override int hashCode
    {
        get
        {
            return (prog_id.GetHashCode() + skill_action.GetHashCode() + skill_rate.GetHashCode()).GetHashCode();
        }
    }

    public override void Invoke()
    {
        if (SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint <= CheckedLong.Zero) { return; }

        var rnd = UnityEngine.Random.Range(0, 100);
        if (rnd < skill_rate)
        {
            var waitInfo = OverDiveSkillEffectData.Wait(skill_action, 1f, 9);
            SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(waitInfo);

            var info = new OverDiveSkillEffectData(skill_action, InvokeEffect(), -1);
            info.sort = 10;
            SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(info);
        }
    }

    private IEnumerator InvokeEffect()
    {
        var maxHP = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.MaxHitpoint;
        // The cast truncates toward zero: max HP 2000 with parameter 25 heals 500.
        var v = (int)(maxHP * (skill_parameter / 100f));
        SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint(v, false);
        yield return null;
    }
}
