/*
 * Turns a percentage into a chain count. On a successful skill_rate roll, Invoke(int) ignores
 * param and derives the count from skill_parameter and dmgRateCombo; otherwise it returns 0.
 * Overlap stacks the rates.
 */
using UnityEngine;

public class GenerateChainGem_PercentageValue : OverDiveSkillData
{
	public GenerateChainGem_PercentageValue()
	{

	}

	public override void Overlap(OverDiveSkillData overlap)
	{
		this.skill_rate += overlap.skill_rate;
	}

	public override int hashCode
	{
		get { return (prog_id.GetHashCode() + skill_parameter.GetHashCode()).GetHashCode(); }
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
			float activeParameter = this.skill_parameter/100.0f;
			// Example: skill_parameter 150 gives 1.5, and (1.5 - 1) / dmgRateCombo with 0.25 gives
			// 2 after truncation to int.
			return (int)((activeParameter - 1.0f) / SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo);
		}

		return 0;
	}

	public override string ToString(int atk = 0)
	{
		// The rate shown is capped at 100, and the parameter is shown as a fraction, e.g. 150 as
		// 1.5.
		string retText = this.skill_description.Replace("[PERCENT]", Mathf.Min(skill_rate, 100).ToString()).Replace("[PARAMETER]", (skill_parameter/100.0f).ToString());
		
		if (0 < atk)
		{
			retText = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cs_add_atk"), retText, atk.ToString());
		}
		
		return retText;
	}
}
