/*
 * Cancels part of an enemy attack in two frames. The first active Update plays the cutin. The next
 * frame looks up the attack by type and calls Cancel(num) when one exists. It returns MOVE_BLOCK
 * whether or not an attack was found.
 */
using UnityEngine;

/// <summary>
/// ロック解除のスキル
/// </summary>
public class SkillUnlock : Skill
{
	/// <summary>
	/// 召喚獣から見た解除する攻撃の種類 self or enemy or boss
	/// </summary>
	private string		type;

	private int			num;

	public SkillUnlock(
		int skillID,
		int imageID,
		int elementID,
		string type,
		int num)
	{
        Id				= skillID;
        ElementID		= elementID;
		createCutin(skillID, imageID, elementID);

		this.num		= num;
		this.type		= type;
	}
	~SkillUnlock()
	{
	}

	public override void StartSkill()
	{
		b_Active		= true;
		b_Ready			= false;
	}
	
	public override Skill.RESULT Update()
	{
		if(!b_Active)
		{
			return Skill.RESULT.IDLE;
		}
		if(!this.IsLoadTexture)
		{
			return Skill.RESULT.IDLE;
		}

		if(b_Ready == false)
		{
			b_Ready = true;
			startCutin();
		}
		else
		{
			b_Active = false;

			EnemyAttack attack = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetEnemyAttack(type);
			if(attack != null)
			{
				attack.Cancel(num);
			}

			return Skill.RESULT.MOVE_BLOCK;
		}
		return Skill.RESULT.IDLE;
	}
}
