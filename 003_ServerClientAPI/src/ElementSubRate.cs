/*
 * Applies the first generic parameter's rate when the diver's sub-element is among its Colors and
 * its statusType matches the queried stat. Otherwise it falls back to the base rate of 1.
 */
using System.Linq;

public class ElementSubRate : RateUpSkill
{
    private GenericParam param;

    private bool SkillInvokeCondition(DiverObject diver, DiverObject.STATUS_TYPE type)
    {
        if (param != null && param.Colors.Contains(diver.ElementSub) && param.statusType == type)
        {
            return true;
        }

        return false;
    }

    protected override void CallOnLoad(int index)
    {
        base.CallOnLoad(index);
        // Must run before rate queries. With no generic parameters, param stays null and every
        // query falls back to the base.
        param = skillData.genericParam.FirstOrDefault();
    }

    protected override float AtkRate(ELEMENT elem, DiverObject diver = null)
    {
        return SkillInvokeCondition(diver, DiverObject.STATUS_TYPE.ATTACK) ? param.rate : base.AtkRate(elem, diver);
    }

    protected override float HealRate(ELEMENT elem, ELEMENT elemSub, DiverObject diver = null)
    {
        return SkillInvokeCondition(diver, DiverObject.STATUS_TYPE.HEAL)
            ? param.rate
            : base.HealRate(elem, elemSub, null);
    }

    protected override float LifeRate(ELEMENT elem, ELEMENT elemSub, DiverObject diver = null)
    {
        return SkillInvokeCondition(diver, DiverObject.STATUS_TYPE.LIFE)
            ? param.rate
            : base.LifeRate(elem, elemSub, null);
    }
}
