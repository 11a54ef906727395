/*
 * Supplies BLUE as the element that GemProbabilityUp_Base.Invoke passes to CalcAddRates.
 */
using UnityEngine;

public class GemProbabilityUp_Blue : GemProbabilityUp_Base
{
	public GemProbabilityUp_Blue()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.BLUE; }
	}
}
