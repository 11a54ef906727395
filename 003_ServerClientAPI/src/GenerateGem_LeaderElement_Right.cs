using UnityEngine;
using User;
using T_DiversData = DiversData;
using T_MapData = MapData;
using T_EnemiesData = EnemiesData;

/// <summary>
/// Offset (1, 0), one step right.
/// </summary>
public class GenerateGem_LeaderElement_Right : GenerateGem_LeaderElement_Base
{
	public GenerateGem_LeaderElement_Right()
	{
	}

	protected override void Load()
	{
		Vector2 v = new Vector2(1, 0);
		targetPositionList.Add(v);
	}
}
