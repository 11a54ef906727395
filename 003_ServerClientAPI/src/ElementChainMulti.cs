/*
 * Requires every generic parameter's colour to appear at least num times among the selected
 * blocks. Each parameter gets a charge point that holds its colour and count, and ComboCheck
 * lights it as combo entries add up.
 */
using UnityEngine;
using System.Linq;

public class ElementChainMulti : ComboRate
{
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="index">Index.</param>
	protected override void CallOnLoad(int index)
	{
		ActiveChargePoint(index);
		foreach (var param in skillData.genericParam) {
			AddChargePoint(skillData, index, param.gemColor, param.num);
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
			// 消しブロックの数
			foreach (var param in skillData.genericParam) {
				// 消しブロックの数
				var selectedCount = blocks.Count((b) => b.element == param.gemColor);
				// Any colour short of its count fails the check; with no parameters the check
				// always passes.
				if(selectedCount < param.num){
					return false;
				}
			}
			return true;
		});
	}

	/// <summary>
	/// ゲージの処理
	/// </summary>
	public override void ComboCheck()
	{
		foreach (var cp in skillData.cp) {
			cp.ready = false;
			
			// count carries across entries, so a num of 5 is met by 3 blocks in one entry and 2 in
			// the next, and the point lights on the second.
			int count = 0;
			foreach (var comboInfo in SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList) {
				foreach (var block in comboInfo.blocks) {
					if (block.element == cp.element) {
						count++;
					}
				}
				if (count >= cp.num) {
					cp.ready = true;
					break;
				}
			}
			
			MenuUtil.SetInteger(l_skill_root, null, cp.trigger, (cp.ready)? 1 : 0);
		}
	}
}
