/*
 * Attack is skillData.rate times the number of party divers whose element is in elems, but never
 * below 1. For example, rate 0.5 with three matches gives 1.5.
 */
using System.Linq;
using UnityEngine;

public class PartyElement : RateUpSkill
{
    protected override float AtkRate(ELEMENT elem, DiverObject diver = null)
    {
        var divers = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers();
        var num = divers.Count(d => skillData.elems.Contains(d.Element));
        return Mathf.Max(1f, skillData.rate * num);
    }
}
