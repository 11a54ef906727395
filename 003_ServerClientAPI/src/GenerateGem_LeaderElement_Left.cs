/*
 * Targets only the block at offset (-1, 0) from the base block.
 */
using UnityEngine;

public class GenerateGem_LeaderElement_Left : GenerateGem_LeaderElement_Base
{
	public GenerateGem_LeaderElement_Left()
	{
	}

	protected override void Load()
	{
		Vector2 v = new Vector2(-1, 0);
		targetPositionList.Add(v);
	}
}
