/// <summary>
/// Activates the field-wide DamageRateChange buff for param turns. When the buff activates, it
/// receives the "rate" integer and the "cond" text parsed from the parameter string.
/// </summary>
public class EnemyAttackDamageRateChange : EnemyAttack
{
    private int turn;

	private int rate;

	private string condition;

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		this.turn = param;
		this.rate = StringParser.String2Int(StringParser.Parse(param_str, "rate"));
		this.condition = StringParser.Parse(param_str, "cond");
	}

	public override void SetEnemyAttackStart()
	{
		FieldBuff.GetInstance<DamageRateChange>().BuffActivate(this.turn, delegate(DamageRateChange t)
		{
			t.Rate = this.rate;
			t.Condition = this.condition;
		});
	}
}
