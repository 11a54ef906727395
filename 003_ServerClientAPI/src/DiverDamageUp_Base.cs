/// <summary>
/// Gives a diver's damage multiplier in percent. It returns skill_parameter when the element passed
/// in matches and the subclass's IsExecution condition holds, and otherwise 100, the baseline
/// Overlap subtracts.
/// </summary>
public class DiverDamageUp_Base : OverDiveSkillData
{
	public virtual ELEMENT element
	{
		get
		{
			return ELEMENT.ANY;
		}
	}

	public override int hashCode
	{
		get
		{
			return (this.prog_id.GetHashCode() + this.skill_rate.GetHashCode()).GetHashCode();
		}
	}

	public override void Overlap(OverDiveSkillData overlap)
	{
		// Stacked copies add their bonuses, for example 120 and 130 give 150.
		this.skill_parameter += overlap.skill_parameter - 100;
	}

	public override int Invoke(int param)
	{
		// param is an ELEMENT cast to int; with element ANY every element matches.
		if (this.IsExecutionElement((ELEMENT)param) && this.IsExecution())
		{
			return this.skill_parameter;
		}
		return 100;
	}

	public virtual bool IsExecutionElement(ELEMENT param)
	{
		return this.element == ELEMENT.ANY || this.element == param;
	}

	/// <summary>
	/// Never holds here, so this class on its own always yields 100.
	/// </summary>
	public virtual bool IsExecution()
	{
		return false;
	}
}
