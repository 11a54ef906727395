using UnityEngine;
using User;
using T_DiversData = DiversData;
using T_MapData = MapData;
using T_EnemiesData = EnemiesData;

/// <summary>
/// Raises the chance of green gems.
/// </summary>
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
