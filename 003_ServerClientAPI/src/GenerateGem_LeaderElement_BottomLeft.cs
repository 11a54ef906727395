/*
 * Targets only the block at offset (-1, -1) from the base block.
 */
using UnityEngine;

public class GenerateGem_LeaderElement_BottomLeft : GenerateGem_LeaderElement_Base
{
	public GenerateGem_LeaderElement_BottomLeft()
	{
	}

	protected override void Load()
	{
		Vector2 v = new Vector2(-1, -1);
		targetPositionList.Add(v);
	}
}
