/*
 * A gem appearance boost. Invoke passes element, skill_parameter, the current rates and the gem
 * list to GameFieldGemManager.CalcAddRates and stores the result. Overlap sums the parameters.
 */
using UnityEngine;

public abstract class GemProbabilityUp_Base : OverDiveSkillData
{
	protected GemProbabilityUp_Base()
	{
	}

	public virtual ELEMENT element
	{
		get
		{
			return ELEMENT.NONE;
		}
	}

	public override void Overlap(OverDiveSkillData overlap)
	{
		this.skill_parameter += overlap.skill_parameter;
	}

	public override void Invoke()
	{
		GameFieldGemManager gemManager = SingletonMonoBehaviour<GameFieldGemManager>.Instance;
		gemManager.GemAppearRates = GameFieldGemManager.CalcAddRates(element, skill_parameter, gemManager.GemAppearRates, ref gemManager.Gems);
	}
}
