/*
 * Adds a settable targetDiverIndex, filled by DiverStatusUp_FixedValue_Base.Clone, and folds it
 * into hashCode.
 */
using UnityEngine;

public class DiverStatusUp_FixedValue_Base_ForDiver : DiverStatusUp_FixedValue_Base, IOverDiveSkillForDiver
{
	public int targetDiverIndex
	{
		get;
		set;
	}

	public override int hashCode
	{
		get { return (prog_id.GetHashCode() + skill_rate.GetHashCode() + type.GetHashCode() + targetDiverIndex.GetHashCode()).GetHashCode(); }
	}
}
