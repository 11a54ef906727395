/*
 * Runs a barrier skill that holds counter charges. Each activation adds guardNum charges. While
 * charges remain, Guard consumes one for each hit whose element is in elems, records a
 * counter-damage value and can zero the incoming damage. Counter then hands that recorded damage
 * out once. The barrier effect's "switch" flag follows whether charges remain, and Resume/Suspend
 * carry the charge count across an INFO object.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillCounter : Skill,ISkillCancel
{
	private readonly float counter_rate;
	private List<ELEMENT> elems;
	private ELEMENT dmgElem;
	private int guardNum;
	private int counterNum = 0;
	private bool bNoDamage;

	private GameObject effect;

	private int counter_dmg = 0;
	private ELEMENT counter_elem;

	public SkillCounter(int skillID ,int imageID , int elementID , List<ELEMENT> elems , ELEMENT dmgElem , int num , float counter_rate , bool bNoDamage )
	{
		this.Id = skillID;
		this.ElementID = elementID;
		this.createCutin( skillID , imageID , elementID );

		this.elems = elems;
		this.dmgElem = dmgElem;
		this.guardNum = num;

		this.counter_rate = counter_rate;
		this.bNoDamage = bNoDamage;

		// The barrier prefab is added under Panel_Bottom as soon as the skill is constructed. It
		// stays hidden until the switch is set.
		GameObject prefab = Resources.Load("diver_skill_barrier") as GameObject;
		effect = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom , prefab );
	}

	public override void StartSkill()
	{
		this.b_Active = true;
		this.b_Ready  = false;
	}
	public override Skill.RESULT Update()
	{
		if( b_Active == false )		return Skill.RESULT.IDLE;
		if( IsLoadTexture == false ) return Skill.RESULT.IDLE;

		if( b_Ready == false )
		{
			startCutin();
			this.b_Ready = true;
		}
		else
		{
			MenuUtil.SetBool( effect , null , "switch" , true );
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dvrskl_barriar" , true );

			// Charges stack, so activating twice with guardNum 2 leaves four.
			counterNum = counterNum + guardNum;

			this.b_Active = false;
			return Skill.RESULT.DIRECT;
		}

		return Skill.RESULT.IDLE;
	}

	public override int Guard( ELEMENT element , int dmg )
	{
		if( 0 < counterNum )
		{
			if( ElementUtil.Contain( elems , element ) )
			{
				// The value is truncated to an int. For example, 1000 damage at rate 0.5 stores
				// 500, but 1 damage at 0.5 stores 0, and Counter then reports nothing.
				counter_dmg = (int)( dmg * counter_rate );
				counter_elem = element;

				// 攻撃をカウンタしたら.そしてnum設定されていなければなんもしない
				counterNum--;
				if( counterNum <= 0 )
				{
					MenuUtil.SetBool( effect , null , "switch" , false );
				}
				else
				{
					MenuUtil.SetTrigger( effect , null , "hit" );
				}

				if( bNoDamage )
				{
					dmg = 0;
				}				

			}
		}

		return dmg;
	}

	public override bool Counter( ref ELEMENT elem , ref int dmg )
	{
		if( counter_dmg > 0 )
		{
			// ELEMENT.NONE means the counter reuses the element of the hit that was guarded.
			if( dmgElem == ELEMENT.NONE )
			{
				elem = counter_elem;				
			}
			else
			{
				elem = dmgElem;
			}

			dmg = counter_dmg;
			// Clearing the value makes each recorded counter fire at most once.
			counter_dmg = 0;

			return true;
		}

		return false;
	}

	public override INFO Resume()
	{
		// Only counterNum is stored. A pending counter_dmg is not included in INFO.
		ResumeInfo.num = counterNum;

		return ResumeInfo;
	}

	public override void Suspend( INFO info )
	{
		counterNum = info.num;

		if( 0 < counterNum )
		{
			MenuUtil.SetBool( effect , null , "switch" , true );
		}
	}

	public override bool IsBuffSkillActivate()
	{
		if( this.counterNum > 0 )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Removes every charge and hides the barrier. Any counter_dmg already recorded is left for
	/// Counter to hand out.
	/// </summary>
	void ISkillCancel.Cancel()
	{
		counterNum = 0;
		MenuUtil.SetBool( effect , null , "switch" , false );
	}
}
