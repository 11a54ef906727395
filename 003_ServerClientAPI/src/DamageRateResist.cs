/*
 * On load, raises GameSystem.DamageRateResist to this skill's rate when higher, so stacked skills
 * keep only the largest rate.
 */
using UnityEngine;

/// <summary>
/// ダメージ減少
/// </summary>
public class DamageRateResist : LeaderSkill {

	public DamageRateResist() {

	}

    protected override void CallOnLoad(int index)
    {
        SingletonMonoBehaviour<GameSystem>.Instance.DamageRateResist = Mathf.Max( skillData.rate, SingletonMonoBehaviour<GameSystem>.Instance.DamageRateResist );
    }
}
