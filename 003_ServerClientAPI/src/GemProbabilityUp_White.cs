/*
 * Supplies WHITE as the element that GemProbabilityUp_Base.Invoke passes to CalcAddRates.
 */
using UnityEngine;

public class GemProbabilityUp_White : GemProbabilityUp_Base
{
	public GemProbabilityUp_White()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.WHITE; }
	}
}
