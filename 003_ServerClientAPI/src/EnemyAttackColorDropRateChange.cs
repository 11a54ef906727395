/*
 * Turns an attack into a timed drop-rate buff: the parameters give the number of turns, the
 * element and a rate, and when the attack ends the GemDropRateChange field buff is activated to
 * add that rate for that element.
 */
using UnityEngine;

/// <summary>
/// ドロップの比率変更（色）
/// </summary>
public class EnemyAttackColorDropRateChange : EnemyAttack
{
	private int turnCount;
	private ELEMENT elem;
	private int rate;

	public EnemyAttackColorDropRateChange()
	{
	}

	public override void SetEnemyAttackParam( int param, string param_str, ELEMENT elem, int enmy_guid )
	{
	    base.SetEnemyAttackParam(param, param_str, elem, enmy_guid);
		this.turnCount = param;
		this.elem = elem;
		// The rate comes from the "rate" key of the parameter string.
		this.rate = StringParser.String2Int(StringParser.Parse(param_str, "rate"));
	}

	public override void SetEnemyAttackEnd()
	{
		base.SetEnemyAttackEnd();
		// The delegate sets up the buff so it adds Rate for TargetElement, for turnCount turns.
		FieldBuff.GetInstance<GemDropRateChange>().BuffActivate<GemDropRateChange>( this.turnCount, delegate( GemDropRateChange t ) {
			t.CalcMethod = GemDropRateChange.RateCalcMethod.Add;
			t.TargetElement = this.elem;
			t.Rate = this.rate;
		} );
	}
}
