/*
 * Multiplies a combo rate for each generic parameter whose gem colour appears at least num times
 * among the selected blocks, and adds a bonus only when the product exceeds 1.
 */
using UnityEngine;
using System.Linq;

public class ElementChain : ComboRate
{
	/// <summary>
	/// combo
	/// </summary>
	public override void Combo()
	{
		FieldCombo(skillData,
			(blocks) => 
			{	
				float comboRate = 1;	// クライアント側で倍率を蓄積
				foreach (var param in skillData.genericParam) {
					// 消しブロックの数
					var selectedCount = blocks.Count((b) => b.element == param.gemColor);
					if(selectedCount >= param.num){
						comboRate *= param.rate;
					}
				}
				//倍率を格納
				skillData.rate = comboRate;
				if(comboRate > 1){
					return true;
				}
				return false;
			});
	}
	
	/// <summary>
	/// コンボチェック
	/// </summary>
	public override void ComboCheck()
	{
	}
}
