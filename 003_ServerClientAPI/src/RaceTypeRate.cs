/// <summary>
/// For a non-null diver, each stat returns the rate of the first generic parameter whose statusType
/// matches that stat and whose raceType equals the diver's. With a null diver or no match, it falls
/// back to the base rate of 1. Parameter order therefore decides the result when several entries
/// share a status and race.
/// </summary>
public class RaceTypeRate : RateUpSkill
{
    protected override float AtkRate(ELEMENT elem, DiverObject diver = null)
    {
        if (diver != null)
        {
            foreach (var param in skillData.genericParam)
            {
                if (param.statusType == DiverObject.STATUS_TYPE.ATTACK && param.raceType == diver.raceType)
                {
                    return param.rate;
                }
            }
        }

        return base.AtkRate(elem, diver);
    }

    protected override float HealRate(ELEMENT elem, ELEMENT elemSub, DiverObject diver = null)
    {
        if (diver != null)
        {
            foreach (var param in skillData.genericParam)
            {
                if (param.statusType == DiverObject.STATUS_TYPE.HEAL && param.raceType == diver.raceType)
                {
                    return param.rate;
                }
            }
        }

        return base.HealRate(elem, elemSub, diver);
    }


    protected override float LifeRate(ELEMENT elem, ELEMENT elemSub, DiverObject diver = null)
    {
        if (diver != null)
        {
            foreach (var param in skillData.genericParam)
            {
                if (param.statusType == DiverObject.STATUS_TYPE.LIFE && param.raceType == diver.raceType)
                {
                    return param.rate;
                }
            }
        }

        return base.LifeRate(elem, elemSub, diver);
    }
}
