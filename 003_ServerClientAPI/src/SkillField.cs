/*
 * A skill that changes the field after its cut-in. The first Update starts the cut-in and returns
 * IDLE, and the next call runs the action named by actionType and finishes with END_DO_NOTHING.
 */
using UnityEngine;

//対象のブロックを変化させるスキル
public class SkillField : Skill {
		
	string actionType;

	//コンストラクタ
	public SkillField
	(
		int skillID 		//! スキルID
		, int imageID 		//! 画像ID
		, int elementID 	//! 画像属性ID

		, string type
	) {
		Id = skillID;
		ElementID = elementID;
		
		//カットイン
		createCutin( skillID , imageID , elementID );
		
		actionType = type;
	}
		
	//デストラクタ
	~SkillField() {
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
		
		//まだ発動していないなら
		if( !b_Ready ) {
			
			//カットイン開始
			startCutin();
			
			//発動フラグをON
			b_Ready = true;
			
			return RESULT.IDLE;
		}
		
		// Only "shuffle" has an effect. Any other string goes straight to the finish.
		switch( actionType ) {
			
			case "shuffle":
				SingletonMonoBehaviour<GameSystem>.Instance.field.ShuffleBySkill();
				break;
		}
		
		//終わり
		b_Active = false;
		
		return RESULT.END_DO_NOTHING;
	}
}
