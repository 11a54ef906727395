using UnityEngine;
using User;
using T_DiversData = DiversData;
using T_MapData = MapData;
using T_EnemiesData = EnemiesData;

/// <summary>
/// Raises the chance of purple gems.
/// </summary>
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
