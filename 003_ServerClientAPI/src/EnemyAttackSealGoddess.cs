/// <summary>
/// Activates the goddess-seal field buff for sealTurn turns. The default is 3, and
/// SetEnemyAttackParam replaces it with param. SetEnemyAttackStart fetches the SealGoddess instance
/// from FieldBuff and activates it only when one exists.
/// </summary>
public class EnemyAttackSealGoddess : EnemyAttack
{
	int enemyGUID;
	// シール期間
	int sealTurn = 3;
	public int SealTurn
	{
		get
		{
			return sealTurn;
		}
		set
		{
			sealTurn = value;
		}
	}

	/// <summary>
	///  エネミースキルのブロック生成開始 
	/// </summary>
	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// シール期間をセット
		sealTurn = param;
		// エネミーGUIDにセット
		enemyGUID = enmy_guid;
	}

	/// <summary>
	///  攻撃開始 
	/// </summary>
	public override void SetEnemyAttackStart()
	{
		SetSealGoddess();
	}

	/// <summary>
	/// 女神シール作成
	/// </summary>
	void SetSealGoddess()
	{
		// 女神のシールを持っていなかったら新規作成
		SealGoddess sealGoddess = FieldBuff.GetInstance<SealGoddess>();
		if (sealGoddess !=null) {
			sealGoddess.BuffActivate<SealGoddess>(sealTurn,null);
		}
	}
}
