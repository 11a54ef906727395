/*
 * Supplies GREEN as the element that GemProbabilityUp_Base.Invoke passes to CalcAddRates.
 */
using UnityEngine;

public class GemProbabilityUp_Green : GemProbabilityUp_Base
{
	public GemProbabilityUp_Green()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.GREEN; }
	}
}
