/*
 * Records a poison effect on the diver at this skill's Index. After StartSkill, Update plays the
 * cut-in on its first pass. On the second it writes the turn count, target and damage onto that
 * DiverObject and returns DIVER_ATK_POISON. This class applies no damage itself.
 */
using System;

public class SkillPoison : Skill
{
	private int iDamage;
	private string sTypeDmg;
	private string sTarget;
	private int iTurn;

	/// <summary>
	/// The defaults are 1 damage, type "percent", target "self" and 3 turns.
	/// </summary>
	public SkillPoison(int sID, int imgID, int eleID, int dmg = 1, string type = "percent", string target = "self", int turn = 3)
	{
		Id = sID;
		ElementID = eleID;
		iDamage = dmg;
		sTypeDmg = type;
		sTarget = target;
		iTurn = turn;

		// DebugParameters has an empty body.
		DebugParameters ();

		createCutin(sID, imgID, eleID);
	}
	
	~SkillPoison() {}
	
	public override void StartSkill()
	{
		b_Active = true;
		b_Ready = false;
	}
	
	public override RESULT Update()
	{
		if( !b_Active )
		{
			return RESULT.IDLE;
		}

		if( !IsLoadTexture )
		{
			return RESULT.IDLE;
		}

		if( !b_Ready )
		{
			b_Ready = true;
			startCutin();
		}
		else
		{
			b_Active = false;
			DiverObject _diverTarget = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(Index);	 //スキル使用者とターゲットは同じ

			//基本パラメータをダイバーデータに記録しておく
			SetPoisonToDiver(_diverTarget);

			return RESULT.DIVER_ATK_POISON;
		}
		
		return RESULT.IDLE;
	}

	//ターン経過消去はターン終了時に複数行われる為、ここでは行わない
	private void SetPoisonToDiver(DiverObject diver)
	{
		diver.poisonTurnLeft = iTurn;
		diver.poisonTarget = sTarget;
		//要求仕様にないTypeを指定された場合、割合MP消費などにしたかったのだろうか
		//ステータスウィンドウの方でMPを迷演算させている所が怪しい気がする
		if (sTypeDmg.Contains("fixed"))
		{
			// A type containing "fixed" stores iDamage as poisonDmg. Any other type, including the
			// default "percent", stores the same number as poisonRate.
			diver.poisonDmg = iDamage;
		}
		else
		{
			diver.poisonRate = iDamage;
		}
	}
	
	private void DebugParameters()
	{
	}
}
