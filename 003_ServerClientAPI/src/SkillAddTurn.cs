/*
 * A skill that hands its stored turn count to enemy attacks. StartSkill marks it active, and
 * Update returns IDLE until the cutin texture is loaded. The next call plays the cutin, and the
 * call after that deactivates the skill and returns DIRECT. Only a stored type of "bomb" has an
 * effect: it calls AddTurn(num) on the enemy attacks named "fire_bomb" and "bomb".
 */
using UnityEngine;

//=============================================================================
/**
 *	スキル【ターン追加】.
 */
//=============================================================================
public class SkillAddTurn : Skill
{
	// ターン追加したい敵の攻撃の種類
	private string	type ;

	// 追加する数
	private int		num ;

	//-------------------------------------------------------------------------
	/**
	 *	コンストラクタ.
	 */
	public SkillAddTurn( int skillID, int imageID, int elementID, string type, int num )
	{
		Id			= skillID ;
		ElementID	= elementID ;

		createCutin( skillID, imageID, elementID ) ;

		this.num	= num ;
		this.type	= type ;
	}
	
	//-------------------------------------------------------------------------
	/**
	 *	デストラクタ.
	 */
	~SkillAddTurn()
	{
	}

	//-------------------------------------------------------------------------
	/**
	 *	スキル開始 !!
	 * 
	 */
	public override void StartSkill()
	{
		b_Active = true ;
		b_Ready	 = false ;
	}
	
	//-------------------------------------------------------------------------
	/**
	 *	毎フレーム更新.
	 * 
	 */
	public override Skill.RESULT Update()
	{
		// アクティブではない !!
		if( b_Active == false ){
			return Skill.RESULT.IDLE ;
		}
		if( !IsLoadTexture ) {
			return Skill.RESULT.IDLE ;
		}

		// b_Ready splits the work over two Update calls, so the cutin starts one call before the
		// effect is applied.
		if( b_Ready == false ){
			b_Ready = true ;

			startCutin() ;
		}
		else{
			b_Active = false;

			// 火炎爆弾の準備中カウンタを変更する
			if (this.type == "bomb") {
				// Both lookups must find an attack, since AddTurn is called straight on each
				// result.
				var fireBomb = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetEnemyAttack ("fire_bomb");
				fireBomb.AddTurn (this.num);

				var bomb = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetEnemyAttack ("bomb");
				bomb.AddTurn (this.num);
			}

			// 直後に更新やられたので、即帰る !!
			return Skill.RESULT.DIRECT ;
		}

		return Skill.RESULT.IDLE ;
	}
}
