/// <summary>
/// Plays a cut-in and then activates the BreakAround field buff, passing addTurn as the buff's
/// first argument. The four direction flags are copied into the buff, and each constructor int
/// counts as enabled when it is nonzero. Update returns IDLE until the cut-in has started, then
/// DIRECT once the buff is applied.
/// </summary>
public class Skill_BreakAround : Skill
{
	private bool breakLeft;

	private bool breakRight;

	private bool breakUp;

	private bool breakDown;

	private readonly int addTurn;

	public Skill_BreakAround(int skillID, int imageID, int elementID, int addTurn, int left, int right, int top, int bottom)
	{
		this.Id = skillID;
		this.addTurn = addTurn;
		this.breakLeft = (left != 0);
		this.breakRight = (right != 0);
		this.breakUp = (top != 0);
		this.breakDown = (bottom != 0);
		this.createCutin(skillID, imageID, elementID);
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
			BreakAround fieldBuff = FieldBuff.GetInstance<BreakAround>();
			fieldBuff.BuffActivate(this.addTurn, delegate(BreakAround t)
			{
				t.BreakDown = this.breakDown;
				t.BreakLeft = this.breakLeft;
				t.BreakRight = this.breakRight;
				t.BreakUp = this.breakUp;
			});
			return Skill.RESULT.DIRECT;
		}
		return Skill.RESULT.IDLE;
	}
}
