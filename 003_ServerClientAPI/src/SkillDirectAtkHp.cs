/*
 * A damage skill that also cuts the diver manager's hit points down to a share set by restHpRate.
 * It follows the two-step Update pattern: the first call starts the cut-in, and the second sets
 * the charge, applies the hit-point damage and returns an attack result.
 */
using UnityEngine;

//ダメージを与える
public class SkillDirectAtkHp : Skill {
	
	int power;
	int restHpRate; // 現在のヒットポイントの何パーセントを残したいか
	bool bAll;

	//コンストラクタ
	public SkillDirectAtkHp
	( 
		  int skillID 		//! スキルID
		, int imageID 		//! 画像ID
		, int elementID 	//! 属性：画像属性IDに使用
		, int power 		//! 威力
		, int restHpRate
		, bool bAll
	) {
		Id = skillID;
		ElementID = elementID;
		//カットイン
		createCutin( skillID , imageID , elementID );
		
		this.power = power;
		
		this.restHpRate = restHpRate;
		this.bAll = bAll;
	}
		
	//デストラクタ
	~SkillDirectAtkHp() {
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
		
		//発動フラグがOFFかどうか
		if( !b_Ready ) {
			
			//発動フラグON
			b_Ready = true;
			
			//カットイン.
			startCutin();
		
		//カットイン再生後一度だけ
		} else {
			
			//終わり
			b_Active = false;
			
			//攻撃力を計算してチャージ
			power = (int)( SingletonMonoBehaviour<GameFieldObject>.Instance.damageManager.CalcAttackPower( Index ) * SkillAttackPower );
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver( Index ).ChargePoint = (CheckedLong)power;
			
			int hp = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint;
			int damage = 0;
			if( 0 < restHpRate ) {
				// This keeps restHpRate percent of hp. For example, hp=1000 and restHpRate=30
				// gives damage 700, leaving 300.
				damage = (int)( hp *( 1f -( (float)restHpRate / 100f ) ) );
				// The cap leaves at least 1 hit point. When hp is 1, damage becomes 0.
				if( hp <= damage ) {
					damage = hp - 1;
				}
			} else {
				// A rate of zero or below deals hp-1, which leaves exactly 1.
				damage = hp - 1;
			}
			
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetDamagePoint( damage , ELEMENT.NONE );
			// ChargePoint is assigned again after the damage has been applied.
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver( Index ).ChargePoint = (CheckedLong)power;
			
			return( ( bAll ) ? Skill.RESULT.DIVER_ATK_ALL : Skill.RESULT.DIVER_ATK );
		}
		
		return RESULT.IDLE;
	}
}
