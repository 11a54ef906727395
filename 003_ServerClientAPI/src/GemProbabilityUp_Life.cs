/*
 * Supplies LIFE as the element that GemProbabilityUp_Base.Invoke passes to CalcAddRates.
 */
using UnityEngine;

public class GemProbabilityUp_Life : GemProbabilityUp_Base
{
	public GemProbabilityUp_Life()
	{
	}

	public override ELEMENT element
	{
		get { return ELEMENT.LIFE; }
	}
}
