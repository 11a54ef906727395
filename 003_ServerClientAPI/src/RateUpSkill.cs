/// <summary>
/// Base for multiplicative leader-skill modifiers. Each static query walks Skills, skips any that
/// are not RateUpSkill, and multiplies together each one's element-based and diver-type-based rate.
/// Subclasses override only the virtual overloads they need, and the rest return 1. For example,
/// one skill giving 1.5 by element and 2 by type plus another giving 1.2 yields 1.5 × 2 × 1.2 =
/// 3.6, and an empty Skills yields 1. Only the life and heal element overloads receive subElem, and
/// these static queries never call GuardRate.
/// </summary>
public abstract class RateUpSkill : LeaderSkill
{
    public static float LifeRate(ELEMENT elem, ELEMENT subElem, DiverObject.DIVER_TYPE type, DiverObject diver = null)
    {
        float rate = 1f;
        foreach (LeaderSkill skill in Skills)
        {
            RateUpSkill rateUpSkill = skill as RateUpSkill;
            if (rateUpSkill != null)
            {
                rate *= rateUpSkill.LifeRate(elem, subElem, diver) * rateUpSkill.LifeRate(type, diver);
            }
        }

        return rate;
    }

    public static float HealRate(ELEMENT elem, ELEMENT subElem, DiverObject.DIVER_TYPE type, DiverObject diver = null)
    {
        float rate = 1f;
        foreach (LeaderSkill skill in Skills)
        {
            RateUpSkill rateUpSkill = skill as RateUpSkill;
            if (rateUpSkill != null)
            {
                rate *= rateUpSkill.HealRate(elem, subElem, diver) * rateUpSkill.HealRate(type, diver);
            }
        }

        return rate;
    }

    public static float AtkRate(ELEMENT elem, DiverObject.DIVER_TYPE type, DiverObject diver = null)
    {
        float rate = 1f;
        foreach (LeaderSkill skill in Skills)
        {
            RateUpSkill rateUpSkill = skill as RateUpSkill;
            if (rateUpSkill != null)
            {
                rate *= rateUpSkill.AtkRate(elem, diver) * rateUpSkill.AtkRate(type, diver);
            }
        }

        return rate;
    }

    protected virtual float LifeRate(ELEMENT elem, ELEMENT elemSub, DiverObject diver = null)
    {
        return 1f;
    }

    protected virtual float LifeRate(DiverObject.DIVER_TYPE type, DiverObject diver = null)
    {
        return 1f;
    }

    protected virtual float HealRate(ELEMENT elem, ELEMENT elemSub, DiverObject diver = null)
    {
        return 1f;
    }

    protected virtual float HealRate(DiverObject.DIVER_TYPE type, DiverObject diver = null)
    {
        return 1f;
    }

    protected virtual float AtkRate(ELEMENT elem, DiverObject diver = null)
    {
        return 1f;
    }

    protected virtual float AtkRate(DiverObject.DIVER_TYPE type, DiverObject diver = null)
    {
        return 1f;
    }

    protected virtual float GuardRate(ELEMENT elem)
    {
        return 1f;
    }
}
