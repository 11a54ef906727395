/*
 * Driven by the first generic parameter. A query returns param.rate when the diver's rarity equals
 * param.num, the stat equals param.statusType, and either the diver type equals param.diverType or
 * the element matches param.diverColor, where ANY matches everything. Otherwise it falls back to
 * the base rate of 1. RateUpSkill multiplies the element and type queries, so a diver passing both
 * gets the rate applied twice.
 */
using System.Linq;

public class RarityRate : RateUpSkill
{
    /// <summary>
    /// Set by CallOnLoad and must be loaded before any query with a non-null diver.
    /// </summary>
    private GenericParam param;

    private bool RarityEqual(DiverObject diver)
    {
        // A null diver never matches, so any query without a diver falls back to the base.
        if (diver == null)
        {
            return false;
        }

        return diver.Rarity == param.num;
    }

    private bool DiverTypeEqual(DiverObject.DIVER_TYPE type)
    {
        return type == param.diverType;
    }

    private bool DiverColorEqual(ELEMENT elem)
    {
        // ANY as diverColor matches every element.
        return param.diverColor == ELEMENT.ANY || elem == param.diverColor;
    }

    private bool RarityAndTypeEqual(DiverObject diver, DiverObject.DIVER_TYPE type)
    {
        return RarityEqual(diver) && DiverTypeEqual(type);
    }

    private bool RarityAndColorEqual(DiverObject diver, ELEMENT elem)
    {
        return RarityEqual(diver) && DiverColorEqual(elem);
    }

    private bool StatusTypeEqual(DiverObject.STATUS_TYPE type)
    {
        return param.statusType == type;
    }

    protected override void CallOnLoad(int index)
    {
        base.CallOnLoad(index);
        param = skillData.genericParam.FirstOrDefault();
    }

    /// <summary>
    /// Rarity is checked first, so a null diver short-circuits the type and status checks.
    /// </summary>
    protected override float AtkRate(DiverObject.DIVER_TYPE type, DiverObject diver = null)
    {
        if (RarityAndTypeEqual(diver, type) && StatusTypeEqual(DiverObject.STATUS_TYPE.ATTACK))
        {
            return param.rate;
        }

        return base.AtkRate(type, diver);
    }

    protected override float AtkRate(ELEMENT elem, DiverObject diver = null)
    {
        if (RarityAndColorEqual(diver, elem) && StatusTypeEqual(DiverObject.STATUS_TYPE.ATTACK))
        {
            return param.rate;
        }

        return base.AtkRate(elem, diver);
    }

    protected override float HealRate(DiverObject.DIVER_TYPE type, DiverObject diver = null)
    {
        if (RarityAndTypeEqual(diver, type) && StatusTypeEqual(DiverObject.STATUS_TYPE.HEAL))
        {
            return param.rate;
        }

        return base.HealRate(type, diver);
    }

    protected override float HealRate(ELEMENT elem, ELEMENT elemSub, DiverObject diver = null)
    {
        if (RarityAndColorEqual(diver, elem) && StatusTypeEqual(DiverObject.STATUS_TYPE.HEAL))
        {
            return param.rate;
        }

        return base.HealRate(elem, elemSub, diver);
    }

    protected override float LifeRate(DiverObject.DIVER_TYPE type, DiverObject diver = null)
    {
        if (RarityAndTypeEqual(diver, type) && StatusTypeEqual(DiverObject.STATUS_TYPE.LIFE))
        {
            return param.rate;
        }

        return base.LifeRate(type, diver);
    }

    protected override float LifeRate(ELEMENT elem, ELEMENT elemSub, DiverObject diver = null)
    {
        if (RarityAndColorEqual(diver, elem) && StatusTypeEqual(DiverObject.STATUS_TYPE.LIFE))
        {
            return param.rate;
        }

        return base.LifeRate(elem, elemSub, diver);
    }
}
