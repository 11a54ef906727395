/// <summary>
/// Runs over repeated Update calls after StartSkill: the first ready call starts the cut-in, and
/// the next sets the casting diver's charge to power and returns DIVER_ATK, or DIVER_ATK_ALL when
/// bAll is set.
/// </summary>
public class SkillDirectAtkFixed : Skill {		//単体ダイレクトアタック（固定値）

	private int		power;
	private bool	bAll;

	public SkillDirectAtkFixed(int skillID, int imageID, int elementID, int power, bool bAll){ 

		this.Id = skillID;
		this.ElementID = elementID;
		this.createCutin(skillID, imageID, elementID);

		this.power = power;
		this.bAll = bAll;
	}

	~SkillDirectAtkFixed(){
	}

	public	override void StartSkill()
	{
		b_Active = true;
		b_Ready = false;
	}

	public	override Skill.RESULT Update()
	{
		if (b_Active == false) return Skill.RESULT.IDLE;
		if (IsLoadTexture == false) return Skill.RESULT.IDLE;

		if (b_Ready == false) {
			b_Ready = true;
			this.startCutin();
			return Skill.RESULT.IDLE;
		}

		b_Active = false;
		// Assigns rather than adds, so any charge the diver already had is replaced by power.
		SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(Index).ChargePoint = power;

		if (this.bAll) {
			return Skill.RESULT.DIVER_ATK_ALL;
		}

		return Skill.RESULT.DIVER_ATK;
	}
}
