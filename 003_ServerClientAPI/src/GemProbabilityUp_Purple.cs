/*
 * Supplies PURPLE as the element that GemProbabilityUp_Base.Invoke passes to CalcAddRates.
 */
using UnityEngine;

public class GemProbabilityUp_Purple : GemProbabilityUp_Base
{
	public GemProbabilityUp_Purple()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.PURPLE; }
	}
}
