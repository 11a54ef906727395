/// <summary>
/// Fixed-value direct attack variant whose type reports STATUS_TYPE.ONE.
/// </summary>
public class Attack_FixedValue : DirectAttack_FixedValue_Base
{
    public override STATUS_TYPE type
    {
        get
        {
            return STATUS_TYPE.ONE;
        }
    }
}
