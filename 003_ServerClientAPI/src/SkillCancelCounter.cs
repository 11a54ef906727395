/// <summary>
/// Plays a cut-in, then calls RemoveCounter on every living enemy. Update is polled: after
/// StartSkill, the first call with the texture loaded starts the cut-in, and the next call applies
/// the effect and deactivates.
/// </summary>
public class SkillCancelCounter : Skill
{
	public SkillCancelCounter(int skillID, int imageID, int elementID)
	{
		this.Id = skillID;
		this.ElementID = elementID;
		this.createCutin(skillID, imageID, elementID);
	}

	~SkillCancelCounter()
	{
	}

	public override void StartSkill()
	{
		this.b_Active = true;
		this.b_Ready = false;
	}

	public override Skill.RESULT Update()
	{
		if (!this.b_Active)
		{
			return Skill.RESULT.IDLE;
		}
		if (!this.IsLoadTexture)
		{
			return Skill.RESULT.IDLE;
		}
		if (!this.b_Ready)
		{
			this.b_Ready = true;
			this.startCutin();
		}
		else
		{
			this.b_Active = false;
			EnemyManager instance = SingletonMonoBehaviour<EnemyManager>.Instance;
			if (instance.GetEnemyAliveList().Count == 0)
			{
				// With no enemies alive, nothing is removed and END_DO_NOTHING is reported instead
				// of DIRECT.
				return Skill.RESULT.END_DO_NOTHING;
			}
			foreach (int current in instance.GetEnemyAliveList())
			{
				instance.RemoveCounter(current, true);
			}
			return Skill.RESULT.DIRECT;
		}
		return Skill.RESULT.IDLE;
	}
}
