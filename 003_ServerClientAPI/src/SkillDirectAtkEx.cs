/*
 * A damage skill like the single-hit one, but it also rolls a random number of attacks. The first
 * Update starts the cut-in and picks num, and the second stores the charge and returns a
 * random-attack result. AttackCount reports num.
 */
using UnityEngine;

//ダメージを与えるスキル
public class SkillDirectAtkEx : Skill {
	
	int power;		//! 威力
	int numMin;		//! 最小攻撃回数
	int numMax;		//! 最大攻撃回数
	/// <summary>
	/// Until the first Update rolls it, num keeps the int default of 0.
	/// </summary>
	int num;		//!!! 攻撃回数
	bool bAll;		//! 全体攻撃.

	//コンストラクタ
	public SkillDirectAtkEx(
		  int skillID 		//! スキルID
		, int imageID 		//! 画像ID
		, int elementID 	//! 属性：画像属性IDに使用.
		, int power 		//! 威力

		, int num_min
		, int num_max

		, bool bAll
	) {
		Id = skillID;
		ElementID = elementID;
		
		//カットイン読み込み.
		createCutin( skillID , imageID , elementID );
		
		//攻撃回数の範囲
		numMin=num_min;
		numMax=num_max;
		
		this.power = power;
		
		this.bAll=bAll;
	}
		
	//デストラクタ
	~SkillDirectAtkEx( ) {
	}
	//攻撃回数
	public override int AttackCount()
	{
		return num;
	}
	//起動
	public override void StartSkill()
	{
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
		if( !b_Ready )
		{
			
			//発動フラグON
			b_Ready = true;
			
			//カットイン.
			startCutin();
			
			//攻撃回数決定
			num=Random.Range(numMin, numMax + 1);
		}
		else
		{
			//カットイン発動済み.
			//終了フラグOn
			b_Active = false;
			
			//攻撃力を計算してチャージ
			power = (int)( SingletonMonoBehaviour<GameFieldObject>.Instance.damageManager.CalcAttackPower( Index ) * SkillAttackPower );
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver( Index ).ChargePoint = (CheckedLong)power;
			
			// bAll picks DIVER_ATK_RANDOM_ALL over DIVER_ATK_RANDOM.
			return( ( bAll ) ? Skill.RESULT.DIVER_ATK_RANDOM_ALL : Skill.RESULT.DIVER_ATK_RANDOM );
		}
		
		return RESULT.IDLE;
	}
}
