/*
 * Recolors sparse gem colours. After the cut-in, it looks at each element from WHITE to DARK among
 * field blocks whose Y is below 8. If that element has at most num blocks, all of them are
 * converted to elemDst. Update is polled as a two-step machine: the first ready call starts the
 * cut-in, and the next call applies the change and returns DIRECT.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class SkillColorChangeLessNumber : Skill
{
	private ELEMENT elemDst;

	private int num;

	public SkillColorChangeLessNumber(int skillID, int imageID, int elementID, ELEMENT elemDst, int num)
	{
		this.Id = skillID;
		this.ElementID = elementID;
		this.createCutin(skillID, imageID, elementID);
		this.elemDst = elemDst;
		this.num = num;
	}

	public override void StartSkill()
	{
		this.b_Active = true;
		this.b_Ready = false;
	}

	public override Skill.RESULT Update()
	{
		if (!this.b_Active)
		{
			return Skill.RESULT.IDLE;
		}
		if (!this.IsLoadTexture)
		{
			return Skill.RESULT.IDLE;
		}
		if (!this.b_Ready)
		{
			this.startCutin();
			this.b_Ready = true;
			return Skill.RESULT.IDLE;
		}
		this.b_Active = false;
		IEnumerable<BlockObject> enumerable = from b in SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks.Cast<BlockObject>()
		where b.IsBlock() && b.GetY() < 8
		select b;
		for (ELEMENT element = ELEMENT.WHITE; element <= ELEMENT.DARK; element++)
		{
			// The query runs later, so it captures this per-iteration copy and not the shared loop
			// variable.
			ELEMENT target = element;
			IEnumerable<BlockObject> enumerable2 = from b in enumerable
			where b.getElement() == target
			select b;
			// Example: with num 3, two red blocks are both converted, while four red blocks are
			// all left as they are.
			if (enumerable2.Count<BlockObject>() <= this.num)
			{
				foreach (BlockObject current in enumerable2)
				{
					FieldAction.ConvertToColorGem(this.elemDst, current, 0);
				}
			}
		}
		return Skill.RESULT.DIRECT;
	}
}
