/*
 * Scales attack, heal and life by element according to skillData.type. Most types compare the
 * queried element with skillData.elems on every query and return either skillData.rate or 1.
 * ELEMENT_ALL instead sets one of three cached rates in CallOnLoad from the current party, and its
 * queries just return the cache, so CallOnLoad must run before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ElementRate : RateUpSkill
{
    /// <summary>
    /// These are the ELEMENT_ALL caches, and each stays 1 unless DiverElementAllRate sets it.
    /// </summary>
    private float atkRate = 1f;

    private float healRate = 1f;

    private float lifeRate = 1f;

    protected override void CallOnLoad(int index)
    {
        // Only ELEMENT_ALL does any load-time work.
        switch (skillData.type)
        {
            case LeaderSkill.LeaderSkillType.ELEMENT_ALL:
                DiverElementAllRate();
                break;
        }
    }

    protected override float AtkRate(ELEMENT elem, DiverObject diver)
    {
        switch (skillData.type)
        {
            // Single-element types compare only elems[0], while two-element types accept any entry
            // in elems.
            case LeaderSkill.LeaderSkillType.ELEMENT_ALL:
                return atkRate;
            case LeaderSkill.LeaderSkillType.ELEMENT_N:
            case LeaderSkill.LeaderSkillType.BOOST_N:
            case LeaderSkill.LeaderSkillType.ELEMENT_ATK_HEAL:
                return BaseElementRate(elem);
            case LeaderSkill.LeaderSkillType.ELEMENT2_ATK_N:
            case LeaderSkill.LeaderSkillType.ELEMENT2_ATK_LIFE_N:
            case LeaderSkill.LeaderSkillType.ELEMENT2_ATK_HEAL_N:
                return BaseMultiElementRate(elem);
            default:
                return 1f;
        }
    }

    protected override float HealRate(ELEMENT elem, ELEMENT elemSub, DiverObject diver)
    {
        switch (skillData.type)
        {
            case LeaderSkill.LeaderSkillType.ELEMENT_ALL:
                return healRate;
            // Heal uses the two-argument overloads, which also accept a match on the sub-element.
            case LeaderSkill.LeaderSkillType.ELEMENT_ATK_HEAL:
            case LeaderSkill.LeaderSkillType.ELEMENT_LIFE_HEAL:
            case LeaderSkill.LeaderSkillType.HEAL_N:
                return BaseElementRate(elem, elemSub);
            case LeaderSkill.LeaderSkillType.ELEMENT2_HEAL_N:
            case LeaderSkill.LeaderSkillType.ELEMENT2_ATK_HEAL_N:
            case LeaderSkill.LeaderSkillType.ELEMENT2_HEAL_LIFE_N:
                return BaseMultiElementRate(elem, elemSub);
            default:
                return 1f;
        }
    }

    protected override float LifeRate(ELEMENT elem, ELEMENT elemSub, DiverObject diver)
    {
        switch (skillData.type)
        {
            case LeaderSkill.LeaderSkillType.ELEMENT_ALL:
                return lifeRate;
            // BOOST_N appears here and in AtkRate, so it raises both life and attack.
            case LeaderSkill.LeaderSkillType.LIFE_N:
            case LeaderSkill.LeaderSkillType.BOOST_N:
            case LeaderSkill.LeaderSkillType.ELEMENT_LIFE_HEAL:
                return BaseElementRate(elem, elemSub);
            case LeaderSkill.LeaderSkillType.ELEMENT2_LIFE_N:
            case LeaderSkill.LeaderSkillType.ELEMENT2_ATK_LIFE_N:
            case LeaderSkill.LeaderSkillType.ELEMENT2_HEAL_LIFE_N:
                return BaseMultiElementRate(elem, elemSub);
            default:
                return 1f;
        }
    }

    /// <summary>
    /// Checks the main and sub element against every entry, with ANY as a wildcard. For example,
    /// elems {RED} with elem BLUE and sub RED returns skillData.rate.
    /// </summary>
    private float BaseElementRate(ELEMENT elem, ELEMENT elemSub)
    {
        var rate = 1f;
        if (skillData.elems.Contains(elem) || skillData.elems.Contains(elemSub) || skillData.elems.Contains(ELEMENT.ANY))
        {
            rate *= skillData.rate;
        }

        return rate;
    }

    /// <summary>
    /// Requires elems to be non-empty. Only the first entry counts, and ANY there matches every
    /// element.
    /// </summary>
    private float BaseElementRate(ELEMENT elem)
    {
        var rate = 1f;
        if (skillData.elems[0] == elem || skillData.elems[0] == ELEMENT.ANY)
        {
            rate *= skillData.rate;
        }

        return rate;
    }

    /// <summary>
    /// Unlike BaseElementRate, this overload does not treat ANY as a wildcard.
    /// </summary>
    private float BaseMultiElementRate(ELEMENT elem)
    {
        if (skillData.elems.Contains(elem))
        {
            return skillData.rate;
        }

        return 1f;
    }

    private float BaseMultiElementRate(ELEMENT elem, ELEMENT elemSub)
    {
        if (skillData.elems.Contains(elem) || skillData.elems.Contains(elemSub))
        {
            return skillData.rate;
        }

        return 1f;
    }

    /// <summary>
    /// Counts own divers only, skipping FRIEND and GUEST.
    /// </summary>
    private void DiverElementAllRate()
    {
        List<ELEMENT> list = new List<ELEMENT>();
        DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
        List<DiverObject> list3 = new List<DiverObject>();
        for (int j = 0; j < diver_manager.GetDiverNum(); j++)
        {
            DiverObject diverObject = diver_manager.Diver(j);
            if (diverObject.Type != DiverObject.TYPE.FRIEND && diverObject.Type != DiverObject.TYPE.GUEST)
            {
                list3.Add(diverObject);
                list.Add(diverObject.Element);
            }
        }

        // Requires at least four own divers, each with a different element.
        if (list3.Count < 4)
        {
            return;
        }

        // Sorting puts equal elements side by side, so comparing neighbours finds any duplicate.
        // RED, BLUE, RED sorts with both REDs adjacent, and the method returns.
        list.Sort();
        for (int i = 0; i < list.Count() - 1; i++)
        {
            if (list[i] == list[i + 1])
            {
                return;
            }
        }

        // num picks which cache to set: 0 for attack, 1 for heal, 2 for life. Any other value sets
        // none.
        switch (skillData.num)
        {
            case 0:
                atkRate = skillData.rate;
                break;
            case 1:
                healRate = skillData.rate;
                break;
            case 2:
                lifeRate = skillData.rate;
                break;
        }
    }
}
