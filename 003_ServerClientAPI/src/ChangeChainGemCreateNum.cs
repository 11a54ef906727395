/*
 * On load, runs the base load step, then sets the field's comboBlockNum from skillData.num, never
 * below 1.
 */
using UnityEngine;

/// <summary>
/// 同時生成数アップ
/// </summary>
public class ChangeChainGemCreateNum : LeaderSkill {

	public ChangeChainGemCreateNum() {

	}

    protected override void CallOnLoad(int index)
    {
        base.CallOnLoad(index);
        
        // Mathf.Maxで最低値を1に制限
        SingletonMonoBehaviour<GameFieldObject>.Instance.comboBlockNum = Mathf.Max( 1, skillData.num );
    }
}
