/*
 * Targets the four diagonal neighbours of the base block, offsets (±1, ±1), leaving the orthogonal
 * ones unchanged.
 */
using UnityEngine;

public class GenerateGem_LeaderElement_X : GenerateGem_LeaderElement_Base
{
	public GenerateGem_LeaderElement_X()
	{
	}

	protected override void Load()
	{
		Vector2[] vecs = {new Vector2(-1, 1), new Vector2(1, 1), new Vector2(-1, -1), new Vector2(1, -1)};
		
		foreach(Vector2 v in vecs)
		{
			targetPositionList.Add(v);
		}
	}
}
