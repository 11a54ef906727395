/*
 * Buff that hides enemies' element icons while active and shows them again when it ends. Update
 * passes every living enemy to SetElementIconVisible, which skips enemies already in dispList, so
 * each enemy's icon is switched only once per state. SetBuff and RemoveBuff both clear the list,
 * so the next Update applies the new state to every living enemy.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 敵の弱点属性を隠す
/// </summary>
public class HideEnemyElement : FieldBuff
{
    private const string PANE_NAME = "HideEnemyElement";

    private List<EnemyObject> dispList = new List<EnemyObject>();	//表示した奴をたまに記録しないと骸殻出すのパフォーマンスが悪い

    protected override void RemoveBuff()
    {
        FieldBuffPanePartsBase buffPane = GetBuffPane();
        SingletonMonoBehaviour<FieldBuffPane>.Instance.SetPaneActive(buffPane, false);

        dispList.Clear();
    }

    protected override void SetBuff()
    {
        FieldBuffPanePartsBase buffPane = GetBuffPane();

        SingletonMonoBehaviour<FieldBuffPane>.Instance.SetPaneActive(buffPane, true);
        buffPane.SetTurn(remainTurn, setTurn);

        dispList.Clear();
    }

    public override void Update()
    {
        List<EnemyObject> enemyList = SingletonMonoBehaviour<EnemyManager>.Instance.GetAlivedEnemys();

        SetElementIconVisible(enemyList, IsBuffActivate);
    }

    void SetElementIconVisible(List<EnemyObject> enemyList, bool hide)
    {
        foreach (EnemyObject enemy in enemyList)
        {
            if (dispList.Contains(enemy))
            {
                continue;
            }

            //ターン切れで終了する場合はアニメーションしながら表示
            EnemyHideDispController dispController = enemy.enemy_disp.GetHideElementIcon.GetComponent<EnemyHideDispController>();

            // The icon is animated on the buff's first turn (remainTurn equals setTurn) and at
            // expiry (0). In other turns, such as for enemies that appear mid-buff, it is set
            // instantly.
            if (remainTurn == setTurn || remainTurn == 0)
            {
                dispController.SetVisibleAnimation(hide);
            }
            else
            {
                dispController.SetVisibleForce(hide);
            }

            dispList.Add(enemy);
        }
    }

    public override void Resume(SuspendData data)
    {
        base.Resume(data);

        // On resume, the pane and the cleared list are restored only if the buff is still active.
        if (IsBuffActivate) {
            SetBuff();
        }
    }

    public override void TurnCount()
    {
        base.TurnCount();

        GetBuffPane().SetTurn(remainTurn, setTurn);
    }

    public override FieldBuffPanePartsBase GetBuffPane()
    {
        return SingletonMonoBehaviour<FieldBuffPane>.Instance.GetBuffPane(PANE_NAME);
    }

    public override string GetPopupMessage()
    {
        return string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("game", "popup_hide_enemy_element"), RemainTurn);
	}
}
