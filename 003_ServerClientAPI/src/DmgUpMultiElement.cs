/*
 * Adds a combo bonus only when every colour in elems matches the element of some ComboInfo from
 * this turn. CallOnLoad shows the gauge and creates one charge point per colour. ComboCheck lights
 * each point whose colour has been chained. Combo counts the matched colours, adds the bonus on a
 * full match, then resets the gauge whether or not it fired.
 */
using UnityEngine;

public class DmgUpMultiElement : ComboRate {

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
				// The break counts each colour at most once: two colours with three entries of the
				// first and one of the second give 2.
				if (elem == comboInfo.element) {
					condition++;
					break;
				}
			}
		}
		
		// スキルのブロック条件が全部満たしていたのなら
		if(condition == skillData.elems.Count){
			var comboInfo = new ComboInfo();
			comboInfo.skillPow = skillData.rate;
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
					cp.ready = true;	// ブロック一個分は表示
					break;
				}
			}
			
			MenuUtil.SetInteger(l_skill_root, null, cp.trigger, (cp.ready)? 1 : 0);
		}
	}
}
