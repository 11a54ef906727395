/*
 * Life is scaled to greater_rate percent, floored at 0.01, so 50 gives 0.5 and 0 gives 0.01.
 * Attack is scaled by skillData.rate.
 */
using UnityEngine;

public class Sacrifice : RateUpSkill
{
    protected override float LifeRate(DiverObject.DIVER_TYPE type, DiverObject diver)
    {
        return Mathf.Max(0.01f, skillData.greater_rate / 100f);
    }

    protected override float AtkRate(DiverObject.DIVER_TYPE type, DiverObject diver)
    {
        return skillData.rate;
    }
}
