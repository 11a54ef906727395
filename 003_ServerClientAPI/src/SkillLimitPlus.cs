/*
 * 残りターン数増加スキル
 * 天候スキルと絡めて追加要素が増えないか警戒しておく
 * 混乱ジェム追加
 * ターン制限増加
 * 時間制限増加
 */
public class SkillLimitPlus : Skill
{
	/// <summary>
	/// None of the arguments are stored and no cut-in is created.
	/// </summary>
	public SkillLimitPlus(int skillID, int imageID , int elementID , int turn , int time)
	{
	}
	~SkillLimitPlus() {}
	
	public override void StartSkill()
	{
	}
	
	/// <summary>
	/// Returns IDLE on every call, whatever the state.
	/// </summary>
	public override RESULT Update()
	{
		return RESULT.IDLE;
	}
}
