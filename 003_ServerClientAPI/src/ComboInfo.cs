using System.Collections.Generic;

/// <summary>
/// 繋いだ宝石のかたまり一つ分。マルチで区切られ、マルチの後のかたまりは blocks[0] がそのマルチ。
/// リーダースキルのコンボは blocks を持たず skillPow と slotID だけを持つ。
/// </summary>
public class ComboInfo
{
	public List<BlockObject> blocks = new List<BlockObject>();
	public ELEMENT element = ELEMENT.NONE;
	public int num;				// 攻撃に数える個数(マルチと無効化マスを除く)
	public int heal_num;
	public int multi_level;		// 先頭マルチの倍率
	public float skillPow;		// リーダースキルのコンボ倍率
	public int slotID;			// そのリーダースキルの枠
}
