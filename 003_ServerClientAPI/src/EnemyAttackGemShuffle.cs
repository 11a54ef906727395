/*
 * Activates the GemShuffle field buff with param as its turn value; the callback copies the attack
 * element and the tgt_count value parsed from param_str into the buff.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class EnemyAttackGemShuffle : EnemyAttack
{
    public EnemyAttackGemShuffle()
    {
    }

    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
    {
        this.turn = param;
        this.element = elem;
        this.count = StringParser.String2Int(StringParser.Parse(param_str, "tgt_count"));
    }

    public override void SetEnemyAttackStart()
    {
		FieldBuff.GetInstance<GemShuffle>().BuffActivate(this.turn, (GemShuffle i) => {
			// buff
			i.TargetCount = this.count;
			i.TargetElement = this.element;
		});
    }

	private int turn;
	private ELEMENT element;
	private int count;
}
