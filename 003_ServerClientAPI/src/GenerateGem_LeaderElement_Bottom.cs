using UnityEngine;
using User;
using T_DiversData = DiversData;
using T_MapData = MapData;
using T_EnemiesData = EnemiesData;

/// <summary>
/// Offset (0, -1), one step down.
/// </summary>
public class GenerateGem_LeaderElement_Bottom : GenerateGem_LeaderElement_Base
{
	public GenerateGem_LeaderElement_Bottom()
	{
	}

	protected override void Load()
	{
		Vector2 v = new Vector2(0, -1);
		targetPositionList.Add(v);
	}
}
