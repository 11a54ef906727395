using UnityEngine;
using User;
using T_DiversData = DiversData;
using T_MapData = MapData;
using T_EnemiesData = EnemiesData;

/// <summary>
/// Raises the chance of life gems.
/// </summary>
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
