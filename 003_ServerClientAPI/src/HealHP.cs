/// <summary>
/// 回復
/// 
///  回復ポイントに倍率を掛けた値を回復ポイントとして設定
/// 
/// 発動タイミング
///  ターンごと
/// </summary>
public class HealHP : GoddessSkill {

	public HealHP() {
		type = GoddessSkill.SKILL.HEAL_HP;
		skillActivateOrder = GoddessSkill.ACTIVATE_ORDER.DIVER_AFTER;
	}

	protected override void Activate() {
		SetHealPoint();
	}

	//	ダイバースキルを使る状況フラグ
	public override bool IsSkillDiverStatus() {
		return false;
	}
	
	private void SetHealPoint() {
		
		if( skillData == null ) {
			return;
		}
		
		// When NoHeal is set, the heal point is left unchanged.
		if( !SingletonMonoBehaviour<GameSystem>.Instance.NoHeal ) {
			// Heal is Healpoint times rate, computed in double and truncated to int; for example,
			// Healpoint 1000 and rate 1.5 give 1500.
			int heal = (int)((long)SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Healpoint * (double)skillData.rate);
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint( heal );
		}
	}	
}
