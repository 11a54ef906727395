/// <summary>
/// Decides whether a defensive leader skill triggers and plays its cut-in when it does. DEF_N
/// triggers while count is below i_rate and counts each use. DEF_NR triggers when prevHP is at
/// least rate percent of max HP; for example, 800 of 1000 is 80, which meets a rate of 50. Other
/// types return false.
/// </summary>
public class Remains : LeaderSkill
{
	public Remains()
	{
	}

	public bool Defens(float prevHP)
	{
		DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		switch (base.skillData.type)
		{
		case LeaderSkill.LeaderSkillType.DEF_N:
			if (base.skillData.count < base.skillData.i_rate)
			{
				base.skillData.count++;
				CutIn(base.skillData.slotID, base.skillData.element, base.skillData.chF, base.skillData.name_cutin, base.skillData.info_cutin, base.skillData.diverID);
				return true;
			}
			break;
		case LeaderSkill.LeaderSkillType.DEF_NR:
			if (base.skillData.rate <= 100f * prevHP / diver_manager.MaxHitpoint)
			{
				CutIn(base.skillData.slotID, base.skillData.element, base.skillData.chF, base.skillData.name_cutin, base.skillData.info_cutin, base.skillData.diverID);
				return true;
			}
			break;
		}
		return false;
	}
}
