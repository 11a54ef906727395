/// <summary>
/// Fixed-value element attack-up whose Element is PURPLE.
/// </summary>
public class DiverStatusUp_FixedValue_AttackElement_Purple : DiverStatusUp_FixedValue_AttackElement
{
	public override ELEMENT Element
	{
		get
		{
			return ELEMENT.PURPLE;
		}
	}
}
