/*
 * Pays a combo bonus when at least one colour in elems was chained this turn and a larger one when
 * all were. One charge point per colour is lit in ComboCheck by any entry of that colour. Every
 * Combo call resets the gauge at the end.
 */
using UnityEngine;

public class DmgUpMultiElementEx : ComboRate {

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="index">Index.</param>
	protected override void CallOnLoad(int index)
	{
		ActiveChargePoint(index);
		
		// 消すべきブロックの色の数だけチャージポイントを追加
		foreach (var elem in skillData.elems) {
			AddChargePoint(skillData, index, elem, 1);				
		}		
	}
	
	/// <summary>
	/// コンボ処理
	/// </summary>
	public override void Combo()
	{
		// スキルのブロック条件数
		int condition = 0;
		foreach (var elem in skillData.elems) {
			foreach (var comboInfo in SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList) {
				if (elem == comboInfo.element) {
					condition++;
					break;
				}
			}
		}
		
		// スキルのブロック条件が一つでも満たしていたのなら
		if(0 < condition){
			var comboInfo = new ComboInfo();
			comboInfo.skillPow = skillData.rate;

			// 複数消し成功
			if(condition == skillData.elems.Count){
				comboInfo.skillPow *= skillData.greater_rate;
			}


			comboInfo.slotID = skillData.slotID;	// スキル一回しか処理していないので、どのスキルか特定するためにslotIDを渡す。
			SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList.Add(comboInfo);
		}


		//ゲージリセット
		ResetPoint(skillData);
	}
	
	/// <summary>
	/// コンボ情報チェック
	/// </summary>
	public override void ComboCheck()
	{
		foreach (var cp in skillData.cp) {
			cp.ready = false;
			
			foreach (var comboInfo in SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList) {
				if (cp.element == comboInfo.element) {
					// One matching entry is enough to light the point.
					cp.ready = true;	// ブロック一個分は表示
					break;
				}
			}
			
			MenuUtil.SetInteger(l_skill_root, null, cp.trigger, (cp.ready)? 1 : 0);
		}
	}
}
