/*
 * Base for skill-gauge charge skills. Clone calls Load first, so effectChargeUp is set on this
 * object before base.Clone runs.
 */
using UnityEngine;

public class DiverSkillCharge_Base : OverDiveSkillData
{
	protected GameObject effectChargeUp;

	private void Load()
	{
		this.effectChargeUp = (Resources.Load("INGame/fx_charge_up") as GameObject);
	}

	public override OverDiveSkillData Clone(int diverIndex)
	{
		this.Load();
		return base.Clone(diverIndex);
	}

	public override void Overlap(OverDiveSkillData overlap)
	{
		// Charges add directly with no 100 baseline, so 20 and 30 give 50.
		this.skill_parameter += overlap.skill_parameter;
	}

	public override int hashCode
	{
		get
		{
			return (this.prog_id.GetHashCode() + this.skill_rate.GetHashCode()).GetHashCode();
		}
	}
}
