/// <summary>
/// Returns the SCORE_R multiplier: rate when ch_num is 1, or when ch_num is 0 on special stage type
/// 3. In every other case, and for any other skill type, it returns 1.
/// </summary>
public class ScoreSpRate : LeaderSkill
{
	public ScoreSpRate()
	{
	}

	public float ScoreRate()
	{
		float rate = 1f;
		LeaderSkill.LeaderSkillType type = base.skillData.type;
		if (type != LeaderSkill.LeaderSkillType.SCORE_R)
		{
			return rate;
		}
		if ((base.skillData.ch_num == 0 && SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == 3) || base.skillData.ch_num == 1)
		{
			rate *= base.skillData.rate;
		}
		return rate;
	}
}
