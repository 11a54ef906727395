/// <summary>
/// Fixed-value element attack-up whose Element is WHITE.
/// </summary>
public class DiverStatusUp_FixedValue_AttackElement_White : DiverStatusUp_FixedValue_AttackElement
{
	public override ELEMENT Element
	{
		get
		{
			return ELEMENT.WHITE;
		}
	}
}
