/*
 * Raises or lowers the drop rate of one gem element through the GemDropRateChange field buff. The
 * constructor parses one Param from each string dictionary. After the cut-in, Update activates the
 * buff with the first Param's num and a rate added to the current one. When isUp is false, every
 * parsed rate is negated, so the same Add calculation lowers the rate instead.
 */
using System.Collections.Generic;

public class SkillColorDropChange : Skill
{
	private List<SkillColorDropChange.Param> paramList = new List<SkillColorDropChange.Param>();

	private int num = 3;

	private bool isRateUp = true;

	public SkillColorDropChange(int skillID, int imageID, int elementID, bool isUp, List<Dictionary<string, string>> genericParamDic)
	{
		this.Id = skillID;
		this.ElementID = elementID;
		this.createCutin(skillID, imageID, elementID);
		// This must run before SetParamList, which reads isRateUp to choose each rate's sign.
		this.isRateUp = isUp;
		this.SetParamList(genericParamDic, elementID);
		if (this.paramList.Count > 0)
		{
			this.num = this.paramList[0].num;
		}
	}

	private void SetParamList(List<Dictionary<string, string>> genericParamDic, int elementID)
	{
		for (int i = 0; i < genericParamDic.Count; i++)
		{
			SkillColorDropChange.Param param = new SkillColorDropChange.Param();
			foreach (KeyValuePair<string, string> current in genericParamDic[i])
			{
				// Unknown keys are ignored, and missing keys keep the Param defaults: num 3, rate
				// 0.
				switch (current.Key)
				{
				case "gemColor":
					param.targetElemn = StringParser.String2Element(current.Value, (ELEMENT)elementID);
					break;
				case "rate":
					param.targetRate = StringParser.String2Float(current.Value);
					if (!this.isRateUp)
					{
						// Example: rate "20" with isUp false is stored as -20.
						param.targetRate = -param.targetRate;
					}
					break;
				case "num":
					param.num = StringParser.String2Int(current.Value);
					break;
				}
			}
			this.paramList.Add(param);
		}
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
			this.startCutin();
			this.b_Ready = true;
			return Skill.RESULT.IDLE;
		}
		this.ColorDropChange();
		this.b_Active = false;
		return Skill.RESULT.DIRECT;
	}

	private void ColorDropChange()
	{
		// Only the first entry is applied; with no entries, defaults and the skill's own element are used.
		SkillColorDropChange.Param param = (this.paramList.Count > 0) ? this.paramList[0] : new SkillColorDropChange.Param { num = this.num, targetElemn = (ELEMENT)this.ElementID };
		GemDropRateChange instance = FieldBuff.GetInstance<GemDropRateChange>();
		instance.BuffActivate(param.num, delegate(GemDropRateChange t)
		{
			t.CalcMethod = GemDropRateChange.RateCalcMethod.Add;
			t.TargetElement = param.targetElemn;
			// The cast truncates toward zero, so 12.7 becomes 12 and -12.7 becomes -12.
			t.Rate = (int)param.targetRate;
		});
	}

	/// <summary>
	/// Holds one parsed dictionary entry; num defaults to 3, like the outer field.
	/// </summary>
	private class Param
	{
		public ELEMENT targetElemn;

		public float targetRate;

		public int num = 3;
	}
}
