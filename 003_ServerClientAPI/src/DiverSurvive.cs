/*
 * A chance to keep the party alive. Each Invoke rolls skill_rate, and when the party Hitpoint is
 * zero it sets Hitpoint to 1 and starts a cut-in.
 */
using UnityEngine;

public class DiverSurvive : OverDiveSkillData
{
	public DiverSurvive()
	{
	}

	public override void Overlap(OverDiveSkillData overlap)
	{
		// Stacked copies add their rates, e.g. 30 + 30 = 60.
		this.skill_rate += overlap.skill_rate;
	}
	
	public override int hashCode
	{
		get { return (prog_id.GetHashCode().GetHashCode()); }
	}

	public override void Invoke()
	{
		int activeRate = UnityEngine.Random.Range(0,100);
		if (activeRate < skill_rate)
		{
			DiverManager diverManager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
			int hitp = diverManager.Hitpoint;
			if (hitp == CheckedLong.Zero)
			{
				diverManager.Hitpoint = 1;
				SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartOverDiveSkillCutIn("即死防御");
			}
		}
	}
}
