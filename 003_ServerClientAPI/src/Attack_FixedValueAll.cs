/// <summary>
/// Fixed-value direct attack variant whose type reports STATUS_TYPE.ALL.
/// </summary>
public class Attack_FixedValueAll : DirectAttack_FixedValue_Base
{
    public override STATUS_TYPE type
    {
        get
        {
            return STATUS_TYPE.ALL;
        }
    }
}
