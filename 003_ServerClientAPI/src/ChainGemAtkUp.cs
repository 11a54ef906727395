using UnityEngine;

/// <summary>
/// Shows num chain markers and raises attack only when all of them are lit.
/// </summary>
public class ChainGemAtkUp : ComboRate {

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="index">Index.</param>
	protected override void CallOnLoad(int index)
	{
		ActiveChargePoint(index);
		// AddChargePoint stops at six, so a num above six still shows six markers.
		for (int i = 0; i < skillData.num; i++) { // num 個チャージポイントを追加
			AddChargePoint(skillData, index, ELEMENT.MULTI, 1);
		}
	}


	/// <summary>
	/// エッジコンボ処理
	/// </summary>
	public override void Combo()
	{
		bool allReady = true;
		foreach (var cp in skillData.cp) {
			if (cp.ready == false) {
				allReady = false;
				break;
			}
		}
		
		// With no charge points, allReady stays true and the skill fires every time.
		if(allReady == true){
			var comboInfo = new ComboInfo();
			comboInfo.skillPow = skillData.rate;
			comboInfo.slotID = skillData.slotID;	//スキル一回しか処理していないので、どのスキルか特定するためにslotIDを渡す。
			SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList.Add(comboInfo);
		}
		
		//ゲージのリセット
		ResetPoint(skillData);
	}
	
	/// <summary>
	/// コンボチェック
	/// </summary>
	public override void ComboCheck()
	{
		// Marker i is lit when more than i combo entries exist; for example, 3 entries light the
		// first two markers.
		int cnt = SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList.Count;
		foreach (var cp in skillData.cp) {
			cp.ready = (cnt > 1)? true : false;
			--cnt;
			MenuUtil.SetInteger(l_skill_root, null, cp.trigger, (cp.ready)? 1 : 0);			
		}
	}
}
