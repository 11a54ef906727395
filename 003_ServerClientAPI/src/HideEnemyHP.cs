/*
 * Buff that hides living enemies' HP gauge and HP label while active, adds a smoke effect on each
 * gauge, and restores them when it ends. hideEnemys records enemies already processed in the
 * current state. SetBuff and RemoveBuff both clear it, so the next Update reprocesses every living
 * enemy with the current IsBuffActivate value.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 敵HP非表示
/// (HP非表示の時はHPを隠すだけで、実数値はそのまま
/// ダメージ表記は通常通りでDamageLabelの色が変わるのみ
/// 回復値は回復値なので変更なし)
/// </summary>
public class HideEnemyHP : FieldBuff
{
    private const string PANE_NAME = "HideEnemyHP";

    private List<EnemyObject> hideEnemys = new List<EnemyObject>(); //HP非表示にした敵(戦闘システム上所持しているため)
    /// <summary>
    /// Smoke effect objects, given by resource path: the boss one is used for enemies where
    /// isBoss() is true, the other for all the rest.
    /// </summary>
    private LazyLoadedGameObject smokeEffectBoss = new LazyLoadedGameObject("INGame/FX_hide_hp_boss");
    private LazyLoadedGameObject smokeEffectZako = new LazyLoadedGameObject("INGame/FX_hide_hp_zako"); 

    protected override void RemoveBuff()
    {
        var buffPane = GetBuffPane();
        SingletonMonoBehaviour<FieldBuffPane>.Instance.SetPaneActive(buffPane, false);

        hideEnemys.Clear();
    }

    protected override void SetBuff()
    {
        FieldBuffPanePartsBase buffPane = GetBuffPane();

        SingletonMonoBehaviour<FieldBuffPane>.Instance.SetPaneActive(buffPane, true);
        buffPane.SetTurn(remainTurn, setTurn);

        hideEnemys.Clear();
    }

    public override void Update()
    {
        HPDispEffect();
    }

    private void HPDispEffect()
    {
        List<EnemyObject> enemyList = SingletonMonoBehaviour<EnemyManager>.Instance.GetAlivedEnemys();

        SetHPGaugeVisible(enemyList);
    }

    void SetHPGaugeVisible(List<EnemyObject> enemyList)
    {
        // Alpha 0 hides the gauge and 1 shows it; TweenAlpha.Begin fades to that value over one
        // second.
        int alpha = IsBuffActivate ? 0 : 1;

        foreach (var enemy in enemyList)
        {
            
            if (hideEnemys.Contains(enemy)) continue;

            TweenAlpha.Begin(enemy.enemy_disp.GetGaugeRoot, 1f, alpha);

            if (IsBuffActivate) {
                if (enemy.isBoss()) {
                    // Smoke is added only when hiding; on removal, the gauge only fades back in
                    // and the label is re-enabled.
                    NGUITools.AddChild(enemy.enemy_disp.GetGaugeRoot, smokeEffectBoss);
                } else {
                    NGUITools.AddChild(enemy.enemy_disp.GetGaugeRoot, smokeEffectZako);
                }
            }

            // The HP label switches instantly, without the fade the gauge gets.
            enemy.enemy_disp.GetHPLabel.SetActive(!IsBuffActivate);

            //非表示にしたデータ保存
            hideEnemys.Add(enemy);
        }
    }

    public override void Resume(SuspendData data)
    {
        base.Resume(data);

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
        return string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("game", "popup_hide_enemy_hp"), RemainTurn);
	}
}
