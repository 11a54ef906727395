/*
 * Adds a combo bonus when some column below FIELD_W holds at least the required number of selected
 * blocks. The requirement is 8, or 7 once the goddess skill has executed. The empty CallOnLoad
 * creates no charge points.
 */
using UnityEngine;
using System.Linq;

public class VerticalChain : ComboRate
{
	protected override void CallOnLoad(int index){

	}

	public override void Combo()
	{
		FieldCombo(skillData,
		(selectedBlocks) => 
		{
			for (int x = 0; x < global.FIELD_W; x++) {
				int needBlocks = SingletonMonoBehaviour<GameSystem>.Instance.field.GoddessSkillExecuted ? 7 : 8;
				if (selectedBlocks.Count(block => block.position.x == x) >= needBlocks) { // 縦列にブロックが8つ消されていたら ただしリーダースキルで出したらわちゃわちゃするので一個少ない7個
					return true;
				}
			}
			return false;
		});
	}
	
	public override void ComboCheck()
	{
	}
}
