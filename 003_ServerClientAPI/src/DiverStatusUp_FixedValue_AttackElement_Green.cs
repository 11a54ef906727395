/// <summary>
/// Fixed-value element attack-up whose Element is GREEN.
/// </summary>
public class DiverStatusUp_FixedValue_AttackElement_Green : DiverStatusUp_FixedValue_AttackElement
{
	public override ELEMENT Element
	{
		get
		{
			return ELEMENT.GREEN;
		}
	}
}
