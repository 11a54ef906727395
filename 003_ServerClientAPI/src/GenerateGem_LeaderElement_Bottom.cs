/*
 * Targets only the block at offset (0, -1) from the base block.
 */
using UnityEngine;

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
