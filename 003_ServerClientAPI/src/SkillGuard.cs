/*
 * A barrier that shrinks hits of the elements in elems for the next guardNum matching hits. After
 * StartSkill, Update plays the cut-in on its first pass and on the second clears every diver's
 * SkillGuard shield, shows the effect and arms counterNum. Guard counts matching hits down and
 * turns the effect off at zero. Resume and Suspend save and restore the remaining count.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillGuard : Skill, ISkillCancel
{
	private float		guard_rate;
	private List<ELEMENT>	elems;
	private int			guardNum;
	private int			counterNum;
	private GameObject	effect;
	
	public SkillGuard(int skillID, int imageID, int elementID, List<ELEMENT> elems, int num, float guard_rate)
	{
		Id			     = skillID;
		ElementID		 = elementID;
		createCutin(skillID, imageID, elementID);
		this.elems = elems;
		guardNum = num;
		this.guard_rate	 = guard_rate;
		// The effect object is made once here under Panel_Bottom; afterwards it is only toggled
		// through its "switch" bool and "hit" trigger.
		effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom, Resources.Load("diver_skill_barrier") as GameObject);
	}
	~SkillGuard(){}
	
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
			startCutin();
			b_Ready = true;
		}
		else
		{
			DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
			
			// 自分より以前にシールドを展開しているダイバーのシールドをスキル終了
			for( int i = 0; i < diver_manager.GetDiverNum(); ++i )
			{
				DiverObject diver = diver_manager.Diver(i);
				if( diver.skill is SkillGuard )
				{
					((SkillGuard)diver.skill).Delete();
				}
			}
			
			
			MenuUtil.SetBool(effect, null, "switch", true);

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_barriar", true);
			counterNum = guardNum;
			
			b_Active = false;

			return RESULT.DIRECT;
		}
		
		return RESULT.IDLE;
	}
	
	public override int Guard(ELEMENT element, int dmg)
	{
		if( counterNum > 0 && ElementUtil.Contain(elems, element) )
		{
			--counterNum;
			// The hit that uses up the last charge switches the barrier off instead of playing the
			// hit animation.
			if( counterNum <= 0 )
			{
				MenuUtil.SetBool(effect, null, "switch", false);
			}
			else
			{
				MenuUtil.SetTrigger(effect, null, "hit");
			}

			// The int cast truncates: dmg 100 with guard_rate 0.3 returns 30.
			return (int)(dmg * guard_rate);
		}

		return dmg;
	}
	
	public override Skill.INFO Resume()
	{
		ResumeInfo.num = counterNum;
		return ResumeInfo;
	}
	
	public override void Suspend(Skill.INFO info)
	{
		counterNum = info.num;
		// A restored count of zero leaves the effect as it is.
		if( counterNum > 0 )
		{
			MenuUtil.SetBool(effect, null, "switch", true);
		}
	}
	
	public void Delete()
	{
		counterNum = 0;
		MenuUtil.SetBool(effect, null, "switch", false);
	}
	//防御判定を使うために別口で防御可能な状態を公開
	public override bool IsBuffSkillActivate()
	{
		if (counterNum > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Cancel only drops the barrier through Delete, which zeroes the counter and hides the effect.
	/// </summary>
	public void Cancel()
	{
		Delete();
	}
}
