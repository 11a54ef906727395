/*
 * Activates the HealRateChange field buff with param as its turn value and sets its Rate to the
 * integer parsed from the rate key of param_str; the element and enemy GUID are unused.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class EnemyAttackHealRateChange : EnemyAttack
{
    public EnemyAttackHealRateChange()
    {
    }

    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
    {
        this.turn = param;
        this.rate = StringParser.String2Int(StringParser.Parse(param_str, "rate"));
    }

    public override void SetEnemyAttackStart()
    {
		FieldBuff.GetInstance<HealRateChange>().BuffActivate(this.turn, (HealRateChange t) => {
			// buff
			t.Rate = this.rate;
		});
	}

	private int turn;
	private int rate;
}
