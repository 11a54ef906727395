/*
 * Element-filtered damage mitigation: Invoke(int) rolls against skill_rate and returns
 * skill_parameter on success, else 0. Subclasses pick the element, and stacked copies add their
 * parameters.
 */
using System;
using UnityEngine;

public class DamageMitigate_Base : OverDiveSkillData
{
    public virtual ELEMENT element
    {
        get
        {
            return ELEMENT.NONE;
        }
    }

    public override void Overlap(OverDiveSkillData overlap)
    {
        base.skill_parameter += overlap.skill_parameter;
    }

    public override int hashCode
    {
        get
        {
            return this.prog_id.GetHashCode() + this.skill_rate.GetHashCode() + this.element.GetHashCode();
        }
    }

    public override void Invoke()
    {
    }

    /// <summary>
    /// param is an ELEMENT cast to int, and an element of NONE accepts any value.
    /// </summary>
    public override int Invoke(int param)
    {
        ELEMENT elem = (ELEMENT)param;
        int result = 0;
        if (this.element == ELEMENT.NONE || elem == this.element)
        {
            // Range(0, 100) yields 0 to 99, so a skill_rate of 30 succeeds on rolls 0 to 29, a 30
            // percent chance.
            int activeRate = UnityEngine.Random.Range(0, 100);
            if (activeRate < this.skill_rate)
            {
                result = this.skill_parameter;
            }
        }
        return result;
    }
}
