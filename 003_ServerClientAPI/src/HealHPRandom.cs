/*
 * Goddess skill that sets a random heal point on each activation: 1, the current Healpoint, twice
 * it, or full HP. The bands come from rate and num.
 */
using UnityEngine;

/// <summary>
/// 回復(ランダム)
/// 
///  確率で 効果なし / 回復ポイント同値 / 回復ポイント2倍 / 全回復
/// 
/// 発動タイミング
///  ターンごと
/// </summary>
public class HealHPRandom : GoddessSkill {

	public HealHPRandom() {
		type = GoddessSkill.SKILL.HEAL_HP_RANDOM;
		skillActivateOrder = GoddessSkill.ACTIVATE_ORDER.DIVER_AFTER;
	}

	protected override void Activate() {
		setHealPointRandom();
	}

	//	ダイバースキルを使る状況フラグ
	public override bool IsSkillDiverStatus() {
		return false;
	}
	
	private void setHealPointRandom() {
		
		if( skillData == null ) {
			return;
		}

		int rate1 = (int)( skillData.rate * 100 );
		int rate2 = 100 - skillData.num;

		int rate3 = ( rate2 - rate1 ) / 2;
		// With rate 0.2 and num 10, rate1=20, rate2=90, rate3=35 and rate4=55. Rolls 0–19 keep
		// heal at 1, 20–54 heal once, 55–89 heal double and 90–99 heal fully.
		int rate4 = rate1 + rate3;

		int rand = UnityEngine.Random.Range(0,100);
		CheckedLong heal = 1;
		bool fullHP = false;
		if( rate2 <= rand ) {		//	全回復
			heal = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.MaxHitpoint;
			fullHP = true;
		}
		else if( rate4 <= rand ) {	//	現在HP2倍
			heal = (long)SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Healpoint * 2;
		}
		else if( rate1 <= rand ) {	//	現在HP同値
			heal = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Healpoint;
		}
		else {						//	0
		}

		
		if( !SingletonMonoBehaviour<GameSystem>.Instance.NoHeal ) {
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint( heal, fullHP );
		}
	}
}
