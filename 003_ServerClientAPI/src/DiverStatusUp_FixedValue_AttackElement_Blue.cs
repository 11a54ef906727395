/// <summary>
/// Fixed-value element attack-up whose Element is BLUE.
/// </summary>
public class DiverStatusUp_FixedValue_AttackElement_Blue : DiverStatusUp_FixedValue_AttackElement
{
	public override ELEMENT Element
	{
		get
		{
			return ELEMENT.BLUE;
		}
	}
}
