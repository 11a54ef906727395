/// <summary>
/// Over repeated Update calls after StartSkill, plays the cut-in on the first ready call, then on
/// the next call activates the field-wide DamageRateChange buff for maxTurn turns at addRate and
/// returns DIRECT.
/// </summary>
public class SkillDmgUpAll : Skill {		//全属性攻撃UP

	private int maxTurn;
	private int leftTurn;
	private int addRate;

	public SkillDmgUpAll(int skillID, int imageID, int elementID, int add, int num){ 

		this.Id = skillID;
		this.ElementID = elementID;
		this.createCutin(skillID, imageID, elementID);

		this.addRate = add;
		this.leftTurn = 0;
		this.maxTurn = num;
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

		// addRate reaches the buff only through this callback's assignment to Rate.
		FieldBuff.GetInstance<DamageRateChange> ().BuffActivate<DamageRateChange> (maxTurn, (t) => {
			t.Rate = addRate;
		});

		return Skill.RESULT.DIRECT;
	}
}
