/*
 * Declares a targetDiverIndex property and hashes it together with prog_id, skill_rate and type.
 */
using UnityEngine;

public class DiverStatusUp_PercentageValue_Base_ForDiver : DiverStatusUp_PercentageValue_Base, IOverDiveSkillForDiver
{
	public int targetDiverIndex {get;set;}

	public override int hashCode
	{
		get { return (prog_id.GetHashCode() + skill_rate.GetHashCode() + type.GetHashCode() + targetDiverIndex.GetHashCode()).GetHashCode(); }
	}
}
