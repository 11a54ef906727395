/*
 * Returns a critical damage multiplier: WEAK_CRITICAL rolls a chance on weak-point hits,
 * GAMBLE_CRITICAL pays when the static predicted damage equals skillData.num; otherwise 1.0.
 */
using UnityEngine;

/// <summary>
/// クリティカル攻撃
/// </summary>
public class CriticalAtk : LeaderSkill {

	/// <summary>
	///	ダメージプロパティー
	/// ゲッター / セッター
	/// </summary>
	public static CheckedLong predictionDmg {
		get;
		set;
	}	

	public CriticalAtk() {

	}

	public float CriticalAtkRate( bool _isWeakDamage ) {
		float result = 1.0f;

		switch( this.skillData.type ) {
		case LeaderSkill.LeaderSkillType.WEAK_CRITICAL:	// （対象：弱点ダメージの時
			if( _isWeakDamage ) {
				float r = Random.value;
				// greater_rate is a percent, so 25 gives 0.25; the chance never drops below 1%.
				float rr = Mathf.Max( 0.01f, (skillData.greater_rate / 100.0f) );
				if( r < rr ) {
					return skillData.rate;
				}
			}
			break;
		case LeaderSkill.LeaderSkillType.GAMBLE_CRITICAL:	//	（対象：与えるダメージが指定数値と一致した時。
			if( (CheckedLong)skillData.num == predictionDmg ) {
				return skillData.rate;
			}
			break;
		}

		return result;
	}
}
