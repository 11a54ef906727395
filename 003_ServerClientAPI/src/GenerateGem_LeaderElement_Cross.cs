/*
 * Targets the four orthogonal neighbours of the base block: offsets (±1, 0) and (0, ±1).
 */
using UnityEngine;

public class GenerateGem_LeaderElement_Cross : GenerateGem_LeaderElement_Base
{
	public GenerateGem_LeaderElement_Cross()
	{
	}

	protected override void Load()
	{
		Vector2[] vecs = {new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1)};
		
		foreach(Vector2 v in vecs)
		{
			targetPositionList.Add(v);
		}
	}
}
