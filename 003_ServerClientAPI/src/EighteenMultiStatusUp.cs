/*
 * After the goddess skill has executed, the first generic parameter that matches the element (or
 * ANY) or the diver type supplies the rate directly. Otherwise, or with no match, it falls back to
 * the base RateUpSkill result, always with a null diver.
 */
using UnityEngine;

public class EighteenMultiStatusUp : RateUpSkill {
	
	protected override float AtkRate(ELEMENT elem, DiverObject diver)
	{
		if (!SingletonMonoBehaviour<GameFieldObject>.Instance.GoddessSkillExecuted) { // リーダースキルとして判定
			return base.AtkRate(elem, null);
		}
		foreach (var param in skillData.genericParam) { // ゴッデスの場合
			if (param.diverColor == ELEMENT.ANY || param.diverColor == elem) {
				// Parameter order decides: an earlier ANY entry wins over a later exact match.
				return param.rate;
			}
		}
		return base.AtkRate(elem, null);
	}
	
	
	protected override float AtkRate(DiverObject.DIVER_TYPE type, DiverObject diver)
	{
		if (!SingletonMonoBehaviour<GameFieldObject>.Instance.GoddessSkillExecuted) { // リーダースキルとして判定
			return base.AtkRate(type, null);
		}
		
		foreach (var param in skillData.genericParam) { // ゴッデスの場合
			if (param.diverType == type) {
				return param.rate;
			}
		}
		
		return base.AtkRate(type, null);
	}
}
