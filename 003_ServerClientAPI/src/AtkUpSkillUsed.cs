/*
 * Passes FieldCombo a predicate that ignores the selected blocks and checks only each diver's
 * currentTurnInSkillUsed flag, so the bonus power is the skill rate.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// スキル使用で属性特攻アップ
///   どちらか一人がスキル使用すると発動
///   type, elemsで使用者の種族と属性を限定できる
/// </summary>
public class AtkUpSkillUsed : ComboRate {

	#region implemented abstract members of ComboRate

	public override void Combo ()
	{
		FieldCombo(skillData,
			(blocks) => 
			{
				var divers = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers();
				// With both lists empty, any diver who used a skill this turn qualifies; otherwise
				// a match on DiverType or on main Element is enough.
				var isConditionNothing = (skillData.types.Count == 0 && skillData.elems.Count == 0);
				if (divers.Any((d) => d.currentTurnInSkillUsed && (skillData.types.Contains(d.DiverType)
														 || skillData.elems.Contains(d.Element) || isConditionNothing))) {
					return true;
				}
				
				return false;
			});
	}

	public override void ComboCheck ()
	{
	}

	#endregion
}
