/*
 * A flat chain-gem bonus rolled on every Invoke(int) call. With a skill_rate percent chance it
 * returns param + skill_parameter, e.g. 3 + 2 = 5, and otherwise returns 0; Invoke() does nothing.
 */
using UnityEngine;

public class GenerateChainGem_FixedValue : OverDiveSkillData
{
	public GenerateChainGem_FixedValue()
	{

	}

	public override void Overlap(OverDiveSkillData overlap)
	{
		this.skill_parameter += overlap.skill_parameter;
	}
	
	public override int hashCode
	{
		get { return (prog_id.GetHashCode() + skill_rate.GetHashCode()).GetHashCode(); }
	}

	public override void Invoke()
	{
		// NOOP
	}

	public override int Invoke(int param)

	{
		int activeRate = UnityEngine.Random.Range(0,100);
		if (activeRate < skill_rate)
		{
			return param + skill_parameter;
		}

		return 0;
	}
}
