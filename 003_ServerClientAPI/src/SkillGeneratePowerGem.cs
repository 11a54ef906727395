/*
 * Converts some of the field's gems of the configured source colors into power gems of one
 * destination color. The constructor collects those colors from the generic parameters. After
 * StartSkill, Update takes two passes once the texture is loaded: the first starts the cut-in, the
 * second asks the gem manager for num random gems of the source colors, converts them and returns
 * DIRECT.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 任意のジェムをパワージェムに変形させるスキル
/// </summary>
public class SkillGeneratePowerGem :Skill
{
	private int num;																	//変形させるジェムの数
	private List<ELEMENT> srcElement = new List<ELEMENT>();
	private ELEMENT descElement = ELEMENT.NONE;

	public SkillGeneratePowerGem(int skillID, int imageID, int elementID, int num, List<Dictionary<string, string>> genericParam) {
		Id = skillID;
		ElementID = elementID;
		createCutin(skillID, imageID, elementID);
		this.num = num;

		// With an empty parameter list, srcElement stays empty and descElement stays NONE.
		if ( genericParam.Count > 0) {
			getElementData(genericParam);
		}
	}

	~SkillGeneratePowerGem(){}

	//skillsデータから変化前後の色をリストに格納する
	private void getElementData(List<Dictionary<string, string>> genericParam) {

		foreach (var v in genericParam) {
			// Each "src" is a comma-separated color list, and every color in it is appended to
			// srcElement.
			var src = v["src"].Split(',');										//変化前ジェムはリストになっているので
			var dest = v["dest"];

			foreach (var color in src) {
				srcElement.Add(ElementUtil.Element(color));
			}
			
			// descElement is overwritten by each entry, so the last "dest" wins while sources pile
			// up. Entries {src "a,b", dest X} and {src "c", dest Y} give sources [a, b, c] and
			// destination Y.
			descElement = ElementUtil.Element(dest);
		}
	}

	public override void StartSkill() {
		b_Active = true;
		b_Ready = false;
	}

	public override RESULT Update() {
		if (!b_Active)
		{
			return RESULT.IDLE;
		}

		if (!IsLoadTexture)
		{
			return RESULT.IDLE;
		}

		if (!b_Ready)
		{
			startCutin();
			b_Ready = true;
		}
		else
		{
			b_Active = false;

			List<BlockObject> gems = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.GetRandomElemFromList(srcElement, num);
			SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlockToPowerGem(gems, descElement);


			return RESULT.DIRECT;
		}

		return RESULT.IDLE;
	}
}
