/*
 * Power condition that holds when the selected blocks fill a whole row, meaning some row y below
 * FIELD_H1 holds exactly FIELD_W selected blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DiverPowerUp_HorizontalChain_Base : DiverPowerUp_Base
{
	public override bool IsExecution()
	{
		List<BlockObject> selectedBlocks = SingletonMonoBehaviour<GameSystem>.Instance.field.selectedBlocks;
		for (int i = 0; i < global.FIELD_H1; i++)
		{
			if (selectedBlocks.Count((BlockObject block) => block.position.y == i) == global.FIELD_W)
			{
				return true;
			}
		}
		return false;
	}
}
