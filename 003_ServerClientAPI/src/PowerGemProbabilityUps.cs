/*
 * Overdive skills that raise the appearance rate of power gems of one element; each subclass only
 * picks the element.
 */
using UnityEngine;

public abstract class PowerGemProbabilityUp_Base : OverDiveSkillData
{
    /// <summary>
    /// Subclasses override this; it is the element handed to CalcPowerGemAddRates.
    /// </summary>
    public virtual ELEMENT element { get { return ELEMENT.NONE; } }

    /// <summary>
    /// Stacked copies sum their parameters, e.g. 10 and 5 give 15.
    /// </summary>
    public override void Overlap(OverDiveSkillData overlap)
    {
        skill_parameter += overlap.skill_parameter;
    }

    public override void Invoke()
    {
        var gemManager = SingletonMonoBehaviour<GameFieldGemManager>.Instance;
        // Rates are recomputed from the current ones and written back, so each Invoke builds on
        // earlier raises rather than on base rates.
        gemManager.PowerGemAppearRates = GameFieldGemManager.CalcPowerGemAddRates(element, skill_parameter, gemManager.PowerGemAppearRates);
    }
}

public class PowerGemProbabilityUp_Blue : PowerGemProbabilityUp_Base
{
    public override ELEMENT element { get { return ELEMENT.BLUE; } }
}

public class PowerGemProbabilityUp_Green : PowerGemProbabilityUp_Base
{
    public override ELEMENT element { get { return ELEMENT.GREEN; } }
}

public class PowerGemProbabilityUp_Life : PowerGemProbabilityUp_Base
{
    public override ELEMENT element { get { return ELEMENT.LIFE; } }
}

public class PowerGemProbabilityUp_Purple : PowerGemProbabilityUp_Base
{
    public override ELEMENT element { get { return ELEMENT.PURPLE; } }
}

public class PowerGemProbabilityUp_Red : PowerGemProbabilityUp_Base
{
    public override ELEMENT element { get { return ELEMENT.RED; } }
}

public class PowerGemProbabilityUp_White : PowerGemProbabilityUp_Base
{
    public override ELEMENT element { get { return ELEMENT.WHITE; } }
}
