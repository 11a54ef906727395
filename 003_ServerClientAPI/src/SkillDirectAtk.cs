/*
 * A direct-damage skill that runs over two Update calls after StartSkill. The first call starts
 * the cut-in, and the second computes the attack power and stores it as the diver's charge. That
 * second call returns DIVER_ATK, or DIVER_ATK_ALL when bAll is set.
 */
using UnityEngine;

//ダメージを与えるスキル
public class SkillDirectAtk : Skill {
	
	int power;
	bool bAll;

	//コンストラクタ
	public SkillDirectAtk
	( 
		int skillID 		//! スキルID
		, int imageID 		//! 画像ID
		, int elementID 	//!画像属性ID
		, int power 		//! 威力

		, bool bAll
	) {
		Id = skillID;
		ElementID = elementID;
		
		//カットイン
		createCutin( skillID , imageID , elementID );
		
		this.power = power;
		this.bAll = bAll;
	}
		
	//デストラクタ
	~SkillDirectAtk() {
	}
	
	//起動
	public override void StartSkill() {
		
		//有効状態にする
		b_Active = true;
		
		//発動準備
		b_Ready = false;
	}
	
	//更新
	public override RESULT Update() {
		
		//起動していないなら終わり
		if( !b_Active ) { return RESULT.IDLE; }
		//準備中なら終わり
		if( !IsLoadTexture ) { return RESULT.IDLE; }
		
		//まだ発動フラグオンではない
		if( !b_Ready ) {
			
			//発動フラグ
			b_Ready = true;
			
			//カットイン開始
			startCutin();
			
		//カットイン再生後一度だけ
		} else {
			
			//終わり
			b_Active = false;
			
			//攻撃力を計算してチャージ
			power = (int)( SingletonMonoBehaviour<GameFieldObject>.Instance.damageManager.CalcAttackPower( Index ) * SkillAttackPower );
			// The constructor's power value is replaced by the calculated attack scaled by
			// SkillAttackPower.
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver( Index ).ChargePoint = (CheckedLong)power;
			
			return( ( bAll ) ? Skill.RESULT.DIVER_ATK_ALL : Skill.RESULT.DIVER_ATK );
		}
		
		return RESULT.IDLE;
	}
}
