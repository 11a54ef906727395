/*
 * Deals damage equal to targetRatio percent of the diver's maximum HP. SetEnemyAttackParam changes
 * the ratio only when param is positive; otherwise the earlier value stays, or 0 if none was set.
 * SetEnemyAttackStart skips a ratio of 0, plays the attack effect and passes the value to the life
 * gauge.
 */
using UnityEngine;

public class EnemyAttackRatioAttackMaxHp : EnemyAttack
{
	int enemyGUID;
	int targetRatio;

	/// <summary>
	///  エネミースキルのブロック生成開始 
	/// </summary>
	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid) 
	{
		// エネミーGUIDにセット
		enemyGUID = enmy_guid;
		// 割合をセット（％））
		if (param > 0) {
			targetRatio = param;
		}
	}

	/// <summary>
	///  攻撃開始 
	/// </summary>
	public override void SetEnemyAttackStart()
	{
		// 割合が０以下であればスキップ
		if (targetRatio <= 0) {
			return;
		}
		// エネミー取得
		EnemyObject e = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enemyGUID);
		// null じゃなかったらif
		if(null != e) {
			// エネミーディスプレイの攻撃エフェクト再生
			if (e.enemy_disp != null) {
				e.enemy_disp.StartAttackEffect();
			}
			// ダイバーのHPの割合計算
			float maxHp = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.MaxHitpoint;
			// Truncates toward zero. For example, max HP 999 at 50% gives 999 / 2 = 499.5, which
			// becomes 499.
			int value = (int)(maxHp / (100f /targetRatio));
			// ライフゲージに表示するヒットポイントを作成 
			SingletonMonoBehaviour<GameSystem>.Instance.field.CreateEffectToLifeForRatio(SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyIndex(enemyGUID), value, e.Element);
		}
	}
}
