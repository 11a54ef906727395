/*
 * Power condition that holds when some column x below FIELD_W contains at least a threshold number
 * of selected blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DiverPowerUp_VerticalChain_Base : DiverPowerUp_Base
{
	public override bool IsExecution()
	{
		List<BlockObject> selectedBlocks = SingletonMonoBehaviour<GameSystem>.Instance.field.selectedBlocks;
		// Needs 8 blocks in one column, or 7 once GoddessSkillExecuted is set.
		int needBlocks = (!SingletonMonoBehaviour<GameSystem>.Instance.field.GoddessSkillExecuted) ? 8 : 7;
		for (int i = 0; i < global.FIELD_W; i++)
		{
			if (selectedBlocks.Count((BlockObject block) => block.position.x == i) >= needBlocks)
			{
				return true;
			}
		}
		return false;
	}
}
