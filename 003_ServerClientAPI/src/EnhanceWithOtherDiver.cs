/*
 * Multiplies the attack rate by the rate of each generic parameter whose num equals the DiverID of
 * a party diver.
 */
using System;
using System.Linq;

public class EnhanceWithOtherDiver : RateUpSkill
{
    private System.Collections.Generic.IEnumerable<int> diversID;

    protected override void CallOnLoad(int index)
    {
        // The query is lazy and is enumerated again on every Contains call.
        diversID = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers().Select(d => d.DiverID)
            .Distinct();
    }

    protected override float AtkRate(DiverObject.DIVER_TYPE type, DiverObject diver)
    {
        float atkRate = 1f;

        // Matches multiply, so rates 1.5 and 2 give 3.
        foreach (var param in skillData.genericParam)
        {
            if (diversID.Contains(param.num))
            {
                atkRate *= param.rate;
            }
        }

        return atkRate;
    }
}
