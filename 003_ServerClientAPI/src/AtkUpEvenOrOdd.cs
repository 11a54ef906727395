using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Raises attack when the count of cleared blocks is even or odd, as set by the first generic
/// parameter.
/// </summary>
public class AtkUpEvenOrOdd : ComboRate
{
	GenericParam data;
	ComboType type;

	/// <summary>
	/// コンボの種類
	/// </summary>
	private enum ComboType
	{
		None,
		Even,
		Odd,				
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="index">Index.</param>
	protected override void CallOnLoad(int index)
	{
		base.CallOnLoad(index);

		// FirstOrDefault yields null on an empty parameter list, and the next lines read data
		// without a check.
		data = skillData.genericParam.FirstOrDefault();

		// 条件
		StringParser.String2Enum<ComboType>(data.specific, out type, true);		
			
		// 条件色指定なしの場合
		if(1 > data.Colors.Count){
			// With no colours given, ANY is stored as the condition colour so that any block
			// colour passes.
			data.color0 = ELEMENT.ANY;
		}
	}

	/// <summary>
	/// コンボ処理
	/// </summary>
	public override void Combo()
	{
		FieldCombo(skillData, 
		(blocks) => 
		{
			var divers = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers();

			// ダイバーに属性が存在するか
			if (!blocks.Any(b => divers.Any(d => d.Element == b.element || d.ElementSub == b.element))) {
				return false;
			}

			// ブロック数が条件に合うか
			switch (type) {
				case ComboType.None:
					return false;
				case ComboType.Even:
					//　偶数 かつ 属性の条件を満たしているか
					if (CheckElementCondition(blocks) && blocks.Count % 2 == 0) {
						return true;
					}
				break;
				case ComboType.Odd:
					//　奇数 かつ 属性の条件を満たしているか
					if (CheckElementCondition(blocks) && blocks.Count % 2 != 0) {
						return true;
					}
				break;
			}

			return false;
		});
	}

	/// <summary>
	/// 属性の条件を満たしているかを調べる
	/// </summary>
	/// <returns><c>true</c>, if element condition was checked, <c>false</c> otherwise.</returns>
	/// <param name="blocks">Blocks.</param>
	private bool CheckElementCondition(List<BlockObject> blocks)
	{
		// Passes when ANY is listed or any listed colour appears among the cleared blocks.
		return data.Colors.Contains(ELEMENT.ANY) || data.Colors.Any(i => blocks.Select(b => b.element).Contains(i));
	}
	

	/// <summary>
	/// コンボ情報チェック
	/// </summary>
	public override void ComboCheck()
	{
	}
	
}
