/*
 * Sets or removes a shield on the enemy that uses this skill. SetEnemyAttackParam must run first:
 * it parses comma-separated integers from the "shield" key of param_str and looks up the enemy by
 * GUID. SetEnemyAttackStart finds that enemy's index and applies the values there.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// エネミーバリアー
/// </summary>
/// <remarks>
/// paramで指定する値は、メモリなし値を使用し正の値は合計値を、負の値は差分値を指定します。
/// </remarks>
public class EnemyAttackShield :EnemyAttack{

	/// <summary>
	/// バリアに設定するシールド値
	/// </summary>
	int[] shieldValue;
	/// <summary>
	/// シールドを設定するエネミー
	/// </summary>
	private EnemyObject enemy;

	/// <summary>
	/// エネミスキルのブロック生成開始 
	/// </summary>
	/// <param name='param'>シールド総値およびシールド変化量</param>
	/// <param name='param_str'>バリアを半分展開させた定数(shild:12,12)</param>
	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		base.SetEnemyAttackParam(param, param_str, elem, enmy_guid);

		// For example, a shield value of 12,12 becomes {12, 12}.
		shieldValue = StringParser.Parse(param_str, "shield").Trim()
			.Split(',')
			.Select(StringParser.String2Int)
			.ToArray();
		enemy = EnemyManager.Instance.GetEnemy(enmy_guid);
	}


	/// <summary>
	/// エネミースキルのエネミー攻撃開始
	/// </summary>
	public override void SetEnemyAttackStart()
	{
		base.SetEnemyAttackStart();
		var em = EnemyManager.Instance;
		var index = em.GetEnemyIndex(enemy.GUID);

		// If every value is 0 or below, for example {0, -5}, or the array is empty, the shield is
		// removed. Otherwise, for example {0, 12}, the whole array is passed to SetShield.
		if (shieldValue.All(i => i <= 0)) {
			em.RemoveShield(index);
		} else {
			em.SetShield(index, shieldValue);
		}
	}
}
