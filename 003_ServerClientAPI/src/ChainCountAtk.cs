using UnityEngine;

/// <summary>
/// 指定文字数撃
/// </summary>
public class ChainCountAtk : ComboRate {
	public ChainCountAtk() {

	}

	/// <summary>
	///	コンボ処理
	/// </summary>
	public override void Combo() {
		//	フィールドコンボ
		FieldCombo( skillData, (selectedBlocks) => selectedBlocks.Count >= skillData.num );
	}

	public override void ComboCheck() {
	}
}
