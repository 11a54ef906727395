/*
 * Adds a combo bonus when the selected blocks cover every colour in the first generic parameter.
 * Only distinct elements accepted by ElementUtil.IsLessThanPurpleSub count. The bonus uses that
 * parameter's rate rather than the skill rate.
 */
using UnityEngine;
using System.Linq;

public class AtkUpMultiElementCombo : ComboRate
{
	GenericParam param;
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="index">Index.</param>
	protected override void CallOnLoad(int index)
	{
		param = skillData.genericParam.FirstOrDefault();
	}
	/// <summary>
	/// combo
	/// </summary>
	public override void Combo(){
		FieldCombo(skillData,
		(block) => 
		{
			var deleteGemElement = block.GroupBy(b => b.element).Select(g=>g.Key).Where(ElementUtil.IsLessThanPurpleSub);
			// Without a parameter nothing is added, and an empty Colors list makes All true.
			if(param != null && param.Colors.All((e) => deleteGemElement.Contains(e))){
				return true;
			}
			return false;
		},
		(comboInfo) => {
			comboInfo.skillPow = skillData.genericParam[0].rate; 
			return;
		});
	}

	public override void ComboCheck()
	{
		
	}
}
