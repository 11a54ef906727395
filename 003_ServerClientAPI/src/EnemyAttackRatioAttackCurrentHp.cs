/*
 * Deals damage equal to targetRatio percent of the diver's current HP. SetEnemyAttackParam changes
 * the ratio only when param is positive; otherwise the earlier value stays, or 0 if none was set.
 * SetEnemyAttackStart skips a ratio of 0, plays the enemy's attack effect and passes the value to
 * the life gauge.
 */
using UnityEngine;

public class EnemyAttackRatioAttackCurrentHp : EnemyAttack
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
			float hp = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint;
			// Truncates toward zero. For example, HP 850 at 25% gives 850 / 4 = 212.5, which
			// becomes 212.
			int value = (int)(hp / (100f / targetRatio));
			// ライフゲージに表示するヒットポイントを作成 
			SingletonMonoBehaviour<GameSystem>.Instance.field.CreateEffectToLifeForRatio(SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyIndex(enemyGUID), value, e.Element);
		}
	}
}
