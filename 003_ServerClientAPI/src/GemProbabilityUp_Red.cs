/*
 * Supplies RED as the element that GemProbabilityUp_Base.Invoke passes to CalcAddRates.
 */
using UnityEngine;

public class GemProbabilityUp_Red : GemProbabilityUp_Base
{
	public GemProbabilityUp_Red()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.RED; }
	}
}
