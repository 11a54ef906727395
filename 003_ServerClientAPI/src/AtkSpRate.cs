/*
 * Gives the special-attack damage multiplier: skillData.rate for the DMG_R_SP skill type,
 * otherwise 1.0.
 */
using UnityEngine;

/// <summary>
/// 必殺攻撃
/// </summary>
public class AtkSpRate : LeaderSkill {
	public AtkSpRate() {

	}

	public virtual float SpRate() {
		float result = 1.0f;

		switch( this.skillData.type ) {
		case LeaderSkill.LeaderSkillType.DMG_R_SP:		result *= skillData.rate;							break;	//	（対象：必殺技のダメージ。
		default : break;
		}
		return result;
	}
}
