/*
 * Adds a combo bonus when a single selection clears a whole row: some row below FIELD_H1 must hold
 * exactly FIELD_W selected blocks. The empty CallOnLoad creates no charge points.
 */
using UnityEngine;
using System.Linq;
using System;

public class HorizontalChain : ComboRate
{

	protected override void CallOnLoad(int index){
		
	}

	#region implemented abstract members of ComboRate
	public override void Combo ()
	{

		FieldCombo(skillData,
		(selectedBlocks) => 
		{
			for (int y = 0; y < global.FIELD_H1; y++) {
				if (selectedBlocks.Count(block => block.position.y == y) == global.FIELD_W) { // 横列にブロックが7つ消されていたら
					return true;
				}
			}
			return false;
		});
	}
	public override void ComboCheck ()
	{
	}
	#endregion
}
