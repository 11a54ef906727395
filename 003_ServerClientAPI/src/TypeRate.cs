/// <summary>
/// Scales stats by diver type. TYPE_ATK_N and BERSERK_TYPE affect attack, TYPE_HEAL_N heal, and
/// TYPE_LIFE_N life. Each returns skillData.rate when the queried type is in skillData.types and 1
/// otherwise. Any other skill type leaves all three at 1, and element-based queries stay at the
/// base rate.
/// </summary>
public class TypeRate : RateUpSkill
{
    protected override float AtkRate(DiverObject.DIVER_TYPE type, DiverObject diver)
    {
        switch (skillData.type)
        {
            case LeaderSkill.LeaderSkillType.TYPE_ATK_N:
            case LeaderSkill.LeaderSkillType.BERSERK_TYPE:
                return BaseTypeRate(type);
            default:
                return 1f;
        }
    }

    protected override float HealRate(DiverObject.DIVER_TYPE type, DiverObject diver)
    {
        var type2 = skillData.type;
        if (type2 == LeaderSkill.LeaderSkillType.TYPE_HEAL_N)
        {
            return BaseTypeRate(type);
        }

        return 1f;
    }

    protected override float LifeRate(DiverObject.DIVER_TYPE type, DiverObject diver)
    {
        var type2 = skillData.type;
        if (type2 == LeaderSkill.LeaderSkillType.TYPE_LIFE_N)
        {
            return BaseTypeRate(type);
        }

        return 1f;
    }

    protected float BaseTypeRate(DiverObject.DIVER_TYPE type)
    {
        var rate = 1f;
        if (skillData.types.Contains(type))
        {
            rate *= skillData.rate;
        }

        return rate;
    }
}
