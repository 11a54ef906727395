/*
 * Applies the goddess present skill, but only for GODDESS_PRESENT skills while InGameGoddess
 * holds. It changes random convertible blocks outside rows 0 and 8 to MULTI, at most skillData.num
 * of them; with 5 eligible blocks and num 8, all 5 change.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class GoddessPresent : LeaderSkill
{
	public GoddessPresent()
	{
	}

	public void Present()
	{
		if (skillData.type != LeaderSkill.LeaderSkillType.GODDESS_PRESENT)
		{
			return;
		}
		if (!SingletonMonoBehaviour<GameSystem>.Instance.field.InGameGoddess())
		{
			return;
		}
		List<BlockObject> list = SingletonMonoBehaviour<GameSystem>.Instance.field.GetConvertibleBlock().Where((BlockObject b) => b.GetY() != 0 && b.GetY() != 8).ToList<BlockObject>();
		int num = Math.Min(list.Count, skillData.num);
		SingletonMonoBehaviour<GameSystem>.Instance.field.RandomChangeBlock(list, num, ELEMENT.MULTI);
	}
}
