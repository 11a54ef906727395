using UnityEngine;
using User;
using T_DiversData = DiversData;
using T_MapData = MapData;
using T_EnemiesData = EnemiesData;

/// <summary>
/// Raises the chance of white gems.
/// </summary>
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
